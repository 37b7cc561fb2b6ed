using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;
using EllaVio;
using EllaVio.HelperClasses;
using EllaVio.Models;
using EllaVioDBX.ExplodedSolids;
using Xunit;
using IFC = IFCoutCommon;

/// <summary>The export jobs (EllaVioExport, EllaVioExportAll, MDCIFCManualExport) through the plain code their
/// windows call. StartupSplash is a Window (no Mono): what its ExplodeInDBX/AddToAllBreps/GenerateIFC do is
/// fed here by the DBX, a short record reader (Brep) and EntryPoint called in GenerateIFC's order.</summary>
public class ExportTests : IDisposable
{
    const string Plant3D = @"C:\Program Files\Autodesk\AutoCAD Plant 3D 2024\";
    const string Drawing = @"
LAYER Pipes color=4
ENTITY class=AcPpDb3dPipe layer=Pipes PnPClassName=Pipe Size=4in MatchingPipeOd=114 InsulationThickness=50 {
  SOLID cylinder=57,1000 at=0,0,500
}
ENTITY class=AcPpDb3dPipeInlineAsset PnPClassName=Valve Size=4in color=1 {
  SOLID box=200,200,200 at=0,0,1100
}
ENTITY class=AcPpDb3dEquipment PnPClassName=Tank Tag=T-1 color=2 visible=0 {
  SOLID cylinder=500,2000 at=0,2000,1000
}
LINE from=0,0,0 to=0,5000,0 color=3
XDATA app=Fences 1000=Kind=Fence
TEXT at=0,2600,0 height=100 text=T-1
";
    readonly string _dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

    public ExportTests()
    {
        Directory.CreateDirectory(_dir);
        PlantApplication.CurrentProject = new PlantProject("P", _dir);
        EllaVioGV._ExportedPropertyMode = ExportedPropertyMode.Component;
        EllaVioGV.PropertyList.Clear();
        EllaVioGV.m_bShowColor = true;
        GeneralUtils.WriteToRegistry("Settings", "AddInsulation", "YES"); // as SettingsView saves them
        GeneralUtils.WriteToRegistry("Settings", "TransparencyValue", "0.3");
        GeneralUtils.SetInsulationOptions(); // ExportOptionsView.Window_Loaded
        EllaVioCurrentGlobalVars._IFCUnits = IFCUnits.Millimetre;
        EllaVioCurrentGlobalVars.SetUnitMultiplier(2);
    }

    public void Dispose()
    {
        Application.DocumentManager.CloseAll();
        PlantApplication.CurrentProject = null;
        EllaVioGV._databaseIds.Clear();
        EllaVioGV.bCadTypeSet = false;
    }

    static void Product(string acadPrefix)
    {
        Application.SetSystemVariable("ACADPREFIX", acadPrefix);
        EllaVioGV.bCadTypeSet = false;
        GeneralUtils.SetAcadType();
    }

    string Save(string name, string text)
    {
        string path = Path.Combine(_dir, name);
        File.WriteAllText(path, text);
        return path;
    }

    static List<Plant3DPartData> Parts => EllaVioGV._databaseIds.SelectMany(d => d._Plants).ToList();

    static Point3d Pt(string s, Func<double, double> f = null)
    {
        var v = s.Split(',').Select(GeneralUtils.ConvertToDouble).Select(f ?? GeneralUtils.MultBy).ToArray();
        return new Point3d(v[0], v[1], v[2]);
    }
    static PointXYZ Xyz(Point3d p) => new PointXYZ(p.X, p.Y, p.Z);

