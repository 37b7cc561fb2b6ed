/*
 * Runs the export path of the plug-in from collecting drawing objects to reading the written IFC
 * text. Each test builds a drawing in a freshly opened document, Collect performs the option and
 * visibility steps and returns one BrepSimpleClone per exported object, and Write generates the
 * file and restores layer states. The assertions parse the IFC text with regexes: Name for an
 * element's name, Props for its property sets. Settings go to a per-test temporary folder, and
 * every static global changed here is reset in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.Geometry;
using Autodesk.AdvanceSteel.Modeler;
using Autodesk.AdvanceSteel.Modelling;
using Autodesk.AutoCAD.Brep;
using Autodesk.AutoCAD.DatabaseServices;
using EllaVioDBX.ExplodedSolids;
using IFCout_AS.HelperClasses;
using IFCout_AS.Models;
using Xunit;
using Acad = Autodesk.AutoCAD.ApplicationServices.Core.Application;

/// <summary>The export job (EllaVioASExport). ExportOptionsView is a Window (no Mono), so what it does once the
/// licence check has passed is followed here: its constructor and Window_Loaded, then OKButton_Click with
/// "Visible" chosen: the option globals and registry values it writes, SaveLayerStates, the entities,
/// ProgressAllObjectIds, GenerateIFC and RestoreLayerState, in its order.</summary>
public class ExportTests : IDisposable
{
    /// <summary>
    /// A unique folder per test instance, so files from one test never meet another's.
    /// </summary>
    readonly string _dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
    readonly BlockTableRecord _ms;

    public ExportTests()
    {
        Directory.CreateDirectory(_dir);
        // Points the settings location at the test folder; JobsTests shows the settings file path
        // starting with this folder.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _dir);
        _ms = Acad.DocumentManager.Open(null).Database.ModelSpaceRecord;
        EllaVioCurrentGlobalVars._IFCUnits = IFCUnits.Millimetre;
        // Millimetre IFC units with multiplier index 2. With these, the assertions below find
        // drawing values such as 6000 and 20 written unchanged.
        EllaVioCurrentGlobalVars.SetUnitMultiplier(2);
        // Marks units as chosen, so the export does not stop to ask for them.
        EllaVioCurrentGlobalVars._bUnitsSet = true;
        EllaVioGV._ExportedPropertyMode = ExportedPropertyMode.Component;
        EllaVioGV._customProps.Clear();
    }

    public void Dispose()
    {
        // Static state shared by every test: open documents, registered steel objects, property
        // mode, custom tabs and the plug-in's registry subtree are all cleared here.
        Acad.DocumentManager.CloseAll();
        DatabaseManager.Clear();
        EllaVioGV._ExportedPropertyMode = ExportedPropertyMode.Component;
        EllaVioGV._customProps.Clear();
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
        Directory.Delete(_dir, true);
        Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\VELRENIA Software Solutions LLC\EllaVioAS", false);
    }

    static Point3d P(double x, double y, double z) => new Point3d(x, y, z);

    /// <summary>
    /// Sets the static option and its registry value together, as a checkbox on the options dialog
    /// does; "YES" or "NO" is what is stored.
    /// </summary>
    static void Box(string key, bool on, ref bool global)
    {
        global = on;
        GeneralUtils.WriteToRegistry("Settings", key, on ? "YES" : "NO");
    }

    /// <summary>The constructor (SetInitialProp), Window_Loaded (IFC4) and OKButton_Click up to ProgressAllObjectIds.</summary>
    List<BrepSimpleClone> Collect(bool grid = true, bool acad = true)
    {
        // Cleared first so SetInitialProp reloads the saved property choices rather than keeping a
        // previous test's.
        EllaVioGV.SavedCategories.Clear();
        GeneralUtils.SetInitialProp();
        EllaVioGV._ReleaseVersion = ReleaseVersion.IFC4;
        // The target must be accepted as a valid folder before the options are applied.
        Assert.True(GeneralUtils.isValidFolder(Path.Combine(_dir, "model.ifc")));
        Box("TesselateBoltHole", false, ref EllaVioGV.TesselateHoles);
        Box("ExportGRID", grid, ref EllaVioGV.ExportGRID);
        Box("ExportWP", false, ref EllaVioGV.ExportWP);
        Box("IncludeBoltHole", true, ref EllaVioGV._IncludeBoltHole);
        Box("ShowColor", true, ref EllaVioGV._ShowColor);
        Box("IncludeAcad", acad, ref EllaVioGV._bIncludeAcadEntities);
        // Layer states are saved before the entities are made visible, so Write's
        // RestoreLayerState can put them back.
        GeneralUtils.SaveLayerStates();
        var ids = new ObjectIdCollection();
        List<int> r = new List<int>(), g = new List<int>(), b = new List<int>();
        // Collects the object ids and their colour components; the lists are passed as r, b, g in
        // that order.
        GeneralUtils.SetAllEntitiesVisible(ref ids, ref r, ref b, ref g);
        EllaVioGV._bWithKnots = false;
        // Returns one BrepSimpleClone per exported object, its class name in _plnt.PnPClassName
        // (empty for a plain AutoCAD entity).
        return GeneralUtils.ProgressAllObjectIds(ids);
    }

    /// <summary>The rest of OKButton_Click: GenerateIFC and RestoreLayerState. Returns the file's text.</summary>
    string Write(List<BrepSimpleClone> breps)
    {
        string file = Path.Combine(_dir, "model.ifc");
        int n = 0;
        // n receives the number of objects written.
        Assert.True(GeneralUtils.GenerateIFC(file, breps, ref n, EllaVioGV.isquazi));
        // Grids are written as grid axes and are not counted, so n equals the objects other than
        // ASTGRID.
        Assert.Equal(breps.Count(x => x._plnt.PnPClassName != "ASTGRID"), n);
        GeneralUtils.RestoreLayerState();
        return File.ReadAllText(file);
    }

    void Drawing(string role = "Beam")
    {
        // A 6000 long HEA200 beam; the profile name and its length reappear as BEAM properties.
        var beam = new StraightBeam(P(0, 0, 0), P(6000, 0, 0)) { ProfName = "HEA200", ProfileArea = 5380 };
        beam.SetProperty("Model Role", role);
        beam.SetProperty("BOM: Name", "B1");
        beam.SetProperty("Material", "S355");
        // Every body is an extruded outline, giving each object real geometry to tessellate.
        beam.Bodies.Add(ModelerBody.Extrude(new[] { P(0, -100, 0), P(0, -100, 200), P(0, 100, 200), P(0, 100, 0) }, Vector3d.kXAxis * 6000));
        DatabaseManager.Append(_ms, beam, "ASTBEAM");

        var plate = new Plate { Width = 400, Length = 400, Thickness = 20 };
        plate.SetProperty("Name", "P1");
        plate.SetUserAttribute(0, "shop A");
        plate.Bodies.Add(ModelerBody.Extrude(new[] { P(0, 0, 200), P(400, 0, 200), P(400, 400, 200), P(0, 400, 200) }, Vector3d.kZAxis * 20));
        // One hole of diameter 22 through the plate, which the export writes as a boolean
        // difference with a swept disk of radius 11.
        plate.AddFeature(new ConnectionHolePlate(P(200, 200, 210), Vector3d.kXAxis, Vector3d.kYAxis, 1, 1, 0, 0, 22, 20));
        DatabaseManager.Append(_ms, plate, "ASTPLATE");

        var bolt = new ScrewBoltPattern(P(200, 200, 220), Vector3d.kXAxis, Vector3d.kYAxis, 1, 1, 0, 0) { Grade = "8.8", ScrewDiameter = 20 };
        bolt.SetProperty("Name", "M20");
        bolt.Bodies.Add(ModelerBody.Extrude(ModelerBody.Circle(P(200, 200, 180), Vector3d.kXAxis, Vector3d.kYAxis, 10, 12), Vector3d.kZAxis * 60));
        DatabaseManager.Append(_ms, bolt, "ASTBOLT");

        // A special part, written as a building element proxy named by its block.
        var stair = new SpecialPart { BlockName = "Stair-1", Weight = 85 };
        stair.Bodies.Add(ModelerBody.Extrude(new[] { P(0, 1000, 0), P(500, 1000, 0), P(500, 1500, 0), P(0, 1500, 0) }, Vector3d.kZAxis * 100));
        DatabaseManager.Append(_ms, stair, "ASTSPECIALPART");

        var grid = new Grid();
        grid.AddAxis("A", P(0, 0, 0), P(6000, 0, 0));
        grid.AddAxis("1", P(0, 0, 0), P(0, 3000, 0));
        DatabaseManager.Append(_ms, grid, "ASTGRID");

        // Colour index 3 is green and is written as IFCCOLOURRGB($,0.,1.,0.).
        var box = new Solid3d { ColorIndex = 3 };
        box.CreateBox(100, 100, 100);
        _ms.AppendEntity(box);
    }

    /// <summary>
    /// Captures the third argument of the first matching entity, which is the Name after the
    /// GlobalId and the owner-history reference in IFC rooted entities.
    /// </summary>
    static string Name(string ifc, string type) => Regex.Match(ifc, "=" + type + @"\('[^']*',#\d+,'([^']*)'").Groups[1].Value;

    /// <summary>The properties of the first element of the type, "set/name" to value, through the file's references.</summary>
    static Dictionary<string, string> Props(string ifc, string type)
    {
        // Returns the body of the line defining the given #id, without the id and the trailing
        // semicolon.
        string Line(string id) => Regex.Match(ifc, "(?m)^" + id + "=(.*);").Groups[1].Value;
        // Takes the id of the first entity of the type.
        string el = Regex.Match(ifc, "(?m)^(#\\d+)=" + type + @"\(").Groups[1].Value;
        var d = new Dictionary<string, string>();
        // Follows each properties relation whose related-object list is exactly that one element,
        // and captures the property set it points to.
        foreach (Match rel in Regex.Matches(ifc, @"=IFCRELDEFINESBYPROPERTIES\([^;]*\(" + el + @"\),(#\d+)\)"))
        {
            // Reads the set's name and its list of property references; the $ is the absent
            // description.
            var set = Regex.Match(Line(rel.Groups[1].Value), @"'([^']*)',\$,\(([^)]*)\)");
            foreach (string p in set.Groups[2].Value.Split(','))
            {
                // Reads each single value's name and IFCLABEL text, keyed as "set/name".
                var v = Regex.Match(Line(p), @"\('([^']*)',\$,IFCLABEL\('([^']*)'\)");
                d[set.Groups[1].Value + "/" + v.Groups[1].Value] = v.Groups[2].Value;
            }
        }
        return d;
    }

    [Fact]
    public void Export_WritesEachObjectWithItsClassPropertiesBodyHolesAndTheGrid()
    {
        Drawing();
        string ifc = Write(Collect());

        Assert.Contains("FILE_SCHEMA(('IFC4'));", ifc);
        Assert.Equal("B1", Name(ifc, "IFCBEAM"));
        var beam = Props(ifc, "IFCBEAM");
        Assert.Equal(new[] { "HEA200", "6000", "S355" }, new[] { beam["BEAM/ProfName"], beam["BEAM/SysLength"], beam["BEAM/Material"] });
        Assert.Equal("P1", Name(ifc, "IFCPLATE"));
        var plate = Props(ifc, "IFCPLATE");
        Assert.Equal(new[] { "20", "1", "shop A" }, new[] { plate["PLATE/Thickness"], plate["PLATE/NumberOfHoles"], plate["PLATE/User Attribute 01"] });
        // The plate's hole is cut from its body as a boolean difference.
        Assert.Matches(@"=IFCBOOLEANRESULT\(\.DIFFERENCE\.,#\d+,#\d+\)", ifc);
        // The hole is swept with radius 11, half the 22 diameter.
        Assert.Matches(@"=IFCSWEPTDISKSOLID\(#\d+,11\.", ifc);
        Assert.Equal("M20", Name(ifc, "IFCMECHANICALFASTENER"));
        Assert.Equal("8.8", Props(ifc, "IFCMECHANICALFASTENER")["BOLT/Grade"]);
        Assert.Equal("Stair-1", Name(ifc, "IFCBUILDINGELEMENTPROXY"));
        Assert.Equal("85", Props(ifc, "IFCBUILDINGELEMENTPROXY")["SpecialPart/Weight"]);
        Assert.Matches(@"=IFCGRIDAXIS\('A',", ifc);
        Assert.Matches(@"=IFCGRIDAXIS\('1',", ifc);
        // the plain AutoCAD solid: its six faces, in its colour (green)
        Assert.Matches(@"=IFCVIRTUALELEMENT\(", ifc);
        Assert.Contains("IFCCOLOURRGB($,0.,1.,0.)", ifc);
        // One faceted body for each of the five bodied objects.
        Assert.Equal(5, Regex.Matches(ifc, @"=IFCFACETEDBREP\(").Count);
    }

    [Theory]
    [InlineData(false, false)]
    [InlineData(true, true)]
    public void AnnotationsAreSkippedGridsOnlyWithGridExportPlainEntitiesOnlyWhenIncluded(bool grid, bool acad)
    {
        Drawing();
        // an Advance Steel object behind a text: an annotation
        DatabaseManager.Register(_ms.AppendEntity(new DBText { TextString = "see detail 3" }), new Plate());

        var classes = Collect(grid, acad).Select(b => b._plnt.PnPClassName);
        // The order is the drawing's order; the grid appears only with grid export, and the plain
        // solid only with AutoCAD entities included, under an empty class name.
        var expected = new[] { "ASTBEAM", "ASTPLATE", "ASTBOLT", "ASTSPECIALPART" }.Concat(grid ? new[] { "ASTGRID" } : new string[0]).Concat(acad ? new[] { "" } : new string[0]);
        Assert.Equal(expected, classes);
    }

    [Fact]
    public void TabbedModeWritesTheCustomTabWithTheClassOwnPropertiesOnly()
    {
        EllaVioGV._ExportedPropertyMode = ExportedPropertyMode.Tabbed;
        // A tab named Steel whose entries each carry the class they belong to.
        var tab = new CustomizedProps { Name = "Steel", OrignalName = "BEAM" };
        tab._PropData.Add(new PropData { Property = "System Length", ClassName = "BEAM" });
        tab._PropData.Add(new PropData { Property = "Thickness", ClassName = "PLATE" });
        tab._PropData.Add(new PropData { Property = "User Attribute 01", ClassName = "USER ATTRIBUTES" });
        EllaVioGV._customProps.Add(tab);
        // The beam's role is Column, so it is written as IFCCOLUMN but still takes the BEAM
        // entries of the tab.
        Drawing("Column");

        string ifc = Write(Collect());
        // Tabbed mode writes only the tab's properties for that class, and none of the component
        // sets.
        Assert.Equal(new[] { "Steel/System Length" }, Props(ifc, "IFCCOLUMN").Keys);
        Assert.Equal("6000", Props(ifc, "IFCCOLUMN")["Steel/System Length"]);
        // The plate takes its own Thickness and the user attribute entry; sorted because the order
        // is not fixed.
        Assert.Equal(new[] { "Steel/Thickness", "Steel/User Attribute 01" }, Props(ifc, "IFCPLATE").Keys.OrderBy(k => k));
    }

    [Fact]
    public void TabbedModeWritesAPropertyRenamedInSettingsUnderItsNewName()
    {
        EllaVioGV._ExportedPropertyMode = ExportedPropertyMode.Tabbed;
        var tab = new CustomizedProps { Name = "Steel", OrignalName = "BEAM" };
        // ModifiedProperty renames the property in the output.
        tab._PropData.Add(new PropData { Property = "System Length", ModifiedProperty = "Length", ClassName = "BEAM" }); // SettingsView's Modify button
        EllaVioGV._customProps.Add(tab);
        Drawing();

        Assert.Equal(new[] { "Steel/Length" }, Props(Write(Collect()), "IFCBEAM").Keys);
    }

    [Fact]
    public void AnElbowsTorusIsKeptAsAPartialTorus()
    {
        var elbow = new Solid3d();
        // A quarter torus: the sweep ends at pi/2.
        elbow.Faces.Add(new Face(SurfaceKind.Torus) { Radius = 150, MinorRadius = 50, EndAngle = Math.PI / 2 });
        var id = _ms.AppendEntity(elbow);
        // The elbow type is what keeps the torus partial rather than a full ring.
        var plnt = new Plant3DPartData { ExtendedType = "ELBOW" };
        var breps = new List<BrepSimpleClone>();
        using (var mg = new MgExplodedSolids())
        using (var tr = _ms.Database.TransactionManager.StartTransaction())
            GeneralUtils.Tesselate(mg, tr, ref plnt, id, ref breps, false);
        Assert.False(Assert.Single(Assert.Single(breps)._toruses).FullTorus);
    }

    [Fact]
    public void TextRotationReadsTheSameInEveryCulture()
    {
        _ms.AppendEntity(new DBText { TextString = "A", Rotation = Math.PI / 2 });
        var culture = Thread.CurrentThread.CurrentCulture;
        // German culture writes decimals with a comma, so a rotation passed through text must come
        // back as pi/2 all the same.
        Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            Assert.Equal(Math.PI / 2, Assert.Single(Assert.Single(Collect()).Texts).rotation, 9);
        }
        finally
        {
            // Restored in finally so later tests run in the original culture.
            Thread.CurrentThread.CurrentCulture = culture;
        }
    }
    [Fact]
    public void TheChosenIfcUnitIsDeclaredAndScalesEveryCoordinateAndAMetreBoxStays()
    {
        Drawing();
        EllaVioCurrentGlobalVars._IFCUnits = IFCUnits.Metre;
        // With metres and multiplier index 2, drawing values are divided by 1000: the plate corner
        // (400,400,220) becomes (0.4,0.4,0.22).
        EllaVioCurrentGlobalVars.SetUnitMultiplier(2);
        string ifc = Write(Collect());
        Assert.Contains("IFCSIUNIT(*,.LENGTHUNIT.,$,.METRE.)", ifc);
        // the plate's body corner (400,400,220), its hole (22 across) and the grid's axis A (6000 long)
        Assert.Contains("IFCCARTESIANPOINT((0.4,0.4,0.22))", ifc);
        // The 22 hole gives a sweep radius of 0.011.
        Assert.Matches(@"=IFCSWEPTDISKSOLID\(#\d+,0\.011,", ifc);
        // Grid axis A, 6000 long, runs from (0,0) to (6,0).
        Assert.Contains("IFCCARTESIANPOINTLIST2D(((0.,0.),(6.,0.)))", ifc);

        // A new document with only a small box, to check that scaling does not lose small
        // geometry.
        Acad.DocumentManager.CloseAll();
        DatabaseManager.Clear();
        var box = new Solid3d();
        box.CreateBox(1, 0.5, 0.25);
        Acad.DocumentManager.Open(null).Database.ModelSpaceRecord.AppendEntity(box);
        // Index 0 is the metres-to-metres multiplier, so the 1 x 0.5 x 0.25 box keeps its size and
        // all six faces are written.
        EllaVioCurrentGlobalVars.SetUnitMultiplier(0);
        Assert.Equal(6, Regex.Matches(Write(Collect()), @"=IFCFACE\(").Count);
    }
}
