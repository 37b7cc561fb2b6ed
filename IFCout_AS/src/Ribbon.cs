using System;
using System.Windows.Input;
using Autodesk.Windows;
using IFCout_AS.HelperClasses;

namespace IFCout_AS
{
    /// <summary>
    /// Builds the IFCout ribbon tab, with an export panel and a help panel whose buttons send the
    /// plug-in's commands.
    /// </summary>
    public class Ribbon
    {
        private RibbonControl _ribbonControl;

        /// <summary>
        /// "._" runs the global command name and skips any redefinition; the trailing space acts as
        /// Enter when the string is sent to the command line.
        /// </summary>
        private static void AddButton(RibbonPanelSource source, string text, string toolTip, string image, string command)
        {
            RibbonButton button = new RibbonButton();
            button.Orientation = System.Windows.Controls.Orientation.Vertical;
            button.Text = EllaVioGV.Translate(text);
            button.ToolTip = EllaVioGV.Translate(toolTip);
            button.Size = RibbonItemSize.Large;
            button.Image = EllaVioGV.GetEmbeddedImage("IFCout_AS.Image." + image);
            button.LargeImage = button.Image;
            button.ShowText = true;
            button.CommandParameter = "._" + command + " ";
            button.CommandHandler = new ButtonCmdHandler();
            source.Items.Add(button);
        }

        /// <summary>
        /// Adds the tab unless a tab named "IFCout" (any case) is already on the ribbon, so repeated
        /// calls never add a second one. The version label shows the current version, with "-A"
        /// when isquazi is set.
        /// </summary>
        public void CreateLINKo7RibbonTab(RibbonControl ribbonControl)
        {
            try
            {
                string lang = "";
                EllaVioGV.ReadLangRegistry("Language", "Key", ref lang);

                _ribbonControl = ribbonControl;
                foreach (var tab in _ribbonControl.Tabs)
                {
                    if (tab.AutomationName.Equals("IFCout", StringComparison.CurrentCultureIgnoreCase))
                        return;
                }
                RibbonTab IFCoutTab = new RibbonTab();
                IFCoutTab.Title = "IFCout";
                IFCoutTab.Name = "IFCoutTab";
                IFCoutTab.Id = "IFCoutTab";
                _ribbonControl.Tabs.Add(IFCoutTab);

                RibbonPanelSource srcExport = new RibbonPanelSource();
                srcExport.Title = EllaVioGV.Translate("Export");
                srcExport.Name = "IFCOutExport";
                AddButton(srcExport, "Units", "Setup drawing linear units", "units.png", "EllaVioASUnits");
                AddButton(srcExport, "Settings", "Specify Which Properties to Export Along the Graphics", "settings.png", "EllaVioASSettings");
                AddButton(srcExport, "View", "Manage visibility of entities", "view.png", "EllaVioASView");
                AddButton(srcExport, "Export", "Export current drawing to a file with an IFCout format", "ifcout.png", "EllaVioASExport");
                RibbonPanel pnlExport = new RibbonPanel();
                pnlExport.Source = srcExport;
                IFCoutTab.Panels.Add(pnlExport);

                RibbonPanelSource srcHelp = new RibbonPanelSource();
                srcHelp.Title = EllaVioGV.Translate("Help");
                srcHelp.Name = "IFCOutExportHelp";
                AddButton(srcHelp, "Language", "Change to local Language", "language.png", "MDCIFCLanguage");
                AddButton(srcHelp, "Help", "View tutorial videos", "Help.png", "EllaVioASHelp");
                EllaVioGV.textbox.Text = TorviRo.XDATAo1.TerrainView.CurrentVersion("IFCout") + (EllaVioGV.isquazi ? "-A" : "");
                srcHelp.Items.Add(EllaVioGV.textbox);
                RibbonPanel pnlHelp = new RibbonPanel();
                pnlHelp.Source = srcHelp;
                IFCoutTab.Panels.Add(pnlHelp);
            }
            catch (System.Exception ex)
            {
                GeneralUtils.DisplayMessage("Error IFCout : 164" + ex.Message);
            }
        }
    }

    /// <summary>
    /// Runs the clicked button's CommandParameter in the active document, after one cancel (Ctrl+C)
    /// per command still running (CMDNAMES lists them, apostrophe-separated).
    /// </summary>
    public class ButtonCmdHandler : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            if (parameter is RibbonButton button)
            {
                string sProg = "";
                string sCmd = (string)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("CMDNAMES");
                if (sCmd.Length > 0)
                {
                    sProg = new string((char)0x03, sCmd.Split('\'').Length);
                }
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument
                    .SendStringToExecute(sProg + ((RibbonCommandItem)button).CommandParameter?.ToString(), true, false, false);
            }
        }
    }
}
