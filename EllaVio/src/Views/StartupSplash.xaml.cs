/*
 * A progress window that runs one export step on a BackgroundWorker and closes itself when that
 * step ends. The constructor used picks the step. The two Database constructors collect the
 * visible model-space parts of one drawing into EllaVioGV._databaseIds. The filter constructor
 * explodes every collected part and parses the tagged string records into BrepSimpleClone objects,
 * which GetBrep returns. The brep-list constructor writes the given breps to an IFC file and sets
 * csMessage and OK. Work starts when the window first renders, progress comes back as a running
 * count, and the Cancel button sets a flag that each loop polls.
 */
namespace EllaVio.Views
{
    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.AutoCAD.Geometry;
    using EllaVio.HelperClasses;
    using EllaVio.Models;
    using EllaVioDBX.ExplodedSolids;
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.IO;
    using System.Windows;

    /// <summary>
    /// Interaction logic for StartupSplash.xaml
    /// </summary>
    public partial class StartupSplash : Window
    {
        /// <summary>
        /// The message describing the exported file.
        /// </summary>
        public string csMessage = "";
        readonly StringCollection entNames = new StringCollection();
        readonly StringCollection entNamesSub = new StringCollection();
        private bool bExportMesh;
        private List<Plant3DPartData> _AllPlnData;
        /// <summary>
        /// Name of the drawing file without folder or extension, shown in the progress text. Mode 0
        /// resets it for each drawing it walks, so the label always names the drawing whose parts
        /// are being exploded.
        /// </summary>
        private string _filename = "";

        /// <summary>
        /// The m_release version
        /// </summary>
        private ReleaseVersion _releaseVersion = ReleaseVersion.IFC4;

        /// <summary>
        /// The i count
        /// </summary>
        private int _iCount = 100;

        /// <summary>
        /// The m_b include acad entities
        /// </summary>
        private bool _bIncludeAcadEntities;

        /// <summary>
        /// The OK
        /// </summary>
        public bool OK;

        /// <summary>
        /// The imode
        /// </summary>
        private int imode;
        /// <summary>
        /// The worker
        /// </summary>
        private readonly BackgroundWorker worker;
        /// <summary>
        /// The m_b manual
        /// </summary>
        private bool m_bManual;
        /// <summary>
        /// The m_entityfilter
        /// </summary>
        private List<string> m_entityfilter;
        /// <summary>
        /// The breps
        /// </summary>
        private readonly List<BrepSimpleClone> breps;
        /// <summary>
        /// The ac cur database
        /// </summary>
        private Database acCurDb;
        /// <summary>
        /// The m_b visible
        /// </summary>
        private bool _bVisible;

        /// <summary>
        /// The file path
        /// </summary>
        private string FilePath = "";
        /// <summary>
        /// Set by every constructor. Mode 1 passes it on to the IFC writer calls. In mode 0 it
        /// turns on the cap that stops exploding parts once iCounter passes EllaVioGV.MaxQuaziNum.
        /// </summary>
        private bool _isquazi;
        /// <summary>
        /// Set by a worker loop that stopped on cancel, after that loop has cleared the shared
        /// data. CancelButton_Click reads it to close without asking a second time.
        /// </summary>
        private bool _bDone;
        /// <summary>
        /// Written by CancelButton_Click on the UI thread and polled once per item by the worker
        /// loops of all three modes. Nothing here resets it, so one cancel holds for the life of
        /// the window.
        /// </summary>
        private bool CancellationPending;
        /// <summary>
        /// Breps built in mode 0. ProgressAllObjectIds creates the list fresh, and GetBrep hands it
        /// out, so it stays null when the window ran another mode.
        /// </summary>
        private List<BrepSimpleClone> _AllBreps;
        /// <summary>
        /// Copied onto each brep that AddPipe, AddOneEnt and AddCombinedEnts build.
        /// </summary>
        private int iEllipCylinder;
        /// <summary>
        /// Number of string records turned into shapes for the current part in mode 0. It is reset
        /// to 0 before each part, raised by the explode path, and shown in the progress text as the
        /// face count.
        /// </summary>
        private int icount;
        /// <summary>
        /// Parts handled in mode 0, counted across all drawings. It drives the progress value and
        /// the MaxQuaziNum cap. SetAllIds and GenerateIFC keep their own local counters of the same
        /// name instead.
        /// </summary>
        private int iCounter;
        /// <summary>
        /// Indices of the exploded groups that ExplodeSolid marks as insulation. Each explode call
        /// gets a new list, so the indices always refer to the current part's groups.
        /// </summary>
        private List<int> _insulationIdices;
        /// <summary>
        /// DXF class and face count of the last part handled, appended to the mode 0 progress text.
        /// </summary>
        private string _name = "";

        /// <summary>
        /// Initializes a new instance of the <see cref="StartupSplash"/> class.
        /// </summary>
        /// <param name="releaseVersion">The release version.</param>
        /// <param name="_breps">The breps.</param>
        /// <param name="_FilePath">The file path.</param>
        internal StartupSplash(ReleaseVersion releaseVersion, List<BrepSimpleClone> _breps, string _FilePath, bool isquazi)
        {
            InitializeComponent();
            try
            {
                _isquazi = isquazi;

                _releaseVersion = releaseVersion;
                breps = _breps;
                FilePath = _FilePath;
                // Mode 1 makes worker_DoWork call GenerateIFC with the breps and target path given
                // here.
                imode = 1;
                // One progress step per brep, matching GenerateIFC, which reports after each brep
                // it writes.
                _iCount = _breps.Count;
                ProgressBar.Maximum = _iCount;
                // The worker is only created here. Its handlers are attached and it is started in
                // Window_ContentRendered, so the window is on screen before any work begins.
                worker = new BackgroundWorker();
            }
            catch (System.Exception) { }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StartupSplash"/> class.
        /// </summary>
        /// <param name="db">The database.</param>
        public StartupSplash(Database db, bool isquazi)
        {
            InitializeComponent();
            try
            {
                _isquazi = isquazi;
                acCurDb = db;
                // Mode 2 makes worker_DoWork call SetAllIds for this one drawing.
                imode = 2;
                _filename = System.IO.Path.GetFileNameWithoutExtension(acCurDb.Filename);
                // The progress maximum is a quarter of the database's approximate object count, an
                // estimate rather than a count of model-space entities. For 4000 objects the bar
                // tops out at 1000, and a larger counter is held at the maximum by the control.
                _iCount = db.ApproxNumObjects / 4;
                ProgressBar.Maximum = _iCount;
                worker = new BackgroundWorker();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same as the two-argument Database constructor, and also keeps the visibility flag given
        /// by the caller.
        /// </summary>
        public StartupSplash(Database db, bool bVisible, bool isquazi)
        {
            InitializeComponent();
            try
            {
                _isquazi = isquazi;

                acCurDb = db;
                imode = 2;
                _filename = System.IO.Path.GetFileNameWithoutExtension(acCurDb.Filename);
                _bVisible = bVisible;
                _iCount = db.ApproxNumObjects / 4;
                ProgressBar.Maximum = _iCount;
                worker = new BackgroundWorker();
            }
            catch
            {
            }
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="StartupSplash"/> class.
        /// </summary>
        /// <param name="bManual">if set to <c>true</c> [b manual].</param>
        /// <param name="entityfilter">The entityfilter.</param>
        /// <param name="releaseVersion">The release version.</param>
        public StartupSplash(bool bManual, List<string> entityfilter, ReleaseVersion releaseVersion, bool isquazi)
        {
            InitializeComponent();
            try
            {
                _isquazi = isquazi;

                // The button caption goes through EllaVioGV.Translate before the window is shown.
                CancelButton.Content = EllaVioGV.Translate("Cancel");
                _releaseVersion = releaseVersion;
                // imode is not set here, so it keeps its default 0 and worker_DoWork runs
                // ProgressAllObjectIds. The progress maximum is the total part count over all
                // drawings already collected: drawings with 120 and 80 parts give 200.
                _iCount = 0;
                m_bManual = bManual;
                // Used only when bManual is true. A non-empty list limits the export to parts
                // whose PnPClassName equals an entry exactly, and an empty list lets every part
                // through.
                m_entityfilter = entityfilter;
                // The global flag is copied once here, so changes to it after construction do not
                // reach the explode calls of this run.
                _bIncludeAcadEntities = EllaVioGV._bIncludeAcadEntities;
                foreach (DatabaseIds dbIds in EllaVioGV._databaseIds)
                {
                    _iCount += dbIds._Plants.Count;
                }

                ProgressBar.Maximum = _iCount;
                worker = new BackgroundWorker();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Handles the ContentRendered event of the Window control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            try
            {
                // Must be on before ReportProgress is called, or BackgroundWorker throws
                // InvalidOperationException from the worker thread.
                worker.WorkerReportsProgress = true;

                // Handlers are attached here rather than in the constructors, so the selected job
                // starts only once the window has rendered its content.
                worker.DoWork += worker_DoWork;
                worker.ProgressChanged += worker_ProgressChanged;
                worker.RunWorkerCompleted += Worker_RunWorkerCompleted;

                // DoWork runs on a thread-pool thread. ProgressChanged and RunWorkerCompleted are
                // raised back on the UI thread, which is why those handlers may touch the window's
                // controls.
                worker.RunWorkerAsync();
            }
            catch { }
        }

        /// <summary>
        /// Handles the DoWork event of the worker control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.ComponentModel.DoWorkEventArgs"/> instance containing the event data.</param>
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // The mode chosen by the constructor picks one job. Any exception is swallowed, so
                // RunWorkerCompleted still fires and the window closes.
                if (imode == 0)
                {
                    ProgressAllObjectIds();
                }
                else if (imode == 1)
                {
                    GenerateIFC(_isquazi);
                }
                else if (imode == 2)
                {
                    SetAllIds();
                }
            }
            catch { }
        }

        /// <summary>
        /// Handles the ProgressChanged event of the worker control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.ComponentModel.ProgressChangedEventArgs"/> instance containing the event data.</param>
        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                // ProgressPercentage carries the raw item counter, not a percentage, so it is set
                // directly against ProgressBar.Maximum. A value above Maximum is held at Maximum
                // by the control.
                ProgressBar.Value = e.ProgressPercentage;
                if (imode == 0)
                {
                    // Mode 0 shows the drawing being walked, the counter against the total, and
                    // the class and face count of the last part.
                    TextLabel.Text = "Processing File...  [" + _filename + "]  " + e.ProgressPercentage.ToString() + " / " + _iCount.ToString()
                            + " [ " + _name + " ]";
                }
                else if (imode == 1)
                {
                    TextLabel.Text = "Writing to IFC file...  " + e.ProgressPercentage.ToString() + " / " + _iCount.ToString();
                }
                else if(imode == 2)
                {
                    TextLabel.Text = "Collecting entities from File:  " + _filename + "  " + e.ProgressPercentage.ToString() + " / " + _iCount.ToString();
                }
                else
                {
                    TextLabel.Text = "Collecting properties:  " + e.ProgressPercentage.ToString() + " / " + _iCount.ToString();
                }
            }
            catch { }
        }

        /// <summary>
        /// Handles the RunWorkerCompleted event of the Worker control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RunWorkerCompletedEventArgs"/> instance containing the event data.</param>
        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Closes on every outcome, including a swallowed failure or a cancel. The caller
            // learns the result only from OK, csMessage or GetBrep after the window is gone.
            Close();
        }

        /// <summary>
        /// Gets this instance.
        /// </summary>
        /// <returns></returns>
        internal List<BrepSimpleClone> GetBrep()
        {
            // Null unless mode 0 ran. After a cancel in mode 0 it is an empty list.
            return _AllBreps;
        }

