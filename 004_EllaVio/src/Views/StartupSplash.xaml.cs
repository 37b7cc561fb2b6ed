/*
 * Shows a progress window while a BackgroundWorker does one of two jobs: it either explodes
 * AutoCAD entities into BrepSimpleClone objects or writes a given list of them to an IFC file. The
 * constructor picks the job through imode. Window_ContentRendered starts the worker, worker_DoWork
 * dispatches on imode, and progress reports update the bar and label. Completion closes the
 * window. The cancel button sets a flag that both worker loops poll before each item. Results stay
 * in the object for the caller: collected geometry is in _AllBreps (returned by GetBrep), and the
 * IFC summary is in csMessage.
 */
using Autodesk.AutoCAD.Geometry;
using CommonUtils;
using EllaVio.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
namespace EllaVio.Views
{
    
    public partial class StartupSplash : Window
    {
        /// <summary>
        /// Selects the job and the label format. 0 collects geometry (the default, set by leaving
        /// it unassigned), 1 writes IFC, and 2 is set by the database constructors and only affects
        /// the label text in worker_ProgressChanged.
        /// </summary>
        private int imode;
        private BackgroundWorker worker;
        private bool m_bManual;
        private List<string> m_entityfilter;
        /// <summary>
        /// Input geometry for IFC writing, supplied by the internal constructor; AppendToAllPoints
        /// and GenerateIFC both iterate it.
        /// </summary>
        List < BrepSimpleClone > breps;
        Autodesk.AutoCAD.DatabaseServices.Database acCurDb;
        private bool _bVisible;
        private bool _isquazi;
        private bool _bIncludeAcadEntities;
        /// <summary>
        /// Set by a worker loop when it stops on cancellation, so the next cancel click closes
        /// without asking again.
        /// </summary>
        private bool _bDone;


        /// <summary>
        /// Written on the UI thread by CancelButton_Click and read by the worker before each plant
        /// or brep.
        /// </summary>
        private bool CancellationPending;
        /// <summary>
        /// Output of ProgressAllObjectIds. It stays null until that method runs and is emptied when
        /// collection is cancelled.
        /// </summary>
        private List<BrepSimpleClone> _AllBreps;
        /// <summary>
        /// Copied into every BrepSimpleClone built in this class; no shown code assigns it.
        /// </summary>
        private int iEllipCylinder;
        private HelperClasses.ReleaseVersion _releaseVersion = HelperClasses.ReleaseVersion.IFC4;
        private string FilePath = "";
        /// <summary>
        /// Progress bar maximum and the denominator shown in the label.
        /// </summary>
        private int _iCount = 100;
        /// <summary>
        /// Label suffix for collection mode, holding the DXF name and face count of the last
        /// processed entity.
        /// </summary>
        private string _name = "";
        private string _filename = "";
        public bool OK;
        /// <summary>
        /// Set only when CreateTheIFCFile returns true, so it stays empty after a failed, cancelled
        /// or non-IFC run.
        /// </summary>
        public string csMessage = "";
        /// <summary>
        /// Face count for the current plant. It is reset before each AddToShapesACAD call and
        /// increased by the Add* helpers, including through the ref parameter AddOneEnt receives.
        /// </summary>
        private int icount;
        /// <summary>
        /// Number of plants processed so far in collection mode; it is the value passed to
        /// ReportProgress and the quazi limit test.
        /// </summary>
        private int iCounter;
        /// <summary>
        /// Sets up IFC writing (mode 1) with the bar maximum set to the brep count. Any exception
        /// here is swallowed, so the assignments after the failing statement are skipped.
        /// </summary>
        internal StartupSplash(HelperClasses.ReleaseVersion releaseVersion, List < BrepSimpleClone > _breps, string _FilePath, bool isquazi)
        {
            InitializeComponent();
            try
            {
                _isquazi = isquazi;
                _releaseVersion = releaseVersion;
                breps = _breps;
                FilePath = _FilePath;
                imode = 1;
                _iCount = _breps.Count;
                ProgressBar.Maximum = _iCount;
                worker = new BackgroundWorker();
            }
            catch { }
        }