    /// <summary>What ExplodeInDBX does with each part (same DBX arguments), one brep a group; the records read
    /// as AddCylinder/AddPlane/AddLine read them; an insulation group takes the insulation colour.</summary>
    static List<BrepSimpleClone> Explode(IEnumerable<Plant3DPartData> parts)
    {
        var breps = new List<BrepSimpleClone>();
        using (var mg = new MgExplodedSolids())
        {
            mg.LockDocument();
            foreach (var plnt in parts)
            {
                StringCollection ent = new StringCollection(), sub = new StringCollection();
                var ins = new List<int>();
                mg.ExplodeSolid(plnt.ObjectId, EllaVioCurrentGlobalVars.UnitMultiplier(), plnt.PnPClassName, GeneralUtils.GetMaxNumber(), EllaVioGV._MinArea,
                    ref ent, EllaVioGV.m_bExportMesh, EllaVioGV._bIncludeAcadEntities, EllaVioGV.ImportingProgram, EllaVioGV._ExplodeBlocksCheck, plnt.IsBlock,
                    plnt.Mat.Translation, ref sub, EllaVioGV.ExportNestedEntities, EllaVioGV._HatchPatternOptions, plnt.InsulationDiameter, ref ins);
                var groups = new List<List<StringCollection>>();
                mg.ConvertFromMgdClass5(ref groups);
                for (int i = 0; i < groups.Count; i++)
                {
                    bool insulation = ins.Contains(i);
                    var b = new BrepSimpleClone { _plnt = plnt, _IsInsulation = insulation, entNames = ent,
                        RED = insulation ? EllaVioGV.R : plnt.Red, GREEN = insulation ? EllaVioGV.G : plnt.Green, BLUE = insulation ? EllaVioGV.B : plnt.Blue };
                    foreach (StringCollection r in groups[i])
                        if (r[0] == "CYLINDER")
                        {
                            Point3d o = Pt(r[1]);
                            var axis = Pt(r[5], d => d).GetAsVector().GetNormal();
                            Func<int, double> len = k => GeneralUtils.MultBy(GeneralUtils.ConvertToDouble(r[k]));
                            b.AddToCylinders(new IFCCylinder { startPt = o + axis * len(2), endPt = o + axis * len(3), Radius = len(4), _surfaceType = SurfaceType.Cylinder });
                        }
                        else if (r[0] == "PLANE")
                            b.AddToPlanes(new IFCFlatPlane { _points = r.Cast<string>().Skip(1).Select(s => Xyz(Pt(s))).ToList() });
                        else if (r[0] == "LINE")
                            b._curves.Add(new CELine { StartPt = Xyz(Pt(r[1])), EndPt = Xyz(Pt(r[2])) });
                    plnt.StructuralName = plnt.ObjectId.ObjectClass.DxfName;
                    breps.Add(b);
                }
            }
        }
        return breps;
    }

    /// <summary>StartupSplash.GenerateIFC: the same EntryPoint calls in the same order (mode 0); the points
    /// as AppendToAllPoints gathers them.</summary>
    string Write(List<BrepSimpleClone> breps)
    {
        string file = Path.Combine(_dir, "out.ifc");
        var ep = new IFC.EntryPoint(0, file, IFC.IFCVersion.IFC4, EllaVioGV.m_bShowColor, (IFC.IFCUnits)EllaVioCurrentGlobalVars._IFCUnits);
        ep.SetNumOFEntities(breps.Count);
        ep.SetExportLayer(EllaVioGV.ExportLayer);
        ep.SetExportedPropertyMode(IFC.ExportedPropertyMode.Component);
        ep.SetExportWithValueOnly(EllaVioGV._bExportWithValueOnly);
        ep.SetGroupTabName(EllaVioGV._CustomizedPropsFile.GroupName);
        var pts = breps.SelectMany(b => b._curves.OfType<CELine>().SelectMany(l => new[] { l.StartPt, l.EndPt }).Concat(b._planes.SelectMany(p => p._points))
            .Concat(b._cylinders.SelectMany(c => new[] { Xyz(c.startPt), Xyz(c.endPt) })));
        ep.GenerateIFCModelAll(pts.Select(p => new IFC.Point3D(Math.Round(p.x, 5), Math.Round(p.y, 5), Math.Round(p.z, 5))).ToList(), false);
        foreach (var b in breps)
            ep.GenerateIFCModel((IFC.BrepSimpleClone)b, false);
        Assert.True(ep.CreateTheIFCFile());
        return File.ReadAllText(file);
    }

    static string Element(string ifc, string type, string name) => Regex.Match(ifc, @"=" + type + @"\('([^']+)',[^;]*'" + name + "'").Groups[1].Value;
    static string Value(Plant3DPartData p, string name) => p.PropValues[p.PropNames.IndexOf(name)];

