/*
 * Registers AutoCAD commands that each first await the license check in IsTerain and, only when it
 * returns true, open one of the plugin's dialogs or palettes. The check keeps its TerrainView
 * instance in the dlg field and writes into shared static state on EllaVioGV, notably isquazi,
 * which decides whether batch and manual export are refused and is passed into the export dialogs.
 * Before the export dialogs open, SetExportProp loads the saved registry options into EllaVioGV,
 * and a units step (IsUnitsSet or SetUnits) must also succeed. The dialog commands increment
 * EllaVioGV.bRevmo8CommandIssued and report exceptions with a numbered error message.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EllaVio.Views;
using EllaVio.HelperClasses;
using EllaVio.Models;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.Windows;

using System.Diagnostics;

namespace EllaVio
{
    public class MyCommands
    {
        // =================================================
        // License validation
        private async Task<bool> IsTerain()
        {
            // Returns true when the license is accepted, by one of two paths. If the current dlg
            // already reports IsTerraineXAsync true, the ribbon text box and isquazi are
            // refreshed. Otherwise a fresh TerrainView replaces dlg and is shown modally, and only
            // a true dialog result counts as licensed. That second path is skipped when IsQuazi is
            // set: RetX's text is shown and false returned. Any exception also yields false, so
            // every caller just returns without running its command.
            try
            {
                GeneralUtils.SetAcadType();
                if (await dlg.IsTerraineXAsync())
                {
                    ((RibbonItem)EllaVioGV.textbox).Text = (TorviRo.XDATAo1.TerrainView.CurrentVersion("IFCout"));
                    EllaVioGV.isquazi = (dlg.IsQuazi());
                    // bMessgeDisplayed is static, so this confirmation line is written at most
                    // once for all MyCommands instances, not once per command.
                    if (EllaVioGV.isquazi && !bMessgeDisplayed)
                    {
                        Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\nIFCout license verified: Valid Autodesk App Store License");
                        bMessgeDisplayed = true;
                    }
                    return true;
                }
                else
                {
                    // When the existing dialog is not valid but IsQuazi is set, its RetX text is
                    // shown and no interactive dialog is opened.
                    if (dlg.IsQuazi())
                    {
                        GeneralUtils.DisplayMessage (dlg.RetX());
                        return false;
                    }
                        
                }
                // The new instance stays in dlg, so it is the one the next command's
                // IsTerraineXAsync call queries.
                dlg = new TorviRo.XDATAo1.TerrainView(_ArcId, UserId, "IFCout");
                var result = dlg.ShowDialog();
                // ShowDialog returns bool?, so both false and null fall to the else branch and
                // deny the command.
                if (result == true)
                {
                    EllaVioGV.Email = dlg.Barried();
                    EllaVioGV.isquazi = false;
                    EllaVioGV.LicMessage = dlg.LicMessage();
                    Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                    // isquazi is read from the dialog again after its values are copied; it
                    // decides both the console message and the "-A" prefix on the ribbon label.
                    EllaVioGV.isquazi = (dlg.IsQuazi());
                    if (EllaVioGV.isquazi)
                    {
                        doc.Editor.WriteMessage("\nIFCout license verified: Valid Autodesk App Store License");
                    }
                    else
                    {
                        doc.Editor.WriteMessage("\nIFCout license verified: Valid VELRENIA License " + dlg.Barried () + " " +  EllaVioGV.LicMessage);
                    }
                    ((RibbonItem)EllaVioGV.textbox).Text = (EllaVioGV.isquazi ? "-A":"") + " " + EllaVioGV.LicMessage;
                    return true;

                }
                else
                {
                    return false;
                }
            }
            catch
            {
                // Exceptions from the dialog or the editor are swallowed and treated as an
                // unlicensed result.
                return false;
            }
        }
        private static bool bMessgeDisplayed = false;
        private static string _ArcId = "YOUR_APP_STORE_ID";
        /// <summary>
        /// Read once in the static initializer from the ONLINEUSERID system variable; the as-cast
        /// gives null if the variable does not hold a string.
        /// </summary>
        static string UserId = Application.GetSystemVariable("ONLINEUSERID") as string;
        /// <summary>
        /// Each MyCommands instance builds its own dialog at construction; IsTerain queries it
        /// first and may replace it.
        /// </summary>
        TorviRo.XDATAo1.TerrainView dlg = new TorviRo.XDATAo1.TerrainView(_ArcId, UserId, "IFCout");
        // ==============
        private bool IsUnitsSet()
        {
            // Passes SetUnits' result through unchanged; DoExport and DoExportAll show their
            // dialogs only when it is true.
            bool _bRet = GeneralUtils.SetUnits();
            return _bRet;
        }
        //===============================================================================================================================================================================
        // Exports IFCout View Dialog
        [CommandMethod("_.EllaVioView")]
        public async void EllaVioViewAsync()
        {
            try
            {
                // The palette loads only after the license check passes, and the command counter
                // is bumped before loading.
                if (await IsTerain() == false) return;
                EllaVioGV.bRevmo8CommandIssued++;
                EllaVioPlugin.LoadViewPalette();
            }
            catch (System.Exception ex)
            {
                // Each command has its own numeric code in the message (151 here), so the failing
                // command can be told apart from the text alone.
                GeneralUtils.DisplayMessage("Error IFCout : 151" + ex.Message);
            }
        }
        
        // ==============
        private bool SetExportProp()
        {
            // Loads the export options saved in the registry into static fields on EllaVioGV and
            // EllaVioCurrentGlobalVars, and returns true once it completes. For most flags a
            // stored "YES" turns the flag on and any other stored value turns it off. A missing
            // value leaves most flags as they were, except where a block below sets a default.
            string strModeValue = "";
            // after versio 18.0.4
            if (GeneralUtils.ReadFromRegistry("Settings", "ExportLayer", ref strModeValue))
            {
                // ExportLayer is only ever set to true here; any other stored value leaves its
                // previous state.
                if (strModeValue.Equals("YES"))
                {
                    EllaVioGV.ExportLayer = true;
                }
            }
            //============================================================================================
            EllaVioCurrentGlobalVars.IsMixedUnits = false;
            strModeValue = "";
            // after versio 18.0.4
            {
                // IsMixedUnits was cleared just above, so unlike ExportLayer it ends false
                // whenever the value is missing or not "YES".
                if (GeneralUtils.ReadFromRegistry("Settings", "IsMixedUnits", ref strModeValue))
                {
                    if (strModeValue.Equals("YES"))
                    {
                        EllaVioCurrentGlobalVars.IsMixedUnits = true;
                    }
                }
            }
            //============================================================================================
            string strUnits = "";
            
            // ImportingProgram becomes 0 for a stored "YES" or a missing value, and 1 for any
            // other stored value.
            if (GeneralUtils.ReadFromRegistry("Settings", "ExportToRevit", ref strUnits))
            {
                try
                {
                    Int32.TryParse(strUnits, out int iUnit);
                    if (strUnits.Equals("YES"))
                    {
                        EllaVioGV.ImportingProgram = 0;
                    }
                    else
                        EllaVioGV.ImportingProgram = 1;
                }
                catch
                {
                    EllaVioGV.ImportingProgram = 1;
                }
            }
            else
                EllaVioGV.ImportingProgram = 0;

            // =============
            // 1.23.0
            // 1.24.4
            strModeValue = "";
            // A stored "-1" gives -1 and "0" gives 0. Any other integer n becomes (n - 1) * 10, so
            // "3" gives 20 and "1" gives 0. Non-numeric text leaves the field unchanged, and a
            // missing value gives -1.
            if (GeneralUtils.ReadFromRegistry("Settings", "HatchPatternOptions", ref strModeValue))
            {
                if(strModeValue.Equals("-1"))
                {
                    EllaVioGV._HatchPatternOptions = -1;
                }
                else if (strModeValue.Equals("0"))
                {
                    EllaVioGV._HatchPatternOptions = 0;
                }
                else
                {
                    if(Int32.TryParse(strModeValue, out int ivalue))
                        EllaVioGV._HatchPatternOptions = (ivalue - 1) * 10;
                }
            }
            else
                EllaVioGV._HatchPatternOptions = -1;

            // ===========
            // 1.23.0
            // Export with values only
            strModeValue = "";
            if (GeneralUtils.ReadFromRegistry("Settings", "ExportWithValueOnly", ref strModeValue))
            {
                if (strModeValue.Equals("YES"))
                {
                    EllaVioGV._bExportWithValueOnly = true;
                }
                else
                    EllaVioGV._bExportWithValueOnly = false;
            }
            // 1.65.0
            strModeValue = "";
            if (GeneralUtils.ReadFromRegistry("Settings", "ShowColor", ref strModeValue))
            {
                if (strModeValue.Equals("YES"))
                {
                    EllaVioGV.m_bShowColor = true;
                }
                else
                    EllaVioGV.m_bShowColor = false;
            }
            // 1.69.0
            strModeValue = "";
            if (GeneralUtils.ReadFromRegistry("Settings", "ExportNestedEntities", ref strModeValue))
            {
                if (strModeValue.Equals("YES"))
                {
                    EllaVioGV.ExportNestedEntities = true;
                }
                else
                    EllaVioGV.ExportNestedEntities = false;
            }
            // =============
            strModeValue = "";
            // rev 1.24.7 only for AutoCAD 2020 and lower 
            if (EllaVioGV.GetAcadVersionType() == AcadVersionType._2019)
            {
                // On the 2019 version type, PropertiesMode picks the property source. "0" gives
                // Component; "1" gives Standard, loaded from a saved properties file; any other
                // value gives Tabbed, loaded from a customized groups file. A missing value gives
                // Component.
                if (GeneralUtils.ReadFromRegistry("Settings", "PropertiesMode", ref strModeValue))
                {
                    if (strModeValue.Equals("0"))
                    {
                        EllaVioGV._ExportedPropertyMode = ExportedPropertyMode.Component;
                    }
                    else if (strModeValue.Equals("1"))
                    {
                        EllaVioGV._ExportedPropertyMode = ExportedPropertyMode.Standard;
                        string strStandardFilePath = "";
                        if (GeneralUtils.ReadFromRegistry("Settings", "StandardPropFilePath", ref strStandardFilePath))
                        {
                            GeneralUtils.SetSavedStandardProperties(strStandardFilePath, ref EllaVioGV._CustomizedPropsFile);

                            // PropertyList is refilled by flattening every PropData of every
                            // CustomizedProps group, in file order.
                            EllaVioGV.PropertyList.Clear();
                            foreach (CustomizedProps x in EllaVioGV._CustomizedPropsFile._CustomizedProps)
                            {
                                foreach (PropData y in x._PropData)
                                {
                                    EllaVioGV.PropertyList.Add(y);
                                }
                            }
                        }
                        // If the file path was not found, PropertyList keeps its earlier entries,
                        // so this fallback to Component applies only when that list is empty.
                        if (EllaVioGV.PropertyList.Count == 0)
                        {
                            EllaVioGV._ExportedPropertyMode = ExportedPropertyMode.Component;
                        }
                    }
                    else
                    {
                        EllaVioGV._ExportedPropertyMode = ExportedPropertyMode.Tabbed;
                        string strCustomizedFile = "";
                        if (GeneralUtils.ReadFromRegistry("Settings", "CustomizedPropFilePath", ref strCustomizedFile))
                        {
                            // The list is replaced only when SetGroups succeeds and yields at
                            // least one group; otherwise earlier entries remain and decide the
                            // fallback below.
                            if(GeneralUtils.SetGroups(strCustomizedFile, false, ref EllaVioGV._CustomizedPropsFile))
                            {
                                if(EllaVioGV._CustomizedPropsFile._CustomizedProps.Count > 0)
                                {
                                EllaVioGV.PropertyList.Clear();
                                foreach (CustomizedProps x in EllaVioGV._CustomizedPropsFile._CustomizedProps)
                                {
                                    foreach (PropData y in x._PropData)
                                    {
                                        EllaVioGV.PropertyList.Add(y);
                                    }
                                }
                                }
                            }
                        }
                        if (EllaVioGV.PropertyList.Count == 0)
                        {
                            EllaVioGV._ExportedPropertyMode = ExportedPropertyMode.Component;
                        }
                    }
                }
                else
                {
                    EllaVioGV._ExportedPropertyMode = ExportedPropertyMode.Component;
                }
            }
            else
            {
                // On other version types PropertiesMode is not read. Instead every property from
                // ListAcadProps is included unless its AcadProp registry value exists and is not
                // "1". A property with no stored choice is therefore exported by default.
                EllaVioGV.PropertyList.Clear();
                List<EllaVio.HelperClasses.Topic> PropList = new List<EllaVio.HelperClasses.Topic>();
                GeneralUtils.ListAcadProps(ref PropList);
                foreach (var x in PropList)
                {
                    string strKey = x.Name;
                    strModeValue = "";
                    if (GeneralUtils.ReadFromRegistry("AcadProp", strKey, ref strModeValue))
                    {
                        if (strModeValue.Equals("1"))
                        {
                            // ModifiedProperty starts equal to the property name and carries the
                            // Topic's XdataList.
                            PropData aa = new PropData();
                            aa.Property = strKey;
                            aa.ModifiedProperty = strKey;
                            aa.XdataList = x.XdataList;
                            EllaVioGV.PropertyList.Add(aa);
                        }
                    }
                    else
                    {
                        PropData aa = new PropData();
                        aa.Property = strKey;
                        aa.ModifiedProperty = strKey;
                        aa.XdataList = x.XdataList;
                        EllaVioGV.PropertyList.Add(aa);
                    }
                }
            }
            // =========
            // Bounding Box
            strModeValue = "";
            if (GeneralUtils.ReadFromRegistry("Settings", "OptimizeFileSize", ref strModeValue))
            {
                if (strModeValue.Equals("YES"))
                {
                    EllaVioGV.bReduceFileSize = true;
                }
                else
                    EllaVioGV.bReduceFileSize = false;
            }
            // ==========
            // Explode Blocks
            strModeValue = "";
            if (GeneralUtils.ReadFromRegistry("Settings", "ExportNestedEntities", ref strModeValue))
            {
                if (strModeValue.Equals("YES"))
                {
                    EllaVioGV.ExportNestedEntities = true;
                }
                else
                    EllaVioGV.ExportNestedEntities = false;
            }
            // ==========
            // Includ Autocad Level
            strModeValue = "";
            // When stored, the "YES" rule applies. When the value is missing, it defaults to true
            // on every version type except 2019, where it is left unchanged.
            if (GeneralUtils.ReadFromRegistry("Settings", "IncludeAcadEntities", ref strModeValue))
            {
                if (strModeValue.Equals("YES"))
                {
                    EllaVioGV._bIncludeAcadEntities = true;
                }
                else
                    EllaVioGV._bIncludeAcadEntities = false;
            }
            else if(EllaVioGV.GetAcadVersionType() != AcadVersionType._2019)
            {
                EllaVioGV._bIncludeAcadEntities = true;
            }
            return true;
        }
        // ==============

        //===============================================================================================================================================================================
        // Export Units Dialog
        private void DoUnits()
        {
            // The units dialog opens without the SetUnits or SetExportProp steps that the export
            // commands require.
            EllaVioGV.bRevmo8CommandIssued++;
            var pg = new UnitsView();
            pg.ShowDialog();
        }
        [CommandMethod("_.EllaVioUnits")]
        public async void EllaVioUnitsAsync()
        {
            try
            {
                if (await IsTerain() == false) return;
                DoUnits ();
                return;
            }
            catch (System.Exception ex)
            {
                GeneralUtils.DisplayMessage("Error IFCout : 152" + ex.Message);
            }
        }
        // ==============
        //===============================================================================================================================================================================
        // Export Options Dialog
        private void DoExport (bool isquazi)
        {
            // && stops at the first false, so SetExportProp runs only after IsUnitsSet succeeds,
            // and the dialog opens only when both return true.
            EllaVioGV.bRevmo8CommandIssued++;
            if (IsUnitsSet() && SetExportProp())
            {
                var pg = new ExportOptionsView(isquazi);
                pg.ShowDialog();
            }
        }
        [CommandMethod("_.EllaVioExport")]
        public async void EllaVioExportAsync()
        {
            try
            {
                if (await IsTerain() == false) return;
                System.Diagnostics.Debug.WriteLine("VELRENIA IsTerrain" + EllaVioGV.isquazi.ToString());
                DoExport(EllaVioGV.isquazi);
                return;
            }
            catch (System.Exception ex)
            {
                GeneralUtils.DisplayMessage("Error IFCout : 153" + ex.Message);
            }
        }
        //===============================================================================================================================================================================
        // Rebatch Options Dialog
        private void DoExportAll(bool isquazi)
        {
            EllaVioGV.bRevmo8CommandIssued++;
            if (IsUnitsSet())
            {
                var pg = new ReportRunForFilesView(isquazi);
                pg.ShowDialog();
            }
        }
        [CommandMethod("_.EllaVioExportAll")]
        public async void EllaVioExportAllAsync()
        {
            try
            {
                if (await IsTerain() == false) return;
                // Batch export is refused with a message while EllaVioGV.isquazi is true.
                if (EllaVioGV.isquazi)
                {
                    GeneralUtils.DisplayMessage("This command is not available in a FREE TRIAL. To purchase fully functional version, go to https://www.vendor.example/ifcout-buy/\"");
                    return;
                }
                // isquazi is always false here because the true case returned above. Settings load
                // first, and DoExportAll still requires IsUnitsSet before showing the batch
                // dialog.
                if (SetExportProp())
                {
                    DoExportAll(EllaVioGV.isquazi);
                }
            }
            catch (System.Exception ex)
            {
                GeneralUtils.DisplayMessage("Error IFCout : 154" + ex.Message);
            }
        }
        //===============================================================================================================================================================================
        // Settings Dialog
        private void DoSettings ()
        {
            EllaVioGV.bRevmo8CommandIssued++;
            var pg = new SettingsView();
            pg.ShowDialog();
        }
        [CommandMethod("_.EllaVioSettings")]
        public async void EllaVioSettingsAsync()
        {
            try
            {
                if (await IsTerain() == false) return;
                DoSettings();
                return;
            }
            catch (System.Exception ex)
            {
                GeneralUtils.DisplayMessage("Error IFCout : 155 " + ex.Message);
            }
        }
        // ==============
        //===============================================================================================================================================================================
        // Manual Options Dialog
        private void DoManual(bool isquazii)
        {
            // Manual export calls SetUnits directly and returns without any dialog when it reports
            // false.
            try
            {
                EllaVioGV.bRevmo8CommandIssued++;
                if (!GeneralUtils.SetUnits())
                {
                    return;
                }
                var pg = new ManualExportView(isquazii);
                pg.ShowDialog();
            }
            catch (System.Exception ex)
            {
                GeneralUtils.DisplayMessage("Error IFCout : 156" + ex.Message);
            }
        }

        [CommandMethod("_.MDCIFCManualExport")]
        public async void MDCIFCManualExportAsync()
        {
            try
            {
                if (await IsTerain() == false) return;
                // Same refusal as batch export while EllaVioGV.isquazi is true.
                if (EllaVioGV.isquazi)
                {
                    GeneralUtils.DisplayMessage("This command is not available in a FREE TRIAL. To purchase fully functional version, go to https://www.vendor.example/ifcout-buy/");
                    return;
                }
                if (SetExportProp())
                {
                    // As with batch export, isquazi is false by this point, so the manual dialog
                    // always receives false.
                    DoManual(EllaVioGV.isquazi);
                }
            }
            catch (System.Exception ex)
            {
                GeneralUtils.DisplayMessage("Error IFCout : 157" + ex.Message);
            }
        }
        //===============================================================================================================================================================================
        // Language Dialog
        private void DoLang()
        {
            // Language selection is refused when either of these two EllaVioGV flags is set, even
            // though the license check passed; a refused call is not counted.
            if (EllaVioGV.bVELRENIAFree ||
                EllaVioGV.bAdeskAppVersion)
            {
                GeneralUtils.DisplayMessage("This command is not available in a FREE TRIAL");
                return;
            }
            EllaVioGV.bRevmo8CommandIssued++;
            try
            {
                // The EntryPoint is created on first use and kept in EllaVioGV.ep, so later
                // language changes reuse the same instance.
                if (EllaVioGV.ep == null)
                {
                    EllaVioGV.ep = new IFCoutCommon.EntryPoint();
                }
                EllaVioGV.ep.SetLanguage();
            }
            catch (System.Exception ex)
            {
                GeneralUtils.DisplayMessage("Error IFCout : 158" + ex.Message);
            }
        }
        [CommandMethod("_.MDCIFCLanguage")]
        public async void MDCIFCLanguageAsync()
        {
            try
            {
                if (await IsTerain() == false) return;
                DoLang();
            }
            catch (System.Exception ex)
            {
                GeneralUtils.DisplayMessage("Error IFCout : 159" + ex.Message);
            }
        }
        // ======================================
        [CommandMethod("_.MDCIFCRIBBON")]
        public void MDCIFCRibbon()
        {
            // Ribbon loading has no license check, so it works even when the license is not valid.
            try
            {
                EllaVioPlugin.LoadRibbon();
            }
            catch (System.Exception ex)
            {
                GeneralUtils.DisplayMessage("Error IFCout : 160" + ex.Message);
            }
        }
        //===============================================================================================================================================================================
        // Help Dialog
        [CommandMethod("_.EllaVioHelp")]
        public void EllaVioHelp()
        {
            // Help also runs without the license check.
            HelpOnTheWeb();
        }

        // Help
        private static void HelpOnTheWeb()
        {
            try
            {
                // UseShellExecute = true lets the operating system open the address with its
                // default handler rather than trying to start it as an executable.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.vendor.example/ifcouthelpplant") { UseShellExecute = true });
            }
            catch (System.Exception ex)
            {
                GeneralUtils.DisplayMessage("Error IFCout : 162" + ex.Message);
            }
        }
    }
}
