/*
 * Drives EntryPoint directly with BrepSimpleClone parts built in memory. Part fills a part's class
 * and its name and value lists, and Box adds a 10-unit cube as six flat faces. Export makes the
 * calls in order: property mode and custom props, the caller's options, GenerateIFCModelAll, one
 * GenerateIFCModel per part, then CreateTheIFCFile. It returns the text written to a temporary
 * file, which it deletes once read. Every result is first checked to start as a STEP file and to
 * reference only lines it defines. The tests then search that text for entities, properties and
 * the schema.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using IFCoutCommon;
using Xunit;

// The language tests share the cache file and the registry.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ExportTests
{
    static PointXYZ P(double x, double y, double z) => new PointXYZ(x, y, z);

    /// <summary>
    /// props are read as name, value pairs; i + 1 &lt; Length drops an odd last name, so ("Size",
    /// "DN50", "X") adds only Size.
    /// </summary>
    internal static BrepSimpleClone Part(string cls, params string[] props)
    {
        var b = new BrepSimpleClone();
        b._plnt.PnPClassName = cls;
        for (int i = 0; i + 1 < props.Length; i += 2)
        {
            b._plnt.PropNames.Add(props[i]);
            b._plnt.PropValues.Add(props[i + 1]);
        }
        return b;
    }

    /// <summary>
    /// Corners run from a to a + 10, so a = 5 gives a cube from 5 to 15 on each axis.
    /// </summary>
    static BrepSimpleClone Box(string cls, double a, params string[] props)
    {
        var b = Part(cls, props);
        double c = a + 10;
        PointXYZ[][] faces =
        {
            new[] { P(a, a, a), P(c, a, a), P(c, c, a), P(a, c, a) }, new[] { P(a, a, c), P(c, a, c), P(c, c, c), P(a, c, c) },
            new[] { P(a, a, a), P(c, a, a), P(c, a, c), P(a, a, c) }, new[] { P(a, c, a), P(c, c, a), P(c, c, c), P(a, c, c) },
            new[] { P(a, a, a), P(a, c, a), P(a, c, c), P(a, a, c) }, new[] { P(c, a, a), P(c, c, a), P(c, c, c), P(c, a, c) },
        };
        foreach (var f in faces)
            b.AddToPlanes(new IFCFlatPlane { _points = f.ToList() });
        return b;
    }

    /// <summary>Exports the parts the way the plug-ins call EntryPoint and returns the file's text.</summary>
    internal static string Export(int mode, IFCVersion release, IEnumerable<BrepSimpleClone> parts, Action<EntryPoint> options = null)
    {
        // A GUID name keeps one export from reading another's file.
        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ifc");
        var ep = new EntryPoint(mode, file, release, false);
        ep.SetExportedPropertyMode(ExportedPropertyMode.Component);
        ep.SetcustomProps(new List<CustomizedProps>());
        options?.Invoke(ep);
        ep.GenerateIFCModelAll(new List<Point3D>(), false);
        foreach (var part in parts)
            ep.GenerateIFCModel(part, false);
        // On failure, the assertion shows EntryPoint's csMessage.
        Assert.True(ep.CreateTheIFCFile(), ep.csMessage);
        string text = File.ReadAllText(file);
        File.Delete(file);
        AssertValidStep(text);
        return text;
    }

    static void AssertValidStep(string text)
    {
        Assert.StartsWith("ISO-10303-21;", text);
        // Each quoted string, including its doubled quotes, is emptied first, so a '#' inside a
        // name or label is not taken as a reference.
        string data = Regex.Replace(text.Substring(text.IndexOf("DATA;")), "'([^']|'')*'", "''");
        // Ids defined at the start of a line.
        var defined = new HashSet<string>(Regex.Matches(data, @"(?m)^#(\d+)=").Cast<Match>().Select(m => m.Groups[1].Value));
        // The definitions are stripped first, so only references remain to be collected.
        var used = Regex.Matches(Regex.Replace(data, @"(?m)^#\d+=", ""), @"#(\d+)").Cast<Match>().Select(m => m.Groups[1].Value);
        // Every referenced id must be defined somewhere in the DATA section.
        Assert.DoesNotContain(used, u => !defined.Contains(u));
    }

    /// <summary>
    /// The "=" prefix and the "(" suffix count only instances of exactly this entity, so IFCFACE
    /// does not match IFCFACEOUTERBOUND.
    /// </summary>
    static int Count(string text, string entity) => Regex.Matches(text, "=" + entity + @"\(").Count;

    [Fact]
    public void Mode0_WritesPlantPartsCurvesTextAndProperties()
    {
        var pipe = Part("Pipe", "Size", "DN50");
        pipe._plnt.ExtendedType = "PIPE";
        pipe.AddToCylinders(new IFCCylinder { Radius = 25, startPt = P(0, 0, 0), endPt = P(1000, 0, 0) });
        var elbow = Part("Elbow", "Angle", "90");
        elbow.AddToToruses(new IFCTorus { MajorRadius = 100, MinorRadius = 25, Angle = Math.PI / 2, Center = P(1000, 100, 0), AxisOfSymmetry = new VectorXYZ(0, 0, 1), ReferenceAxis = new VectorXYZ(1, 0, 0) });
        var lines = Part("LWPOLYLINE");
        var pl = new CEPolyline();
        pl.Lines.Add(new CELine { StartPt = P(0, 0, 0), EndPt = P(5, 0, 0) });
        pl.Lines.Add(new CELine { StartPt = P(5, 0, 0), EndPt = P(5, 5, 0) });
        lines._curves.Add(pl);
        var text = Part("TEXT");
        text.Texts.Add(new CEText { Text = "Hello", Point = P(1, 2, 3), Normal = new VectorXYZ(0, 0, 1), height = 2.5 });
        var connector = Part("AcPpConnector");
        connector.AddToCylinders(new IFCCylinder { Radius = 30, startPt = P(1000, 0, 0), endPt = P(1050, 0, 0) });
        // The structural name of an inline asset makes the connector a pipe fitting of type
        // CONNECTOR.
        connector._plnt.StructuralName = "AcPpDb3dPipeInlineAsset";

        string ifc = Export(0, IFCVersion.IFC4, new[] { Box("3DSOLID", 5, "Name", "Box"), pipe, elbow, lines, text, connector });

        Assert.Contains("FILE_SCHEMA(('IFC4'));", ifc);
        Assert.Matches(@"=IFCBUILDINGELEMENTPROXY\([^;]*'3DSOLID'", ifc);
        // All six faces come from the box; the other parts are cylinders, a torus, curves and
        // text.
        Assert.Equal(6, Count(ifc, "IFCFACE"));
        Assert.Matches(@"=IFCPIPESEGMENT\(", ifc);
        Assert.Matches(@"=IFCSWEPTDISKSOLID\(", ifc);
        Assert.Matches(@"=IFCREVOLVEDAREASOLID\(", ifc);
        Assert.Contains("IFCPROPERTYSINGLEVALUE('Size',$,IFCLABEL('DN50'),$)", ifc);
        Assert.Contains("IFCPROPERTYSINGLEVALUE('Angle',$,IFCLABEL('90'),$)", ifc);
        // each segment of the polyline is written
        Assert.Matches(@"=IFCGEOMETRICSET\(\(#\d+,#\d+\)\)", ifc);
        Assert.Contains("'Hello'", ifc);
        // the elbow and the inline connector, one fitting each
        Assert.Equal(2, Count(ifc, "IFCPIPEFITTING"));
        Assert.Matches(@"=IFCPIPEFITTING\([^;]*'AcPpConnector'[^;]*\.CONNECTOR\.\)", ifc);
    }

    [Fact]
    public void Mode1_WritesAdvanceSteelPartsAndGrid()
    {
        var plate = Box("ASTPLATE", 100, "Name", "P1");
        // A hole feature through the plate is expected as a boolean difference.
        plate._plnt.Features.Add(new Feature { IsHole = true, StartPt = P(105, 105, 95), EndPt = P(105, 105, 115), HoleDimOrXDist = 4 });
        var beam = Box("ASTBEAM", 200, "BOM: NAME", "HEA200");
        var u = new List<Feature> { new Feature { Tag1 = "A", StartPt = P(0, 0, 0), EndPt = P(0, 5000, 0) } };
        var v = new List<Feature> { new Feature { Tag1 = "1", StartPt = P(0, 0, 0), EndPt = P(5000, 0, 0) } };

        // One grid line in each direction becomes the grid axes tagged 'A' and '1'.
        string ifc = Export(1, IFCVersion.IFC4, new[] { plate, beam }, ep => ep.SetFeatures(u, v));

        Assert.Matches(@"=IFCPLATE\([^;]*'P1'", ifc);
        Assert.Matches(@"=IFCBEAM\([^;]*'HEA200'", ifc);
        Assert.Matches(@"=IFCBOOLEANRESULT\(\.DIFFERENCE\.", ifc);
        Assert.Matches(@"=IFCGRID\(", ifc);
        Assert.Matches(@"=IFCGRIDAXIS\('A'", ifc);
        Assert.Matches(@"=IFCGRIDAXIS\('1'", ifc);
    }

    [Theory]
    [InlineData(IFCVersion.IFC2x3, "IFC2X3")]
    [InlineData(IFCVersion.IFC2x2, "IFC2X2_FINAL")]
    [InlineData(IFCVersion.IFC4, "IFC4")]
    public void ReleaseChosenIsTheFileSchema(IFCVersion release, string schema)
    {
        // Each release must appear as its schema name in FILE_SCHEMA.
        Assert.Contains("FILE_SCHEMA(('" + schema + "'));", Export(0, release, new[] { Box("3DSOLID", 0, "Name", "B") }));
    }

    [Fact]
    public void TabbedModeWritesOnlyTheCustomTabsOfTheClass()
    {
        // The tab applies to class Valve and lists only Size.
        var tab = new CustomizedProps { Name = "MyTab", OrignalName = "Valve" };
        tab._PropData.Add(new PropData { Property = "Size", ModifiedProperty = "Nominal size" });
        var valve = Box("Valve", 0, "Size", "DN80", "Weight", "12");
        valve._plnt.ExtendedType = "INLINEASSET";
        string ifc = Export(0, IFCVersion.IFC4, new[] { valve }, ep =>
        {
            ep.SetExportedPropertyMode(ExportedPropertyMode.Tabbed);
            ep.SetcustomProps(new List<CustomizedProps> { tab });
        });
        Assert.Matches(@"=IFCPROPERTYSET\([^;]*'MyTab'", ifc);
        Assert.Contains("IFCLABEL('DN80')", ifc);
        // Weight is not in the tab, so it is left out.
        Assert.DoesNotContain("'Weight'", ifc);
    }

    [Fact]
    public void StandardModeNamesTheSetAfterTheGroupTab()
    {
        string ifc = Export(0, IFCVersion.IFC4, new[] { Box("Pump", 0, "Weight", "12") }, ep =>
        {
            ep.SetExportedPropertyMode(ExportedPropertyMode.Standard);
            // The property set takes the group tab's name.
            ep.SetGroupTabName("Plant");
        });
        Assert.Matches(@"=IFCPROPERTYSET\([^;]*'Plant'", ifc);
        Assert.Contains("IFCLABEL('12')", ifc);
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    public void ValueOnlyExportDropsEmptyProperties(int mode)
    {
        string cls = mode == 0 ? "Pump" : "ASTBEAM";
        // A value of a single space counts as empty and is dropped, in Plant mode (0) and in
        // Advance Steel mode (1).
        string ifc = Export(mode, IFCVersion.IFC4, new[] { Box(cls, 0, "Weight", "12", "Comment", " ") }, ep => ep.SetExportWithValueOnly(true));
        Assert.Contains("'Weight'", ifc);
        Assert.DoesNotContain("'Comment'", ifc);
    }
}