    [Fact]
    public void Export_PlantPartsAndAcadEntitiesAreReadWithTheirData()
    {
        Product(Plant3D);
        Application.DocumentManager.Open(Save("a.dwg", Drawing));

        Assert.True(GeneralUtils.SelectAll(false)); // ExportOptionsView.DoPlant, "All"

        Assert.Equal(new[] { "Pipe", "Valve", "Tank", "LINE", "TEXT" }, Parts.Select(p => p.PnPClassName));
        var pipe = Parts[0];
        Assert.Equal(new object[] { "PIPE", true, 214.0, 0.3, 0, 255, 255 }, new object[] { pipe.ExtendedType, pipe.IsPlant3d, pipe.InsulationDiameter, pipe.Transparency, pipe.Red, pipe.Green, pipe.Blue });
        Assert.Equal("4in", Value(pipe, "Size"));
        Assert.Matches("^[0-9a-f-]{36}$", pipe.PnPGuid);
        Assert.Equal("T-1", Value(Parts[2], "Tag"));
        Assert.All(Parts.Skip(1), p => Assert.Equal(0, p.InsulationDiameter));
        Assert.Equal("Fences: Kind=Fence", string.Join(";", Parts[3].XDATAListCol.Select(x => x.AppName + ": " + string.Join(",", x.PropValues))));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void Export_EachPartsClassPropertiesInsulationAndGeometryReachTheFile(bool showColor)
    {
        EllaVioGV.m_bShowColor = showColor;
        Product(Plant3D);
        Application.DocumentManager.Open(Save("a.dwg", Drawing));
        GeneralUtils.SelectAll(false);

        string ifc = Write(Explode(Parts));

        string pipe = Element(ifc, "IFCPIPESEGMENT", "Pipe"), insulation = Element(ifc, "IFCDISCRETEACCESSORY", "Pipe Insulation");
        Assert.NotEqual("", insulation);
        Assert.NotEqual(pipe, insulation);
        Assert.Matches(@"=IFCSWEPTDISKSOLID\(#\d+,107\.", ifc);
        Assert.NotEqual("", Element(ifc, "IFCVALVE", "Valve"));
        Assert.NotEqual("", Element(ifc, "IFCTANK", "Tank"));
        Assert.NotEqual("", Element(ifc, "IFCVIRTUALELEMENT", "Kind=Fence"));
        Assert.Contains("IFCPROPERTYSINGLEVALUE('Kind',$,IFCLABEL('Fence'),$)", ifc);
        Assert.Contains("IFCPROPERTYSINGLEVALUE('Size',$,IFCLABEL('4in'),$)", ifc);
        Assert.Contains("IFCPROPERTYSINGLEVALUE('Tag',$,IFCLABEL('T-1'),$)", ifc);
        Assert.Equal(showColor, Regex.IsMatch(ifc, @"=IFCSURFACESTYLERENDERING\(#\d+,0\.3,"));
    }

    [Fact]
    public void ExportAll_TheVisiblePartsOfEachDrawingFileGoToOneCombinedFile()
    {
        Product(Plant3D);
        var combined = new List<BrepSimpleClone>();
        foreach (var name in new[] { "a.dwg", "b.dwg" })
        {
            // ReportRunForFilesView.ProcessAllPlant: a drawing that is not open is read into a side database.
            var db = new Database(false, false);
            db.ReadDwgFile(Save(name, Drawing), FileOpenMode.OpenForReadAndAllShare, false, null);
            // StartupSplash.SetAllIds (imode 2): each visible model-space entity through SetSelectionData.
            EllaVioGV._databaseIds.Clear();
            var dbs = new DatabaseIds { db = db };
            Autodesk.ProcessPower.DataLinks.DataLinksManager dlm = null;
            GeneralUtils.SetDataLink(ref dlm);
            using (var tr = db.TransactionManager.StartTransaction())
                foreach (ObjectId id in (BlockTableRecord)tr.GetObject(((BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead))[BlockTableRecord.ModelSpace], OpenMode.ForRead))
                    if (((Entity)tr.GetObject(id, OpenMode.ForRead, false, true)).Visible)
                        GeneralUtils.SetSelectionData(ref dbs, tr, dlm, id, true);
            EllaVioGV._databaseIds.Add(dbs);
            combined.AddRange(Explode(Parts)); // ProcessExport with bCombine: EllaVioGV.combinedbreps
        }

        string ifc = Write(combined);

        Assert.Equal(2, Regex.Matches(ifc, @"=IFCVALVE\(").Count);
        Assert.Equal(2, Regex.Matches(ifc, @"=IFCDISCRETEACCESSORY\(").Count);
        Assert.Equal(4, Regex.Matches(ifc, @"'PnPGuid',\$,IFCLABEL\('([^']+)'").Cast<Match>().Select(m => m.Groups[1].Value).Distinct().Count());
    }

    [Theory]
    [InlineData(Plant3D)]
    [InlineData(@"C:\Program Files\Autodesk\AutoCAD 2024\")]
    public void Manual_TheClassesOfferedAreTheClassesThePartsCarry(string product)
    {
        Product(product);
        Application.DocumentManager.Open(Save("a.dwg", Drawing));
        var types = new List<string>();
        GeneralUtils.SetAllTypes(ref types); // ManualExportView()
        bool plant = EllaVioGV.GetAcadVersionType() == AcadVersionType.PLANT;
        if (plant) GeneralUtils.SelectAll(false); else GeneralUtils.SelectAllAcad(false); // ExportCheckedButton_Click

        var classes = Parts.Where(p => p.IsPlant3d || !plant).Select(p => p.PnPClassName).ToList();
        Assert.Equal(plant ? 3 : 5, classes.Count);
        Assert.Subset(new HashSet<string>(types), new HashSet<string>(classes));
    }

    [Fact]
    public void AllTakesHiddenEntitiesVisibleDoesNot()
    {
        Product(Plant3D);
        Application.DocumentManager.Open(Save("a.dwg", Drawing));
        GeneralUtils.SelectAll(true);
        Assert.DoesNotContain("Tank", Parts.Select(p => p.PnPClassName));
        GeneralUtils.SelectAllAcad(false);
        Assert.Equal(5, Parts.Count);
        GeneralUtils.SelectAllAcad(true);
        Assert.Equal(4, Parts.Count);
    }

    [Theory]
    [InlineData(Plant3D, "PLANT")]
    [InlineData(@"C:\Program Files\Autodesk\AutoCAD MEP 2024\", "MEP")]
    [InlineData(@"C:\Program Files\Autodesk\ACA 2024\", "ARC")]
    [InlineData(@"C:\Program Files\Autodesk\AutoCAD 2024\", "PLAIN")]
    public void ProductTypeComesFromAcadPrefix(string prefix, string type)
    {
        Product(prefix);
        Assert.Equal(type, EllaVioGV.GetAcadVersionType().ToString());
    }

    [Theory]
    [InlineData("-1", -1, 10)]
    [InlineData("0", 0, 0)]
    [InlineData("6", 50, 5)]
    public void HatchPatternOptionSavedBySettingsThinsThePatternLines(string saved, int option, int lines)
    {
        Product(@"C:\Program Files\Autodesk\AutoCAD 2024\");
        Application.DocumentManager.Open(Save("h.dwg", "HATCH pattern=ANSI31 space=1 loop=0,0;10,0;10,10;0,10\n"));
        GeneralUtils.WriteToRegistry("Settings", "HatchPatternOptions", saved); // SettingsView.OKButton_Click_1
        typeof(MyCommands).GetMethod("SetExportProp", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(new MyCommands(), null);
        Assert.Equal(option, EllaVioGV._HatchPatternOptions);

        GeneralUtils.SelectAllAcad(false);
        Assert.Equal(lines, Explode(Parts).Sum(b => b._curves.Count));
    }
    [Fact]
    public void TheChosenIfcUnitIsDeclaredAndScalesTheCoordinatesAndAMetreBoxStays()
    {
        Product(Plant3D);
        EllaVioCurrentGlobalVars._IFCUnits = IFCUnits.Metre;
        EllaVioCurrentGlobalVars.SetUnitMultiplier(2);
        Application.DocumentManager.Open(Save("a.dwg", Drawing));
        GeneralUtils.SelectAll(false);
        string ifc = Write(Explode(Parts));
        Assert.Contains("IFCSIUNIT(*,.LENGTHUNIT.,$,.METRE.)", ifc);
        Assert.Matches(@"=IFCSWEPTDISKSOLID\(#\d+,0\.057,", ifc);

        Application.DocumentManager.CloseAll();
        EllaVioCurrentGlobalVars.SetUnitMultiplier(0);
        Application.DocumentManager.Open(Save("m.dwg", "ENTITY class=AcPpDb3dEquipment PnPClassName=Pump {\n  SOLID box=1,0.5,0.25\n}\n"));
        GeneralUtils.SelectAll(false);
        Assert.Equal(6, Regex.Matches(Write(Explode(Parts)), @"=IFCFACE\(").Count);
    }
}
