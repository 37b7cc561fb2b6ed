/*
 * Serves as the plugin's AutoCAD entry point. On load it makes sure the EllaVioDBX.dll module
 * beside this assembly is loaded, then hooks ribbon and document events and reads the language
 * file. Ribbon events rebuild the custom tab through LoadRibbon, which the ribbon command also
 * calls. One static palette set holding an EntityView is built on first request and afterwards
 * only toggled, and it is hidden when the last document is about to close. On unload PingSystem
 * runs only if the shared command counter, which the commands raise, is above zero.
 */
using System;
using System.IO;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Windows;
using IFCout_AS.Views;
using Autodesk.AutoCAD.Ribbon;
using IFCout_AS.HelperClasses;
using Autodesk.Windows;
using TorviRo.XDATAo1;
using Newtonsoft.Json;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("IFCout_AS.Tests")]






namespace IFCout_AS
{
    public class EllaVioPlugin : IExtensionApplication
    {
        /// <summary>
        /// Public static handle to the EntityView hosted in the palette; it stays null until
        /// LoadViewPalette first builds the palette set.
        /// </summary>
        public static object _FrameView;
        /// <summary>
        /// Built once per session; once it is non-null, later LoadViewPalette calls toggle it
        /// instead of building another.
        /// </summary>
        static PaletteSet _ps = null;
        static bool _bDBXLoaded = false;
        void IExtensionApplication.Initialize()
        {
            if (!_bDBXLoaded)
            {
                String n = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                String ellaVioDBX = "";
                String ellaVioDBXname = "";
                ellaVioDBX = n + "\\EllaVioDBX.dll";
                ellaVioDBXname = "EllaVioDBX.dll";

                // A missing module ends initialization here, so no ribbon or document events are
                // hooked and the language file is not read.
                if (!File.Exists(ellaVioDBX))
                {
                    GeneralUtils.DisplayMessage("File " + ellaVioDBX + " doesn't exist, you may need to uninstall then reinstall IFCout");
                    return;
                }

                // Loads the module by full path only when the dynamic linker does not already
                // report it by file name; either way the flag then records it as available.
                if (!Autodesk.AutoCAD.Runtime.SystemObjects.DynamicLinker.IsModuleLoaded(ellaVioDBXname))
                {
                    Autodesk.AutoCAD.Runtime.SystemObjects.DynamicLinker.LoadModule(ellaVioDBX, true, true);
                    _bDBXLoaded = true;
                }
                else
                    _bDBXLoaded = true;
            }
            EllaVioGV.DocumentsActivated.Clear();
            DocumentCollection _DocMan = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;
            // The ribbon palette set may not exist yet at load time, so the tab is built later
            // from its WorkspaceLoaded and PaletteActivated events.
            Autodesk.AutoCAD.Ribbon.RibbonServices.RibbonPaletteSetCreated += new EventHandler(RibbonServices_RibbonPaletteSetCreated);
            _DocMan.DocumentToBeDestroyed += new DocumentCollectionEventHandler(callback_DocumentTobeDestroyed);
            GeneralUtils.ReadLanguageFile();
        }

        private void RibbonServices_RibbonPaletteSetCreated(object sender, EventArgs e)
        {
            (sender as RibbonPaletteSet).WorkspaceLoaded += new EventHandler(RibbonPaletteSet_WorkspaceLoaded);
            (sender as RibbonPaletteSet).PaletteActivated += new PaletteActivatedEventHandler(Ribbon_PaletteActivated);
        }

        private void Ribbon_PaletteActivated(object sender, PaletteActivatedEventArgs e)
        {
            LoadRibbon();
        }

        private void RibbonPaletteSet_WorkspaceLoaded(object sender, EventArgs e)
        {
            LoadRibbon();
        }
        public static void LoadViewPalette()
        {
            try
            {
                if (_ps != null)
                {
                    // Repeat calls flip visibility rather than creating a second palette set.
                    _ps.Visible = !_ps.Visible;
                    return;
                }
                // The fixed GUID is the identity AutoCAD uses to keep this palette set's layout
                // between sessions.
                _ps = new PaletteSet("[IFCout]View", new Guid("{F423C2BB-F2A3-4F7D-BF32-D0DC0A0165C3}"));
                _ps.Size = new System.Drawing.Size(400, 600);
                _ps.DockEnabled = DockSides.Left | DockSides.Right;
                _ps.Load += new PalettePersistEventHandler(ps_Load);
                _ps.Save += new PalettePersistEventHandler(ps_Save);
                _FrameView = new EntityView();
                _ps.AddVisual("View", _FrameView);
                _ps.Visible = true;
            }
            catch (System.Exception exp)
            {
                GeneralUtils.DisplayMessage("Error IFCout : 163" + exp.Message);
            }
        }
        void PingSystem()
        {
            // All failures are swallowed so that shutdown is not interrupted.
            try
            {
                // ACADVER is read as a string and passed to Pingal along with the command counter
                // and the stored Email.
                var pr = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("ACADVER");
                string aacadver = (string)pr;
                TorviRo.XDATAo1.TerrainView dl = new TorviRo.XDATAo1.TerrainView("", "", "IFCout-AS");
                dl.Pingal(IFCout_AS.HelperClasses.EllaVioGV.bRevmo8CommandIssued, IFCout_AS.HelperClasses.EllaVioGV.Email, aacadver, "IFCout-AS");
            }
            catch
            {

            }
        }

        void IExtensionApplication.Terminate()
        {
            try
            {
                // Only sessions where at least one counted command ran lead to the call.
                if (EllaVioGV.bRevmo8CommandIssued > 0)
                {
                    PingSystem();
                }
            }
            catch
            { }
        }

        static void HidePalettes()
        {
            // The count still includes the closing document when this event fires, so a count of 1
            // means the last open drawing is going away.
            if (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.Count == 1)
                if (_ps != null)
                    _ps.Visible = false;
        }

        public static void callback_DocumentTobeDestroyed(object sender, DocumentCollectionEventArgs e)
        {
            HidePalettes();
        }

        public static void LoadRibbon()
        {
            // Does nothing until both the ribbon palette set and its control exist; each call
            // builds a new Ribbon, asks it to create the tab, then marks the tab as loaded.
            if (RibbonServices.RibbonPaletteSet != null)
            {
                RibbonControl ribbonControl = RibbonServices.RibbonPaletteSet.RibbonControl;
                if (ribbonControl != null)
                {
                    Ribbon myRibbonTab = new Ribbon();
                    {
                        myRibbonTab.CreateLINKo7RibbonTab(ribbonControl);
                        IFCout_AS.HelperClasses.EllaVioGV.LINKo7RibbonIsLoaded = true;
                    }
                }
            }
        }

        private static void ps_Load(object sender, Autodesk.AutoCAD.Windows.PalettePersistEventArgs e)
        {
        }

        private static void ps_Save(object sender, Autodesk.AutoCAD.Windows.PalettePersistEventArgs e)
        {
        }
    }
}
