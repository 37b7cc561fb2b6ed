// StartupSplash's worker (EllaVio/src/Views/StartupSplash.xaml.cs) outside its window, which Mono can't load:
// the test build takes worker_DoWork and the methods it runs from the window's file into this class (the
// TakeStartupSplashWorker step in EllaVio.Tests.csproj); this part holds the fields, constructors and Run.
#pragma warning disable CS0649, CS0414 // fields the window sets in code not copied here
namespace EllaVio.Views
{
    using Autodesk.AutoCAD.DatabaseServices;
    using EllaVio.HelperClasses;
    using EllaVio.Models;
    using System.Collections.Generic;
    using System.ComponentModel;

    /// <summary>The window's fields that the worker reads, set as its constructors set them: the filter
    /// constructor (imode 0: export the collected parts), the breps constructor (imode 1: write the file) or
    /// the database constructor (imode 2: collect a drawing's parts).</summary>
    internal partial class StartupSplashWorker
    {
        public string csMessage = "";
        public bool OK;
        private readonly int imode;
        private readonly BackgroundWorker worker = new BackgroundWorker { WorkerReportsProgress = true };
        private readonly bool m_bManual;
        private readonly List<string> m_entityfilter = new List<string>();
        private readonly List<BrepSimpleClone> breps;
        private readonly Database acCurDb;
        private readonly ReleaseVersion _releaseVersion = ReleaseVersion.IFC4;
        private readonly string FilePath = "";
        private readonly bool _bIncludeAcadEntities = EllaVioGV._bIncludeAcadEntities;
        private readonly bool _isquazi;
        private bool _bDone;
        private bool CancellationPending;
        private string _filename = "";
        private string _name = "";
        private List<BrepSimpleClone> _AllBreps;
        private int iEllipCylinder;
        private int icount;
        private int iCounter;
        private List<int> _insulationIdices;

        internal StartupSplashWorker() { }
        internal StartupSplashWorker(List<BrepSimpleClone> _breps, string _FilePath) { breps = _breps; FilePath = _FilePath; imode = 1; }
        internal StartupSplashWorker(Database db) { acCurDb = db; imode = 2; }
        /// <summary>What RunWorkerAsync starts.</summary>
        internal void Run() => worker_DoWork(worker, null);
    }
}
