/*
 * Checks that a revolved solid and an ellipse keep their shape when written as IFC text. Write
 * appends each entity to a fresh model space, tessellates it into brep clones and writes them to a
 * temp file, whose text is returned. Tests match records in that text with regexes, and Line
 * follows references from one record to the next. The constructor sets shared global units and
 * version before a test runs, and Dispose closes documents and deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.Brep;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using EllaVioDBX.ExplodedSolids;
using IFCout_AS.HelperClasses;
using IFCout_AS.Models;
using Xunit;
using Acad = Autodesk.AutoCAD.ApplicationServices.Core.Application;

/// <summary>Geometry the writer once lost or turned: each entity read by Tesselate, as ProgressAllObjectIds
/// reads a plain AutoCAD entity, then GenerateIFC (mode 1) through the plug-in's conversion.</summary>
public class WriterTests : IDisposable
{
    /// <summary>
    /// A new GUID folder per test instance keeps output files from clashing.
    /// </summary>
    readonly string _dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
    readonly BlockTableRecord _ms;

    public WriterTests()
    {
        Directory.CreateDirectory(_dir);
        _ms = Acad.DocumentManager.Open(null).Database.ModelSpaceRecord;
        EllaVioCurrentGlobalVars._IFCUnits = IFCUnits.Millimetre;
        EllaVioCurrentGlobalVars.SetUnitMultiplier(2);
        EllaVioGV._ReleaseVersion = ReleaseVersion.IFC4;
    }

    public void Dispose()
    {
        Acad.DocumentManager.CloseAll();
        Directory.Delete(_dir, true);
    }

    string Write(Entity entity)
    {
        var breps = new List<BrepSimpleClone>();
        var plnt = new Plant3DPartData();
        using (var mg = new MgExplodedSolids())
        using (var tr = _ms.Database.TransactionManager.StartTransaction())
            GeneralUtils.Tesselate(mg, tr, ref plnt, _ms.AppendEntity(entity), ref breps, false);
        string file = Path.Combine(_dir, "w.ifc");
        int n = 0;
        Assert.True(GeneralUtils.GenerateIFC(file, breps, ref n, false));
        return File.ReadAllText(file);
    }

    /// <summary>
    /// (?m) makes ^ match at each line start, so Line(ifc, "#5") on "#5=IFCDIRECTION((0.,1.,0.));"
    /// returns "IFCDIRECTION((0.,1.,0.))".
    /// </summary>
    static string Line(string ifc, string id) => Regex.Match(ifc, "(?m)^" + id + "=(.*);").Groups[1].Value;

    [Fact]
    public void AHalfRoundTroughIsRevolvedThroughItsArcAtTheFilesPrecision()
    {
        var trough = new Solid3d();
        trough.Faces.Add(new Face(SurfaceKind.Cylinder) { Radius = 50, Upper = 1000, Axis = Vector3d.XAxis, RefAxis = Vector3d.YAxis, StartAngle = Math.PI, EndAngle = 2 * Math.PI });

        string ifc = Write(trough);

        // The face sweeps from π to 2π, so the revolution angle is π, written from 3.14159 on.
        Assert.Matches(@"=IFCREVOLVEDAREASOLID\(#\d+,#\d+,#\d+,3\.14159", ifc);
        Assert.Matches(@"=IFCCARTESIANPOINT\(\(1000\.,50\.,0\.\)\)", ifc);
        Assert.Contains("=IFCGEOMETRICREPRESENTATIONCONTEXT($,'Model',3,1.E-05,", ifc);
    }

    [Fact]
    public void AnEllipseKeepsItsMajorAxisDirection()
    {
        // A major axis of length 100 with ratio 0.5 gives semi-axes 100 and 50.
        string ifc = Write(new Ellipse(Point3d.Origin, Vector3d.ZAxis, new Vector3d(0, 100, 0), 0.5, 0, 2 * Math.PI));

        // Takes the ellipse's placement record and captures its third reference, the axis
        // direction.
        var placement = Regex.Match(Line(ifc, Regex.Match(ifc, @"=IFCELLIPSE\((#\d+),100\.,50\.\)").Groups[1].Value), @"#\d+,#\d+,(#\d+)");
        // The direction must be the normalized major axis (0,100,0), not the X axis.
        Assert.Equal("IFCDIRECTION((0.,1.,0.))", Line(ifc, placement.Groups[1].Value));
    }
}
