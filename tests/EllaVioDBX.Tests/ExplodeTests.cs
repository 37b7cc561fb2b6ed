/*
 * Drives the solid-exploding module over entities built in memory and checks what it emits. Each
 * test adds an entity to a fresh database, explodes it through Explode, and then either inspects
 * the raw string records or feeds them to Parse to read the resulting shapes. Explode resets the
 * shared _ent, _sub and _ins collections on every call, so their assertions only ever see the most
 * recent explode. Both helpers set static unit globals, so the results depend on that shared
 * state.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Autodesk.AutoCAD.Brep;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using EllaVioDBX.ExplodedSolids;
using IFCout_AS.HelperClasses;
using IFCout_AS.Models;
using Xunit;

namespace EllaVioDBX.Tests
{
    /// <summary>Entities exploded by the module and read back by the Advance Steel plug-in's own parser
    /// (GeneralUtils.AddToAllBreps). That parser has no HATCH branch, so those records are checked in the
    /// grammar the parsers read.</summary>
    public class ExplodeTests
    {
        /// <summary>
        /// One in-memory database per test instance; Add appends every test entity to its model
        /// space.
        /// </summary>
        readonly Database _db = new Database(true, true);
        /// <summary>
        /// Filled by ExplodeSolid through ref: _ent takes the exploded entities' class names and
        /// _sub the block names, as the block-reference test reads them.
        /// </summary>
        StringCollection _ent, _sub;
        /// <summary>
        /// Receives the indexes of the groups that hold insulation, e.g. [1] when the second group
        /// is the insulation body.
        /// </summary>
        List<int> _ins;

        static Point3d P(double x, double y, double z = 0) => new Point3d(x, y, z);
        ObjectId Add(Entity e) => _db.ModelSpaceRecord.AppendEntity(e);

        /// <summary>
        /// The defaults are the plain case: no face limit (-1), no minimum area, meshes and plain
        /// AutoCAD entities included, one group for a whole block, and hatch thinning off (-1).
        /// </summary>
        List<List<StringCollection>> Explode(ObjectId id, int maxFaces = -1, double minArea = 0, bool mesh = true, bool acad = true, bool nested = false, int hatch = -1, double insulation = 0, bool isBlock = false)
        {
            // New collections on each call, so names left over from an earlier explode in the same
            // test cannot leak into later assertions.
            _ent = new StringCollection(); _sub = new StringCollection(); _ins = new List<int>();
            var groups = new List<List<StringCollection>>();
            using (var m = new MgExplodedSolids())
            {
                // The fixed Vector3d(0,0,7) is the translation applied to block parts; the
                // insulation test relies on it when it reads a moved z coordinate.
                m.ExplodeSolid(id, 1, "", maxFaces, minArea, ref _ent, mesh, acad, 1, false, isBlock, new Vector3d(0, 0, 7), ref _sub, nested, hatch, insulation, ref _ins);
                // Converts the exploded data into groups of string records, each record a
                // StringCollection whose first entry names the kind (e.g. "HATCH", "LINE",
                // "CYLINDER"). It has to run inside the using block, before the module is
                // disposed.
                m.ConvertFromMgdClass5(ref groups);
            }
            return groups;
        }

        /// <summary>
        /// Feeds every group to the plug-in parser and gathers all of them into one
        /// BrepSimpleClone, split into lists by shape kind.
        /// </summary>
        static BrepSimpleClone Parse(IEnumerable<List<StringCollection>> groups)
        {
            // The parser reads these static unit globals. With millimetres and multiplier index 2,
            // coordinates arrive unscaled: the block test's line still ends at (100,1).
            EllaVioCurrentGlobalVars._IFCUnits = IFCUnits.Millimetre;
            EllaVioCurrentGlobalVars.SetUnitMultiplier(2);
            var b = new BrepSimpleClone();
            foreach (var g in groups) GeneralUtils.AddToAllBreps(g, ref b);
            return b;
        }

        [Fact]
        public void SolidFacesOfEachKindBecomeTheirSurfaces()
        {
            var s = new Solid3d();
            // One face of each surface kind; every assertion below then expects exactly one shape
            // of that kind.
            s.Faces.Add(Face.Planar(P(0, 0), P(10, 0), P(10, 10), P(0, 10)));
            // Cylinder between heights 1 and 5, marked as a void, so the parser's cylinder ends at
            // (0,0,5) with bIsVoid set.
            s.Faces.Add(new Face(SurfaceKind.Cylinder) { Radius = 2, Lower = 1, Upper = 5, IsVoid = true });
            s.Faces.Add(new Face(SurfaceKind.Sphere) { Origin = P(1, 2, 3), Radius = 4 });
            // Cone of base radius 3 whose half-angle has tangent 0.5: the apex sits at 3 / 0.5 = 6
            // above the base, which is what the assertion checks.
            s.Faces.Add(new Face(SurfaceKind.Cone) { Radius = 3, HalfAngle = Math.Atan(0.5), Upper = 4 });
            // A cylinder swept from angle 0 to pi becomes a half cylinder; its second curve ends
            // at angle pi on the top rim, (-2,0,3).
            s.Faces.Add(new Face(SurfaceKind.Cylinder) { Radius = 2, Upper = 3, EndAngle = Math.PI });
            s.Faces.Add(new Face(SurfaceKind.Torus) { Radius = 10, MinorRadius = 1, StartAngle = Math.PI / 2, EndAngle = Math.PI });
            s.Faces.Add(new Face(SurfaceKind.Other));
            // An Other face carries only a triangle mesh, and it comes out as a tessellation of
            // three points.
            s.Faces.Last().Mesh.Add(new[] { P(0, 0), P(1, 0), P(0, 1) });
            var groups = Explode(Add(s));
            var b = Parse(groups);

            Assert.Equal(4, Assert.Single(b._planes)._points.Count);
            var cyl = Assert.Single(b._cylinders);
            Assert.True(cyl.bIsVoid);
            Assert.Equal(P(0, 0, 5), cyl.endPt);
            Assert.Equal(4, Assert.Single(b._spheres).Radius);
            Assert.Equal(6, Assert.Single(b._cones).Apex.Z, 6);
            Assert.True(P(-2, 0, 3).IsEqualTo(Assert.Single(b._halfCylinders)._curves[1].EndPoint));
            Assert.Equal(3, Assert.Single(b._tesselates)._AllPoints.Single().Count);
            // The IFC writer revolves by minus Angle from 90 degrees before ReferenceAxis: the quarter from (0,10) on.
            var torus = Assert.Single(b._toruses);
            Assert.Equal(Math.PI / 2, -torus.Angle, 4);
            Assert.True(P(0, 10).IsEqualTo(torus.Center + torus.ReferenceAxis.RotateBy(-Math.PI / 2, torus.AxisOfSymmetry) * torus.MajorRadius));
            // A solid yields exactly one exploded entity name.
            Assert.Equal("AcDb3dSolid", Assert.Single(_ent.Cast<string>()));
        }

        [Fact]
        public void CurvesOfEachKindBecomeTheirCurves()
        {
            var pl = new Polyline();
            pl.AddVertexAt(0, new Point2d(0, 0), 0, 0, 0);
            // Bulge 1 makes the segment from (10,0) to (10,10) a semicircle centred at (10,5) with
            // radius 5, so this open polyline gives a line and then an arc.
            pl.AddVertexAt(1, new Point2d(10, 0), 1, 0, 0);
            pl.AddVertexAt(2, new Point2d(10, 10), 0, 0, 0);
            var ents = new Entity[] { new Line(P(0, 0), P(10, 0)), new Arc(P(0, 0), 5, 0, Math.PI / 2), new Circle(P(1, 1), Vector3d.ZAxis, 3), pl,
                new Polyline3d(Poly3dType.SimplePoly, new Point3dCollection(new[] { P(0, 0), P(1, 1, 1), P(2, 0, 2) }), false),
                new Ellipse(P(0, 0), Vector3d.ZAxis, new Vector3d(4, 0, 0), 0.5, 0, 2 * Math.PI) };
            // Explodes each entity separately and concatenates the groups in array order, so the
            // curve list follows the entities: line, arc, circle, two polyline segments, two 3D
            // polyline segments, ellipse.
            var c = Parse(ents.SelectMany(e => Explode(Add(e))))._curves;

            Assert.Equal(new[] { "CELine", "CEArc", "CECircle", "CELine", "CEArc", "CELine", "CELine", "CEEllipse" }, c.Select(x => x.GetType().Name));
            var arc = (CEArc)c[1];
            // The arc of radius 5 from 0 to pi/2 runs from (5,0,0) to (0,5): Pt2 and Pt3 are its
            // start and end.
            Assert.Equal(new[] { 5.0, 0, 0, 0, 5, 5 }, new[] { arc.Pt2.x, arc.Pt2.y, arc.Pt2.z, arc.Pt3.x, arc.Pt3.y, arc.CalculatedRadius });
            Assert.Equal(3, ((CECircle)c[2]).Radius);
            var bulge = (CEArc)c[4];
            // Pt1 is the semicircle's centre (10,5) and Pt3 its end at y = 10.
            Assert.Equal(new[] { 10.0, 5, 5, 10 }, new[] { bulge.Pt1.x, bulge.Pt1.y, bulge.CalculatedRadius, bulge.Pt3.y });
            Assert.Equal(2, ((CELine)c[6]).EndPt.z);
            // Major axis vector length 4 with ratio 0.5 gives a minor radius of 2.
            Assert.Equal(new[] { 4.0, 2 }, new[] { ((CEEllipse)c[7]).MajorRadius, ((CEEllipse)c[7]).MinorRadius });
        }

        [Fact]
        public void TextsBecomeTexts()
        {
            // DBText and MText are exploded separately and parsed together, so the text list holds
            // the DBText first.
            var t = Parse(Explode(Add(new DBText { Position = P(1, 2), Height = 2.5, Rotation = Math.PI / 2, TextString = "A-1" }))
                .Concat(Explode(Add(new MText { Location = P(0, 0), TextHeight = 3, Contents = "{\\fArial;Grid}\\PB" })))).Texts;
            // The MText font group {\fArial;...} is stripped and \P becomes a newline, leaving
            // "Grid\nB".
            Assert.Equal(new[] { "A-1", "Grid\nB" }, t.Select(x => x.Text));
            // Uses the tolerance comparer because the rotation and position come back through
            // string records.
            Assert.Equal(new[] { 2.5, Math.PI / 2, 1, 2 }, new[] { t[0].height, t[0].rotation, t[0].Point.x, t[0].Point.y }, new PrecisionComparer());
        }

        [Fact]
        public void HatchGivesItsLoopAndPatternLinesThinnedByTheOption()
        {
            var h = new Hatch { PatternSpace = 1 };
            h.SetHatchPattern(HatchPatternType.PreDefined, "ANSI31");
            h.AppendLoop(HatchLoopTypes.Polyline, new Point2dCollection(new[] { new Point2d(0, 0), new Point2d(10, 0), new Point2d(10, 10), new Point2d(0, 10) }), null);
            var id = Add(h);

            var all = Explode(id).Single();
            // The first record is the boundary: "HATCH" followed by the loop vertices with z = 0
            // added.
            Assert.Equal(new[] { "HATCH", "0,0,0", "10,0,0", "10,10,0", "0,10,0" }, all[0].Cast<string>());
            // Parsed as the plug-in parser reads them, the records give ten lines spanning exactly
            // 10 in x.
            Assert.Equal(10, Parse(new[] { all })._curves.OfType<CELine>().Count(l => l.EndPt.x - l.StartPt.x == 10));
            // With the hatch option at 50 only five LINE records remain; at 0 the group keeps just
            // its boundary record.
            Assert.Equal(5, Explode(id, hatch: 50).Single().Count(r => r[0] == "LINE"));
            Assert.Single(Explode(id, hatch: 0).Single());
        }

        [Fact]
        public void BlockReferenceGivesItsPartsMovedAndOneGroupEachWhenNested()
        {
            var block = new BlockTableRecord { Name = "B" };
            ((BlockTable)_db.BlockTableId.GetObject(OpenMode.ForWrite)).Add(block);
            var box = new Solid3d();
            box.CreateBox(2, 2, 2);
            block.AppendEntity(box);
            block.AppendEntity(new Line(P(0, 0), P(1, 0)));
            // Inserted at (100,0) and rotated a quarter turn, so the block's line (0,0)-(1,0) maps
            // to (100,0)-(100,1).
            var id = Add(new BlockReference(P(100, 0), block.ObjectId) { Rotation = Math.PI / 2 });

            var b = Parse(Explode(id));
            // The 2x2x2 box from the block contributes its six planar faces.
            Assert.Equal(6, b._planes.Count);
            var line = (CELine)Assert.Single(b._curves);
            Assert.Equal(new[] { 100.0, 1 }, new[] { line.EndPt.x, line.EndPt.y }, new PrecisionComparer());
            // Without nesting, the reference itself is the one exploded entity, and its block name
            // goes to _sub.
            Assert.Equal(new[] { "AcDbBlockReference", "B" }, _ent.Cast<string>().Concat(_sub.Cast<string>()));

            // Nested mode gives one group per block part; each part's class goes to _ent and the
            // block name is repeated for each part.
            Assert.Equal(2, Explode(id, nested: true).Count);
            Assert.Equal(new[] { "AcDb3dSolid", "AcDbLine", "B", "B" }, _ent.Cast<string>().Concat(_sub.Cast<string>()));
            // With plain AutoCAD entities excluded, the line is dropped and only the box's six
            // faces remain.
            Assert.Equal(6, Assert.Single(Explode(id, nested: true, acad: false)).Count);
        }

        [Fact]
        public void FacesPastTheMaximumSliversOrMeshesNotAskedForAreLeftOut()
        {
            var s = new Solid3d();
            s.CreateBox(1, 0.5, 0.25);
            s.Faces.Add(new Face(SurfaceKind.Other));
            s.Faces.Last().Mesh.Add(new[] { P(0, 0), P(1, 0), P(0, 1) });
            // A triangle only 1e-7 high: a near-zero-area sliver.
            s.Faces.Add(Face.Planar(P(0, 0), P(1, 0), P(1, 1e-7)));
            var id = Add(s);
            // Six box faces, the mesh face and the sliver make eight records.
            Assert.Equal(8, Explode(id).Single().Count);
            // maxFaces caps the group at two records.
            Assert.Equal(2, Explode(id, maxFaces: 2).Single().Count);
            // Without meshes and with a minimum area of 5, the mesh face and the sliver are left
            // out and only the six box faces remain.
            Assert.Equal(6, Explode(id, minArea: 5, mesh: false).Single().Count);
        }

        [Fact]
        public void InsulationGroupIsListedAndABlockPartIsMovedByTheTranslation()
        {
            var s = new Solid3d();
            s.CreateFrustum(10, 2, 2, 2);
            // A frustum with equal radii is a cylinder. Insulation 6 asks for an extra insulation
            // body, and isBlock makes the translation apply.
            var groups = Explode(Add(s), insulation: 6, isBlock: true);
            // _ins names group 1 as the insulation group.
            Assert.Equal(new[] { 1 }, _ins);
            Assert.Equal(new[] { "CYLINDER", "0,0,2", "0", "10", "3", "0,0,1", "0" }, groups[1].Single().Cast<string>());
            // The solid's own cylinder, in group 0, has its origin's z read as 2 after the (0,0,7)
            // translation.
            Assert.Equal("2", groups[0].First(r => r[0] == "CYLINDER")[1].Split(',')[2]);
        }

        class PrecisionComparer : IEqualityComparer<double>
        {
            /// <summary>
            /// Equal within 1e-6, so values that went through text and trigonometry still compare.
            /// </summary>
            public bool Equals(double a, double b) => Math.Abs(a - b) < 1e-6;
            /// <summary>
            /// A constant hash sends every value to Equals, so the tolerance decides alone.
            /// </summary>
            public int GetHashCode(double d) => 0;
        }
    }
}