        /// <summary>
        /// Gets the point.
        /// </summary>
        /// <param name="s">The s.</param>
        /// <param name="pt">The pt.</param>
        /// <returns></returns>
        private bool GetPoint(string s, ref Point3d pt)
        {
            try
            {
                // A point string holds comma-separated coordinates. Exactly three give a 3D point;
                // any other count of two or more gives a point with Z = 0; fewer than two return
                // false.
                string[] split = s.Split(new char[] { ',' });
                if (split.Length >= 2)
                {
                    double xx = GeneralUtils.ConvertToDouble(split[0]);
                    double yy = GeneralUtils.ConvertToDouble(split[1]);

                    if (split.Length == 3)
                    {
                        double z1 = GeneralUtils.ConvertToDouble(split[2]);
                        // Each coordinate is scaled by GeneralUtils.MultBy, so "1,2,3" becomes
                        // (MultBy(1), MultBy(2), MultBy(3)).
                        pt = new Point3d(GeneralUtils.MultBy(xx), GeneralUtils.MultBy(yy),
                            GeneralUtils.MultBy(z1));

                        // With move-to-origin on, every parsed point, and so every shape built
                        // from points, is shifted by the shared EllaVioGV.Mat. Vectors from
                        // GetVector are not transformed, which is right for directions.
                        if (EllaVioGV.bMoveToOrigin)
                        {
                            pt = pt.TransformBy(EllaVioGV.Mat);
                        }

                        return true;
                    }
                    else
                    {
                        pt = new Point3d(GeneralUtils.MultBy(xx), GeneralUtils.MultBy(yy), 0);

                        if (EllaVioGV.bMoveToOrigin)
                        {
                            pt = pt.TransformBy(EllaVioGV.Mat);
                        }
                        return true;
                    }

                }
                return false;
            }
            catch
            {
                // Any exception is reported as false, so the callers treat the field as not parsed
                // and skip the shape.
                return false;
            }
        }

