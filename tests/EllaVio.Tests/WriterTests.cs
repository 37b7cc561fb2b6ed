/*
 * Builds parts by hand in the form the record readers leave them, converts each to the
 * IFCoutCommon type and writes them through an EntryPoint in mode 0, then checks the IFC text with
 * regular expressions. Write runs the writer's calls in order: set the property mode, then
 * GenerateIFCModelAll with no points, then GenerateIFCModel for each part, then CreateTheIFCFile.
 * The property test also opens a Plant drawing and sets shared static settings, which it restores
 * in its finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;
using EllaVio.HelperClasses;
using EllaVio.Models;
using Xunit;
using IFC = IFCoutCommon;

/// <summary>What the writer once lost or misnamed: the parts as the record readers leave them, through the
/// plug-in's conversion and EntryPoint called as StartupSplash.GenerateIFC calls it (mode 0).</summary>
public class WriterTests
{
    static string Write(IFC.ExportedPropertyMode mode, params BrepSimpleClone[] breps)
    {
        // A new GUID name for each call keeps runs from colliding; the file is deleted once its
        // text is read.
        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ifc");
        var ep = new IFC.EntryPoint(0, file, IFC.IFCVersion.IFC4, false);
        ep.SetExportedPropertyMode(mode);
        ep.GenerateIFCModelAll(new List<IFC.Point3D>(), false);
        foreach (var b in breps)
            ep.GenerateIFCModel((IFC.BrepSimpleClone)b, false);
        Assert.True(ep.CreateTheIFCFile());
        string text = File.ReadAllText(file);
        File.Delete(file);
        return text;
    }

    /// <summary>
    /// Only PnPClassName is set, so each test adds the geometry it checks.
    /// </summary>
    static BrepSimpleClone Part(string cls) => new BrepSimpleClone { _plnt = new Plant3DPartData { PnPClassName = cls } };

    [Fact]
    public void AHalfRoundTroughIsRevolvedThroughItsArcAtTheFilesPrecision()
    {
        var trough = Part("3DSOLID");
        var hc = new IFCHalfCylinder { _surfaceType = SurfaceType.HalfCylinder };
        // StartupSplash.AddHalfCylinder: the two three-point arcs of the record
        hc._curves.Add(new CircularArc3d(new Point3d(0, -50, 0), new Point3d(0, 0, -50), new Point3d(0, 50, 0)));
        hc._curves.Add(new CircularArc3d(new Point3d(1000, -50, 0), new Point3d(1000, 0, -50), new Point3d(1000, 50, 0)));
        trough.AddToHalfCylinders(hc);

        string ifc = Write(IFC.ExportedPropertyMode.Component, trough);

        // the 1000 long, 50 wide rectangle from the axis, swept half a turn from -Y about +X
        Assert.Matches(@"=IFCREVOLVEDAREASOLID\(#\d+,#\d+,#\d+,3\.14159", ifc);
        Assert.Matches(@"=IFCCARTESIANPOINT\(\(1000\.,50\.,0\.\)\)", ifc);
        Assert.Matches(@"=IFCDIRECTION\(\(0\.,0\.,-50\.\)\)", ifc);
        // The context's precision 1.E-05 is what the regex's rounded values are written against.
        Assert.Contains("=IFCGEOMETRICREPRESENTATIONCONTEXT($,'Model',3,1.E-05,", ifc);
    }

    [Fact]
    public void AHatchsBoundaryIsWrittenClosedBesideItsPatternLines()
    {
        var hatch = Part("HATCH");
        var surf = new IFCExternalSurface();
        surf._AllPoints.AddRange(new[] { new PointXYZ(0, 0, 0), new PointXYZ(10, 0, 0), new PointXYZ(10, 10, 0), new PointXYZ(0, 10, 0) });
        hatch._externalSurfaces.Add(surf);
        hatch._curves.Add(new CELine { StartPt = new PointXYZ(0, 5, 0), EndPt = new PointXYZ(10, 5, 0) });

        string ifc = Write(IFC.ExportedPropertyMode.Component, hatch);

        // The back-reference \1 requires the polyline to end on its first point: four corners plus
        // the first one again, so the boundary is closed.
        Assert.Matches(@"=IFCPOLYLINE\(\((#\d+),#\d+,#\d+,#\d+,\1\)\)", ifc);
    }

    [Fact]
    public void StandardModeWritesAPropertyRenamedInSettingsUnderItsNewName()
    {
        string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        Directory.CreateDirectory(dir);
        PlantApplication.CurrentProject = new PlantProject("P", dir);
        Application.SetSystemVariable("ACADPREFIX", @"C:\Program Files\Autodesk\AutoCAD Plant 3D 2024\");
        // Clearing bCadTypeSet makes SetAcadType check again and read the ACADPREFIX set just
        // above.
        EllaVioGV.bCadTypeSet = false;
        GeneralUtils.SetAcadType();
        File.WriteAllText(Path.Combine(dir, "a.dwg"), "ENTITY class=AcPpDb3dPipe PnPClassName=Pipe Size=4in {\n  SOLID cylinder=57,1000\n}\n");
        Application.DocumentManager.Open(Path.Combine(dir, "a.dwg"));
        // SettingsView: Size is exported and renamed by the Modify button
        EllaVioGV._ExportedPropertyMode = ExportedPropertyMode.Standard;
        EllaVioGV.PropertyList.Clear();
        EllaVioGV.PropertyList.Add(new PropData { Property = "Size", ModifiedProperty = "Nominal size" });
        try
        {
            // SelectAll fills EllaVioGV._databaseIds from the open drawing; Single expects exactly
            // the one pipe.
            GeneralUtils.SelectAll(false);
            var pipe = new BrepSimpleClone { _plnt = EllaVioGV._databaseIds.SelectMany(d => d._Plants).Single() };
            pipe.AddToCylinders(new IFCCylinder { startPt = Point3d.Origin, endPt = new Point3d(0, 0, 1000), Radius = 57 });

            string ifc = Write(IFC.ExportedPropertyMode.Standard, pipe);

            // The pipe's Size value 4in must appear under the new name, and the old name must not
            // appear anywhere.
            Assert.Contains("IFCPROPERTYSINGLEVALUE('Nominal size',$,IFCLABEL('4in'),$)", ifc);
            Assert.DoesNotContain("'Size'", ifc);
        }
        finally
        {
            // Runs even when an assertion fails, because the other tests share these statics.
            EllaVioGV._ExportedPropertyMode = ExportedPropertyMode.Component;
            EllaVioGV.PropertyList.Clear();
            Application.DocumentManager.CloseAll();
            PlantApplication.CurrentProject = null;
            EllaVioGV._databaseIds.Clear();
            EllaVioGV.bCadTypeSet = false;
        }
    }
}
