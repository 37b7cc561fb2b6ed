/*
 * Runs an IFC export, or an object-gathering pass, on a BackgroundWorker behind a modal progress
 * window. The constructor takes the prepared breps, the output path and the isquazi flag. Once the
 * window has rendered, the worker starts, and its DoWork picks a pass by imode: 0 writes IFC, 1
 * gathers breps from ObjectIds. Progress reports update the bar and the label, and completion
 * closes the window. The Cancel button and both loops share the CancellationPending and _bDone
 * fields, and the public OK and iCount fields hold the outcome for whoever showed the window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using IFCout_AS.Models;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using IFCout_AS.HelperClasses;
using Autodesk.AutoCAD.Geometry;

namespace IFCout_AS
{
    public partial class ExportProcessorView : Window
    {
        /// <summary>
        /// Not set up for built-in cancellation; stopping goes through the CancellationPending
        /// field instead.
        /// </summary>
        private BackgroundWorker worker = null;
        /// <summary>
        /// 0 runs GenerateIFC and 1 runs ProgressAllObjectIds; the constructor sets 0.
        /// </summary>
        private int imode;
        private int _iCount;
        private String sproc = "";
        private String swifc = "";
        private String _filename = "";
        private string _name = "";
        /// <summary>
        /// Written by CancelButton_Click on the UI thread and checked once per item by the worker
        /// loops.
        /// </summary>
        private bool CancellationPending = false;
        /// <summary>
        /// Set only when a loop notices cancellation; after that, Cancel closes the window without
        /// asking again.
        /// </summary>
        private bool _bDone = false;
        private ObjectIdCollection _allids;
        private List<BrepSimpleClone> _AllBreps = null;
        private bool _isquazi;


        /// <summary>
        /// True only after GenerateIFC writes the file, or after ProgressAllObjectIds collects at
        /// least one brep; confirming Cancel sets it back to false.
        /// </summary>
        public bool OK = false;
        /// <summary>
        /// Entity count reported by the exporter after a successful write.
        /// </summary>
        public int iCount;
        public ExportProcessorView(List<BrepSimpleClone> breps, String _FilePath, bool isquazi)
        {
            InitializeComponent();

            sproc = EllaVioGV.Translate("Processing File");

            swifc = EllaVioGV.Translate("Writing to IFC file");

            // breps must not be null; its Count also sets the progress bar maximum and the total
            // shown in the "n / total" label.
            _iCount = breps.Count;
            imode = 0;
            worker = new BackgroundWorker();
            _filename = _FilePath;
            _AllBreps = breps;
            ProgressBar.Maximum = _iCount;
            _isquazi = isquazi;
        }
        public List<BrepSimpleClone> GetAllBreps()
        {
            return _AllBreps;
        }
        
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Handlers are attached and the worker is started only after the first render, so the
            // progress controls exist to be updated.
            worker.WorkerReportsProgress = true;
            worker.DoWork += worker_DoWork;
            worker.ProgressChanged += worker_ProgressChanged;
            worker.RunWorkerCompleted += Worker_RunWorkerCompleted; ;
            worker.RunWorkerAsync();
        }

        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            if (imode == 1)
                ProgressAllObjectIds();
            else if (imode == 0)
                GenerateIFC(_isquazi);
        }

        private bool GenerateIFC(bool isQuazi)
        {
            // Defaults to IFC4X3; only the two older release settings map to IFC2x3 or IFC2x2.
            IFCoutCommon.IFCVersion iFCVersion = IFCoutCommon.IFCVersion.IFC4X3;
            if (EllaVioGV._ReleaseVersion == ReleaseVersion.IFC2x3)
                iFCVersion = IFCoutCommon.IFCVersion.IFC2x3;
            else if (EllaVioGV._ReleaseVersion == ReleaseVersion.IFC2x2)
                iFCVersion = IFCoutCommon.IFCVersion.IFC2x2;
            IFCoutCommon.EntryPoint ep = new IFCoutCommon.EntryPoint(1, _filename, iFCVersion, EllaVioGV._ShowColor);
            int i = 0;
            ep.SetNumOFEntities(_AllBreps.Count);
            // Custom property sets are passed only in Tabbed mode and only when at least one set
            // is defined; each set and its Property/ModifiedProperty pairs are copied into the
            // exporter's own types.
            if (EllaVioGV._ExportedPropertyMode == ExportedPropertyMode.Tabbed && EllaVioGV._customProps.Count > 0)
            {
                IFCoutCommon.ExportedPropertyMode exportedPropertyMode = default(IFCoutCommon.ExportedPropertyMode);
                if (EllaVioGV._ExportedPropertyMode == ExportedPropertyMode.Standard)
                    exportedPropertyMode = IFCoutCommon.ExportedPropertyMode.Standard;
                else if (EllaVioGV._ExportedPropertyMode == ExportedPropertyMode.Tabbed)
                    exportedPropertyMode = IFCoutCommon.ExportedPropertyMode.Tabbed;
                ep.SetExportedPropertyMode(exportedPropertyMode);
                List<IFCoutCommon.CustomizedProps> customizedProps = new List<IFCoutCommon.CustomizedProps>();
                foreach (CustomizedProps cp in EllaVioGV._customProps)
                {
                    IFCoutCommon.CustomizedProps cs = new IFCoutCommon.CustomizedProps();
                    cs.Name = cp.Name;
                    List<IFCoutCommon.PropData> p = new List<IFCoutCommon.PropData>();
                    foreach (PropData pd in cp._PropData)
                    {
                        IFCoutCommon.PropData t = new IFCoutCommon.PropData();
                        t.Property = pd.Property;
                        t.ModifiedProperty = pd.ModifiedProperty;
                        p.Add(t);
                    }
                    cs._PropData = p;
                    customizedProps.Add(cs);
                }
                ep.SetcustomProps(customizedProps);
            }
            foreach (BrepSimpleClone plb in _AllBreps)
            {
                if (CancellationPending)
                {
                    _bDone = true;
                    return false;
                }

                // Grid entries are skipped before counting, so they take no progress step.
                if (plb._plnt.PnPClassName.Equals("ASTGRID"))
                    continue;

                try
                {
                    // An exception from one entity is swallowed and skips that entity's report and
                    // count, so i counts only entities that were added.
                    ep.GenerateIFCModel(plb, isQuazi);
                    worker.ReportProgress(i);
                    i++;
                    // With isquazi set, the loop stops once i exceeds MaxQuaziNum; with a limit of
                    // 10, i becomes 11 after the 11th added entity and the loop breaks.
                    if (isQuazi && i > EllaVioGV.MaxQuaziNum)
                        break;
                }
                catch (Exception)
                {
                }
            }
            // The file is written only after the loop; if writing fails, OK and iCount keep their
            // earlier values, and a cancelled run returns before reaching this point.
            if (ep.CreateTheIFCFile())
            {
                iCount = ep.Count();
                OK = true;
                return true;
            }
            return false;
        }

        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Runs on the UI thread; the value is the raw count passed to ReportProgress, not a
            // percentage, which matches the Maximum set from the item count.
            ProgressBar.Value = e.ProgressPercentage;
            if (imode == 1)
                TextLabel.Text = sproc + "...  [" + System.IO.Path.GetFileName(_filename) + "]  " + e.ProgressPercentage.ToString() + " / " + _iCount.ToString() + " [ " + _name + " ]";
            else if (imode == 0)
                TextLabel.Text = swifc + "...  " + e.ProgressPercentage.ToString() + " / " + _iCount.ToString();
        }

        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Closes the window however the worker ended.
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            if (_bDone)
            {
                Close();
                return;
            }
            System.Windows.MessageBoxResult result = System.Windows.MessageBox.Show("Are you sure you want to end export now?", "Close Confirmation", MessageBoxButton.YesNo);
            if (result.Equals(MessageBoxResult.Yes))
            {
                // Closes at once, while the worker keeps running until its loop next checks the
                // flag.
                CancellationPending = true;
                OK = false;
                Close();
            }
        }

        /// <summary>
        /// Gathers breps for every id in _allids into a fresh _AllBreps, using one document lock,
        /// one transaction, one exploded-solids helper and one grid object across all ids.
        /// </summary>
        private List<BrepSimpleClone> ProgressAllObjectIds()
        {
            try
            {
                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Database db = doc.Database;
                _AllBreps = new List<BrepSimpleClone>();
                _iCount = _allids.Count;
                int i = 0;
                bool isRefHasExtents = false;

                using (EllaVioDBX.ExplodedSolids.MgExplodedSolids sdMgExplodedSolids = new EllaVioDBX.ExplodedSolids.MgExplodedSolids())
                {
                    using (doc.LockDocument())
                    {
                        using (Transaction acTrans = db.TransactionManager.StartTransaction())
                        {
                            IFCoutGrid iFCoutGrid = new IFCoutGrid();
                            foreach (ObjectId id in _allids)
                            {
                                if (CancellationPending)
                                {
                                    _bDone = true;
                                    return null;
                                }
                                try
                                {
                                    Plant3DPartData p3id = new Plant3DPartData();
                                    // When GetASData recognises the entity, it is filtered and
                                    // turned into a BrepSimpleClone; otherwise it may be
                                    // tessellated as a plain AutoCAD entity.
                                    if (GeneralUtils.GetASData(id, ref p3id, acTrans, ref iFCoutGrid, sdMgExplodedSolids, ref _AllBreps))
                                    {
                                        // Erased or null ids are kept only if still well behaved;
                                        // invalid or non-resident ids are then dropped.
                                        if (id.IsErased || id.IsEffectivelyErased || id.IsNull)
                                        {
                                            if (!id.IsWellBehaved)
                                                continue;
                                        }
                                        if (!id.IsValid || !id.IsResident)
                                        {
                                            continue;
                                        }
                                        // Viewport, text, point, dimension, helix and leader
                                        // classes are skipped.
                                        if (id.ObjectClass.Name.Equals("AcDbViewport") || id.ObjectClass.Name.Equals("AcDbMText") || id.ObjectClass.Name.Equals("AcDbText") || id.ObjectClass.Name.Equals("AcDbPoint") || id.ObjectClass.Name.Contains("Dimension")||id.ObjectClass.Name.Contains("AcDbHelix") || id.ObjectClass.Name.Equals("AcDbLeader"))
                                            continue;

                                        p3id.IsPlant3d = false;
                                        p3id.IsStructural = false;
                                        // Shown in the mode-1 progress label.
                                        _name = id.ObjectClass.Name;                                        

                                        p3id.IsStructural = true;

                                        BrepSimpleClone bs1 = new BrepSimpleClone();
                                        try
                                        {
                                            if (p3id.modelbodies != null)
                                            {
                                                // One body fills _planes, and several bodies each
                                                // add their plane list to _Multiplanes, leaving out
                                                // empty lists. An empty body list skips the entity,
                                                // while a null list still adds a clone with no
                                                // planes.
                                                if (p3id.modelbodies.Count == 1)
                                                {
                                                    List<IFCFlatPlane> _plns = new List<IFCFlatPlane>();
                                                    GeneralUtils.AddOneModelBody(p3id.modelbodies[0], ref _plns, ref bs1);
                                                    if (_plns.Count > 0)
                                                        bs1._planes = _plns;
                                                }
                                                else if (p3id.modelbodies.Count > 1)
                                                {
                                                    for (int im = 0; im < p3id.modelbodies.Count; im++)
                                                    {
                                                        List<IFCFlatPlane> _plns = new List<IFCFlatPlane>();
                                                        GeneralUtils.AddOneModelBody(p3id.modelbodies[im], ref _plns, ref bs1);
                                                        if (_plns.Count > 0)
                                                            bs1._Multiplanes.Add(_plns);
                                                    }
                                                }
                                                else
                                                    continue;
                                            }
                                            bs1._plnt = p3id;
                                            _AllBreps.Add(bs1);
                                        }
                                        catch { }

                                        // Counts only recognised entities; ids dropped by the
                                        // filters above skip the progress report entirely.
                                        i++;
                                    }
                                    else if (EllaVioGV._bIncludeAcadEntities)
                                    {
                                        isRefHasExtents = false;
                                        // Tesselate appends its results to _AllBreps through the
                                        // ref argument without advancing i.
                                        GeneralUtils.Tesselate(sdMgExplodedSolids, acTrans, ref p3id, id, ref _AllBreps, isRefHasExtents);
                                    }
                                }
                                catch (Exception)
                                {
                                }
                                worker.ReportProgress(i);
                            }
                        }
                    }
                }
                // Cancellation, or any failure outside the per-id try, returns null instead.
                OK = _AllBreps.Count > 0;
                return _AllBreps;
            }
            catch
            {
                return null;
            }
        }
    }
}