        /// <summary>
        /// Gets the angle.
        /// </summary>
        /// <param name="s">The s.</param>
        /// <param name="d">The d.</param>
        /// <returns></returns>
        private bool GetAngle(string s, ref double d)
        {
            try
            {
                // Parsed with the invariant culture, like ConvertToDouble. The value is returned as
                // is, without scaling or rounding.
                if (double.TryParse(s, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out double d2))
                {
                    d = d2;
                    return true;

                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the vector.
        /// </summary>
        /// <param name="s">The s.</param>
        /// <param name="pt">The pt.</param>
        /// <returns></returns>
        private bool GetVector(string s, ref Vector3d pt)
        {
            try
            {
                // Only exactly three components are accepted. The vector is made unit length and
                // is neither scaled by MultBy nor moved by EllaVioGV.Mat, so "0,0,5" gives
                // (0,0,1).
                string[] split = s.Split(new char[] { ',' });
                if (split.Length == 3)
                {
                    double xx = GeneralUtils.ConvertToDouble(split[0]);
                    double yy = GeneralUtils.ConvertToDouble(split[1]);
                    double z1 = GeneralUtils.ConvertToDouble(split[2]);
                    pt = new Vector3d(xx, yy, z1).GetNormal();
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the double.
        /// </summary>
        /// <param name="s">The s.</param>
        /// <param name="d">The d.</param>
        /// <returns></returns>
        private bool GetDouble(string s, ref double d)
        {
            try
            {
                // Lengths are scaled by MultBy like point coordinates but not rounded. Failure is
                // seen only as an exception, since there is no TryParse here.
                double dd = GeneralUtils.ConvertToDouble(s);
                d = GeneralUtils.MultBy(dd);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the double no scale.
        /// </summary>
        /// <param name="s">The s.</param>
        /// <param name="d">The d.</param>
        /// <returns></returns>
        private bool GetDoubleNoScale(string s, ref double d)
        {
            try
            {
                // For angles: the value is rounded to EllaVioGV.RoundVal decimals but not scaled.
                double dd = GeneralUtils.ConvertToDouble(s);
                // If RoundVal were 4, 1.5707963 would become 1.5708.
                d = Math.Round(dd, EllaVioGV.RoundVal);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the int.
        /// </summary>
        /// <param name="s">The s.</param>
        /// <param name="d">The d.</param>
        /// <returns></returns>
        private bool GetInt(string s, ref int d)
        {
            try
            {
                // Parsed with the current culture's integer rules. The callers compare the void
                // flag with 1 and the lemon flag with 0, so only "1" marks a void.
                if (int.TryParse(s, out int i))
                {
                    d = i;
                    return true;

                }
                return false;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Adds the plane.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="brep">The brep.</param>
        private void AddPlane(StringCollection obj, ref BrepSimpleClone brep)
        {
            try
            {
                IFCFlatPlane plane = new IFCFlatPlane();
                // Every entry after the tag is tried as a boundary point in order. Entries that do
                // not parse are skipped, and the plane is still added when no point parsed.
                for (int i = 1; i < obj.Count; i++)
                {
                    string s = obj[i];
                    Point3d pt = Point3d.Origin;
                    if (GetPoint(s, ref pt))
                    {
                        plane._points.Add(new PointXYZ(pt.X, pt.Y, pt.Z));
                    }
                }
                plane._surfaceType = SurfaceType.Plane;
                brep.AddToPlanes(plane);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Adds the sphere.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="brep">The brep.</param>
        private void AddSphere(StringCollection obj, ref BrepSimpleClone brep)
        {
            try
            {
                IFCSphere sphere = new IFCSphere();
                // Record layout: centre point, radius, void flag. The sphere reaches the brep only
                // when all three parse; a failure at any step leaves the brep unchanged.
                string s = obj[1];
                Point3d pt = Point3d.Origin;
                if (GetPoint(s, ref pt))
                {
                    sphere.Center = pt;
                    string rd = obj[2];
                    double r = 0;
                    if (GetDouble(rd, ref r))
                    {
                        sphere.Radius = r;
                        string isvoidstr = obj[3];
                        int voidint = 0;
                        if (GetInt(isvoidstr, ref voidint))
                        {
                            // Only a flag of exactly 1 marks the sphere as a void.
                            sphere.bIsVoid = voidint == 1;
                            sphere._surfaceType = SurfaceType.Sphere;
                            sphere.Radius = r;
                            sphere.Center = pt;

                            brep.AddToSpheres(sphere);
                        }
                    }



                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Adds the cylinder.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="brep">The brep.</param>
        private void AddCylinder(StringCollection obj, ref BrepSimpleClone brep)
        {
            try
            {
                IFCCylinder cylinder = new IFCCylinder();

                // Record layout: base point, start offset, end offset, radius, axis vector, void
                // flag. Nothing is added unless every field parses.
                string s = obj[1];
                Point3d pt = Point3d.Origin;
                if (GetPoint(s, ref pt))
                {
                    string s1 = obj[2];
                    double start = 0;
                    if (GetDouble(s1, ref start))
                    {
                        string s2 = obj[3];
                        double end = 0;
                        if (GetDouble(s2, ref end))
                        {
                            string s3 = obj[4];
                            double radius = 0;
                            if (GetDouble(s3, ref radius))
                            {
                                if (EllaVioCurrentGlobalVars.IsMixedUnits)
                                {
                                    // With mixed units the radius, already scaled by MultBy, is
                                    // also multiplied by 25.4. The end points are not.
                                    radius *= 25.4;
                                }
                                string s4 = obj[5];
                                Vector3d vec = Vector3d.XAxis;
                                if (GetVector(s4, ref vec))
                                {
                                    string s5 = obj[6];
                                    int isvoidint = 0;
                                    if (GetInt(s5, ref isvoidint))
                                    {
                                        // The axis is unit length, so the offsets are distances
                                        // along it from the base point. Base (0,0,0), axis "0,0,4"
                                        // and offsets 10 and 50 after scaling give ends (0,0,10)
                                        // and (0,0,50).
                                        cylinder.startPt = pt + (vec * start);
                                        cylinder.endPt = pt + (vec * end);
                                        cylinder.Radius = radius;
                                        cylinder.bIsVoid = isvoidint == 1;
                                        cylinder._surfaceType = SurfaceType.Cylinder;
                                        brep.AddToCylinders(cylinder);
                                    }
                                }

                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Adds the half cylinder.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="brep">The brep.</param>
        private void AddHalfCylinder(StringCollection obj, ref BrepSimpleClone brep)
        {
            try
            {
                IFCHalfCylinder hc = new IFCHalfCylinder();

                List<Curve3d> curves = new List<Curve3d>();
                // Record layout: three points of the first arc, three points of the second arc,
                // void flag. All six points must parse.
                string s = obj[1];
                Point3d pt = Point3d.Origin;
                string s1 = obj[2];
                Point3d pt1 = Point3d.Origin;
                string s2 = obj[3];
                Point3d pt2 = Point3d.Origin;

                string s3p = obj[4];
                Point3d pt3p = Point3d.Origin;
                string s4p = obj[5];
                Point3d pt4p = Point3d.Origin;
                string s5p = obj[6];
                Point3d pt5p = Point3d.Origin;

                if (GetPoint(s, ref pt) && GetPoint(s1, ref pt1) &&
                GetPoint(s2, ref pt2) && GetPoint(s3p, ref pt3p) && GetPoint(s4p, ref pt4p) && GetPoint(s5p, ref pt5p))
                {
                    string s6 = obj[7];
                    int isvoidint = 0;
                    if (GetInt(s6, ref isvoidint))
                    {
                        // Void half cylinders are dropped rather than stored with a flag.
                        if (isvoidint == 0)
                        {
                            // Each arc is built through its three points in order: start, middle,
                            // end.
                            CircularArc3d arc = new CircularArc3d(pt, pt1, pt2);
                            CircularArc3d arc2 = new CircularArc3d(pt3p, pt4p, pt5p);
                            hc._curves.Add(arc);
                            hc._curves.Add(arc2);
                            hc._surfaceType = SurfaceType.HalfCylinder;

                            brep.AddToHalfCylinders(hc);
                        }
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Adds the cone.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="brep">The brep.</param>
        private void AddCone(StringCollection obj, ref BrepSimpleClone brep)
        {
            try
            {
                IFCCone cone = new IFCCone();

                // Record layout: base centre, apex, half angle, lower bound, axis of symmetry,
                // reference axis, length, radius, void flag. Fields are written onto the cone as
                // they parse, but it reaches the brep only when all nine parse.
                string s = obj[1];
                Point3d pt = Point3d.Origin;
                if (GetPoint(s, ref pt))
                {
                    cone.BaseCenter = pt;
                    string s1 = obj[2];
                    Point3d pt1 = Point3d.Origin;
                    if (GetPoint(s1, ref pt1))
                    {
                        cone.Apex = pt1;
                        string s2 = obj[3];
                        double HalfAngle = 0;
                        // The half angle is rounded but not scaled, while the lower bound, length
                        // and radius are scaled by MultBy.
                        if (GetDoubleNoScale(s2, ref HalfAngle))
                        {
                            cone.HalfAngle = HalfAngle;
                            string s3p = obj[4];
                            double lowerbound = 0;
                            if (GetDouble(s3p, ref lowerbound))
                            {
                                cone.LowerBound = lowerbound;
                                string s4p = obj[5];
                                Vector3d pts1 = Vector3d.XAxis;
                                if (GetVector(s4p, ref pts1))
                                {
                                    cone.AxisOfSymmetry = pts1;
                                    string s5p = obj[6];
                                    Vector3d pts2 = Vector3d.XAxis;
                                    if (GetVector(s5p, ref pts2))
                                    {
                                        cone.ReferenceAxis = pts2;
                                        string s6 = obj[7];
                                        double len = 0;
                                        if (GetDouble(s6, ref len))
                                        {
                                            string s7p = obj[8];
                                            double rad = 0;
                                            if (GetDouble(s7p, ref rad))
                                            {
                                                string s3 = obj[9];
                                                int isvoidint = 0;
                                                if (GetInt(s3, ref isvoidint))
                                                {
                                                    cone.bIsVoid = isvoidint == 1;

                                                    cone.Radius = rad;
                                                    cone.Length = len;

                                                    double longest = cone.Apex.DistanceTo(cone.BaseCenter);
                                                    cone._surfaceType = SurfaceType.Cone;


                                                    brep.AddToCones(cone);
                                                }

                                            }

                                        }
                                    }
                                }

                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Adds the torus.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="brep">The brep.</param>
        private void AddTorus(StringCollection obj, ref BrepSimpleClone brep)
        {
            try
            {
                IFCTorus tr = new IFCTorus();

                // Record layout: centre, start angle, end angle, major radius, minor radius, axis
                // of symmetry, reference axis, lemon flag, void flag. The angles are rounded and
                // unscaled; the radii are scaled.
                string s = obj[1];
                Point3d pt = Point3d.Origin;
                if (GetPoint(s, ref pt))
                {
                    tr.Center = pt;
                    string s1 = obj[2];
                    double start = 0;
                    if (GetDoubleNoScale(s1, ref start))
                    {
                        tr.ds21 = start;
                        string s2 = obj[3];
                        double end = 0;
                        if (GetDoubleNoScale(s2, ref end))
                        {
                            tr.ds22 = end;
                            string s3p = obj[4];
                            double majrad = 0;
                            if (GetDouble(s3p, ref majrad))
                            {
                                tr.MajorRadius = majrad;
                                string s4p = obj[5];
                                double minrad = 0;
                                if (GetDouble(s4p, ref minrad))
                                {
                                    tr.MinorRadius = minrad;
                                    string s4 = obj[6];
                                    Vector3d vec = Vector3d.XAxis;
                                    if (GetVector(s4, ref vec))
                                    {
                                        tr.AxisOfSymmetry = vec;
                                        string s4p1 = obj[7];
                                        Vector3d vec1 = Vector3d.XAxis;
                                        if (GetVector(s4p1, ref vec1))
                                        {
                                            string s5 = obj[8];
                                            int islemon = 0;
                                            if (GetInt(s5, ref islemon))
                                            {
                                                string s6 = obj[9];
                                                int isvoidint = 0;
                                                if (GetInt(s6, ref isvoidint))
                                                {
                                                    tr.bIsVoid = isvoidint == 1;
                                                    // Any non-zero lemon flag counts, while the void
                                                    // flag must be exactly 1.
                                                    tr.IsLemon = islemon != 0;
                                                    tr.ReferenceAxis = vec1;
                                                    // A torus is full unless the part's ExtendedType is
                                                    // exactly "ELBOW", compared case-sensitively, which
                                                    // keeps it partial between the two angles. This
                                                    // reads brep._plnt, so the part must be attached to
                                                    // the brep before AddToAllBreps runs. AddOneEnt,
                                                    // AddCombinedEnts and AddInsulation each attach it
                                                    // first.
                                                    tr.FullTorus = true;

                                                    // if elbow
                                                    if (brep._plnt.ExtendedType.Equals("ELBOW"))
                                                    {
                                                        tr.FullTorus = false;
                                                    }

                                                    tr._surfaceType = SurfaceType.Torus;
                                                    // Setup for IFC EXPORT
                                                    Vector3d ra = tr.ReferenceAxis;
                                                    Vector3d sa = tr.AxisOfSymmetry;

                                                    CircularArc3d arc = new CircularArc3d(tr.Center, sa, ra, tr.MajorRadius, tr.ds21, tr.ds22);

                                                    Point3d strpt = arc.StartPoint;
                                                    Point3d endpt = arc.EndPoint;

                                                    Vector3d v1 = (strpt - tr.Center).GetNormal();
                                                    Vector3d v2 = (endpt - tr.Center).GetNormal();
                                                    // Angle takes the start angle as read, already
                                                    // rounded by GetDoubleNoScale.
                                                    tr.Angle = start;

                                                    brep.AddToToruses(tr);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Adds the ecc reducer.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="brep">The brep.</param>
        private void AddEccReducer(StringCollection obj, ref BrepSimpleClone brep)
        {
            try
            {
                IFCHalfCylinder hc = new IFCHalfCylinder();
                // The two end circles of an eccentric reducer are stored as a half cylinder
                // flagged _isReducer, so they go into the brep's half-cylinder list.
                hc._isReducer = true;
                List<Curve3d> curves = new List<Curve3d>();
                // Record layout: first centre, second centre, first normal, second normal, first
                // radius, second radius, void flag. The dispatcher requires nine entries, so the
                // entry after the void flag is not read.
                string s = obj[1];
                Point3d pt = Point3d.Origin;
                string s2 = obj[2];
                Point3d pt1 = Point3d.Origin;
                if (GetPoint(s, ref pt) && GetPoint(s2, ref pt1))
                {
                    string s3a = obj[3];
                    Vector3d rad = Vector3d.XAxis;
                    string s4a = obj[4];
                    Vector3d rad1 = Vector3d.XAxis;
                    if (GetVector(s3a, ref rad) && GetVector(s4a, ref rad1))
                    {
                        string s3p = obj[5];
                        double p1 = 0;
                        string s5p = obj[6];
                        double p2 = 0;
                        if (GetDouble(s3p, ref p1) && GetDouble(s5p, ref p2))
                        {
                            string s6 = obj[7];
                            int isvoidint = 0;
                            if (GetInt(s6, ref isvoidint))
                            {
                                // As with half cylinders, void reducers are dropped.
                                if (isvoidint == 0)
                                {
                                    // This constructor makes a full circle of the given radius
                                    // around the centre, lying in the plane normal to the vector.
                                    CircularArc3d arc = new CircularArc3d(pt, rad, p1);
                                    CircularArc3d arc2 = new CircularArc3d(pt1, rad1, p2);
                                    hc._curves.Add(arc);
                                    hc._curves.Add(arc2);
                                    hc._surfaceType = SurfaceType.HalfCylinder;

                                    brep.AddToHalfCylinders(hc);
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Adds the circle.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="brep">The brep.</param>
        private void AddCircle(StringCollection obj, ref BrepSimpleClone brep)
        {
            try
            {
                CECircle circle = new CECircle();

                // Record layout: centre, normal, radius. The circle goes into the brep's plain
                // curve list, not its surface lists.
                string s = obj[1];
                Point3d pt = Point3d.Origin;
                if (GetPoint(s, ref pt))
                {
                    string s1 = obj[2];
                    Vector3d vec = Vector3d.XAxis;
                    if (GetVector(s1, ref vec))
                    {
                        string s2 = obj[3];
                        double rad = 0;
                        if (GetDouble(s2, ref rad))
                        {
                            circle.Center = new PointXYZ(pt.X, pt.Y, pt.Z);
                            circle.Normal = new VectorXYZ(vec.X, vec.Y, vec.Z);
                            circle.Radius = rad;
                            brep._curves.Add(circle);
                        }
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Adds the line.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="brep">The brep.</param>
        private void AddLine(StringCollection obj, ref BrepSimpleClone brep)
        {
            try
            {
                CELine hc = new CELine();
                // Record layout: start point, end point. Both must parse or no line is added.
                string s = obj[1];
                Point3d pt = Point3d.Origin;
                string s2 = obj[2];
                Point3d pt1 = Point3d.Origin;
                if (GetPoint(s, ref pt) && GetPoint(s2, ref pt1))
                {
                    hc.StartPt = new PointXYZ(pt.X, pt.Y, pt.Z);
                    hc.EndPt = new PointXYZ(pt1.X, pt1.Y, pt1.Z);
                    brep._curves.Add(hc);
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Adds the arc.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="brep">The brep.</param>
        private void AddArc(StringCollection obj, ref BrepSimpleClone brep)
        {
            try
            {
                CEArc arc = new CEArc();

                // Record layout: first point, normal, radius, second point, third point. The
                // radius is stored as read, not derived from the three points.
                string s = obj[1];
                Point3d pt = Point3d.Origin;
                if (GetPoint(s, ref pt))
                {
                    arc.Pt1 = new PointXYZ(pt.X, pt.Y, pt.Z);
                    string s1 = obj[2];
                    Vector3d vec = Vector3d.XAxis;
                    if (GetVector(s1, ref vec))
                    {
                        arc.Normal = new VectorXYZ(vec.X, vec.Y, vec.Z);
                        string s2 = obj[3];
                        double rad = 0;
                        if (GetDouble(s2, ref rad))
                        {
                            string s2p = obj[4];
                            Point3d ptp = Point3d.Origin;
                            string s2p1 = obj[5];
                            Point3d ptp1 = Point3d.Origin;
                            if (GetPoint(s2p, ref ptp) && GetPoint(s2p1, ref ptp1))
                            {
                                arc.Pt2 = new PointXYZ(ptp.X, ptp.Y, ptp.Z);
                                arc.Pt3 = new PointXYZ(ptp1.X, ptp1.Y, ptp1.Z);
                                arc.CalculatedRadius = rad;
                                brep._curves.Add(arc);
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Adds the polyline.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="brep">The brep.</param>
        private void AddPolyline(StringCollection obj, ref BrepSimpleClone brep)
        {
            try
            {
                // The record is a run of sub-records: "LINE" plus two points, or "ARC" plus point,
                // normal, radius and two points. A sub-record cut short by the end of the record
                // stops the scan, and an entry that is neither tag is passed over. For
                // ["POLYLINE","LINE","0,0,0","1,0,0","LINE","1,0,0","1,1,0"] the tags sit at 1 and
                // 4 and two lines result.
                int icnt = obj.Count;
                for (int i = 1; i < obj.Count; i++)
                {
                    if (icnt <= i)
                    {
                        break;
                    }
                    string s = obj[i];
                    // possibility for arc as well
                    if (s.Equals("LINE"))
                    {
                        // A LINE needs entries i+1 and i+2. In the seven-entry example with a tag
                        // at 4, 7 <= 6 is false and the line is read.
                        if (icnt <= i + 2)
                        {
                            break;
                        }
                        CELine hc = new CELine();
                        string s1 = obj[i + 1];
                        Point3d pt = Point3d.Origin;
                        string s2 = obj[i + 2];
                        Point3d pt1 = Point3d.Origin;
                        if (GetPoint(s1, ref pt) && GetPoint(s2, ref pt1))
                        {
                            hc.StartPt = new PointXYZ(pt.X, pt.Y, pt.Z);
                            hc.EndPt = new PointXYZ(pt1.X, pt1.Y, pt1.Z);
                            brep._curves.Add(hc);
                        }
                        // Skips the two points; the loop step then lands on the next tag.
                        i = i + 2;
                    }
                    else
                    {
                        if (s.Equals("ARC"))
                        {
                            // An ARC needs five entries after its tag, i+1 to i+5.
                            if (icnt <= i + 5)
                            {
                                break;
                            }
                            CEArc arc = new CEArc();
                            string ss = obj[i + 1];
                            Point3d pts = Point3d.Origin;
                            if (GetPoint(ss, ref pts))
                            {
                                arc.Pt1 = new PointXYZ(pts.X, pts.Y, pts.Z);
                                string ss1 = obj[i + 2];
                                Vector3d vec = Vector3d.XAxis;
                                if (GetVector(ss1, ref vec))
                                {
                                    arc.Normal = new VectorXYZ(vec.X, vec.Y, vec.Z);
                                    string ss2 = obj[i + 3];
                                    double rad = 0;
                                    if (GetDouble(ss2, ref rad))
                                    {
                                        string ss2p = obj[(i + 4)];
                                        Point3d ptp = Point3d.Origin;
                                        string ss2p1 = obj[(i + 5)];
                                        Point3d ptp1 = Point3d.Origin;
                                        if (GetPoint(ss2p, ref ptp) && GetPoint(ss2p1, ref ptp1))
                                        {
                                            arc.Pt2 = new PointXYZ(ptp.X, ptp.Y, ptp.Z);
                                            arc.Pt3 = new PointXYZ(ptp1.X, ptp1.Y, ptp1.Z);
                                            arc.CalculatedRadius = rad;
                                            brep._curves.Add(arc);
                                        }
                                    }
                                }
                            }
                            // Advancing by four leaves the loop on the arc's last point string,
                            // which matches neither tag and is passed over, so the next tag is
                            // still found.
                            i = i + 4;
                        }
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Add3s the dpolyline.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="brep">The brep.</param>
        private void Add3dPolyline(StringCollection obj, ref BrepSimpleClone brep)
        {
            try
            {
                // Each pair of neighbouring points becomes one line, so n points give n-1 segments
                // and the last point is not joined back to the first. If one point fails to parse,
                // both segments touching it are skipped.
                for (int i = 1; i < obj.Count - 1; i++)
                {
                    string s = obj[i];
                    string s1 = obj[i + 1];
                    CELine hc = new CELine();
                    Point3d pt = Point3d.Origin;
                    Point3d pt1 = Point3d.Origin;
                    if (GetPoint(s, ref pt) && GetPoint(s1, ref pt1))
                    {
                        hc.StartPt = new PointXYZ(pt.X, pt.Y, pt.Z);
                        hc.EndPt = new PointXYZ(pt1.X, pt1.Y, pt1.Z);
                        brep._curves.Add(hc);
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Adds the ellipse.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="brep">The brep.</param>
        private void AddEllipse(StringCollection obj, ref BrepSimpleClone brep)
        {
            try
            {
                CEEllipse ell = new CEEllipse();
                // Record layout: centre, normal, major radius, minor radius, major axis, minor
                // axis. The axes are unit vectors stored in PointXYZ fields; the radii carry the
                // lengths.
                string s = obj[1];
                Point3d pt = Point3d.Origin;
                if (GetPoint(s, ref pt))
                {
                    string s1 = obj[2];
                    Vector3d vec = Vector3d.XAxis;
                    if (GetVector(s1, ref vec))
                    {
                        string s2 = obj[3];
                        double rad = 0;
                        string s3 = obj[4];
                        double rad1 = 0;
                        if (GetDouble(s2, ref rad) && GetDouble(s3, ref rad1))
                        {
                            ell.Center = new PointXYZ(pt.X, pt.Y, pt.Z);
                            ell.Normal = new VectorXYZ(vec.X, vec.Y, vec.Z);
                            string s2p = obj[5];
                            Vector3d vecp = Vector3d.XAxis;
                            if (GetVector(s2p, ref vecp))
                            {
                                string s3p = obj[6];
                                Vector3d vecp1 = Vector3d.XAxis;
                                if (GetVector(s3p, ref vecp1))
                                {
                                    ell.MajorAxis = new PointXYZ(vecp.X, vecp.Y, vecp.Z);
                                    ell.MinorAxis = new PointXYZ(vecp1.X, vecp1.Y, vecp1.Z);
                                    ell.MajorRadius = rad;
                                    ell.MinorRadius = rad1;
                                    brep._curves.Add(ell);
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Adds the nurb surface.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="brep">The brep.</param>
        private void AddNurbSurface(StringCollection obj, ref BrepSimpleClone brep)
        {
            try
            {
                IFCNurbSurface nurbsurface = new IFCNurbSurface();

                IFCNurbCurve nc = null;
                CELine cl = null;
                CEArc ar = null;
                CEEllipse ell = null;
                CECircle circl = null;

                List<string> AllCrvs = new List<string>();
                List<string> AllLines = new List<string>();
                List<string> AllArcs = new List<string>();
                List<string> AllEllipses = new List<string>();

                bool swLine = false;
                bool swArc = false;
                bool swEllipse = false;
                bool swNurb = false;
                // The record is read one entry at a time. Keyed entries "name=value" set the
                // surface's degrees, control point counts, control points, knots and weights.
                // Marker entries open and close nested curve blocks, whose entries are buffered
                // and parsed when the block ends.
                for (int i = 1; i < obj.Count; i++)
                {
                    string s = obj[i];
                    // Keys are matched with a case-sensitive Contains, and a value holding a
                    // second '=' splits into three parts and is ignored. "numControlPointsInU"
                    // does not contain "controlPoint" because of the capital C, so counts and
                    // points do not mix.
                    if (s.Contains("degreeInU"))
                    {
                        string[] dU = s.Split(new char[] { '=' });
                        if (dU.Length == 2)
                        {
                            int uval = 0;
                            if (GetInt(dU[1], ref uval))
                            {
                                nurbsurface.degreeInU = uval;
                            }
                        }
                    }
                    if (s.Contains("degreeInV"))
                    {
                        string[] dU = s.Split(new char[] { '=' });
                        if (dU.Length == 2)
                        {
                            int uval = 0;
                            if (GetInt(dU[1], ref uval))
                            {
                                nurbsurface.degreeInV = uval;
                            }
                        }
                    }
                    if (s.Contains("numControlPointsInU"))
                    {
                        string[] dU = s.Split(new char[] { '=' });
                        if (dU.Length == 2)
                        {
                            int uval = 0;
                            if (GetInt(dU[1], ref uval))
                            {
                                nurbsurface.numControlPointsInU = uval;
                            }
                        }
                    }
                    if (s.Contains("numControlPointsInV"))
                    {
                        string[] dU = s.Split(new char[] { '=' });
                        if (dU.Length == 2)
                        {
                            int uval = 0;
                            if (GetInt(dU[1], ref uval))
                            {
                                nurbsurface.numControlPointsInV = uval;
                            }
                        }
                    }
                    if (s.Contains("controlPoint"))
                    {
                        string[] dU = s.Split(new char[] { '=' });
                        if (dU.Length == 2)
                        {
                            Point3d pts = Point3d.Origin;
                            if (GetPoint(dU[1], ref pts))
                            {
                                nurbsurface.ControlPoints.Add(pts);
                            }
                        }
                    }
                    // Knots and weights are read through GetDouble, so MultBy is applied to them
                    // as it is to lengths.
                    if (s.Contains("uKnot"))
                    {
                        string[] dU = s.Split(new char[] { '=' });
                        if (dU.Length == 2)
                        {
                            double uval = 0;
                            if (GetDouble(dU[1], ref uval))
                            {
                                nurbsurface.uKnots.Add(uval);
                            }
                        }
                    }
                    if (s.Contains("vKnot"))
                    {
                        string[] dU = s.Split(new char[] { '=' });
                        if (dU.Length == 2)
                        {
                            double uval = 0;
                            if (GetDouble(dU[1], ref uval))
                            {
                                nurbsurface.vKnots.Add(uval);
                            }

                        }
                    }
                    if (s.Contains("weight"))
                    {
                        string[] dU = s.Split(new char[] { '=' });
                        if (dU.Length == 2)
                        {
                            double uval = 0;
                            if (GetDouble(dU[1], ref uval))
                            {
                                nurbsurface.weights.Add(uval);
                            }
                        }
                    }

                    // The buffer test comes before the start-marker test, so the opening marker is
                    // not buffered. The END marker is buffered, because the flag is still set when
                    // it is added. A line block is therefore start point, end point and END
                    // marker, which is why more than two entries are required.
                    if (swLine)
                    {
                        AllLines.Add(s);
                    }
                    if (s.Equals("CrvTypeLINE"))
                    {
                        swLine = true;
                        cl = new CELine();
                    }
                    if (s.Equals("CrvTypeLINE_END"))
                    {
                        swLine = false;
                        if (AllLines.Count > 2)
                        {
                            string s1 = AllLines[0];
                            Point3d pt = Point3d.Origin;
                            string s2 = AllLines[1];
                            Point3d pt1 = Point3d.Origin;
                            if (GetPoint(s1, ref pt) && GetPoint(s2, ref pt1))
                            {
                                cl.StartPt = new PointXYZ(pt.X, pt.Y, pt.Z);
                                cl.EndPt = new PointXYZ(pt1.X, pt1.Y, pt1.Z);
                                nurbsurface.lineCurves.Add(cl);
                            }
                        }
                        AllLines = new List<string>();

                    }
                    // arc check
                    if (swArc)
                    {
                        AllArcs.Add(s);
                    }
                    if (s.Equals("CrvTypeARC"))
                    {
                        swArc = true;
                        ar = new CEArc();
                        circl = new CECircle();
                    }
                    if (s.Equals("CrvTypeARC_END"))
                    {
                        swArc = false;
                        // An arc block holds first point or centre, second point, third point,
                        // normal, radius, a kind string and the END marker: seven entries in all.
                        if (AllArcs.Count == 7)
                        {
                            string s1r = AllArcs[0];
                            Point3d ptr = Point3d.Origin;
                            string s2r = AllArcs[1];
                            Point3d ptr1 = Point3d.Origin;
                            string s3r = AllArcs[2];
                            Point3d ptr2 = Point3d.Origin;
                            string s4r = AllArcs[3];
                            Vector3d ptvr = Vector3d.ZAxis;
                            string s5r = AllArcs[4];
                            double rd = 0;
                            if (GetPoint(s1r, ref ptr) && GetPoint(s2r, ref ptr1) && GetPoint(s3r, ref ptr2) && GetVector(s4r, ref ptvr) && GetDouble(s5r, ref rd))
                            {
                                // The kind string "Circle" makes a circle from the first point and
                                // the radius; anything else makes an arc through the three points.
                                if (AllArcs[5].Equals("Circle"))
                                {
                                    circl.Center = new PointXYZ(ptr.X, ptr.Y, ptr.Z);
                                    circl.Radius = rd;
                                    circl.Normal = new VectorXYZ(ptvr.X, ptvr.Y, ptvr.Z);

                                    nurbsurface.circleCurves.Add(circl);
                                }
                                else
                                {
                                    ar.Pt1 = new PointXYZ(ptr.X, ptr.Y, ptr.Z);
                                    ar.CalculatedRadius = rd;
                                    ar.Pt2 = new PointXYZ(ptr1.X, ptr1.Y, ptr1.Z);
                                    ar.Pt3 = new PointXYZ(ptr2.X, ptr2.Y, ptr2.Z);
                                    ar.Normal = new VectorXYZ(ptvr.X, ptvr.Y, ptvr.Z);

                                    nurbsurface.arcleCurves.Add(ar);
                                }
                            }
                        }
                        AllArcs = new List<string>();
                    }
                    // ellipse check

                    if (swEllipse)
                    {
                        AllEllipses.Add(s);
                    }
                    if (s.Equals("CrvTypeELLIPSE"))
                    {
                        swEllipse = true;
                        ell = new CEEllipse();
                    }
                    if (s.Equals("CrvTypeELLIPSE_END"))
                    {
                        swEllipse = false;
                        // An ellipse block holds centre, major radius, minor radius, normal and
                        // the END marker.
                        if (AllEllipses.Count == 5)
                        {
                            string s1r = AllEllipses[0];
                            Point3d ptr = Point3d.Origin;
                            string s2r = AllEllipses[1];
                            double mr = 0.0;
                            string s3r = AllEllipses[2];
                            double nr = 0.0;
                            string s4r = AllEllipses[3];
                            Vector3d ptvr = Vector3d.ZAxis;
                            if (GetPoint(s1r, ref ptr) && GetDouble(s2r, ref mr) && GetDouble(s3r, ref nr) && GetVector(s4r, ref ptvr))
                            {
                                ell.Center = new PointXYZ(ptr.X, ptr.Y, ptr.Z);
                                ell.MajorRadius = mr;
                                ell.MinorRadius = nr;
                                ell.Normal = new VectorXYZ(ptvr.X, ptvr.Y, ptvr.Z);

                                nurbsurface.ellipsCurves.Add(ell);
                            }
                        }
                        AllEllipses = new List<string>();
                    }
                    // nurb check
                    if (swNurb)
                    {
                        AllCrvs.Add(s);
                    }
                    if (s.Equals("CrvTypeNURB"))
                    {
                        swNurb = true;
                        nc = new IFCNurbCurve();
                    }
                    if (s.Equals("CrvTypeNURB_END"))
                    {
                        swNurb = false;

                        // Curve keys are tested in this order and the first match wins. The
                        // buffered END marker matches none of them.
                        foreach (string s1 in AllCrvs)
                        {
                            if (s1.Contains("GCrv"))
                            {
                                string[] dU = s1.Split(new char[] { '=' });
                                if (dU.Length == 2)
                                {
                                    int uval = 0;
                                    if (GetInt(dU[1], ref uval))
                                    {
                                        nc.degree = uval;
                                    }
                                }
                            }
                            else
                            {
                                if (s1.Contains("CTRLCrv"))
                                {
                                    string[] dU = s1.Split(new char[] { '=' });
                                    if (dU.Length == 2)
                                    {
                                        Point3d pt = Point3d.Origin;
                                        if (GetPoint(dU[1], ref pt))
                                        {
                                            nc.ControlPoints.Add(pt);
                                        }
                                    }
                                }
                                else
                                {
                                    if (s1.Contains("KnCrv"))
                                    {
                                        string[] dU = s1.Split(new char[] { '=' });
                                        if (dU.Length == 2)
                                        {
                                            double uval = 0;
                                            if (GetDouble(dU[1], ref uval))
                                            {
                                                nc.uKnots.Add(uval);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (s1.Contains("WCrv"))
                                        {
                                            string[] dU = s1.Split(new char[] { '=' });
                                            if (dU.Length == 2)
                                            {
                                                double uval = 0;
                                                if (GetDouble(dU[1], ref uval))
                                                {
                                                    nc.weights.Add(uval);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            if (s1.Contains("StartPointCrv"))
                                            {
                                                string[] dU = s1.Split(new char[] { '=' });
                                                if (dU.Length == 2)
                                                {
                                                    Point3d pt = Point3d.Origin;
                                                    if (GetPoint(dU[1], ref pt))
                                                    {
                                                        nc.StartPt = pt;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                if (s1.Contains("EndPointCrv"))
                                                {
                                                    string[] dU = s1.Split(new char[] { '=' });
                                                    if (dU.Length == 2)
                                                    {
                                                        Point3d pt = Point3d.Origin;
                                                        if (GetPoint(dU[1], ref pt))
                                                        {
                                                            nc.EndPt = pt;
                                                        }
                                                    }
                                                }
                                            }

                                        }
                                    }
                                }
                            }
                        }

                        // The curve is added even when none of its entries parsed.
                        nurbsurface.nurbCurves.Add(nc);
                        AllCrvs = new List<string>();
                    }
                    // The surface reaches the brep only when its end marker is seen, so a record
                    // without the marker adds nothing.
                    if (s.Equals("NURBSURFACE_END"))
                    {
                        brep._nurbSurfaces.Add(nurbsurface);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Adds to all breps.
        /// </summary>
        /// <param name="objData">The object data.</param>
        /// <param name="brep">The brep.</param>
        private void AddToAllBreps(List<StringCollection> objData, ref BrepSimpleClone brep)
        {
            try
            {
                // Each record's first entry is its type tag. The record goes to the matching Add
                // method only when its entry count fits that layout; records with other tags or
                // counts are skipped without notice.
                for (int index = 0; index < objData.Count; index++)
                {
                    StringCollection obj = objData[index];
                    if (obj.Count > 0)
                    {
                        if (obj[0].Equals("PLANE"))
                        {
                            AddPlane(obj, ref brep);
                        }
                        else
                        {
                            // For a hatch only entries with exactly three comma parts become
                            // boundary points, so two-coordinate points are not taken.
                            if (obj[0].Equals("HATCH") && obj.Count > 3)
                            {
                                IFCExternalSurface surf = new IFCExternalSurface();
                                for (int i = 1; i < obj.Count; i++)
                                {
                                    string s = obj[i];
                                    string[] split = s.Split(new char[] { ',' });
                                    if (split.Length == 3)
                                    {
                                        List<Point3d> pts = new List<Point3d>();
                                        Point3d pt = Point3d.Origin;
                                        if (GetPoint(s, ref pt))
                                        {
                                            surf._AllPoints.Add(new PointXYZ(pt.X, pt.Y, pt.Z));
                                        }
                                    }
                                }
                                brep._externalSurfaces.Add(surf);
                            }
                            else
                            {
                                if (obj[0].Equals("SPHERE") && obj.Count > 3)
                                {
                                    AddSphere(obj, ref brep);
                                }
                                else
                                {
                                    if (obj[0].Equals("CYLINDER") && obj.Count > 6)
                                    {
                                        AddCylinder(obj, ref brep);
                                    }
                                    else
                                    {
                                        // Half cylinders need exactly eight entries: the tag, six
                                        // points and the void flag.
                                        if (obj[0].Equals("HALFCYLINDER") && obj.Count == 8)
                                        {
                                            AddHalfCylinder(obj, ref brep);
                                        }
                                        else
                                        {
                                            if (obj[0].Equals("CONE") && obj.Count > 9)
                                            {
                                                AddCone(obj, ref brep);
                                            }
                                            else
                                            {
                                                if (obj[0].Equals("TORUS") && obj.Count >= 9)
                                                {
                                                    AddTorus(obj, ref brep);
                                                }
                                                else
                                                {
                                                    if (obj[0].Equals("ECCREDUCER") && obj.Count == 9)
                                                    {
                                                        AddEccReducer(obj, ref brep);
                                                    }
                                                    else
                                                    {
                                                        if (obj[0].Equals("CIRCLE") && obj.Count == 4)
                                                        {
                                                            AddCircle(obj, ref brep);
                                                        }
                                                        else
                                                        {
                                                            // line and arc
                                                            if (obj[0].Equals("LINE") && obj.Count == 3)
                                                            {
                                                                AddLine(obj, ref brep);
                                                            }
                                                            else
                                                            {
                                                                if (obj[0].Equals("ARC") && obj.Count == 6)
                                                                {
                                                                    AddArc(obj, ref brep);
                                                                }
                                                                else
                                                                {
                                                                    // polyline
                                                                    if (obj[0].Equals("POLYLINE") && obj.Count >= 4)
                                                                    {
                                                                        AddPolyline(obj, ref brep);
                                                                    }
                                                                    else
                                                                    {
                                                                        // 3d polyline
                                                                        if (obj[0].Equals("3DPOLYLINE") && obj.Count >= 3)
                                                                        {
                                                                            Add3dPolyline(obj, ref brep);
                                                                        }
                                                                        else
                                                                        {
                                                                            // ellipse
                                                                            if (obj[0].Equals("ELLIPSE") && obj.Count == 7)
                                                                            {
                                                                                AddEllipse(obj, ref brep);
                                                                            }
                                                                            else
                                                                            {
                                                                                // nurb
                                                                                if (obj[0].Equals("NURBSURFACE") && obj.Count >= 12)
                                                                                {
                                                                                    AddNurbSurface(obj, ref brep);
                                                                                }
                                                                                else
                                                                                {
                                                                                    // A tessellation tag only has to contain
                                                                                    // "TESSELLATE". Three-part points gather into a face
                                                                                    // until an entry with exactly one '=' closes it and
                                                                                    // starts the next one; points after the last such
                                                                                    // entry are dropped.
                                                                                    if (obj[0].Contains("TESSELLATE"))
                                                                                    {
                                                                                        try
                                                                                        {
                                                                                            IFCTessellate tess = new IFCTessellate();
                                                                                            Point3d pt = Point3d.Origin;
                                                                                            List<Point3d> pts = new List<Point3d>();
                                                                                            List<int> indices = new List<int>();
                                                                                            for (int i = 1; i < obj.Count; i++)
                                                                                            {
                                                                                                string s = obj[i];
                                                                                                string[] split = s.Split(new char[] { '=' });
                                                                                                if (split.Length == 2)
                                                                                                {
                                                                                                    // A closing entry adds the face gathered so far,
                                                                                                    // even when it is empty, as for a marker right after
                                                                                                    // the tag.
                                                                                                    tess._AllPoints.Add(pts);
                                                                                                    pts = new List<Point3d>();
                                                                                                }
                                                                                                else
                                                                                                {
                                                                                                    string[] splitsub = s.Split(new char[] { ',' });
                                                                                                    if (splitsub != null)
                                                                                                    {
                                                                                                        if (splitsub.Length == 3)
                                                                                                        {
                                                                                                            if (GetPoint(s, ref pt))
                                                                                                            {
                                                                                                                pts.Add(pt);
                                                                                                            }
                                                                                                        }
                                                                                                    }

                                                                                                }
                                                                                            }
                                                                                            // A tessellation with no closed face is not kept.
                                                                                            if (tess._AllPoints.Count > 0)
                                                                                            {
                                                                                                brep._tesselates.Add(tess);
                                                                                            }
                                                                                        }
                                                                                        catch
                                                                                        {

                                                                                        }
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        if (obj[0].Equals("TEXT"))
                                                                                        {
                                                                                            if (obj.Count >= 6)
                                                                                            {
                                                                                                try
                                                                                                {
                                                                                                    CEText cet = new CEText();

                                                                                                    Point3d pts = Point3d.Origin;
                                                                                                    Vector3d norm = Vector3d.ZAxis;
                                                                                                    // Text layout: insertion point, normal, rotation,
                                                                                                    // text, height. The rotation is read unscaled and
                                                                                                    // unrounded; the height is scaled.
                                                                                                    if (GetPoint(obj[1], ref pts) && GetVector(obj[2], ref norm))
                                                                                                    {
                                                                                                        cet.Point = new PointXYZ(pts.X, pts.Y, pts.Z);

                                                                                                        double rota = 0.0;
                                                                                                        if (GetAngle(obj[3], ref rota))
                                                                                                        {
                                                                                                            double heig = 0.0;
                                                                                                            if (GetDouble(obj[5], ref heig))
                                                                                                            {
                                                                                                                cet.rotation = rota;
                                                                                                                cet.Text = obj[4];
                                                                                                                cet.height = heig;
                                                                                                                Vector3d origy = Vector3d.YAxis;
                                                                                                                // The stored Normal is the Y axis turned by the
                                                                                                                // rotation, in radians, about the given normal, so
                                                                                                                // it gives the text's direction: a rotation of π/2
                                                                                                                // about Z turns (0,1,0) into (-1,0,0).
                                                                                                                Vector3d rotnorm = origy.RotateBy(rota, new Vector3d(norm.X, norm.Y, norm.Z));

                                                                                                                cet.Normal = new VectorXYZ(rotnorm.X, rotnorm.Y, rotnorm.Z);
                                                                                                                // Text that is empty or only whitespace is not kept.
                                                                                                                if (cet.Text.Trim().Length > 0)
                                                                                                                {
                                                                                                                    brep.Texts.Add(cet);
                                                                                                                }

                                                                                                            }
                                                                                                        }
                                                                                                    }

                                                                                                }
                                                                                                catch
                                                                                                {

                                                                                                }
                                                                                            }

                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Handles the Click event of the CancelButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // _bDone is set only by a worker loop that stopped on cancel. In that case the
                // window closes without asking again. Otherwise the worker is stopped only when the
                // confirmation is answered Yes.
                if (_bDone)
                {
                    Close();
                }
                else
                {
                    MessageBoxResult res = System.Windows.MessageBox.Show("Are you sure you want to end export now?", "Close Confirmation", MessageBoxButton.YesNo);
                    if (res == MessageBoxResult.Yes)
                    {
                        // The flag takes effect when the worker next polls it, while Close runs at
                        // once.
                        CancellationPending = true;
                        Close();
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Sets all ids.
        /// </summary>
        private void SetAllIds()
        {
            try
            {
                // Collects the parts of one drawing into one DatabaseIds and appends it to
                // EllaVioGV._databaseIds.
                DatabaseIds _databaseids = new DatabaseIds();
                _databaseids.db = acCurDb;
                Autodesk.ProcessPower.DataLinks.DataLinksManager pLnk = null;

                // Without a data link no DatabaseIds is built and nothing is appended.
                GeneralUtils.SetDataLink(ref pLnk);
                if (pLnk == null)
                {
                    return;
                }
                _filename = System.IO.Path.GetFileNameWithoutExtension(acCurDb.Filename);

                StringCollection entNames = new StringCollection();
                Plant3DUtils pnp3ds = new Plant3DUtils();

                // A local counter, separate from the field of the same name that mode 0 uses.
                int iCounter = 0;

                using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                {
                    // Access the Block table for the active database
                    BlockTable bt = (BlockTable)trans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead);
                    BlockTableRecord btr = (BlockTableRecord)trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead);

                    foreach (ObjectId id in btr)
                    {
                        // Erased entries are skipped before the cancel check, so a cancel is
                        // noticed on the next live entity.
                        if (!id.IsErased && !id.IsEffectivelyErased)
                        {
                            try
                            {
                                // Cancelling clears every entry in EllaVioGV._databaseIds,
                                // including drawings collected before this one.
                                if (CancellationPending == true)
                                {
                                    _bDone = true;
                                    EllaVioGV._databaseIds.Clear();
                                    return;
                                }
                                Entity e = trans.GetObject(id, OpenMode.ForRead, false, true) as Entity;
                                // Hidden entities are not collected and do not advance the
                                // progress.
                                if (!e.Visible)
                                {
                                    continue;
                                }
                                // _databaseids is passed by reference for the helper to fill.
                                // Whether any part was added is known only from the _Plants count
                                // checked after the loop.
                                GeneralUtils.SetSelectionData(ref _databaseids, trans, pLnk, id, true);

                                iCounter += 1;
                                // Progress counts the visible entities handled, against a maximum
                                // that was only estimated from the object count.
                                worker.ReportProgress(iCounter);
                            }
                            catch (System.Exception)
                            {
                            }
                        }
                    }
                    // A drawing that yields no parts is not appended, so EllaVioGV._databaseIds
                    // holds only drawings with parts.
                    if (_databaseids._Plants.Count > 0)
                    {
                        EllaVioGV._databaseIds.Add(_databaseids);
                    }
                }
            }
            catch (System.Exception)
            {

            }


        }

        /// <summary>
        /// Adds the pipe.
        /// </summary>
        /// <param name="brep">The brep.</param>
        /// <param name="col">The col.</param>
        /// <param name="isInsulation">if set to <c>true</c> [is insulation].</param>
        /// <param name="entNames">The ent names.</param>
        /// <param name="plnt">The plnt.</param>
        private void AddPipe(ref BrepSimpleClone brep, StringCollection col, bool isInsulation, StringCollection entNames, Plant3DPartData plnt)
        {
            try
            {
                // The brep takes the counter, names and part before the record test, but reaches
                // _AllBreps only when the record is a CYLINDER with more than six entries.
                brep.iEllipCylinder = iEllipCylinder;
                brep.entNames = entNames;
                brep._plnt = plnt;
                if (col.Count > 6 && col[0].Equals("CYLINDER"))
                {
                    brep._IsInsulation = isInsulation;
                    AddCylinder(col, ref brep);
                    _AllBreps.Add(brep);
                }
            }
            catch { }
        }

        /// <summary>
        /// Does the just pipe.
        /// </summary>
        /// <param name="cols">The cols.</param>
        /// <param name="entNames">The ent names.</param>
        /// <param name="plnt">The plnt.</param>
        private void DoJustPipe(StringCollection cols, StringCollection entNames, Plant3DPartData plnt)
        {
            try
            {
                // Builds the non-insulation cylinder of a pipe and colours it with the part's own
                // colour.
                BrepSimpleClone brep = new BrepSimpleClone();
                AddPipe(ref brep, cols, false, entNames, plnt);
                brep.RED = plnt.Red;
                brep.GREEN = plnt.Green;
                brep.BLUE = plnt.Blue;
            }
            catch { }
        }
        /// <summary>
        /// Does the pipe.
        /// </summary>
        /// <param name="cols1">The cols1.</param>
        /// <param name="entNames">The ent names.</param>
        /// <param name="plnt">The plnt.</param>
        private void DoPipe(List<StringCollection> cols1, StringCollection entNames, Plant3DPartData plnt)
        {
            try
            {
                // The insulation split needs exactly two cylinders, a positive insulation diameter
                // on the part and insulation export on. Otherwise only the first cylinder is
                // exported as plain pipe and any others are left out.
                if (cols1.Count == 2 && plnt.InsulationDiameter > 0 && EllaVioGV.AddInsulation)
                {
                    StringCollection col0 = cols1[0];
                    StringCollection col1 = cols1[1];
                    // Index 4 of a CYLINDER record is its radius (see AddCylinder). The raw values
                    // are compared before any scaling, parsed invariant like ConvertToDouble.
                    bool bOk1 = double.TryParse(col0[4], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out double outer);
                    bool bOk2 = double.TryParse(col1[4], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out double inner);

                    // Precondition: each record has more than six entries, since index 4 is read
                    // before the counts are tested. ExplodeInDBX passes only such records.
                    if (col0.Count > 6 && col1.Count > 6 && bOk1 && bOk2)
                    {

                        // The wider cylinder is the insulation. Radii "60" and "50" make col0 the
                        // insulation and col1 the pipe; equal radii take the other branch and make
                        // col1 the insulation.
                        if (outer > inner)
                        {
                            //first insulation, then pipe 
                            BrepSimpleClone brep = new BrepSimpleClone();
                            AddPipe(ref brep, col0, true, entNames, plnt);
                            // Insulation uses the colour set in EllaVioGV unless the pipe colour
                            // is to be used for it.
                            if (!EllaVioGV.UsePipeColor)
                            {
                                brep.RED = EllaVioGV.R;
                                brep.GREEN = EllaVioGV.G;
                                brep.BLUE = EllaVioGV.B;
                            }
                            else
                            {
                                brep.RED = plnt.Red;
                                brep.GREEN = plnt.Green;
                                brep.BLUE = plnt.Blue;
                            }
                            DoJustPipe(col1, entNames, plnt);
                        }
                        else
                        {
                            // first pipe, next insulation
                            BrepSimpleClone brep = new BrepSimpleClone();
                            AddPipe(ref brep, col1, true, entNames, plnt);
                            if (!EllaVioGV.UsePipeColor)
                            {
                                brep.RED = EllaVioGV.R;
                                brep.GREEN = EllaVioGV.G;
                                brep.BLUE = EllaVioGV.B;
                            }
                            else
                            {
                                brep.RED = plnt.Red;
                                brep.GREEN = plnt.Green;
                                brep.BLUE = plnt.Blue;
                            }
                            DoJustPipe(col0, entNames, plnt);
                        }
                    }
                }
                else
                {
                    if (cols1.Count > 0)
                    {
                        DoJustPipe(cols1[0], entNames, plnt);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Progresses all object ids.
        /// </summary>
        private void ProgressAllObjectIds()
        {
            try
            {
                // The document stays locked while the parts are exploded and is unlocked after the
                // last drawing. The explode helper is disposed when the using block ends.
                using (MgExplodedSolids explode = new MgExplodedSolids())
                {
                    // A fresh list for each run, so GetBrep returns only breps from this run.
                    _AllBreps = new List<BrepSimpleClone>();
                    explode.LockDocument();
                    icount = 0;
                    foreach (DatabaseIds ids in EllaVioGV._databaseIds)
                    {
                        _filename = System.IO.Path.GetFileNameWithoutExtension(ids.db.Filename);

                        foreach (Plant3DPartData p3dData in ids._Plants)
                        {

                            try
                            {
                                ObjectId id = p3dData.ObjectId;
                                // An erased or null id is still processed if it is well behaved;
                                // the validity and residency test below then decides.
                                if (id.IsErased || id.IsEffectivelyErased || id.IsNull)
                                {
                                    // check if well behaved xref.
                                    if (id.IsWellBehaved == false)
                                    {
                                        continue;
                                    }
                                }

                                // Ids that are not valid or whose objects are not loaded in memory
                                // are skipped.
                                if (!id.IsValid || !id.IsResident)
                                {
                                    continue;
                                }
                                // ignore cross viewport issue with viewports
                                if (id.ObjectClass.Name.Equals("AcDbViewport") || p3dData.PnPClassName.Equals("POINT")
                                    || id.ObjectClass.Name.Equals("AcDbPoint")
                                    || id.ObjectClass.Name.Contains("Dimension")
                                    || id.ObjectClass.Name.Contains("AcDbHelix")
                                    || id.ObjectClass.Name.Contains("AcDbAttributeDefinition")
                                    || id.ObjectClass.Name.Equals("AcDbLeader"))
                                {
                                    // Viewports, points, dimensions, helices, attribute
                                    // definitions and leaders are skipped and give no shapes.
                                    continue;
                                }
                                // New Quazi 
                                if (_isquazi && iCounter > EllaVioGV.MaxQuaziNum)
                                {
                                    // iCounter starts at 0 and grows per part handled. With
                                    // MaxQuaziNum 10, parts are handled while iCounter is 0 to 10,
                                    // eleven in all. Later parts are skipped, and the cancel check
                                    // below is not reached for them.
                                    continue;
                                }
                                // end of new Quazi
                                if (CancellationPending == true)
                                {
                                    // A cancel drops both the breps built so far and every
                                    // collected drawing, so nothing partial is handed back.
                                    _bDone = true;
                                    _AllBreps.Clear();
                                    EllaVioGV._databaseIds.Clear();
                                    return;
                                }
                                bool bdo = true;
                                // Class names are compared exactly and case-sensitively with the
                                // filter entries.
                                if (m_bManual && m_entityfilter.Count > 0)
                                {
                                    bdo = false;
                                    foreach (string s in m_entityfilter)
                                    {
                                        if (s.Equals(p3dData.PnPClassName))
                                        {
                                            bdo = true;
                                            break;
                                        }
                                    }
                                }
                                if (!bdo)
                                {
                                    continue;
                                }


                                // icount restarts for each part, so the progress text shows the
                                // records of this part only.
                                icount = 0;

                                // Plant builds go through ExplodeInDBX, which also handles pipes,
                                // insulation and nested parts; other builds go through
                                // AddToShapesACAD.
                                if (EllaVioGV.GetAcadVersionType() == AcadVersionType.PLANT)
                                {
                                    // An empty ExtendedType falls back to the class name, which
                                    // ExplodeInDBX compares with "PIPE" and AddTorus with "ELBOW".
                                    if (p3dData.ExtendedType.Trim().Length == 0)
                                    {
                                        p3dData.ExtendedType = p3dData.PnPClassName;
                                    }
                                    AddToShapes(explode, p3dData, id);
                                }
                                else
                                {
                                    if (id.ObjectClass.Name.Equals("AcDbHatch"))
                                    {
                                        // Outside Plant, hatches are given the HATCH type so later
                                        // stages see them as such.
                                        p3dData.ExtendedType = "HATCH";
                                    }
                                    AddToShapesACAD(explode, p3dData, id);
                                }
                                // The report passes the counter before it is raised, so the first
                                // part reports 0.
                                _name = id.ObjectClass.DxfName + " # Faces= " + icount.ToString();
                                worker.ReportProgress(iCounter);
                                iCounter += 1;

                            }
                            catch (System.Exception)
                            {
                            }
                        }
                    }
                    explode.UnlockDocument();
                }
            }
            catch { }
        }

        /// <summary>
        /// Sets the new part.
        /// </summary>
        /// <param name="sup">The sup.</param>
        /// <param name="subpart">The subpart.</param>
        /// <param name="plnt">The plnt.</param>
        private void SetNewPart(XDATAList sup, ref Plant3DPartData subpart, Plant3DPartData plnt)
        {
            // Builds a nested part from one XDATA entry. The application name becomes its class,
            // each "name=value" string becomes a property pair, and the colour comes from the
            // parent part. Strings with no '=' or with more than one are skipped.
            subpart.PnPClassName = sup.AppName;
            foreach (string s3 in sup.PropValues)
            {
                string[] arr = s3.Split(new char[] { '=' });
                if (arr.Length == 2)
                {
                    subpart.PropNames.Add(arr[0]);
                    subpart.PropValues.Add(arr[1]);

                }
            }
            subpart.Red = plnt.Red;
            subpart.Green = plnt.Green;
            subpart.Blue = plnt.Blue;
            subpart.IsPlant3d = true;
        }

        /// <summary>
        /// Removes the AnynumousBLKS.
        /// </summary>
        /// <param name="entNamesSub">The ent names sub.</param>
        /// <returns></returns>
        private StringCollection RemoveAnynumousBlks(StringCollection entNamesSub)
        {
            // Returns a new list without the names beginning with '*', which AutoCAD uses for
            // anonymous blocks. Order is kept, but once a name is dropped the positions no longer
            // line up with the input.
            StringCollection ssnew = new StringCollection();
            foreach (string str in entNamesSub)
            {
                if (!str.StartsWith("*"))
                {
                    ssnew.Add(str);
                }
            }
            return ssnew;
        }

        /// <summary>
        /// Adds the insulation.
        /// </summary>
        /// <param name="plnt">The plnt.</param>
        /// <param name="objData1">The object data1.</param>
        private void AddInsulation(Plant3DPartData plnt, List<StringCollection> objData1)
        {
            // The whole group becomes one brep flagged as insulation, added to _AllBreps after its
            // records are parsed.
            BrepSimpleClone brep1 = new BrepSimpleClone();
            brep1._plnt = plnt;
            brep1._IsInsulation = true;
            // Insulation takes the colour from EllaVioGV unless UsePipeColor asks for the part's
            // colour, the same rule DoPipe applies.
            if (!EllaVioGV.UsePipeColor)
            {
                brep1.RED = EllaVioGV.R;
                brep1.GREEN = EllaVioGV.G;
                brep1.BLUE = EllaVioGV.B;
            }
            else
            {
                brep1.RED = plnt.Red;
                brep1.GREEN = plnt.Green;
                brep1.BLUE = plnt.Blue;
            }
            AddToAllBreps(objData1, ref brep1);
            _AllBreps.Add(brep1);
        }

        /// <summary>
        /// Adds the one ent.
        /// </summary>
        /// <param name="objData1">The object data1.</param>
        /// <param name="entNames">The ent names.</param>
        /// <param name="plnt">The plnt.</param>
        /// <param name="icount">The icount.</param>
        /// <param name="id">The identifier.</param>
        /// <param name="iadded">The iadded.</param>
        private void AddOneEnt(List<StringCollection> objData1, StringCollection entNames, Plant3DPartData plnt, ref int icount, ObjectId id, ref int iadded)
        {
            try
            {
                // One brep per group of records. The icount parameter is the field passed by
                // reference, so it grows by the group's record count, and iadded counts the breps
                // made.
                BrepSimpleClone brep = new BrepSimpleClone();
                brep._IsInsulation = false;
                brep._plnt = plnt;
                brep.iEllipCylinder = iEllipCylinder;
                brep.entNames = entNames;
                AddToAllBreps(objData1, ref brep);
                iadded = iadded + 1;
                icount = icount + objData1.Count;
                brep.RED = plnt.Red;
                brep.GREEN = plnt.Green;
                brep.BLUE = plnt.Blue;
                // StructuralName on the part becomes the entity's DXF class name, overwriting any
                // earlier value on the same part object.
                plnt.StructuralName = id.ObjectClass.DxfName;
                _AllBreps.Add(brep);
            }
            catch { }
        }

        /// <summary>
        /// Adds the combined ents.
        /// </summary>
        /// <param name="iadded">The iadded.</param>
        /// <param name="entNames">The ent names.</param>
        /// <param name="plnt">The plnt.</param>
        /// <param name="objData5">The object data5.</param>
        /// <param name="id">The identifier.</param>
        private void AddCombinedEnts(ref int iadded, StringCollection entNames, Plant3DPartData plnt, List<List<StringCollection>> objData5, ObjectId id)
        {
            try
            {
                // iadded is reset, so it ends as the number of non-empty groups merged here, not a
                // running total.
                iadded = 0;
                // check if elements are not empty, else remove.
                BrepSimpleClone brep = new BrepSimpleClone();
                // Every non-empty group is parsed into the same brep, so their shapes form one
                // exported element. The brep is kept only if at least one group was non-empty.
                foreach (List<StringCollection> objData1 in objData5)
                {
                    if (objData1.Count == 0)
                    {
                        continue;
                    }
                    brep.iEllipCylinder = iEllipCylinder;
                    brep.entNames = entNames;
                    brep._plnt = plnt;
                    AddToAllBreps(objData1, ref brep);
                    iadded = iadded + 1;
                    // Here the field icount is raised directly, by the record count of each merged
                    // group.
                    icount = icount + objData1.Count;
                }
                if (iadded > 0)
                {
                    brep.RED = plnt.Red;
                    brep.GREEN = plnt.Green;
                    brep.BLUE = plnt.Blue;
                    plnt.StructuralName = id.ObjectClass.DxfName;
                    _AllBreps.Add(brep);
                }
            }
            catch { }
        }

        /// <summary>
        /// Adds the multiple ents.
        /// </summary>
        /// <param name="objData5">The object data5.</param>
        /// <param name="entNames">The ent names.</param>
        /// <param name="plnt">The plnt.</param>
        /// <param name="id">The identifier.</param>
        /// <param name="iadded">The iadded.</param>
        private void AddMultipleEnts(List<List<StringCollection>> objData5, StringCollection entNames, Plant3DPartData plnt, ObjectId id, ref int iadded)
        {
            try
            {
                // Only the first element keeps the part's Guid, as a GlobalId is unique in the file;
                // the others take the part's data without it.
                Plant3DPartData part = plnt;
                Plant3DPartData others = plnt.Copy();
                others.PnPGuid = "";
                foreach (List<StringCollection> objData1 in objData5)
                {
                    if (objData1.Count == 0)
                    {
                        continue;
                    }
                    AddOneEnt(objData1, entNames, part, ref icount, id, ref iadded);
                    // After the first non-empty group, every later group shares the same Guid-less
                    // copy. For groups [empty, A, B], A keeps the Guid and B gets the copy.
                    part = others;
                }
            }
            catch { }
        }
        /// <summary>
        /// Rounds to five decimals, so 1.234567 becomes 1.23457. Used to build the shared point
        /// list.
        /// </summary>
        private double TR(double d)
        {
            return Math.Round(d, 5);
        }

        /// <summary>
        /// Gathers points from the breps passed to the constructor: tessellation points, line ends,
        /// plane points and cylinder ends, each rounded by TR. Other curve and surface kinds add
        /// nothing, and repeated points are kept.
        /// </summary>
        private void AppendToAllPoints(ref List<Point3d> raw)
        {
            try
            {
                foreach (BrepSimpleClone bp in breps)
                {
                    foreach (IFCTessellate tess in bp._tesselates)
                    {
                        foreach (List<Point3d> pts in tess._AllPoints)
                        {
                            foreach (Point3d pt in pts)
                            {
                                raw.Add(new Point3d(TR(pt.X), TR(pt.Y), TR(pt.Z)));
                            }
                        }
                    }
                    foreach (CECurve cur in bp._curves)
                    {
                        if (cur is CELine)
                        {
                            CELine cline = (CELine)cur;
                            Point3d pt = new Point3d(cline.StartPt.x, cline.StartPt.y, cline.StartPt.z);
                            raw.Add(new Point3d(TR(pt.X), TR(pt.Y), TR(pt.Z)));

                            pt = new Point3d(cline.EndPt.x, cline.EndPt.y, cline.EndPt.z);
                            raw.Add(new Point3d(TR(pt.X), TR(pt.Y), TR(pt.Z)));
                        }
                    }
                    foreach (IFCFlatPlane plane in bp._planes)
                    {
                        foreach (PointXYZ pt in plane._points)
                        {
                            Point3d pts = new Point3d(pt.x, pt.y, pt.z);
                            raw.Add(new Point3d(TR(pts.X), TR(pts.Y), TR(pts.Z)));
                        }
                    }
                    foreach (IFCCylinder cyl in bp._cylinders)
                    {
                        Point3d pt = new Point3d(cyl.startPt.X, cyl.startPt.Y, cyl.startPt.Z);
                        raw.Add(new Point3d(TR(pt.X), TR(pt.Y), TR(pt.Z)));
                        pt = new Point3d(cyl.endPt.X, cyl.endPt.Y, cyl.endPt.Z);
                        raw.Add(new Point3d(TR(pt.X), TR(pt.Y), TR(pt.Z)));
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// Generates the ifc.
        /// </summary>
        private void GenerateIFC(bool isquazi)
        {
            try
            {
                // Only IFC2x3 and IFC2x2 are mapped to their own schemas here; IFC4 is the
                // starting value.
                IFCoutCommon.IFCVersion version = IFCoutCommon.IFCVersion.IFC4;
                // Only IFC2x3 and IFC2x2 map to their own versions. Every other release value
                // is written as IFC4.
                if (_releaseVersion == EllaVio.HelperClasses.ReleaseVersion.IFC2x3)
                {
                    version = IFCoutCommon.IFCVersion.IFC2x3;
                }
                else
                {
                    if (_releaseVersion == EllaVio.HelperClasses.ReleaseVersion.IFC2x2)
                    {
                        version = IFCoutCommon.IFCVersion.IFC2x2;
                    }
                }
                // The writer targets FilePath with the chosen schema, the colour flag and the
                // current IFC units.
                IFCoutCommon.EntryPoint entryPoint = new IFCoutCommon.EntryPoint(0, FilePath, version, EllaVioGV.m_bShowColor, (IFCoutCommon.IFCUnits)EllaVioCurrentGlobalVars._IFCUnits);
                int iCounter = 0;
                // The writer is told the brep count up front, the same count the constructor used
                // as the progress maximum.
                entryPoint.SetNumOFEntities(breps.Count);
                entryPoint.SetExportLayer(EllaVioGV.ExportLayer);
                // Standard and Tabbed map to the writer's own modes; any other setting is written
                // in Component mode.
                IFCoutCommon.ExportedPropertyMode mode = IFCoutCommon.ExportedPropertyMode.Component;
                if (EllaVioGV._ExportedPropertyMode == ExportedPropertyMode.Standard)
                {
                    mode = IFCoutCommon.ExportedPropertyMode.Standard;
                }
                else
                {
                    if (EllaVioGV._ExportedPropertyMode == ExportedPropertyMode.Tabbed)
                    {
                        mode = IFCoutCommon.ExportedPropertyMode.Tabbed;
                    }
                }
                entryPoint.SetExportedPropertyMode(mode);
                entryPoint.SetExportWithValueOnly(EllaVioGV._bExportWithValueOnly);
                entryPoint.SetGroupTabName(EllaVioGV._CustomizedPropsFile.GroupName);
                // Customized property sets are passed only in Tabbed mode and only when there is
                // at least one. Each is copied field by field into the writer's own types, and an
                // entry that throws is left out.
                if (EllaVioGV._ExportedPropertyMode == ExportedPropertyMode.Tabbed)
                {
                    if (EllaVioGV._CustomizedPropsFile._CustomizedProps.Count > 0)

                    {
                        List<IFCoutCommon.CustomizedProps> newprops = new List<IFCoutCommon.CustomizedProps>();
                        foreach (EllaVio.Models.CustomizedProps pc in EllaVioGV._CustomizedPropsFile._CustomizedProps)
                        {
                            try
                            {
                                IFCoutCommon.CustomizedProps cp = new IFCoutCommon.CustomizedProps();
                                cp.Name = pc.Name;
                                cp.OrignalName = pc.OrignalName;
                                List<IFCoutCommon.PropData> pdc = new List<IFCoutCommon.PropData>();

                                foreach (EllaVio.Models.PropData p1 in pc._PropData)
                                {
                                    IFCoutCommon.PropData pd1 = new IFCoutCommon.PropData();
                                    pd1.Property = p1.Property;
                                    pd1.ModifiedProperty = p1.ModifiedProperty;
                                    pdc.Add(pd1);

                                }
                                cp._PropData = pdc;
                                newprops.Add(cp);
                            }
                            catch { }
                        }
                        entryPoint.SetcustomProps(newprops);
                    }
                }


                // All point positions are collected first and handed to GenerateIFCModelAll once,
                // before any brep is written.
                List<Point3d> rawpt = new List<Point3d>();
                AppendToAllPoints(ref rawpt);
                // rawpt now contains the raw data of the actual point3ds.
                List<IFCoutCommon.Point3D> pData = new List<IFCoutCommon.Point3D>();
                foreach (Point3d pt in rawpt)
                {
                    pData.Add(new IFCoutCommon.Point3D(pt.X, pt.Y, pt.Z));
                }

                // A failure here is swallowed and the per-brep writes still run.
                try
                {
                    entryPoint.GenerateIFCModelAll(pData,isquazi);
                }
                catch { 
                }

                // Each brep is converted to the writer's type and written on its own. A brep that
                // throws is skipped but still counts toward progress.
                foreach (BrepSimpleClone brep in breps)
                {
                    // A cancel clears the collected drawings and returns before CreateTheIFCFile
                    // is called, so OK stays false.
                    if (CancellationPending == true)
                    {
                        _bDone = true;
                        EllaVioGV._databaseIds.Clear();
                        return;
                    }
                    try
                    {
                        entryPoint.GenerateIFCModel((IFCoutCommon.BrepSimpleClone)brep,isquazi);
                    }
                    catch { }
                    iCounter += 1;
                    worker.ReportProgress(iCounter);
                }

                try
                {
                    // csMessage and OK are set only when CreateTheIFCFile reports success. An
                    // empty csMessage after the window closes means it did not.
                    if (entryPoint.CreateTheIFCFile())
                    {
                        // The message is the entity count formatted by GetUnitsUsed, a newline and
                        // the target path.
                        csMessage = GeneralUtils.GetUnitsUsed(entryPoint.Count().ToString()) + " \n" + FilePath;
                        OK = true;
                    }
                }
                catch { }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Explodes one Plant part with the DBX. A pipe's solid cylinder records go to DoPipe,
        /// which splits off the insulation. Otherwise the groups the DBX marks as insulation go to
        /// AddInsulation; with nested export, a group whose block has an XDATA entry of the part
        /// (BlockName) becomes its own part (SetNewPart), and the rest become one brep per group
        /// or one combined brep. Insulation groups are dropped when insulation is off. The XDATA
        /// entries that name a block are used up here, so the part itself is not classed by them;
        /// the others (a plain entity's XDATA) stay with the part.
        /// </summary>
        private void ExplodeInDBX(MgExplodedSolids mgExplode, Plant3DPartData plnt, ObjectId id)
        {
            StringCollection _subpartNames = new StringCollection();
            StringCollection _NotVisiblesubpartNames = new StringCollection();
            _insulationIdices = new List<int>();
            // ExplodeSolid fills the name lists and insulation indices by reference.
            // ConvertFromMgdClass5 then returns the records grouped in lists, and the code treats
            // index i of objData5 as the group that _insulationIdices and the name lists refer to
            // by position.
            mgExplode.ExplodeSolid(id, EllaVioCurrentGlobalVars.UnitMultiplier(), plnt.PnPClassName,
                        GeneralUtils.GetMaxNumber(), EllaVioGV._MinArea,
                        ref _subpartNames, EllaVioGV.m_bExportMesh, _bIncludeAcadEntities, EllaVioGV.ImportingProgram,
                        EllaVioGV._ExplodeBlocksCheck, plnt.IsBlock, plnt.Mat.Translation, ref _NotVisiblesubpartNames, EllaVioGV.ExportNestedEntities, EllaVioGV._HatchPatternOptions,
                        plnt.InsulationDiameter, ref _insulationIdices);
            List<List<StringCollection>> objData5 = new List<List<StringCollection>>();
            mgExplode.ConvertFromMgdClass5(ref objData5);
            // XDATA entries that name a block are split off for matching against nested blocks;
            // the part keeps the others.
            List<XDATAList> nested = plnt.XDATAListCol.FindAll(x => x.BlockName.Length > 0);
            plnt.XDATAListCol = plnt.XDATAListCol.FindAll(x => x.BlockName.Length == 0);

            List<StringCollection> cylinders = new List<StringCollection>();
            // The pipe test ignores case, unlike the ELBOW test in AddTorus.
            bool bPipe = plnt.ExtendedType.Equals("PIPE", StringComparison.OrdinalIgnoreCase);
            for (int i = 0; i < objData5.Count; i++)
            {
                if (_insulationIdices.Contains(i) && !EllaVioGV.AddInsulation)
                {
                    continue;
                }
                foreach (StringCollection col in objData5[i])
                {
                    // For a pipe only solid cylinder records count; a void flag of "1" at index 6
                    // leaves a record out.
                    if (bPipe && col.Count > 6 && col[0].Equals("CYLINDER") && !col[6].Equals("1"))
                    {
                        cylinders.Add(col);
                    }
                }
            }
            // Once a pipe yields cylinders, its other records are not exported.
            if (cylinders.Count > 0)
            {
                icount += cylinders.Count;
                DoPipe(cylinders, _subpartNames, plnt);
                return;
            }

            StringCollection blocks = RemoveAnynumousBlks(_NotVisiblesubpartNames);
            // Splitting needs nested export on, at least one block XDATA entry, and one
            // non-anonymous block name per group, so that name i belongs to group i.
            bool bSplit = EllaVioGV.ExportNestedEntities && nested.Count > 0 && blocks.Count == objData5.Count;
            List<List<StringCollection>> rest = new List<List<StringCollection>>();
            int iadded = 0;
            for (int i = 0; i < objData5.Count; i++)
            {
                // Takes the first entry whose BlockName equals this group's block name; without a
                // match the group goes to the rest.
                XDATAList sup = bSplit ? nested.Find(x => x.BlockName.Equals(blocks[i])) : null;
                // Insulation groups never join the rest; when insulation is off or the group is
                // empty they are dropped.
                if (_insulationIdices.Contains(i))
                {
                    if (EllaVioGV.AddInsulation && objData5[i].Count > 0)
                    {
                        icount += objData5[i].Count;
                        AddInsulation(plnt, objData5[i]);
                    }
                }
                else if (sup != null && objData5[i].Count > 0)
                {
                    Plant3DPartData subpart = new Plant3DPartData();
                    SetNewPart(sup, ref subpart, plnt);
                    AddOneEnt(objData5[i], _subpartNames, subpart, ref icount, id, ref iadded);
                }
                else
                {
                    rest.Add(objData5[i]);
                }
            }
            // Without a split, nested export with one sub-part name per group gives one brep per
            // remaining group; otherwise the remaining groups merge into one brep. The count test
            // uses all groups, while rest may already be shorter once insulation groups were taken
            // out.
            if (EllaVioGV.ExportNestedEntities && !bSplit && objData5.Count == _subpartNames.Count)
            {
                AddMultipleEnts(rest, _subpartNames, plnt, id, ref iadded);
            }
            else
            {
                AddCombinedEnts(ref iadded, _subpartNames, plnt, rest, id);
            }
        }

        /// <summary>
        /// Adds to shapes.
        /// </summary>
        /// <param name="mgExplode">The mg explode.</param>
        /// <param name="plnt">The plnt.</param>
        /// <param name="id">The identifier.</param>
        private void AddToShapes(MgExplodedSolids mgExplode, Plant3DPartData plnt, ObjectId id)
        {
            {
                try
                {
                    // Any exception from the explode or the parse ends this part only; the walk in
                    // ProgressAllObjectIds goes on with the next part.
                    ExplodeInDBX(mgExplode, plnt, id);
                }
                catch (System.Exception)
                {
                }
            }
        }

        /// <summary>
        /// Adds to shapes ACAD.
        /// </summary>
        /// <param name="mgExplode">The mg explode.</param>
        /// <param name="plnt">The plnt.</param>
        /// <param name="id">The identifier.</param>
        private void AddToShapesACAD(MgExplodedSolids mgExplode, Plant3DPartData plnt, ObjectId id)
        {
            try
            {
                {
                    // Mesh export is read from the same global as in ExplodeInDBX, and the explode
                    // call matches it; here the groups are then matched only by block name.
                    bool valu = EllaVioGV.m_bExportMesh;
                    StringCollection _subpartNames = new StringCollection();
                    StringCollection _NotVisiblesubpartNames = new StringCollection();
                    _insulationIdices = new List<int>();
                    mgExplode.ExplodeSolid(id, EllaVioCurrentGlobalVars.UnitMultiplier(), plnt.PnPClassName,
                                GeneralUtils.GetMaxNumber(), EllaVioGV._MinArea,
                                ref _subpartNames, valu, _bIncludeAcadEntities, EllaVioGV.ImportingProgram,
                                EllaVioGV._ExplodeBlocksCheck, plnt.IsBlock, plnt.Mat.Translation, ref _NotVisiblesubpartNames, EllaVioGV.ExportNestedEntities, EllaVioGV._HatchPatternOptions,
                                plnt.InsulationDiameter, ref _insulationIdices);

                    List<List<StringCollection>> objData5 = new List<List<StringCollection>>();
                    mgExplode.ConvertFromMgdClass5(ref objData5);

                    int iadded = 0;

                    // Nested matching runs only with nested export on and one sub-part name per
                    // group; otherwise all groups merge into one brep.
                    if (objData5.Count == _subpartNames.Count && EllaVioGV.ExportNestedEntities)
                    {
                        // see if we can match the strings with what we have in the Xdata.
                        // each xdata will be part of the above.
                        _NotVisiblesubpartNames = RemoveAnynumousBlks(_NotVisiblesubpartNames);

                        // Dropping anonymous names can shorten the list. The count test below then
                        // fails, and every non-empty group becomes its own brep carrying the
                        // parent's data (its Guid only on the first).
                        if (_NotVisiblesubpartNames.Count > 0 && plnt.XDATAListCol.Count > 0)
                        {
                            // see if we can match a full plant3d part.
                            if (_NotVisiblesubpartNames.Count == objData5.Count)
                            {
                                List<List<StringCollection>> objdata2 = new List<List<StringCollection>>();
                                List<int> isubparts = new List<int>();
                                List<int> irest = new List<int>();
                                bool bfound = false;
                                List<XDATAList> xdataList = new List<XDATAList>();
                                int i = 0;
                                // Each block name is looked up among all XDATA entries of the
                                // part, first match wins. Matched positions go to isubparts with
                                // their entry, unmatched ones to irest.
                                foreach (string subpart in _NotVisiblesubpartNames)
                                {
                                    bfound = false;
                                    foreach (XDATAList sup in plnt.XDATAListCol)
                                    {
                                        if (subpart.Equals(sup.BlockName))
                                        {

                                            bfound = true;
                                            xdataList.Add(sup);
                                            isubparts.Add(i);
                                            break;
                                        }
                                    }
                                    if (!bfound)
                                    {
                                        irest.Add(i);
                                    }
                                    i++;
                                }
                                // add the subparts first.
                                for (int a = 0; a < isubparts.Count; a++)
                                {
                                    // Each matched group becomes its own part built from its XDATA
                                    // entry, in block-name order.
                                    Plant3DPartData subpart = new Plant3DPartData();
                                    SetNewPart(xdataList[a], ref subpart, plnt);
                                    AddOneEnt(objData5[isubparts[a]], _subpartNames, subpart, ref icount, id, ref iadded);
                                }
                                // add the rest;
                                Plant3DPartData rest = new Plant3DPartData();
                                for (int a = 0; a < irest.Count; a++)
                                {
                                    objdata2.Add(objData5[irest[a]]);
                                    // The leftover part is classed by the entity's DXF name unless
                                    // the parent has a PnPClassName property, whose value wins. It
                                    // takes the parent's property names and values.
                                    rest.PnPClassName = id.ObjectClass.DxfName;
                                    for (int a1 = 0; a1 < plnt.PropNames.Count; a1++)
                                    {
                                        if (plnt.PropNames[a1].Equals("PnPClassName"))
                                        {
                                            rest.PnPClassName = plnt.PropValues[a1];
                                            break;
                                        }
                                    }
                                    rest.PropNames = plnt.PropNames;
                                    rest.PropValues = plnt.PropValues;
                                }
                                // The leftover groups merge into one brep; if every group matched,
                                // none is made.
                                if (objdata2.Count > 0)
                                {
                                    AddCombinedEnts(ref iadded, _subpartNames, rest, objdata2, id);
                                }
                            }
                            else
                            {
                                // One brep per non-empty group, all carrying the parent part's
                                // data (its Guid only on the first).
                                AddMultipleEnts(objData5, _subpartNames, plnt, id, ref iadded);
                            }
                        }
                        else
                        {
                            AddMultipleEnts(objData5, _subpartNames, plnt, id, ref iadded);
                        }
                    }
                    else
                    {
                        AddCombinedEnts(ref iadded, _subpartNames, plnt, objData5, id);
                    }
                }
            }
            catch { }
        }
    }
}
