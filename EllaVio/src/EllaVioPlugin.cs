/*
 * Loads the native DBX module that sits beside this assembly when AutoCAD initializes the
 * extension, then hooks ribbon and document events. When the ribbon palette set is created, its
 * WorkspaceLoaded and PaletteActivated events are wired so LoadRibbon builds the custom tab each
 * time they fire. The view palette set is built once by LoadViewPalette and kept in a static
 * field; later calls toggle it, and closing the last document hides it. On unload, if
 * EllaVioGV.bRevmo8CommandIssued shows that any command ran, PingSystem passes that count, the
 * stored email and the AutoCAD version to TerrainView.Pingal.
 */
using System;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using EllaVio;
using EllaVio.Views;
using Autodesk.AutoCAD.Ribbon;
using PnPDataLinks;
using PNP = Autodesk.AutoCAD.ApplicationServices.Core.Application;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("EllaVio.Tests")]

namespace EllaVio
{
   public class EllaVioPlugin : IExtensionApplication
   {
      /// <summary>
      /// Holds the LevelGridView hosted in the palette; it stays null until the first
      /// LoadViewPalette call builds the palette set.
      /// </summary>
      public static object _FrameView = null;
      /// <summary>
      /// The single palette set shared by LoadViewPalette and HidePalettes; it is null until the
      /// first LoadViewPalette call.
      /// </summary>
      static PaletteSet _ps = null;

      /// <summary>
      /// Static guard so a second Initialize skips the file check and load; it is set true both
      /// when this code loads the module and when the module was already loaded.
      /// </summary>
      static private bool _bDBXLoaded = false;
      void IExtensionApplication.Initialize()
      {
         try
         {
            if (_bDBXLoaded == false)
            {
               // Get the path to the dll file, it is the folder the app runs from

               string AppLocation = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
               string FullDLLPath = "";
               string dbxdllname = "";
               {
                  // Built by plain concatenation with a backslash, so the module must be in the
                  // same folder as this assembly.
                  FullDLLPath = AppLocation + "\\EllaVioDBX.dll";
                  dbxdllname = "EllaVioDBX.dll";

                  bool bExtIfcoutDBXLo = false;

                  if (System.IO.File.Exists(FullDLLPath))
                  {
                     bExtIfcoutDBXLo = true;

                  }

                  // A missing file shows a message and returns before the event handlers below are
                  // registered, so no ribbon tab or document hook is set up for the session.
                  if (bExtIfcoutDBXLo == false)
                  {
                     EllaVio.HelperClasses.GeneralUtils.DisplayMessage("File " + FullDLLPath + " doesn't exist, you may need to uninstall then reinstall IFCout");
                     return;
                  }


                  // The loaded check uses the bare file name while LoadModule takes the full path
                  // built above.
                  if (Autodesk.AutoCAD.Runtime.SystemObjects.DynamicLinker.IsModuleLoaded(dbxdllname) == false)
                  {
                     Autodesk.AutoCAD.Runtime.SystemObjects.DynamicLinker.LoadModule(FullDLLPath, true, true);
                     _bDBXLoaded = true;
                  }
                  else
                  {


                     _bDBXLoaded = true;
                  }
               }
            }
            // Emptied before the events are attached, so initialization starts with no entries in
            // DocumentsActivated.
            HelperClasses.EllaVioGV.DocumentsActivated.Clear();
            var docMgr = PNP.DocumentManager;
            // The ribbon control may not exist yet at load time, so building the tab waits for the
            // ribbon palette set's creation.
            RibbonServices.RibbonPaletteSetCreated += new EventHandler(RibbonServices_RibbonPaletteSetCreated);
            docMgr.DocumentToBeDestroyed += new DocumentCollectionEventHandler(callback_DocumentTobeDestroyed);
         }
         catch (System.Exception ex)
         {

         }
      }
      /// <summary>
      /// The sender is cast with as; both handlers are added on this palette set each time the
      /// creation event fires.
      /// </summary>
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
      private static void HidePalettes()
      {
         // The document that raised the event still counts here, so Count is 1 only when the last
         // open document is closing; with two documents open, closing one leaves the palette
         // visible.
         if (PNP.DocumentManager.Count == 1 && _ps != null)
         {
            _ps.Visible = false;
         }
      }
      public static void callback_DocumentTobeDestroyed(object sender, DocumentCollectionEventArgs e)
      {
         HidePalettes();
      }
      /// <summary>
      /// Any failure while reading ACADVER or in Pingal is swallowed, so it cannot block AutoCAD's
      /// shutdown.
      /// </summary>
      private void PingSystem()
      {
         try
         {
            string sARCHitectureVersion = (string)PNP.GetSystemVariable("ACADVER");
            TorviRo.XDATAo1.TerrainView td = new TorviRo.XDATAo1.TerrainView("", "", "IFCout");
            td.Pingal(HelperClasses.EllaVioGV.bRevmo8CommandIssued, HelperClasses.EllaVioGV.Email, sARCHitectureVersion, "IFCout");
         }
         catch
         {
         }
      }
      void IExtensionApplication.Terminate()
      {

         try
         {
            // Skipped when no command bumped the counter during the session.
            if (HelperClasses.EllaVioGV.bRevmo8CommandIssued > 0)
            {
               PingSystem();
            }
         }
         catch
         {

         }
      }
      /// <summary>
      /// Does nothing when either the ribbon palette set or its control is missing; otherwise a new
      /// Ribbon object builds the tab and only then is the loaded flag set.
      /// </summary>
      public static void LoadRibbon()
      {
         if (RibbonServices.RibbonPaletteSet != null)
         {
            Autodesk.Windows.RibbonControl ribbon = RibbonServices.RibbonPaletteSet.RibbonControl;
            if (ribbon != null)
            {
               Ribbon rb = new Ribbon();
               rb.CreateLINKo7RibbonTab(ribbon);
               HelperClasses.EllaVioGV.LINKo7RibbonIsLoaded = true;
            }
         }

      }
      private static void ps_Load(object sender, PalettePersistEventArgs e) { }
      private static void ps_Save(object sender, PalettePersistEventArgs e) { }
      /// <summary>
      /// The first call builds the palette set and shows it; each later call only flips Visible, so
      /// the command acts as a show/hide toggle.
      /// </summary>
      public static void LoadViewPalette()
      {
         try
         {
            if (_ps != null)
            {
               PaletteSet ps = _ps as PaletteSet;
               ps.Visible = !ps.Visible;
               return;
            }

            // We create a new palette set, establish various property
            // defaults as well as make it become persistent
            _ps = new PaletteSet("[IFCout]ViewPlant", new Guid("{8D2B33C9-BFFE-4BA1-B62A-B80476788E34}"));
            _ps.Size = new System.Drawing.Size(400, 600);
            // Docking is limited to the left and right edges of the window.
            _ps.DockEnabled = DockSides.Left | DockSides.Right;
            _ps.Load += new PalettePersistEventHandler(ps_Load);
            _ps.Save += new PalettePersistEventHandler(ps_Save);

            // One LevelGridView instance is created and added as the palette's only tab.
            _FrameView = new LevelGridView();
            // We load our tab with its embedded control
            _ps.AddVisual("View", _FrameView);

            _ps.Visible = true;
         }
         catch (System.Exception e)
         {
            // If construction fails after _ps is assigned, _ps stays set, so the next call toggles
            // that set instead of building a new one.
            HelperClasses.GeneralUtils.DisplayMessage("Error IFCout : 163" + e.Message);
            return;
         }
      }
   }
}