        /// <summary>
        /// Sets mode 2 and uses a quarter of the database's approximate object count as the bar
        /// maximum, e.g. 4000 objects gives 1000.
        /// </summary>
        public StartupSplash(Autodesk.AutoCAD.DatabaseServices.Database db,bool isquazi)
        {
            InitializeComponent();
            _isquazi = isquazi;
            acCurDb = db;
            imode = 2;
            _filename = System.IO.Path.GetFileNameWithoutExtension(acCurDb.Filename);
            _iCount = db.ApproxNumObjects / 4;
            ProgressBar.Maximum = _iCount;
            worker = new BackgroundWorker();
        }
   
        /// <summary>
        /// Same as the two-argument database constructor, but also stores the visibility flag.
        /// </summary>
        public StartupSplash(Autodesk.AutoCAD.DatabaseServices.Database db, bool bVisible,bool isquazi)
        {
            InitializeComponent();
            _isquazi = isquazi;
            acCurDb = db;
            imode = 2;
            _filename = System.IO.Path.GetFileNameWithoutExtension(acCurDb.Filename);
            _bVisible = bVisible;
            _iCount = db.ApproxNumObjects / 4;
            ProgressBar.Maximum = _iCount;
            worker = new BackgroundWorker();
        }
        /// <summary>
        /// Sets up geometry collection. imode stays 0, and the bar maximum is the total plant count
        /// over all global database entries, e.g. entries with 30 and 20 plants give 50.
        /// </summary>
        public StartupSplash(bool bManual, List<string> entityfilter,HelperClasses.ReleaseVersion releaseVersion,bool isquazi)

        {
            InitializeComponent();
            _isquazi=isquazi;
            CancelButton.Content = HelperClasses.EllaVioGV.Translate("Cancel");
            _releaseVersion = releaseVersion;
            _iCount = 0;
            m_bManual = bManual;
            m_entityfilter = entityfilter;
            _bIncludeAcadEntities= HelperClasses.EllaVioGV._bIncludeAcadEntities;
            foreach (HelperClasses.DatabaseIds val in HelperClasses.EllaVioGV._databaseIds)
            {
                 _iCount +=val._Plants.Count;
            }
            ProgressBar.Maximum = _iCount;
            worker = new BackgroundWorker();
        }


