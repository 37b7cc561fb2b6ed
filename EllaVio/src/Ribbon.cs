/*
 * Builds an "IFCout" ribbon tab in the AutoCAD ribbon. Each button passes its own command string
 * to ButtonCmdHandler, which runs that command in the active document. CreateLINKo7RibbonTab is
 * the entry point. It adds the tab only when no tab with that name exists yet. It then fills an
 * export panel, through the Add*Button helpers, and a help panel that also shows a version text.
 * TextboxCommandHandler and NotifyingTextBox are a small command and holder that clear a text
 * value.
 */
using System;
using Autodesk.Windows;
using System.Windows;
using System.Windows.Input;
using EllaVio.HelperClasses;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using System.Windows.Controls;

namespace EllaVio
{
    public class Ribbon
    {
        /// <summary>
        /// Static, so every Ribbon instance shares the tab built by the most recent
        /// CreateLINKo7RibbonTab call.
        /// </summary>
        private static RibbonTab _IFCoutTab;
        /// <summary>
        /// Kept so the tab-existence check and Tabs.Add in CreateLINKo7RibbonTab work on the same
        /// control that was passed in.
        /// </summary>
        private RibbonControl _ribbonControl;
        private RibbonPanelSource _srcPanelLevel;
        /// <summary>
        /// Receives every button from the Add*Button helpers, so it must be assigned before any of
        /// them runs.
        /// </summary>
        private RibbonPanelSource _srcPanelModeling;
        
        private void AddUnitsButton()
        {
            RibbonButton buttonLines = new RibbonButton();
            buttonLines.Orientation = System.Windows.Controls.Orientation.Vertical;
            buttonLines.Text = EllaVioGV.Translate("Units");
            buttonLines.ToolTip = EllaVioGV.Translate("Setup drawing linear units");
            buttonLines.Size = RibbonItemSize.Large;
            buttonLines.Image = EllaVioGV.GetEmbeddedImage("EllaVio.Image.units.png");
            buttonLines.LargeImage = EllaVioGV.GetEmbeddedImage("EllaVio.Image.units.png");
            buttonLines.ShowText = true;
            // The trailing space acts as Enter when the string is sent to the command line, so the
            // command starts without further input.
            buttonLines.CommandParameter = "._EllaVioUnits ";
            buttonLines.CommandHandler = new ButtonCmdHandler();
            _srcPanelModeling.Items.Add(buttonLines);
        }
        private void AddProjectSettingsButton()
        {
            RibbonButton buttonSet = new RibbonButton();
            buttonSet.Orientation = System.Windows.Controls.Orientation.Vertical;
            buttonSet.Text = EllaVioGV.Translate("Settings");
            buttonSet.ToolTip = EllaVioGV.Translate("Specify Which Properties to Export Along the Graphics");
            buttonSet.Size = RibbonItemSize.Large;
            buttonSet.Image = EllaVioGV.GetEmbeddedImage("EllaVio.Image.settings.png");
            buttonSet.LargeImage = EllaVioGV.GetEmbeddedImage("EllaVio.Image.settings.png");
            buttonSet.ShowText = true;
            buttonSet.CommandParameter = "._EllaVioSettings ";
            buttonSet.CommandHandler = new ButtonCmdHandler();
            _srcPanelModeling.Items.Add(buttonSet);
        }

