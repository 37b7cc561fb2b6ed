/*
 * Defines the plugin's AutoCAD commands. Most commands first await IsTerain, which accepts an
 * earlier check through TerrainView or else shows its dialog and, on confirmation, stores the
 * email, license message and isquazi flag in EllaVioGV. Only after that do they open the units,
 * export, settings or language dialogs or the view palette. Several commands raise
 * EllaVioGV.bRevmo8CommandIssued, the counter that decides whether PingSystem runs at unload. The
 * ribbon and help commands skip the check.
 */
using System;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using AcAp = Autodesk.AutoCAD.ApplicationServices.Application;
using System.Windows.Controls;
using IFCout_AS.Views;
using IFCout_AS.HelperClasses;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace IFCout_AS
{
    public class MyCommands
    {
        static string _ArcId = "YOUR_APP_STORE_ID";
        /// <summary>
        /// Read once, when the static fields are initialised.
        /// </summary>
        static string UserId = AcAp.GetSystemVariable("ONLINEUSERID") as string;
        /// <summary>
        /// Replaced with a fresh instance each time the dialog has to be shown.
        /// </summary>
        TorviRo.XDATAo1.TerrainView dlg = new TorviRo.XDATAo1.TerrainView(_ArcId, UserId, "IFCout");
        private async System.Threading.Tasks.Task<bool> IsTerain()
        {
            try
            {
                // A passing check returns at once without updating EllaVioGV; when IsQuazi is
                // true, the RetX text is shown and the command stops.
                if (await dlg.IsTerraineXAsync())
                    return true;
                if (dlg.IsQuazi())
                {
                    GeneralUtils.DisplayMessage(dlg.RetX());
                    return false;
                }

                
                dlg = new TorviRo.XDATAo1.TerrainView(_ArcId, UserId, "IFCout");
                if (dlg.ShowDialog() == true)
                {
                    EllaVioGV.Email = dlg.Barried();
                    EllaVioGV.isquazi = false;
                    EllaVioGV.LicMessage = dlg.LicMessage();
                    Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                    EllaVioGV.isquazi = dlg.IsQuazi();                    
                    if (EllaVioGV.isquazi)
                    {
                        doc.Editor.WriteMessage("\nIFCout license verified: Valid Autodesk App Store License");
                    }
                    else
                        doc.Editor.WriteMessage("\nIFCout license verified: Valid VELRENIA License " + dlg.Barried()+" "+ EllaVioGV.LicMessage);

                    // The label joins the current version, a "-A" suffix when isquazi is set, and
                    // the message; a version V with isquazi true gives "V-A " followed by the
                    // message.
                    EllaVioGV.textbox.Text = TorviRo.XDATAo1.TerrainView.CurrentVersion("IFCout") + (EllaVioGV.isquazi ? "-A" : "")+ " " + EllaVioGV.LicMessage;
                    return true;
                }
                else
                    return false;
            }
            catch {
                
                // Any failure, including one from the dialog, counts as not passed.
                return false;
            }
        }

        private bool IsUnitsSet()
        {
            return GeneralUtils.SetUnits();
        }


        private void DoUnit()
        {
            UnitsView objView = new UnitsView();
            objView.ShowDialog();
        }


        [CommandMethod("_.EllaVioASUnits")]
        public async void EllaVioASUnitsAsync()
        {
            try
            {
                bool rv = await IsTerain();
                if (rv)
                {
                    DoUnit();
                    // Counted only when the check passes.
                    EllaVioGV.bRevmo8CommandIssued++;
                }
            }
            catch (System.Exception exp)
            { GeneralUtils.DisplayMessage("Error IFC-13: " + exp.Message); }
        }


        private void DoExport(bool isquazi)
        {
            // If SetUnits reports failure, no dialog opens and nothing is counted.
            if (IsUnitsSet())
            {
                ExportOptionsView objView = new ExportOptionsView(isquazi);
                objView.ShowDialog();
                EllaVioGV.bRevmo8CommandIssued++;
            }
        }


        [CommandMethod("_.EllaVioASExport")]
        public async void EllaVioASExportAsync()
        {
            try
            {                
                bool rv = await IsTerain();
                if (rv)
                {
                    string buseUserCustPropFile = "";
                    // The setting must be exactly YES, compared case-sensitively; otherwise the
                    // export mode already held in EllaVioGV stays as it is.
                    if (GeneralUtils.ReadFromRegistry("Settings", "UseCustomizedProp", ref buseUserCustPropFile))
                    {
                        if (buseUserCustPropFile.Equals("YES"))
                        {
                            EllaVioGV._ExportedPropertyMode = ExportedPropertyMode.Tabbed;
                            string custpropfilepath = "";
                            // Groups are loaded only when the path value can be read.
                            if(GeneralUtils.ReadFromRegistry("Settings", "CustomizedPropFilePath", ref custpropfilepath))
                            {
                                GeneralUtils.SetGroups(custpropfilepath, false);
                            }
                        }
                    }
                    DoExport(EllaVioGV.isquazi);
                }
                // Counted even when the check fails; with the check passed and units set, DoExport
                // adds a second count, so one run raises the counter by 2.
                EllaVioGV.bRevmo8CommandIssued++;
            }
            catch (System.Exception exp)
            { GeneralUtils.DisplayMessage("Error IFC-11: " + exp.Message); }
        }


        private void DoSetting()
        {
            SettingsView objView = new SettingsView();
            objView.ShowDialog();
        }

        [CommandMethod("_.EllaVioASSettings")]
        public async void EllaVioASSettingsAsync()
        {
            try
            {
                bool rv = await IsTerain();
                if (rv)
                    DoSetting();
                // Counted whether or not the check passed.
                EllaVioGV.bRevmo8CommandIssued++;
            }
            catch (System.Exception exp)
            { GeneralUtils.DisplayMessage("Error IFC-55: " + exp.Message); }
        }


        [CommandMethod("_.MDCIFCASRIBBON")]
        public void MDCIFCRibbon()
        {
            try
            {
                EllaVioPlugin.LoadRibbon();
            }
            catch (System.Exception exp)
            {
                GeneralUtils.DisplayMessage("Error IFC-436: " + exp.Message);
            }
        }



        private void DoLang()
        {
            try
            {
                // Created on first use and reused by later language commands.
                if (EllaVioGV.ep == null)
                    EllaVioGV.ep = new IFCoutCommon.EntryPoint();
                EllaVioGV.ep.SetLanguage();
            }
            catch (System.Exception exp)
            {
                GeneralUtils.DisplayMessage("Error IFCout : 120" + exp.Message);
            }
        }

        [CommandMethod("_.MDCIFCLanguage")]
        public async void MDCIFCLanguageAsync()
        {
            // No try here, because IsTerain and DoLang catch their own errors.
            bool rv = await IsTerain();
            if (rv)
                DoLang();
        }


        [CommandMethod("_.EllaVioASHelp")]
        public void EllaVioASHelp()
        {
            HelpOnTheWeb();
        }

        private static void HelpOnTheWeb()
        {
            try
            {               
                // UseShellExecute lets the operating system open the address with its default
                // handler.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                {
                    FileName = "https://www.product-help.example/ifcoutashelp",
                    UseShellExecute = true
                });
            }
            catch (System.Exception exp)
            {
                GeneralUtils.DisplayMessage("Error IFCout-Cloud : 123" + exp.Message);
            }
        }

        [CommandMethod("_.EllaVioASView")]
        public async void EllaVioASViewAsync()
        {
            if (await IsTerain())
            {
                try
                {
                    EllaVioPlugin.LoadViewPalette();
                }
                catch (System.Exception exp)
                {
                    GeneralUtils.DisplayMessage("Error IFCout : 150" + exp.Message);
                }
            }
            // Counted whether or not the check passed.
            EllaVioGV.bRevmo8CommandIssued++;
        }
    }
}