        /// <summary>
        /// Wires the handlers and starts the worker only after the window has drawn, so the bar and
        /// label exist before the first progress report. Progress and completion events come back
        /// on the UI thread that called RunWorkerAsync.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            worker.WorkerReportsProgress = true;
            worker.DoWork += worker_DoWork;
            worker.ProgressChanged += worker_ProgressChanged;
            worker.RunWorkerCompleted += Worker_RunWorkerCompleted;
            worker.RunWorkerAsync();
        }
        /// <summary>
        /// Runs on the worker thread. Only modes 0 and 1 have a branch here.
        /// </summary>
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            if (imode == 0)
                ProgressAllObjectIds();
            else if (imode == 1)
                GenerateIFC(_isquazi);
            
        }
        /// <summary>
        /// The reported value is used directly as the bar value, not as a percentage, so it must
        /// stay within the maximum set by the constructor.
        /// </summary>
        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            ProgressBar.Value = e.ProgressPercentage;
            if (imode == 0)
                TextLabel.Text = "Processing File...  [" +_filename  +"]  " +e.ProgressPercentage.ToString() +" / "+_iCount.ToString()+ " [ "+_name+" ]" ;
            else if (imode == 1)
                TextLabel.Text = "Writing to IFC file...  " + e.ProgressPercentage.ToString() + " / " + _iCount.ToString();
            else if (imode == 2)
                TextLabel.Text = "Collecting entities from File:  " + _filename + "  " + e.ProgressPercentage.ToString() + " / " + _iCount.ToString();
            else
                TextLabel.Text = "Collecting properties:  " + e.ProgressPercentage.ToString() + " / " + _iCount.ToString();
        }
        /// <summary>
        /// Closes the window both after normal completion and after a loop returns early on
        /// cancellation.
        /// </summary>
        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

            Close();
          
        }
        /// <summary>
        /// Returns the collected geometry. The list is empty after a cancelled collection, and null
        /// if collection never ran.
        /// </summary>
        internal List<BrepSimpleClone> GetBrep()
        {
            return _AllBreps;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // The flag is set only when the confirmation is answered Yes, and the worker then stops
            // at its next check. _bDone is set by the worker once it has stopped, and then a
            // click closes without asking.
            if (_bDone)
            {
                Close();
                return;
            }
            // Asks before cancelling because cancelling discards work. Answering No leaves the
            // worker running and the window open.
            MessageBoxResult result = MessageBox.Show("Are you sure you want to end export now?", "Close Confirmation", MessageBoxButton.YesNo);

            if (result == MessageBoxResult.Yes)
            {
                CancellationPending = true;
                Close();
            }
        }
        /// <summary>
        /// Collects geometry for every plant of every global database entry while the document is
        /// locked. Plants are skipped if their ids are invalid or not resident, if they are of
        /// excluded classes (viewports, points, dimensions, helices, attribute definitions,
        /// leaders), or if the manual filter rejects them. In quazi mode, plants are skipped once
        /// iCounter passes MaxQuaziNum. Errors on one plant are swallowed and the loop moves to the
        /// next.
        /// </summary>
        private void ProgressAllObjectIds()
        {
            
            try
            {
                using (EllaVioDBX.ExplodedSolids.MgExplodedSolids mgExplode = new EllaVioDBX.ExplodedSolids.MgExplodedSolids())
                {
                    _AllBreps = new List<BrepSimpleClone>();
                    mgExplode.LockDocument();
                    icount = 0;
                    foreach (HelperClasses.DatabaseIds cpi in HelperClasses.EllaVioGV._databaseIds)
                    {
                        _filename = System.IO.Path.GetFileNameWithoutExtension(cpi.db.Filename);
                        foreach (Plant3DPartData plnt in cpi._Plants)
                        {
                            try
                            {
                                Autodesk.AutoCAD.DatabaseServices.ObjectId id = plnt.ObjectId;
                                // An erased or null id is dropped here only when it is also not
                                // well-behaved; otherwise it still has to pass the validity and
                                // residency test below.
                                if (id.IsErased || id.IsEffectivelyErased || id.IsNull)
                                {
                                    if (!id.IsWellBehaved)
                                    {
                                        continue;
                                    }
                                }
                                if (!id.IsValid || !id.IsResident)
                                    continue;
                                // Class-name exclusions run before the cancellation check, so a
                                // skipped plant never observes a pending cancel.
                                if (id.ObjectClass.Name.Equals("AcDbViewport") || plnt.PnPClassName.Equals("POINT") || id.ObjectClass.Name.Equals("AcDbPoint") ||
                                    id.ObjectClass.Name.Contains("Dimension") ||
                                    id.ObjectClass.Name.Contains("AcDbHelix") ||
                                    id.ObjectClass.Name.Contains("AcDbAttributeDefinition") ||
                                    id.ObjectClass.Name.Equals("AcDbLeader"))
                                    continue;
                                if(_isquazi)
                                {
                                    // The loop keeps running past the limit but skips every
                                    // remaining plant, so at most MaxQuaziNum + 1 plants are
                                    // exploded.
                                    if (this.iCounter > HelperClasses.EllaVioGV.MaxQuaziNum) continue;
                                }
                                // Cancelling unlocks the document and clears both the partial
                                // results and the global database list before returning.
                                if (CancellationPending)
                                {
                                    _bDone = true;
                                    mgExplode.UnlockDocument();
                                    _AllBreps.Clear();
                                    HelperClasses.EllaVioGV._databaseIds.Clear();
                                    return;
                                }
                                bool bCheckPnPClassName = true;
                                // An empty filter, or non-manual mode, accepts every plant.
                                // Otherwise the plant's PnPClassName must equal one filter entry
                                // exactly, e.g. the filter ["Pipe"] rejects "PIPE".
                                if (m_bManual)
                                {
                                    if (m_entityfilter.Count > 0)
                                    {
                                        bCheckPnPClassName = false;
                                        foreach (string element in m_entityfilter)
                                        {
                                            if (element.Equals(plnt.PnPClassName))
                                            {
                                                bCheckPnPClassName = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                                if (bCheckPnPClassName)
                                {
                                    // Reset so the label shows only this plant's face count, which
                                    // AddToShapesACAD accumulates.
                                    icount = 0;
                                    if(id.ObjectClass.Name.Equals("AcDbHatch"))
                                    {
                                        plnt.ExtendedType = "HATCH";
                                    }
                                    AddToShapesACAD(mgExplode, plnt, id);
                                     _name=id.ObjectClass.DxfName+" # Faces= "+icount.ToString();
                                     // The count is reported before it is incremented, so the
                                     // first processed plant reports 0.
                                     worker.ReportProgress(iCounter);
                                     iCounter++;
                                     
                                    
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                    // This unlock is reached only on normal completion; the cancellation path
                    // unlocks on its own before returning.
                    mgExplode.UnlockDocument();
                }
            }
            catch ( Exception ex)
            { 
            }
        }
        /// <summary>
        /// Builds a sub-part from XDATA. The app name becomes the class name, and each "name=value"
        /// entry becomes a property pair. An entry that does not split into exactly two pieces is
        /// dropped, e.g. "Size=4" is kept but "A=B=C" and "Flag" are not. Colour comes from the
        /// parent plant.
        /// </summary>
        private void SetNewPart(XDATAList sup, ref Plant3DPartData subpart, Plant3DPartData plnt)
        {
            subpart.PnPClassName = sup.AppName;
            foreach (string vl in sup.PropValues)
            {
                string[] val = vl.Split('=');
                if(val.Length==2)
                {
                    subpart.PropNames.Add(val[0]);
                    subpart.PropValues.Add(val[1]);
                }
            }
            subpart.Red = plnt.Red;
            subpart.Green = plnt.Green;
            subpart.Blue = plnt.Blue;
            subpart.IsPlant3d = true;
        }
        /// <summary>
        /// Keeps, in order, only names that do not start with "*". For example ["*U3","Valve"]
        /// becomes ["Valve"].
        /// </summary>
        private System.Collections.Specialized.StringCollection RemoveAnynumousBlks(System.Collections.Specialized.StringCollection entNamesSub)
        {
            System.Collections.Specialized.StringCollection subBlocksNames = new System.Collections.Specialized.StringCollection();
            foreach(string str in entNamesSub)
            {
                if (!str.StartsWith("*"))
                {
                    subBlocksNames.Add(str);
                }
            }
            return subBlocksNames;
        }
        /// <summary>
        /// Turns one exploded piece into its own BrepSimpleClone. It adds 1 to iadded and the
        /// piece's collection count to icount, and stamps the entity's DXF name onto the part
        /// passed in.
        /// </summary>
        private void AddOneEnt(List<System.Collections.Specialized.StringCollection> objData1, System.Collections.Specialized.StringCollection entNames, Plant3DPartData plnt,ref int icount, Autodesk.AutoCAD.DatabaseServices.ObjectId id,ref int iadded)
        {
            BrepSimpleClone val = new BrepSimpleClone();
            val._plnt = plnt;
            val.iEllipCylinder = this.iEllipCylinder;
            val.entNames = entNames;
            HelperClasses.GeneralUtils.AddToAllBreps(objData1, ref val);
            iadded++;
            icount += objData1.Count;
            val.RED = plnt.Red;
            val.GREEN = plnt.Green;
            val.BLUE = plnt.Blue;
            plnt.StructuralName = id.ObjectClass.DxfName;
            _AllBreps.Add(val);
        }

        /// <summary>
        /// Merges every non-empty piece into a single BrepSimpleClone. For example, pieces with
        /// counts 3, 0 and 2 give iadded 2, add 5 to icount and produce one clone. If every piece
        /// is empty, nothing is added. iadded is reset to 0 first.
        /// </summary>
        private void AddCombinedEnts(ref int iadded,System.Collections.Specialized.StringCollection entNames,Plant3DPartData plnt, List<List<System.Collections.Specialized.StringCollection>> objData5, Autodesk.AutoCAD.DatabaseServices.ObjectId id)
        {
            iadded = 0;
             var val2 = new BrepSimpleClone();
            foreach (List<System.Collections.Specialized.StringCollection> objData2 in objData5)
            {
                if(objData2.Count>0)
                {
                    val2.iEllipCylinder = this.iEllipCylinder;
                    val2.entNames = entNames;
                    val2._plnt = plnt;
                    HelperClasses.GeneralUtils.AddToAllBreps(objData2, ref val2);
                iadded++;
                 icount += objData2.Count;
                }
            }
            if (iadded > 0)
            {
                val2.RED = plnt.Red;
                val2.GREEN = plnt.Green;
                val2.BLUE = plnt.Blue;
                plnt.StructuralName = id.ObjectClass.DxfName;
                _AllBreps.Add(val2);
            }
        }
        /// <summary>
        /// Same input as AddCombinedEnts, but each non-empty piece becomes its own clone; counts 3,
        /// 0 and 2 give two clones.
        /// </summary>
        private void AddMultipleEnts(List<List<System.Collections.Specialized.StringCollection>> objData5, System.Collections.Specialized.StringCollection entNames, Plant3DPartData plnt, Autodesk.AutoCAD.DatabaseServices.ObjectId id, ref int iadded)
        {
            foreach (List<System.Collections.Specialized.StringCollection> objData in objData5)
            {
                if(objData.Count>0)
                {
                    AddOneEnt(objData, entNames, plnt, ref icount, id, ref iadded);
                }

            }
        }
        /// <summary>
        /// Rounds to five decimals so near-equal coordinates become equal, e.g. 2.0000049 becomes 2
        /// and 2.000006 becomes 2.00001.
        /// </summary>
        private double TR(double d)
        {
            return Math.Round(d, 5);
        }
        /// <summary>
        /// Gathers the rounded coordinates of all input geometry into raw: tessellation points, end
        /// points of CELine curves only, plane points, and cylinder start and end points.
        /// Duplicates are kept.
        /// </summary>
        private void AppendToAllPoints(ref List<Point3d> raw)
        {
            foreach (var val4 in breps)
            {
                foreach (var val5 in val4._tesselates)
                {
                    foreach (var item in val5._AllPoints)
                    {
                        foreach (var current2 in item)
                        {
                            raw.Add(new Point3d(TR(current2.X), TR(current2.Y), TR(current2.Z)));
                        }
                    }
                }
                foreach (var item2 in val4._curves)
                {
                    if (item2 is CELine)
                    {
                        var cELine = (CELine)item2;
                        var current3 = new Point3d(cELine.StartPt.x, cELine.StartPt.y, cELine.StartPt.z);
                        raw.Add(new Point3d(TR(current3.X), TR(current3.Y), TR(current3.Z)));
                        current3 = new Point3d(cELine.EndPt.x, cELine.EndPt.y, cELine.EndPt.z);
                        raw.Add(new Point3d(TR(current3.X), TR(current3.Y), TR(current3.Z)));
                    }
                }
                foreach (var val6 in val4._planes)
                {
                    foreach (var item3 in val6._points)
                    {
                        var current4 = new Point3d(item3.x, item3.y, item3.z);
                        raw.Add(new Point3d(TR(current4.X), TR(current4.Y), TR(current4.Z)));
                    }
                }
                foreach (var val7 in val4._cylinders)
                {
                    var current5 = new Point3d(val7.startPt.X, val7.startPt.Y, val7.startPt.Z);
                    raw.Add(new Point3d(TR(current5.X), TR(current5.Y), TR(current5.Z)));
                    current5 = new Point3d(val7.endPt.X, val7.endPt.Y, val7.endPt.Z);
                    raw.Add(new Point3d(TR(current5.X), TR(current5.Y), TR(current5.Z)));
                }
            }
        }
        /// <summary>
        /// Writes the input breps to FilePath. It configures the IFC writer from global settings,
        /// passes it every point of the model, then adds one brep at a time with a progress report
        /// after each. The file is created only after the loop finishes; a cancel returns before
        /// that, so no file is written. Any other exception is swallowed.
        /// </summary>
        private void GenerateIFC(bool isQuazi)
        {
            try
            {
           
                // IFC4 is the fallback for any release value other than IFC2x3 and IFC2x2.
                IFCoutCommon.IFCVersion iFCversion = IFCoutCommon.IFCVersion.IFC4;
                if(_releaseVersion == HelperClasses.ReleaseVersion.IFC2x3)
                    iFCversion = IFCoutCommon.IFCVersion.IFC2x3;
                else if(_releaseVersion == HelperClasses.ReleaseVersion.IFC2x2)
                    iFCversion = IFCoutCommon.IFCVersion.IFC2x2;
                IFCoutCommon.EntryPoint iFCPropertySetModifier = new IFCoutCommon.EntryPoint(0, FilePath, iFCversion, HelperClasses.EllaVioGV.m_bShowColor);
                int iprog = 0;
                iFCPropertySetModifier.ReduceFileSize(HelperClasses.EllaVioGV.bReduceFileSize);
                iFCPropertySetModifier.SetNumOFEntities(breps.Count);
                iFCPropertySetModifier.SetExportLayer(HelperClasses.EllaVioGV.ExportLayer);
           
                var exportedPropertyMode = IFCoutCommon.ExportedPropertyMode.Default;
                if (HelperClasses.EllaVioGV._ExportedPropertyMode == HelperClasses.ExportedPropertyMode.Standard)
                    exportedPropertyMode = IFCoutCommon.ExportedPropertyMode.Standard;
                else if (HelperClasses.EllaVioGV._ExportedPropertyMode == HelperClasses.ExportedPropertyMode.Tabbed)
                    exportedPropertyMode = IFCoutCommon.ExportedPropertyMode.Tabbed;
                

                iFCPropertySetModifier.SetExportedPropertyMode(exportedPropertyMode);
                iFCPropertySetModifier.SetExportWithValueOnly(HelperClasses.EllaVioGV._bExportWithValueOnly);
                iFCPropertySetModifier.SetGroupTabName(HelperClasses.EllaVioGV._CustomizedPropsFile.GroupName);
                // Customized property names are converted into the writer's own types only in
                // Tabbed mode and only when at least one entry exists.
                if (HelperClasses.EllaVioGV._ExportedPropertyMode ==HelperClasses.ExportedPropertyMode.Tabbed )
                {
                    if( HelperClasses.EllaVioGV._CustomizedPropsFile._CustomizedProps.Count > 0 )
                    {
                        List<IFCoutCommon.CustomizedProps> customizedProps = new List<IFCoutCommon.CustomizedProps>();
                        foreach (var val0 in HelperClasses.EllaVioGV._CustomizedPropsFile._CustomizedProps)
                        {
                            var val1 = new IFCoutCommon.CustomizedProps();
                            val1.Name = val0.Name;
                            val1.OrignalName = val0.OrignalName;
                            var propDataList = new List<IFCoutCommon.PropData>();
                            foreach (var val2 in val0._PropData)
                            {
                                var val3 = new IFCoutCommon.PropData();
                                val3.Property = val2.Property;
                                val3.ModifiedProperty = val2.ModifiedProperty; 
                                propDataList.Add(val3);
                            }
                            val1._PropData = propDataList;
                            customizedProps.Add(val1);
                        }
                        iFCPropertySetModifier.SetcustomProps(customizedProps);
                    }
                    
                }
                // All points are handed over in one call before any brep is written.
                var list = new List<Point3d>();
                AppendToAllPoints(ref list);
                var list3 = new List<IFCoutCommon.Point3D>();
                foreach (var item in list)
                {
                    list3.Add(new IFCoutCommon.Point3D(item.X, item.Y, item.Z));
                }
                iFCPropertySetModifier.GenerateIFCModelAll(list3,isQuazi);
                foreach (var brep in breps)
                {
                    
                    if (CancellationPending)
                        {
                            _bDone = true;
                            HelperClasses.EllaVioGV._databaseIds.Clear();
                            return;
                        }
                        // A brep that fails is skipped, but it still advances progress, so the bar
                        // reaches the brep count.
                        try { iFCPropertySetModifier.GenerateIFCModel((IFCoutCommon.BrepSimpleClone)brep,isQuazi); }
                         catch{}
                    iprog++;
                    worker.ReportProgress(iprog);
                }
                if (iFCPropertySetModifier.CreateTheIFCFile())
                {
                    
                    // The writer's entity count is formatted by GetUnitsUsed, and the output path
                    // is appended on a new line.
                    csMessage = HelperClasses.GeneralUtils.GetUnitsUsed(iFCPropertySetModifier.Count().ToString()) + " \n" + FilePath;
                }
                
            }
            catch {
            }
        }

        /// <summary>
        /// Explodes one entity and decides how its pieces become clones. When nested export is on
        /// and the piece count matches entNames, named sub-blocks are matched to the plant's XDATA
        /// by index. Each matched sub-block becomes its own part, and the unmatched ones are merged
        /// into one part. Without usable names or XDATA, each piece becomes its own clone.
        /// Otherwise, all pieces merge into one clone.
        /// </summary>
        private void AddToShapesACAD(EllaVioDBX.ExplodedSolids.MgExplodedSolids mgExplode, Plant3DPartData plnt, Autodesk.AutoCAD.DatabaseServices.ObjectId id)
        {
            {
                System.Collections.Specialized.StringCollection entNames = new System.Collections.Specialized.StringCollection();
                System.Collections.Specialized.StringCollection entNamesSub = new System.Collections.Specialized.StringCollection();
                bool mesh = HelperClasses.EllaVioGV.m_bExportMesh;
                mgExplode.ExplodeSolid(id, HelperClasses.EllaVioCurrentGlobalVars.UnitMultiplier(),plnt.PnPClassName, HelperClasses.GeneralUtils.GetMaxNumber(),HelperClasses.EllaVioGV._MinArea, ref entNames,mesh, _bIncludeAcadEntities, HelperClasses.EllaVioGV.ImportingProgram,
                                                HelperClasses.EllaVioGV._ExplodeBlocksCheck,plnt.IsBlock,plnt.Mat.Translation,ref entNamesSub,HelperClasses.EllaVioGV.ExportNestedEntities, HelperClasses.EllaVioGV._HatchPatternOptions);

                List<List<System.Collections.Specialized.StringCollection>> objData5 = new List<List<System.Collections.Specialized.StringCollection>>();

                // Fills objData5 with one list per exploded piece from the explode just run, so it
                // must follow ExplodeSolid.
                mgExplode.ConvertFromMgdClass5(ref objData5);
                int iadded = 0;
                if (objData5.Count == entNames.Count&& HelperClasses.EllaVioGV.ExportNestedEntities)
                {
                    // Anonymous names are removed before the count comparison below, e.g.
                    // ["*U3","Valve","Flange"] leaves two names, to be compared with the pieces.
                    entNamesSub = RemoveAnynumousBlks(entNamesSub);
                    if (entNamesSub.Count>0 && plnt.XDATAListCol.Count> 0)
                    {
                        // Pairing by index relies on the name count equalling the piece count. If
                        // they differ, every piece becomes its own clone instead.
                        if (entNamesSub.Count== objData5.Count)
                        {
                            List<List<System.Collections.Specialized.StringCollection>> objDataComb = new List<List<System.Collections.Specialized.StringCollection>>();
                            var itemIndexs = new List<int>();
                            var itemNotIndexs = new List<int>();
                            bool bfound = false;
                            var xdatals = new List<XDATAList>();
                            int icnt = 0;
                            // For each sub-block name, the first XDATA entry with the same
                            // BlockName is recorded together with the name's index; names without
                            // a match go to itemNotIndexs. For example, with only "Valve" in
                            // XDATA, index 0 is matched and index 1 is not.
                            foreach (string s in entNamesSub)
                            {
                                bfound = false;
                                foreach (XDATAList x in plnt.XDATAListCol)
                                {
                                    if (s.Equals(x.BlockName))
                                    {
                                        bfound = true;
                                        xdatals.Add(x);
                                        itemIndexs.Add(icnt);
                                        break;
                                    }
                                }
                                if (!bfound)
                                {
                                    itemNotIndexs.Add(icnt);
                                }
                                icnt++;
                            }
                            // Each matched piece gets a new part built from its XDATA, so it
                            // carries that block's properties rather than the parent's.
                            for (int indx = 0; indx < itemIndexs.Count; indx++)
                            {
                                Plant3DPartData subPart = new Plant3DPartData();
                                SetNewPart(xdatals[indx], ref subPart, plnt);
                                AddOneEnt(objData5[itemIndexs[indx]], entNames, subPart,
                                    ref icount, id, ref iadded);

                            }
                            // Shared part for all unmatched pieces. Its class name is the parent's
                            // "PnPClassName" property value when present, otherwise the entity's
                            // DXF name, and it takes the parent's property lists.
                            Plant3DPartData plnt2 = new Plant3DPartData();
                            foreach (int indx in itemNotIndexs)
                            {
                                objDataComb.Add(objData5[indx]);
                                plnt2.PnPClassName = id.ObjectClass.DxfName;
                                for (int j = 0; j < plnt.PropNames.Count; j++)
                                {
                                if (plnt.PropNames[j] == "PnPClassName")
                                {
                                    plnt2.PnPClassName = plnt.PropValues[j];
                                    break;
                                }
                                }

                                plnt2.PropNames = plnt.PropNames;
                                plnt2.PropValues = plnt.PropValues;

                            } 
                            // Unmatched pieces are merged into one clone; they are not exported
                            // one per piece.
                            if (objDataComb.Count > 0)
                            {
                                AddCombinedEnts(ref iadded, entNames,
                                    plnt2, objDataComb, id);

                            }
                        }
                        else
                        {
                            AddMultipleEnts(objData5, entNames, plnt,
                                id, ref iadded);
                        }
                    }
                    else
                    {
                        AddMultipleEnts(objData5, entNames, plnt,
                            id, ref iadded);
                    }
                }
                else
                {
                    // Fallback when the piece and name counts differ or nested export is off:
                    // everything becomes a single clone for this plant.
                    AddCombinedEnts(ref iadded, entNames, plnt,
                        objData5, id);
                }
            }
        }
    }
}