        private void AddExportButton()
        {
            RibbonButton buttonExport = new RibbonButton();
            buttonExport.Orientation = System.Windows.Controls.Orientation.Vertical;
            buttonExport.Text = EllaVioGV.Translate("Export");
            buttonExport.ToolTip = EllaVioGV.Translate("Export current drawing to a file with an IFCout format");
            buttonExport.Size = RibbonItemSize.Large;
            buttonExport.Image = EllaVioGV.GetEmbeddedImage("EllaVio.Image.ifcout.png");
            buttonExport.LargeImage = EllaVioGV.GetEmbeddedImage("EllaVio.Image.ifcout.png");
            buttonExport.ShowText = true;
            buttonExport.CommandParameter = "._EllaVioExport ";
            buttonExport.CommandHandler = new ButtonCmdHandler();
            _srcPanelModeling.Items.Add(buttonExport);
        }
        /// <summary>
        /// Adds two buttons, not one: "Export All" followed by "Manual", which runs a separately
        /// named command.
        /// </summary>
        private void AddExportAllButton()
        {
            RibbonButton buttonExport = new RibbonButton();
            buttonExport.Orientation = System.Windows.Controls.Orientation.Vertical;
            buttonExport.Text = EllaVioGV.Translate("Export All");
            buttonExport.ToolTip = "Export selected project drawings to a file with an IFCout format";
            buttonExport.Size = RibbonItemSize.Large;
            buttonExport.Image = EllaVioGV.GetEmbeddedImage("EllaVio.Image.exportall.png");
            buttonExport.LargeImage = EllaVioGV.GetEmbeddedImage("EllaVio.Image.exportall.png");
            buttonExport.ShowText = true;
            buttonExport.CommandParameter = "._EllaVioExportAll ";
            buttonExport.CommandHandler = new ButtonCmdHandler();
            _srcPanelModeling.Items.Add(buttonExport);

            RibbonButton buttonManualExport = new RibbonButton();
            buttonManualExport.Orientation = System.Windows.Controls.Orientation.Vertical;
            buttonManualExport.Text = EllaVioGV.Translate("Manual");
            buttonManualExport.ToolTip = EllaVioGV.Translate("Manual Export to IFC");
            buttonManualExport.Size = RibbonItemSize.Large;
            buttonManualExport.Image = EllaVioGV.GetEmbeddedImage("EllaVio.Image.manualexport.png");
            buttonManualExport.LargeImage = EllaVioGV.GetEmbeddedImage("EllaVio.Image.manualexport.png");
            buttonManualExport.ShowText = true;
            buttonManualExport.CommandParameter = "._MDCIFCManualExport ";
            buttonManualExport.CommandHandler = new ButtonCmdHandler();
            _srcPanelModeling.Items.Add(buttonManualExport);
        }
        private void AddViewLevelButton()
        {
            RibbonButton buttonLevel = new RibbonButton();
            buttonLevel.Orientation = System.Windows.Controls.Orientation.Vertical;
            buttonLevel.Text = EllaVioGV.Translate("View");
            buttonLevel.ToolTip = EllaVioGV.Translate("Manage visibility of entities");
            buttonLevel.Size = RibbonItemSize.Large;
            buttonLevel.Image = EllaVioGV.GetEmbeddedImage("EllaVio.Image.view.png");
            buttonLevel.LargeImage = EllaVioGV.GetEmbeddedImage("EllaVio.Image.view.png");
            buttonLevel.ShowText = true;
            buttonLevel.CommandParameter = "._EllaVioView ";
            buttonLevel.CommandHandler = new ButtonCmdHandler();
            _srcPanelModeling.Items.Add(buttonLevel);
        }
        /// <summary>
        /// Calling this a second time is harmless because the loop below finds the existing
        /// "IFCout" tab and returns before anything is added.
        /// </summary>
        public void CreateLINKo7RibbonTab(RibbonControl ribbonControl)
        {
            try
            {
                string lang = "";
                EllaVioGV.ReadLangRegistry("Language", "Key", ref lang);

                _ribbonControl = ribbonControl;

                _IFCoutTab = new RibbonTab();
                _IFCoutTab.Title = "IFCout";
                _IFCoutTab.Name = "IFCoutTab";
                _IFCoutTab.Id = "IFCoutTab";
                bool bIFC = false;
                // Matches on AutomationName, ignoring case, so a tab titled "ifcout" counts as
                // already present.
                foreach (var tab in _ribbonControl.Tabs)
                {

                    if (tab.AutomationName.Equals("IFCout", StringComparison.CurrentCultureIgnoreCase))
                    {
                        bIFC = true;
                        break;
                    }
                }
                // Returns after _IFCoutTab has already been replaced by a fresh tab that is never
                // added to the ribbon.
                if (bIFC) return;
                _ribbonControl.Tabs.Add(_IFCoutTab);


                RibbonPanel pnlLevel = new RibbonPanel();
                // Created here, right before the helpers below, because each of them adds straight
                // into _srcPanelModeling.
                _srcPanelModeling = new RibbonPanelSource();
                _srcPanelModeling.Title = EllaVioGV.Translate("Export"); 
                _srcPanelModeling.Name = "IFCOutExportHelp";

                // The call order sets the left-to-right button order: Units, Settings, View,
                // Export, Export All, Manual.
                AddUnitsButton();
                AddProjectSettingsButton();
                AddViewLevelButton();
                AddExportButton();
                AddExportAllButton();
                

                pnlLevel.Source = _srcPanelModeling;
                _IFCoutTab.Panels.Add(pnlLevel);


                RibbonPanel pnlManager = new RibbonPanel();
                RibbonPanelSource pnlManagerSource = new RibbonPanelSource();
                pnlManagerSource.Title = EllaVioGV.Translate("Help"); 
                pnlManagerSource.Name = "IFCOutExportHelp";

                RibbonButton menuLanguage = new RibbonButton();
                menuLanguage.Orientation = System.Windows.Controls.Orientation.Vertical;
                menuLanguage.Text = EllaVioGV.Translate("Language");
                menuLanguage.ToolTip = EllaVioGV.Translate("Change to local Language");
                menuLanguage.Size = RibbonItemSize.Large;
                menuLanguage.Image = EllaVioGV.GetEmbeddedImage("EllaVio.Image.language.png");
                menuLanguage.LargeImage = EllaVioGV.GetEmbeddedImage("EllaVio.Image.language.png");
                menuLanguage.ShowText = true;
                menuLanguage.CommandParameter = "._MDCIFCLanguage ";
                menuLanguage.CommandHandler = new ButtonCmdHandler();
                pnlManagerSource.Items.Add(menuLanguage);


                RibbonButton menuManagerHelp = new RibbonButton();
                menuManagerHelp.Orientation = System.Windows.Controls.Orientation.Vertical;
                menuManagerHelp.Text = EllaVioGV.Translate("Help");
                menuManagerHelp.ToolTip = EllaVioGV.Translate("View tutorial videos");
                menuManagerHelp.Size = RibbonItemSize.Large;
                menuManagerHelp.Image = EllaVioGV.GetEmbeddedImage("EllaVio.Image.Help.png");
                menuManagerHelp.LargeImage = EllaVioGV.GetEmbeddedImage("EllaVio.Image.Help.png");
                menuManagerHelp.ShowText = true;
                menuManagerHelp.CommandParameter = "._EllaVioHelp ";
                menuManagerHelp.CommandHandler = new ButtonCmdHandler();
                pnlManagerSource.Items.Add(menuManagerHelp);

                // Shows the version text from CurrentVersion("IFCout"), with "-A" appended when
                // EllaVioGV.isquazi is true. The shared EllaVioGV.textbox is then placed in the
                // Help panel.
                EllaVioGV.textbox.Text = TorviRo.XDATAo1.TerrainView.CurrentVersion("IFCout") + (EllaVioGV.isquazi?"-A":"");

                pnlManagerSource.Items.Add(EllaVioGV.textbox);

                pnlManager.Source = pnlManagerSource;
                _IFCoutTab.Panels.Add(pnlManager);
            }
            catch (System.Exception ex)
            {
                // Any failure is only reported as a message, so the tab can remain partly built,
                // for example with the export panel but no help panel.
                GeneralUtils.DisplayMessage("Error IFCout : 164" + ex.Message);
            }
        }
    }
    /// <summary>
    /// Runs a ribbon button's CommandParameter as a command in the active drawing.
    /// </summary>
    public class ButtonCmdHandler : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {

