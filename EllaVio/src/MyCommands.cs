/*
 * Defines the AutoCAD commands for the view palette, units, export, batch export, settings, manual
 * export, language, ribbon and help. Most commands first await IsTerain, which checks the license
 * through a TerrainView instance and, if that check fails, may show its dialog, storing email, the
 * isquazi flag and license text in EllaVioGV. A command that passes bumps
 * EllaVioGV.bRevmo8CommandIssued, which EllaVioPlugin reads on unload, and opens a modal view.
 * Export paths also run the units check and SetExportProp, which copies registry settings into the
 * EllaVioGV globals those views read.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using PNP = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.AutoCAD.Windows;
using EllaVio.Views;
using System.Runtime.InteropServices;
using EllaVio.HelperClasses;

namespace EllaVio
{
   public class MyCommands
   {
      /// <summary>
      /// Static, so the verified-license line is written to the command line at most once per
      /// session, whichever instance runs the check.
      /// </summary>
      private static bool bMessgeDisplayed = false;
      private static string _ArcId = "YOUR_APP_STORE_ID";
      /// <summary>
      /// Read once when the class is first used; the as cast yields null if the system variable is
      /// not a string.
      /// </summary>
      private static string UserId = PNP.GetSystemVariable("ONLINEUSERID") as string;

      /// <summary>
      /// Replaced inside IsTerain just before the dialog is shown, so each dialog starts from a new
      /// TerrainView that later calls then reuse.
      /// </summary>
      private TorviRo.XDATAo1.TerrainView dlg = new TorviRo.XDATAo1.TerrainView(_ArcId, UserId, "IFCout");

      /// <summary>
      /// Returns true in two ways: the async check on dlg passes, or it fails and the user confirms
      /// the dialog. If the check fails but dlg.IsQuazi() is true, the RetX text is shown and false
      /// is returned with no dialog. Any exception also gives false.
      /// </summary>
      private async Task<bool> IsTerain()
      {
         try
         {
            GeneralUtils.SetAcadType();

            if (await dlg.IsTerraineXAsync())
            {
               // The check path writes the version text to the shared textbox, while the dialog
               // path below writes the isquazi marker and license message there instead.
               EllaVioGV.textbox.Text = TorviRo.XDATAo1.TerrainView.CurrentVersion("IFCout");
               EllaVioGV.isquazi = dlg.IsQuazi();
               if (EllaVioGV.isquazi == true && bMessgeDisplayed == false)
               {
                  PNP.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\nIFCout license verified: Valid Autodesk App Store License");
                  bMessgeDisplayed = true;
               }
               return true;
            }
            if (dlg.IsQuazi() == true)
            {
               GeneralUtils.DisplayMessage(dlg.RetX());
               return false;
            }

            // A new TerrainView is made for the dialog; it stays in dlg, so later checks in this
            // instance use it.
            dlg = new TorviRo.XDATAo1.TerrainView(_ArcId, UserId, "IFCout");
            bool? isTerrain = dlg.ShowDialog();
            if (isTerrain == true)
            {
               EllaVioGV.Email = dlg.Barried();
               EllaVioGV.isquazi = false;
               EllaVioGV.LicMessage = dlg.LicMessage();
               var doc = PNP.DocumentManager.MdiActiveDocument;

               EllaVioGV.isquazi = dlg.IsQuazi();
               if (EllaVioGV.isquazi == true)
               {
                  doc.Editor.WriteMessage("\nIFCout license verified: Valid Autodesk App Store License");
               }
               else
               {
                  doc.Editor.WriteMessage("\nIFCout license verified: Valid VELRENIA License " + dlg.Barried() + " " + EllaVioGV.LicMessage);
               }

               // Example: with isquazi true and LicMessage "X" the text is "-A X"; with false it
               // is " X", keeping the leading space.
               EllaVioGV.textbox.Text = ((EllaVioGV.isquazi) ? "-A" : "") + " " + EllaVioGV.LicMessage; ;
               return true;
            }
            return false;
         }
         catch
         {
            return false;
         }

      }
      private bool IsUnitsSet()
      {
         return GeneralUtils.SetUnits();
      }
      /// <summary>
      /// async void lets AutoCAD invoke the method as a command; there is no task for a caller to
      /// observe, so exceptions after the await are caught here and shown with code 151.
      /// </summary>
      [CommandMethod("_.EllaVioView")]
      public async void EllaVioViewAsync()
      {
         try
         {
            if (await IsTerain())
            {
               // The counter is bumped only after the license passes; Terminate reads it.
               EllaVioGV.bRevmo8CommandIssued += 1;
               EllaVioPlugin.LoadViewPalette();
            }
         }
         catch (System.Exception ex)
         {
            GeneralUtils.DisplayMessage("Error IFCout : 151" + ex.Message);
         }
      }
      /// <summary>
      /// Copies the saved registry settings into the EllaVioGV globals before an export. Keys that
      /// are missing leave most globals at their previous values. Always returns true.
      /// </summary>
      private bool SetExportProp()
      {
         string strVal = "";
         // A missing key keeps the current value.
         if (GeneralUtils.ReadFromRegistry("Settings", "ExportLayer", ref strVal) == true)
           EllaVioGV.ExportLayer = strVal.Equals("YES");

         // Reset to false first, so, unlike most settings here, a missing key or any value other
         // than "YES" clears it.
         EllaVioCurrentGlobalVars.IsMixedUnits = false;
         strVal = "";
         if (GeneralUtils.ReadFromRegistry("Settings", "IsMixedUnits", ref strVal) == true
           && strVal.Equals("YES"))
            EllaVioCurrentGlobalVars.IsMixedUnits = true;

         string strToRevit = "";
         // The read's result is not checked, so whatever strToRevit holds afterwards decides the
         // value.
         GeneralUtils.ReadFromRegistry("Settings", "ExportToRevit", ref strToRevit);
         // "YES" tells the explode module the file is for Revit (0); anything else is 1.
         EllaVioGV.ImportingProgram = strToRevit.Equals("YES") ? 0 : 1;

         strVal = "";
         // "-1" and "0" are stored as they are; another integer n becomes (n-1)*10, so "3" gives
         // 20 and "1" gives 0; non-numeric text keeps the previous value, and a missing key gives
         // -1.
         if (GeneralUtils.ReadFromRegistry("Settings", "HatchPatternOptions", ref strVal) == true)
         {
            if (strVal.Equals("-1"))
               EllaVioGV._HatchPatternOptions = -1;
            else if (strVal.Equals("0"))
               EllaVioGV._HatchPatternOptions = 0;
            else
            {
               int val;
               if (Int32.TryParse(strVal, out val) == true)
               {
                  EllaVioGV._HatchPatternOptions = (val - 1) * 10;
               }
            }
         }
         else
         {
            EllaVioGV._HatchPatternOptions = -1;
         }

         strVal = "";
         // This flag and the two that follow keep their previous values when their keys are
         // missing.
         if (GeneralUtils.ReadFromRegistry("Settings", "ExportWithValueOnly", ref strVal) == true)
         {
            if (strVal.Equals("YES"))
            {
               EllaVioGV._bExportWithValueOnly = true;
            }
            else
            {
               EllaVioGV._bExportWithValueOnly = false;
            }
         }

         strVal = "";
         if (GeneralUtils.ReadFromRegistry("Settings", "ShowColor", ref strVal) == true)
         {
            if (strVal.Equals("YES"))
            {
               EllaVioGV.m_bShowColor = true;
            }
            else
            {
               EllaVioGV.m_bShowColor = false;
            }
         }

         strVal = "";
         if (GeneralUtils.ReadFromRegistry("Settings", "ExportNestedEntities", ref strVal) == true)
         {
            if (strVal.Equals("YES"))
            {
               EllaVioGV.ExportNestedEntities = true;
            }
            else
            {
               EllaVioGV.ExportNestedEntities = false;
            }
         }


         // On PLANT, PropertiesMode picks the list: "0" is Component, "1" is Standard,
         // anything else is Tabbed. A missing key is Component.
         if (EllaVioGV.GetAcadVersionType() == AcadVersionType.PLANT)
         {
            strVal = "";
            if (GeneralUtils.ReadFromRegistry("Settings", "PropertiesMode", ref strVal) == true)
            {
               if (strVal.Equals("0"))
               {
                  EllaVioGV._ExportedPropertyMode = ExportedPropertyMode.Component;
               }
               else if (strVal.Equals("1"))
               {
                  EllaVioGV._ExportedPropertyMode = ExportedPropertyMode.Standard;

                  strVal = "";
                  // Standard mode loads the saved file into _CustomizedPropsFile and flattens
                  // every PropData of every group into PropertyList.
                  if (GeneralUtils.ReadFromRegistry("Settings", "StandardPropFilePath", ref strVal) == true)
                  {
                     GeneralUtils.SetSavedStandardProperties(strVal, ref EllaVioGV._CustomizedPropsFile);
                     // The list is cleared only when the path key is read, so otherwise the Count
                     // test below sees whatever the list already held.
                     EllaVioGV.PropertyList.Clear();
                     foreach (EllaVio.Models.CustomizedProps props in EllaVioGV._CustomizedPropsFile._CustomizedProps)
                     {
                        foreach (EllaVio.Models.PropData propData in props._PropData)
                        {
                           EllaVioGV.PropertyList.Add(propData);
                        }
                     }
                  }
                  // An empty list falls back to Component mode, so Standard mode is kept only with
                  // at least one property.
                  if (EllaVioGV.PropertyList.Count == 0)
                     EllaVioGV._ExportedPropertyMode = ExportedPropertyMode.Component;
               }
               else
               {
                  EllaVioGV._ExportedPropertyMode = ExportedPropertyMode.Tabbed;

                  strVal = "";
                  if (GeneralUtils.ReadFromRegistry("Settings", "CustomizedPropFilePath", ref strVal) == true)
                  {
                     // Tabbed mode needs SetGroups to succeed with at least one group before
                     // SetAllProps supplies the property strings.
                     if (GeneralUtils.SetGroups(strVal, false, ref EllaVioGV._CustomizedPropsFile) == true
                        && EllaVioGV._CustomizedPropsFile._CustomizedProps.Count > 0)
                     {
                        EllaVioGV.PropertyList.Clear();
                        List<string> allProps = new List<string>();
                        GeneralUtils.SetAllProps(ref allProps);
                        foreach (string prop in allProps)
                        {
                           // Each string is split on '=': "Size=Diameter" gives Property "Size"
                           // and ModifiedProperty "Diameter"; a string with no '=' or with more
                           // than one is skipped.
                           string[] arr = prop.Split('=');
                           if (arr.Length == 2)
                           {
                              EllaVio.Models.PropData propData = new EllaVio.Models.PropData();
                              propData.Property = arr[0];
                              propData.ModifiedProperty = arr[1];
                              EllaVioGV.PropertyList.Add(propData);
                           }
                        }
                     }
                  }
                  // Same fallback as Standard mode: Tabbed is kept only when at least one property
                  // was added.
                  if (EllaVioGV.PropertyList.Count == 0)
                     EllaVioGV._ExportedPropertyMode = ExportedPropertyMode.Component;
               }
            }
            else
            {
               EllaVioGV._ExportedPropertyMode = ExportedPropertyMode.Component;
            }
         }
         else
         {
            // Outside PLANT every topic is included unless its AcadProp key exists with a
            // value other than "1". A missing key means included.
            EllaVioGV.PropertyList.Clear();
            // ListAcadProps fills the topic list; each kept topic carries its XdataList into the
            // PropData.
            List<Topic> atRoots = new List<Topic>();
            GeneralUtils.ListAcadProps(ref atRoots);
            foreach (Topic topic in atRoots)
            {
               string propName = topic.Name;
               strVal = "";
               if (GeneralUtils.ReadFromRegistry("AcadProp", propName, ref strVal) == true)
               {
                  if (strVal.Equals("1"))
                  {
                     EllaVio.Models.PropData propData = new EllaVio.Models.PropData();
                     propData.Property = propName;
                     propData.ModifiedProperty = propName;
                     propData.XdataList = topic.XdataList;
                     EllaVioGV.PropertyList.Add(propData);
                  }
               }
               else
               {
                  EllaVio.Models.PropData propData = new EllaVio.Models.PropData();
                  propData.Property = propName;
                  propData.ModifiedProperty = propName;
                  propData.XdataList = topic.XdataList;
                  EllaVioGV.PropertyList.Add(propData);
               }
            }
         }

         strVal = "";
         if (GeneralUtils.ReadFromRegistry("Settings", "ExportNestedEntities", ref strVal) == true)
         {
            if (strVal.Equals("YES"))
            {
               EllaVioGV.ExportNestedEntities = true;
            }
            else
            {
               EllaVioGV.ExportNestedEntities = false;
            }
         }

         strVal = "";
         // With the key missing, PLANT keeps the previous value and other types get true.
         if (GeneralUtils.ReadFromRegistry("Settings", "IncludeAcadEntities", ref strVal) == true)
         {
            if (strVal.Equals("YES"))
            {
               EllaVioGV._bIncludeAcadEntities = true;
            }
            else
            {
               EllaVioGV._bIncludeAcadEntities = false;
            }
         }
         else if (EllaVioGV.GetAcadVersionType() != AcadVersionType.PLANT)
            EllaVioGV._bIncludeAcadEntities = true;

         return true;
      }
      private void DoUnits()
      {
         EllaVioGV.bRevmo8CommandIssued += 1;
         UnitsView unitsView = new UnitsView();
         unitsView.ShowDialog();
      }
      [CommandMethod("_.EllaVioUnits")]
      public async void EllaVioUnitsAsync()
      {
         try
         {
            if (await IsTerain())
            {
               DoUnits();
            }
         }
         catch (System.Exception ex)
         {
            GeneralUtils.DisplayMessage("Error IFCout : 152" + ex.Message);
         }
      }
      /// <summary>
      /// The &amp;&amp; stops at a failed units check, so SetExportProp is not run and no window
      /// opens.
      /// </summary>
      private void DoExport(bool isquazi)
      {
         EllaVioGV.bRevmo8CommandIssued += 1;
         if (IsUnitsSet() && SetExportProp())
         {
            ExportOptionsView window = new ExportOptionsView(isquazi);
            window.ShowDialog();
         }
      }
      [CommandMethod("_.EllaVioExport")]
      public async void EllaVioExportAsync()
      {
         try
         {
            if (await IsTerain())
            {
               // Here isquazi only adds a notice; the export still goes ahead, with the flag
               // passed to the options view.
               if (EllaVioGV.isquazi == true)
               {
                  GeneralUtils.DisplayMessage("This trial version has the following limitations.  1- Maximum number of entities to export is 2000.  2- Both manual and batch export are disabled. To purchase fully functional version, go to https://www.vendor.example/ifcout-buy/");
               }
               DoExport(EllaVioGV.isquazi);
            }
         }
         catch (System.Exception ex)
         {
            GeneralUtils.DisplayMessage("Error IFCout : 153" + ex.Message);
         }
      }
      /// <summary>
      /// Unlike DoExport it does not call SetExportProp; its only caller runs that just before.
      /// </summary>
      private void DoExportAll(bool isquazi)
      {
         EllaVioGV.bRevmo8CommandIssued += 1;
         if (IsUnitsSet())
         {
            var window = new ReportRunForFilesView(isquazi);
            window.ShowDialog();
         }
      }
      [CommandMethod("_.EllaVioExportAll")]
      public async void EllaVioExportAllAsync()
      {
         try
         {
            if (await IsTerain())
            {
               // The command stops when isquazi is true, and SetExportProp does not change
               // isquazi, so DoExportAll always receives false on this path.
               if (EllaVioGV.isquazi == true)
               {
                  GeneralUtils.DisplayMessage("This command is not available in a FREE TRIAL. To purchase fully functional version, go to https://www.vendor.example/ifcout-buy/\"");
                  return;
               }
               if (SetExportProp() == true)
                  DoExportAll(EllaVioGV.isquazi);
            }
         }
         catch (System.Exception ex)
         {
            GeneralUtils.DisplayMessage("Error IFCout : 154" + ex.Message);
         }
      }
      private void DoSettings()
      {
         EllaVioGV.bRevmo8CommandIssued += 1;
         SettingsView window = new SettingsView();
         window.ShowDialog();
      }
      [CommandMethod("_.EllaVioSettings")]
      public async void EllaVioSettingsAsync()
      {
         try
         {
            if (await IsTerain())
            {
               DoSettings();
            }
         }
         catch (System.Exception ex)
         {
            GeneralUtils.DisplayMessage("Error IFCout : 155 " + ex.Message);
         }
      }
      /// <summary>
      /// Calls SetUnits directly, as IsUnitsSet does, and reports its own failures with code 156,
      /// so an error inside the view is not seen by the caller's catch.
      /// </summary>
      private void DoManual(bool isquazi)
      {
         EllaVioGV.bRevmo8CommandIssued += 1;
         try
         {
            if (!GeneralUtils.SetUnits())
               return;

            var window = new ManualExportView(isquazi);
            window.ShowDialog();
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
            if (await IsTerain())
            {
               // As with the batch export, the early return means DoManual always receives false
               // for isquazi.
               if (EllaVioGV.isquazi == true)
               {
                  GeneralUtils.DisplayMessage("This command is not available in a FREE TRIAL. To purchase fully functional version, go to https://www.vendor.example/ifcout-buy/");
                  return;
               }

               if (SetExportProp() == true)
                  DoManual(EllaVioGV.isquazi);
            }
         }
         catch (System.Exception ex)
         {
            GeneralUtils.DisplayMessage("Error IFCout : 157" + ex.Message);
         }
      }
      private void DoLang()
      {
         // Two EllaVioGV flags, not isquazi, decide whether the command is refused; the counter is
         // bumped only when neither is set.
         if (EllaVio.HelperClasses.EllaVioGV.bVELRENIAFree == true || EllaVio.HelperClasses.EllaVioGV.bAdeskAppVersion == true)
         {
            EllaVio.HelperClasses.GeneralUtils.DisplayMessage("This command is not available in a FREE TRIAL");
            return;
         }

         EllaVioGV.bRevmo8CommandIssued += 1;
         try
         {
            // Created on first use and kept in EllaVioGV.ep, so later language calls reuse the
            // same EntryPoint.
            if (EllaVioGV.ep == null)
               EllaVioGV.ep = new IFCoutCommon.EntryPoint();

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
            if (await IsTerain())
               DoLang();
         }
         catch (System.Exception ex)
         {
            GeneralUtils.DisplayMessage("Error IFCout : 159" + ex.Message);
         }
      }
      /// <summary>
      /// Skips the license check and lets the ribbon tab be built by command as well as by the
      /// ribbon events in EllaVioPlugin.
      /// </summary>
      [CommandMethod("_.MDCIFCRIBBON")]
      public void MDCIFCRibbon()
      {

         try
         {
            EllaVioPlugin.LoadRibbon();
         }
         catch (System.Exception ex)
         {
            GeneralUtils.DisplayMessage("Error IFCout : 160" + ex.Message);
         }
      }
      /// <summary>
      /// Help opens without a license check.
      /// </summary>
      [CommandMethod("_.EllaVioHelp")]
      public void EllaVioHelp()
      {
         HelpOnTheWeb();
      }
      private static void HelpOnTheWeb()
      {
         try
         {
            // Failures from Process.Start are shown with code 162 and not rethrown.
            System.Diagnostics.Process.Start("https://www.vendor.example/ifcouthelpplant");
         }
         catch (System.Exception ex)
         {
            GeneralUtils.DisplayMessage("Error IFCout : 162" + ex.Message);
         }
      }
   }
}
