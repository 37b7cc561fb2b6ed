/*
 * Runs the plug-in's export steps end to end on drawings written as text into a folder of their
 * own. A drawing is opened, or read into a side database. A selection call then collects its parts
 * into EllaVioGV._databaseIds. Explode turns the collected parts into breps, and Write turns breps
 * into an IFC file that the tests search with regular expressions. The constructor sets the static
 * settings and registry values each test starts from, and Dispose closes the documents and clears
 * the collected databases so the next test starts with none. Each test calls Product first, so the
 * product type is fixed before anything is collected.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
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
using EllaVio.Views;
using EllaVioDBX.ExplodedSolids;
using Xunit;
using IFC = IFCoutCommon;

/// <summary>The export jobs (EllaVioExport, EllaVioExportAll, MDCIFCManualExport) through the plain code their
/// windows call. StartupSplash is a Window (no Mono): its worker's methods run here, taken from the window's
/// file by the test build (StartupSplashWorker).</summary>
public class ExportTests : IDisposable
{
    /// <summary>
    /// An ACADPREFIX path that GetAcadVersionType reports as PLANT, as
    /// ProductTypeComesFromAcadPrefix checks.
    /// </summary>
    const string Plant3D = @"C:\Program Files\Autodesk\AutoCAD Plant 3D 2024\";
    /// <summary>
    /// Five parts in drawing order: Pipe, Valve, Tank, LINE and TEXT. The pipe's insulation
    /// diameter is the outside diameter plus the thickness on both sides, 114 + 2 × 50 = 214, so
    /// its swept insulation radius is 107. The tank has visible=0, which is why the visible-only
    /// selections leave it out.
    /// </summary>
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
    /// <summary>An insulated elbow turning from 90 to 180 degrees, a pump of two solids, a heat exchanger, a plate with a hole.</summary>
    const string More = @"
ENTITY class=AcPpDb3dPipeInlineAsset PnPClassName=Elbow MatchingPipeOd=114 InsulationThickness=50 {
  SOLID {
    FACE TORUS origin=0,0,2000 radius=150 minor=57 start=90 end=180
  }
}
ENTITY class=AcPpDb3dEquipment PnPClassName=Pump {
  SOLID box=400,300,300 at=3000,0,150
  SOLID cylinder=100,300 at=3000,300,150
}
ENTITY class=AcPpDb3dEquipment PnPClassName=HeatExchanger {
  SOLID cylinder=300,2000 at=5000,0,1000
}
SOLID box=1000,500,20 at=0,-2000,10 {
  FACE CYLINDER origin=0,-2000,0 radius=50 upper=20 void=1
}
ELLIPSE center=5000,-3000,0 major=600,0,0 ratio=0.5
";
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets a fresh folder and project.
    /// </summary>
    readonly string _dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

    public ExportTests()
    {
        Directory.CreateDirectory(_dir);
        // Points the current project at this test's folder.
        PlantApplication.CurrentProject = new PlantProject("P", _dir);
        EllaVioGV._ExportedPropertyMode = ExportedPropertyMode.Component;
        EllaVioGV.PropertyList.Clear();
        EllaVioGV.m_bShowColor = true;
        // The pipe's 0.3 transparency and 214 insulation diameter in the first test rest on these
        // saved values.
        GeneralUtils.WriteToRegistry("Settings", "AddInsulation", "YES"); // as SettingsView saves them
        GeneralUtils.WriteToRegistry("Settings", "TransparencyValue", "0.3");
        GeneralUtils.SetInsulationOptions(); // ExportOptionsView.Window_Loaded
        EllaVioCurrentGlobalVars._IFCUnits = IFCUnits.Millimetre;
        EllaVioCurrentGlobalVars.SetUnitMultiplier(2);
        EllaVioCurrentGlobalVars.IsMixedUnits = false;
        EllaVioGV.ExportNestedEntities = false;
    }

    /// <summary>
    /// Clearing bCadTypeSet lets the next Product call work out the product type again.
    /// </summary>
    public void Dispose()
    {
        Application.DocumentManager.CloseAll();
        PlantApplication.CurrentProject = null;
        EllaVioGV._databaseIds.Clear();
        EllaVioGV.bCadTypeSet = false;
    }

    /// <summary>
    /// Clears bCadTypeSet before SetAcadType, so the type comes from the new ACADPREFIX and not
    /// from an earlier call.
    /// </summary>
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

    /// <summary>
    /// Flattens the parts of every collected database, the host's and any external reference's,
    /// keeping the order in which they were collected.
    /// </summary>
    static List<Plant3DPartData> Parts => EllaVioGV._databaseIds.SelectMany(d => d._Plants).ToList();

    /// <summary>StartupSplash's worker as the export starts it (imode 0): ProgressAllObjectIds over the collected parts.</summary>
    static List<BrepSimpleClone> Explode()
    {
        var worker = new StartupSplashWorker();
        worker.Run();
        return worker.GetBrep();
    }

    /// <summary>StartupSplash's worker as the file is written (imode 1): GenerateIFC.</summary>
    string Write(List<BrepSimpleClone> breps)
    {
        string file = Path.Combine(_dir, "out.ifc");
        var worker = new StartupSplashWorker(breps, file);
        worker.Run();
        Assert.True(worker.OK);
        return File.ReadAllText(file);
    }

    /// <summary>
    /// Returns the first quoted attribute (the GlobalId) of the first entity of this type whose
    /// line carries the quoted name, or "" when none matches; the tests treat "" as not found.
    /// </summary>
    static string Element(string ifc, string type, string name) => Regex.Match(ifc, @"=" + type + @"\('([^']+)',[^;]*'" + name + "'").Groups[1].Value;
    /// <summary>
    /// Returns the argument text of the line that defines the id, without its closing semicolon.
    /// </summary>
    static string At(string ifc, string id) => Regex.Match(ifc, "(?m)^" + id + "=(.*);\r?$").Groups[1].Value;
    /// <summary>
    /// Reads a property through the parallel name and value lists, so an absent name makes IndexOf
    /// return -1 and the lookup throw.
    /// </summary>
    static string Value(Plant3DPartData p, string name) => p.PropValues[p.PropNames.IndexOf(name)];

    [Fact]
    public void Export_PlantPartsAndAcadEntitiesAreReadWithTheirData()
    {
        Product(Plant3D);
        // Adding 1003=Pipes gives the line's xdata a second value, so it is read back as
        // "Kind=Fence,Pipes".
        Application.DocumentManager.Open(Save("a.dwg", Drawing.Replace("1000=Kind=Fence", "1000=Kind=Fence 1003=Pipes")));

        Assert.True(GeneralUtils.SelectAll(false)); // ExportOptionsView.DoPlant, "All"

        Assert.Equal(new[] { "Pipe", "Valve", "Tank", "LINE", "TEXT" }, Parts.Select(p => p.PnPClassName));
        var pipe = Parts[0];
        // 214 = 114 + 2 × 50. The colour 0,255,255 is cyan, colour 4 of the pipe's layer.
        Assert.Equal(new object[] { "PIPE", true, 214.0, 0.3, 0, 255, 255 }, new object[] { pipe.ExtendedType, pipe.IsPlant3d, pipe.InsulationDiameter, pipe.Transparency, pipe.Red, pipe.Green, pipe.Blue });
        Assert.Equal("4in", Value(pipe, "Size"));
        Assert.Matches("^[0-9a-f-]{36}$", pipe.PnPGuid);
        Assert.Equal("T-1", Value(Parts[2], "Tag"));
        // Only the pipe carries an insulation thickness, so every other part has a diameter of 0.
        Assert.All(Parts.Skip(1), p => Assert.Equal(0, p.InsulationDiameter));
        Assert.Equal("Fences: Kind=Fence,Pipes", string.Join(";", Parts[3].XDATAListCol.Select(x => x.AppName + ": " + string.Join(",", x.PropValues))));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void Export_EachPartsClassPropertiesInsulationAndGeometryReachTheFile(bool showColor)
    {
        // Colour on or off changes only the rendering check at the end.
        EllaVioGV.m_bShowColor = showColor;
        EllaVioGV.ExportNestedEntities = true; // as SettingsView reads it
        Product(Plant3D);
        Application.DocumentManager.Open(Save("a.dwg", Drawing + More));
        GeneralUtils.SelectAll(false);

        string ifc = Write(Explode());

        // The insulation is written as a separate accessory named "Pipe Insulation", with its own
        // GlobalId.
        string pipe = Element(ifc, "IFCPIPESEGMENT", "Pipe"), insulation = Element(ifc, "IFCDISCRETEACCESSORY", "Pipe Insulation");
        Assert.NotEqual("", insulation);
        Assert.NotEqual(pipe, insulation);
        // 107 is the insulation radius, 214 / 2.
        Assert.Matches(@"=IFCSWEPTDISKSOLID\(#\d+,107\.", ifc);
        Assert.NotEqual("", Element(ifc, "IFCVALVE", "Valve"));
        Assert.NotEqual("", Element(ifc, "IFCTANK", "Tank"));
        // The line carrying xdata becomes a virtual element named after its xdata value.
        Assert.NotEqual("", Element(ifc, "IFCVIRTUALELEMENT", "Kind=Fence"));
        Assert.Contains("IFCPROPERTYSINGLEVALUE('Kind',$,IFCLABEL('Fence'),$)", ifc);
        Assert.Contains("IFCPROPERTYSINGLEVALUE('Size',$,IFCLABEL('4in'),$)", ifc);
        Assert.Contains("IFCPROPERTYSINGLEVALUE('Tag',$,IFCLABEL('T-1'),$)", ifc);
        // The 0.3 saved transparency reaches a surface style only when colour is exported.
        Assert.Equal(showColor, Regex.IsMatch(ifc, @"=IFCSURFACESTYLERENDERING\(#\d+,0\.3,"));

        // The elbow and its insulation turn a quarter about the placement's RefDirection, from the profile's
        // centre on Axis x RefDirection: (-1,0,0) x (0,0,1) = (0,1,0), the elbow's start at 90 degrees.
        var elbow = Regex.Matches(ifc, @"=IFCREVOLVEDAREASOLID\(#\d+,(#\d+),#\d+,([^)]+)\)").Cast<Match>().ToList();
        // Two revolved solids: the elbow and its insulation.
        Assert.Equal(2, elbow.Count);
        // The elbow sweeps from 90 to 180 degrees, an angle of π/2.
        Assert.All(elbow, m => Assert.Equal(Math.PI / 2, double.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture), 9));
        Assert.All(elbow, m => Assert.Equal(new[] { "IFCCARTESIANPOINT((0.,0.,2000.))", "IFCDIRECTION((-1.,0.,0.))", "IFCDIRECTION((0.,0.,1.))" },
            Regex.Matches(At(ifc, m.Groups[1].Value), @"#\d+").Cast<Match>().Select(a => At(ifc, a.Value))));
        // The ellipse lies in the XY plane it is drawn in, its long side along X.
        string ellipse = Regex.Match(ifc, @"=IFCELLIPSE\((#\d+),600\.,300\.\)").Groups[1].Value;
        // major=600,0,0 with ratio=0.5 gives semi-axes 600 and 300, as the pattern above matches.
        Assert.Equal(new[] { "IFCCARTESIANPOINT((5000.,-3000.,0.))", "IFCDIRECTION((0.,0.,1.))", "IFCDIRECTION((1.,0.,0.))" },
            Regex.Matches(At(ifc, ellipse), @"#\d+").Cast<Match>().Select(a => At(ifc, a.Value)));
        Assert.NotEqual("", Element(ifc, "IFCHEATEXCHANGER", "HeatExchanger")); // by its object class, equipment
        // The plate is a bare solid, so it is written as a proxy named 3DSOLID.
        Assert.NotEqual("", Element(ifc, "IFCBUILDINGELEMENTPROXY", "3DSOLID"));
        // The hole's radius is 50; no swept disk of that radius may appear.
        Assert.DoesNotMatch(@"=IFCSWEPTDISKSOLID\(#\d+,50\.", ifc); // the plate's hole
        // Collects every 22-character GlobalId so the last assertion can check that each one is
        // unique.
        var ids = Regex.Matches(ifc, @"=IFC\w+\('([0-9A-Za-z_$]{22})'").Cast<Match>().Select(m => m.Groups[1].Value).ToList();
        // With nested entities exported, the pump's two solids are expected as two pumps.
        Assert.Equal(2, Regex.Matches(ifc, @"=IFCPUMP\(").Count);
        Assert.Equal(ids.Count, ids.Distinct().Count());
    }

    [Fact]
    public void ExportAll_TheVisiblePartsOfEachDrawingFileGoToOneCombinedFile()
    {
        Product(Plant3D);
        // Gathers the breps of both files so a single Write produces one combined file.
        var combined = new List<BrepSimpleClone>();
        foreach (var name in new[] { "a.dwg", "b.dwg" })
        {
            // ReportRunForFilesView.ProcessAllPlant: a drawing that is not open is read into a side database.
            var db = new Database(false, false);
            // The same drawing text is saved under two names and read without opening a document.
            db.ReadDwgFile(Save(name, Drawing), FileOpenMode.OpenForReadAndAllShare, false, null);
            // Cleared first so the worker collects only this file's parts.
            EllaVioGV._databaseIds.Clear();
            new StartupSplashWorker(db).Run(); // StartupSplash(db, false): SetAllIds
            combined.AddRange(Explode()); // ProcessExport with bCombine: EllaVioGV.combinedbreps
        }

        string ifc = Write(combined);

        // One valve from each file; the two accessories are the two pipes' insulation.
        Assert.Equal(2, Regex.Matches(ifc, @"=IFCVALVE\(").Count);
        Assert.Equal(2, Regex.Matches(ifc, @"=IFCDISCRETEACCESSORY\(").Count);
        // The test expects four distinct guids, one for each visible Plant part of the two files,
        // with the hidden tank left out.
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
        // The product type chooses the selection: Plant parts only, or every AutoCAD entity.
        bool plant = EllaVioGV.GetAcadVersionType() == AcadVersionType.PLANT;
        if (plant) GeneralUtils.SelectAll(false); else GeneralUtils.SelectAllAcad(false); // ExportCheckedButton_Click

        // In Plant 3D the Plant parts are Pipe, Valve and the hidden tank (3); in plain AutoCAD
        // all five entities count.
        var classes = Parts.Where(p => p.IsPlant3d || !plant).Select(p => p.PnPClassName).ToList();
        Assert.Equal(plant ? 3 : 5, classes.Count);
        Assert.Subset(new HashSet<string>(types), new HashSet<string>(classes));
    }

    [Fact]
    public void All_TheHostsPartsKeepTheHostDrawingBesideAnExternalReference()
    {
        Product(Plant3D);
        Save("x.dwg", "ENTITY class=AcPpDb3dEquipment PnPClassName=Pump {\n  SOLID box=1,1,1\n}\n");
        // The host holds a block that references x.dwg, an extra LINE, an insert of that block and
        // then the usual drawing.
        var host = Application.DocumentManager.Open(Save("a.dwg", "BLOCK X xref=x.dwg {\n}\nLINE from=0,0,0 to=1,0,0\nINSERT block=X at=0,0,0\n" + Drawing));

        GeneralUtils.SelectAll(false);

        // Both lists are sorted because the test does not fix the order of the databases; the Pump
        // comes from x.dwg.
        Assert.Equal(new[] { "LINE", "Pump", "Pipe", "Valve", "Tank", "LINE", "TEXT" }.OrderBy(c => c), Parts.Select(p => p.PnPClassName).OrderBy(c => c));
        // Each part's ObjectId belongs to the database it is listed under.
        Assert.All(EllaVioGV._databaseIds, d => Assert.All(d._Plants, p => Assert.Same(d.db, p.ObjectId.Database)));
        // The host's entry has an empty FileName.
        Assert.Equal("", EllaVioGV._databaseIds.Single(d => d.db == host.Database).FileName);
    }

    [Fact]
    public void AllTakesHiddenEntitiesVisibleDoesNot()
    {
        Product(Plant3D);
        Application.DocumentManager.Open(Save("a.dwg", Drawing));
        // Visible-only selection drops the hidden tank.
        GeneralUtils.SelectAll(true);
        Assert.DoesNotContain("Tank", Parts.Select(p => p.PnPClassName));
        GeneralUtils.SelectAllAcad(false);
        // Selecting all AutoCAD entities finds five, including the tank; visible-only finds four.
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
        // Calls the private SetExportProp by reflection, which reads the saved value into
        // _HatchPatternOptions: "-1", "0" and "6" give -1, 0 and 50.
        typeof(MyCommands).GetMethod("SetExportProp", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(new MyCommands(), null);
        Assert.Equal(option, EllaVioGV._HatchPatternOptions);

        GeneralUtils.SelectAllAcad(false);
        // Counts the hatch's pattern lines across all breps: 10, 0 and 5 for the three cases.
        Assert.Equal(lines, Explode().Sum(b => b._curves.Count));
    }
    [Fact]
    public void TheChosenIfcUnitIsDeclaredAndScalesTheCoordinatesAndAMetreBoxStays()
    {
        Product(Plant3D);
        EllaVioCurrentGlobalVars._IFCUnits = IFCUnits.Metre;
        EllaVioCurrentGlobalVars.SetUnitMultiplier(2);
        Application.DocumentManager.Open(Save("a.dwg", Drawing));
        GeneralUtils.SelectAll(false);
        string ifc = Write(Explode());
        Assert.Contains("IFCSIUNIT(*,.LENGTHUNIT.,$,.METRE.)", ifc);
        // The pipe's 57 mm radius is written as 0.057 once the unit is metres.
        Assert.Matches(@"=IFCSWEPTDISKSOLID\(#\d+,0\.057,", ifc);

        Application.DocumentManager.CloseAll();
        // Multiplier 0 for the second drawing, whose box is 1 by 0.5 by 0.25.
        EllaVioCurrentGlobalVars.SetUnitMultiplier(0);
        Application.DocumentManager.Open(Save("m.dwg", "ENTITY class=AcPpDb3dEquipment PnPClassName=Pump {\n  SOLID box=1,0.5,0.25\n}\n"));
        GeneralUtils.SelectAll(false);
        // The box still comes out whole, with six faces.
        Assert.Equal(6, Regex.Matches(Write(Explode()), @"=IFCFACE\(").Count);
    }
}