            if (parameter is RibbonButton)
            {
                string sProg = "";
                // CMDNAMES holds the names of the commands running at the moment, separated by
                // apostrophes when commands are nested transparently.
                string sCmd = (string)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("CMDNAMES");
                if (sCmd.Length > 0)
                {
                    // Sends one 0x03 (Ctrl+C) per running command to cancel them first. For
                    // example, "LINE'ZOOM" splits into two parts, giving two 0x03 characters. An
                    // empty CMDNAMES skips this step and sends no prefix.
                    var sparams = sCmd.Split('\'');
                    for (int i = 0; i < sparams.Length; i++)
                    {
                        sProg += ((char)0x03).ToString();
                    }
                }
                RibbonButton comm = parameter as RibbonButton;
                // The arguments are activate true, wrapUpInactiveDoc false and echoCommand false,
                // so the command string is not echoed on the command line. Parameters that are not
                // RibbonButtons are ignored entirely.
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument
                  .SendStringToExecute(sProg + ((RibbonCommandItem)comm).CommandParameter?.ToString(), true, false, false);
            }
        }
    }
    public class TextboxCommandHandler : ICommand
    {
        public event EventHandler CanExecuteChanged;
        public bool CanExecute(object parameter)
        {
            return true;
        }
        public void Execute(object parameter)
        {
            // Acts only when the parameter is a NotifyingTextBox; any other value, including null,
            // does nothing.
            var tb = parameter as NotifyingTextBox;
            if (tb != null)
            {
                tb.ClearText();
            }
        }
    }
    /// <summary>
    /// A text box whose text TextboxCommandHandler clears.
    /// </summary>
    public class NotifyingTextBox
    {
        /// <summary>
        /// Starts as an empty string, so readers never get null unless a caller sets it.
        /// </summary>
        public string Text { get; set; } = "";
        public void ClearText()
        {
            Text = "";
        }
    }
}
