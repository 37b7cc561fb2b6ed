// Stand-in for the AutoCAD .NET API user-interface side: Autodesk.AutoCAD.Windows (palette sets, the
// colour dialog), Autodesk.AutoCAD.Ribbon (the ribbon palette set and its events) and Autodesk.Windows
// (ribbon tabs, panels, buttons, labels). Nothing here is typed with a WPF type: images, tooltips and
// palette contents are held as object, so the items can be made where WPF can't load.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Autodesk.AutoCAD.Windows
{
    [Flags] public enum DockSides { None = 0, Left = 0x1000, Right = 0x2000, Top = 0x4000, Bottom = 0x8000 }

    public class PalettePersistEventArgs : EventArgs { }
    public delegate void PalettePersistEventHandler(object sender, PalettePersistEventArgs e);
    public class PaletteActivatedEventArgs : EventArgs { }
    public delegate void PaletteActivatedEventHandler(object sender, PaletteActivatedEventArgs e);

    /// <summary>A named set of palettes: Load is raised when it is first shown, Save when it is hidden.</summary>
    public class PaletteSet
    {
        readonly List<KeyValuePair<string, object>> _palettes = new List<KeyValuePair<string, object>>();
        bool _visible, _loaded;
        public PaletteSet(string name) : this(name, Guid.Empty) { }
        public PaletteSet(string name, Guid toolId) { Name = name; Id = toolId; }
        public string Name { get; set; }
        public Guid Id { get; }
        public System.Drawing.Size Size { get; set; }
        public DockSides DockEnabled { get; set; } = DockSides.Left | DockSides.Right;
        public int Count => _palettes.Count;
        public bool Visible
        {
            get => _visible;
            set
            {
                if (value && !_loaded) { _loaded = true; Load?.Invoke(this, new PalettePersistEventArgs()); }
                if (!value && _visible) Save?.Invoke(this, new PalettePersistEventArgs());
                _visible = value;
            }
        }
        public event PalettePersistEventHandler Load;
        public event PalettePersistEventHandler Save;
        public event PaletteActivatedEventHandler PaletteActivated;
        /// <summary>Adds a palette showing control (a WPF element, held as object).</summary>
        public object AddVisual(string name, object control) { _palettes.Add(new KeyValuePair<string, object>(name, control)); return control; }
    }

    /// <summary>AutoCAD's colour picker. Without a user to pick, it ends cancelled and keeps Color.</summary>
    public class ColorDialog
    {
        public Colors.Color Color { get; set; } = Colors.Color.FromColorIndex(Colors.ColorMethod.ByAci, 7);
        public System.Windows.Forms.DialogResult ShowDialog() => System.Windows.Forms.DialogResult.Cancel;
    }
}

namespace Autodesk.AutoCAD.Ribbon
{
    /// <summary>The palette set that holds the ribbon; WorkspaceLoaded is raised when a workspace is loaded.</summary>
    public class RibbonPaletteSet : Windows.PaletteSet
    {
        internal RibbonPaletteSet() : base("RIBBON", new Guid("{8A1B5B42-8F35-4D9C-9D53-7A9BDB18C1A2}")) { }
        public Autodesk.Windows.RibbonControl RibbonControl { get; } = new Autodesk.Windows.RibbonControl();
        public event EventHandler WorkspaceLoaded;
        /// <summary>Stand-in: AutoCAD loads a workspace.</summary>
        public void LoadWorkspace() => WorkspaceLoaded?.Invoke(this, EventArgs.Empty);
    }

    public static class RibbonServices
    {
        public static RibbonPaletteSet RibbonPaletteSet { get; private set; }
        public static event EventHandler RibbonPaletteSetCreated;
        /// <summary>Stand-in: AutoCAD creates the ribbon (once) and raises RibbonPaletteSetCreated.</summary>
        public static RibbonPaletteSet CreateRibbonPaletteSet()
        {
            if (RibbonPaletteSet == null)
            {
                RibbonPaletteSet = new RibbonPaletteSet();
                RibbonPaletteSetCreated?.Invoke(RibbonPaletteSet, EventArgs.Empty);
            }
            return RibbonPaletteSet;
        }
    }
}

namespace Autodesk.Windows
{
    public enum RibbonItemSize { Standard = 0, Large = 1 }

    public class RibbonItem
    {
        string _automationName;
        public string Id { get; set; }
        public string Name { get; set; }
        public string Text { get; set; }
        /// <summary>AutomationName falls back to the text when none is set.</summary>
        public virtual string AutomationName { get => _automationName ?? Text ?? Id ?? ""; set => _automationName = value; }
        public object ToolTip { get; set; }
        public RibbonItemSize Size { get; set; }
        public object Image { get; set; }
        public object LargeImage { get; set; }
        public bool ShowText { get; set; }
        public override string ToString() => Text ?? Id ?? GetType().Name;
    }

    public class RibbonCommandItem : RibbonItem
    {
        public object CommandParameter { get; set; }
        public System.Windows.Input.ICommand CommandHandler { get; set; }
    }

    public class RibbonButton : RibbonCommandItem
    {
        /// <summary>A System.Windows.Controls.Orientation value, held as object.</summary>
        public object Orientation { get; set; }
    }

    public class RibbonLabel : RibbonItem { }

    public class RibbonItemCollection : Collection<RibbonItem> { }

    public class RibbonPanelSource
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();
    }

    public class RibbonPanel
    {
        public RibbonPanelSource Source { get; set; }
    }

    public class RibbonPanelCollection : Collection<RibbonPanel> { }

    public class RibbonTab
    {
        string _automationName;
        public string Id { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public string AutomationName { get => _automationName ?? Title ?? Id ?? ""; set => _automationName = value; }
        public RibbonPanelCollection Panels { get; } = new RibbonPanelCollection();
        public override string ToString() => Title ?? Id;
    }

    public class RibbonTabCollection : Collection<RibbonTab> { }

    public class RibbonControl
    {
        public RibbonTabCollection Tabs { get; } = new RibbonTabCollection();
    }
}
