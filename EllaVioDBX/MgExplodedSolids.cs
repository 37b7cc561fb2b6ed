// EllaVioDBX: the explode module. It turns one drawing entity into groups of primitive records, each record
// a StringCollection whose first item is its keyword, in drawing units (the plug-ins' parsers scale):
//   PLANE p..             (outer loop of a planar face)     CYLINDER base lower upper radius axis void
//   HALFCYLINDER p p p p p p void (partial cylinder side)  SPHERE centre radius void
//   CONE base apex halfangle lower axis ref length radius void
//   TORUS centre -sweep 0 major minor axis ref lemon void  TESSELLATE p.. FACE=n p.. FACE=n (other faces)
//       (the parsers keep the TORUS start field as the torus' Angle, which the IFC writer revolves by minus
//       that, from 90 degrees before ref: so the field is minus the sweep and ref lies 90 degrees past the start)
//   LINE p p | CIRCLE c n r | ARC c n r p p | POLYLINE (LINE p p | ARC c n r p p).. | 3DPOLYLINE p..
//   ELLIPSE c n major minor majordir minordir | TEXT p n rotation text height | HATCH p.. (one per loop)
// Points and vectors are "x,y,z" with invariant decimals; angles are radians; void is 1 for a face of a hole.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Brep;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace EllaVioDBX.ExplodedSolids
{
    public class MgExplodedSolids : IDisposable
    {
        List<List<StringCollection>> _groups = new List<List<StringCollection>>();
        DocumentLock _lock;
        int _faces, _maxFaces, _hatch;
        double _minArea, _insulationRadius;
        bool _mesh, _acad, _explodeBlocks, _nested;
        StringCollection _entNames, _subNames;
        List<int> _insulation;

        public MgExplodedSolids() { }

        /// <summary>Locks the active document until UnlockDocument or Dispose.</summary>
        public void LockDocument()
        {
            if (_lock == null)
                _lock = Application.DocumentManager.MdiActiveDocument?.LockDocument();
        }
        public void UnlockDocument()
        {
            _lock?.Dispose();
            _lock = null;
        }
        public void Dispose()
        {
            UnlockDocument();
            _groups = null;
        }

        /// <summary>Explodes the entity id into groups that ConvertFromMgdClass5 then hands out. One group per
        /// entity; a block reference (or an entity made of parts) gives one group of all its parts, or, with
        /// exportNested, one group per part (per nested block unless explodeBlocks goes down to every entity).
        /// entNames gets each group's class name, subNames the block name of each group inside a block.
        /// maxFaces (above 0) caps the faces written, slivers (faces under minArea millionths of their solid's whole
        /// area, in any drawing unit) are left out, other faces are
        /// tessellated only with exportMesh; without includeAcad the curves, texts and hatches inside blocks and
        /// parts are left out. hatchOptions: -1 all pattern lines, 0 none, 10..100 that share of them. isBlock
        /// moves the entity by translation first. With an insulationDiameter above 0 each solid's cylinders and
        /// tori get an insulation group of that diameter, whose index goes into insulationIndices.
        /// unitMultiplier, className and importingProgram don't change the geometry (the parsers scale).</summary>
        public void ExplodeSolid(ObjectId id, double unitMultiplier, string className, int maxFaces, double minArea, ref StringCollection entNames,
            bool exportMesh, bool includeAcad, int importingProgram, bool explodeBlocks, bool isBlock, Vector3d translation, ref StringCollection subNames,
            bool exportNested, int hatchOptions, double insulationDiameter, ref List<int> insulationIndices)
        {
            _groups = new List<List<StringCollection>>();
            _entNames = entNames ?? (entNames = new StringCollection());
            _subNames = subNames ?? (subNames = new StringCollection());
            _insulation = insulationIndices ?? (insulationIndices = new List<int>());
            _faces = 0; _maxFaces = maxFaces; _minArea = minArea; _mesh = exportMesh; _acad = includeAcad; _explodeBlocks = explodeBlocks;
            _nested = exportNested; _hatch = hatchOptions; _insulationRadius = insulationDiameter / 2;
            var ent = (Entity)id.GetObject(OpenMode.ForRead, false, true);
            if (isBlock)
                ent = ent.GetTransformedCopy(Matrix3d.Displacement(translation));
            if (IsLeaf(ent))
                AddGroup(Records(ent), ent, null);
            else if (_nested)
                Nested(ent);
            else
                AddGroup(Leaves(ent).SelectMany(Records).ToList(), ent, SubName(ent));
        }

        /// <summary>The groups of the last ExplodeSolid (a new list each call).</summary>
        public void ConvertFromMgdClass5(ref List<List<StringCollection>> groups)
        {
            groups = _groups.Select(g => g.ToList()).ToList();
        }

        static bool IsLeaf(Entity e) => e is Solid3d || e is Curve || e is DBText || e is MText || e is Hatch || e is DBPoint;
        static string SubName(Entity e) => e is BlockReference b ? b.Name : e.GetRXClass().Name;

        void Nested(Entity compound)
        {
            foreach (var part in Parts(compound))
            {
                if (IsLeaf(part))
                    AddGroup(Records(part), part, SubName(compound));
                else if (_explodeBlocks)
                    Nested(part);
                else
                    AddGroup(Leaves(part).SelectMany(Records).ToList(), part, SubName(part));
            }
        }

        /// <summary>The entity's parts in drawing coordinates; curves, texts and hatches only with includeAcad.</summary>
        IEnumerable<Entity> Parts(Entity e)
        {
            var set = new DBObjectCollection();
            try { e.Explode(set); }
            catch (Autodesk.AutoCAD.Runtime.AcadException) { }
            return set.OfType<Entity>().Where(p => p.Visible && (_acad || !IsLeaf(p) || p is Solid3d || p is DBPoint));
        }
        IEnumerable<Entity> Leaves(Entity e) => Parts(e).SelectMany(p => IsLeaf(p) ? new[] { p } : Leaves(p));

        void AddGroup(List<StringCollection> records, Entity e, string subName)
        {
            if (records.Count == 0)
                return;
            _groups.Add(records);
            _entNames.Add(e.GetRXClass().Name);
            if (subName != null) _subNames.Add(subName);
            var ins = _insulationRadius > 0 ? (IsLeaf(e) ? new[] { e } : Leaves(e)).OfType<Solid3d>().SelectMany(s => Insulation(s)).ToList() : new List<StringCollection>();
            if (ins.Count == 0)
                return;
            _insulation.Add(_groups.Count);
            _groups.Add(ins);
            _entNames.Add(e.GetRXClass().Name);
            if (subName != null) _subNames.Add(subName);
        }

        List<StringCollection> Insulation(Solid3d s)
        {
            var r = new List<StringCollection>();
            foreach (var f in s.Faces.Where(f => !f.IsVoid))
            {
                if (f.Kind == SurfaceKind.Cylinder && f.Radius < _insulationRadius)
                    r.Add(Rec("CYLINDER", P(f.Origin), N(f.Lower), N(f.Upper), N(_insulationRadius), V(f.Axis), "0"));
                else if (f.Kind == SurfaceKind.Torus && f.MinorRadius < _insulationRadius)
                    r.Add(Torus(f, _insulationRadius, f.Radius < _insulationRadius ? "1" : "0", "0"));
            }
            return r;
        }

        static string N(double d) => Math.Round(d, 10).ToString("0.##########", CultureInfo.InvariantCulture);
        static string P(Point3d p) => N(p.X) + "," + N(p.Y) + "," + N(p.Z);
        static string V(Vector3d v) { v = v.GetNormal(); return N(v.X) + "," + N(v.Y) + "," + N(v.Z); }
        static StringCollection Rec(params string[] items) { var c = new StringCollection(); c.AddRange(items); return c; }

        List<StringCollection> Records(Entity e)
        {
            var r = new List<StringCollection>();
            switch (e)
            {
                case Solid3d s:
                    double area = s.Faces.Sum(x => x.GetArea());
                    foreach (var f in s.Faces)
                    {
                        if ((_maxFaces > 0 && _faces >= _maxFaces) || f.GetArea() < _minArea * 1e-6 * area || (f.Kind == SurfaceKind.Other && (!_mesh || f.Mesh.Count == 0)) || (f.Kind == SurfaceKind.Plane && (f.Loops.Count == 0 || f.Loops[0].Count < 3)))
                            continue;
                        _faces++;
                        r.Add(Face(f));
                    }
                    break;
                case Line l: r.Add(Rec("LINE", P(l.StartPoint), P(l.EndPoint))); break;
                case Circle c: r.Add(Rec("CIRCLE", P(c.Center), V(c.Normal), N(c.Radius))); break;
                case Arc a: r.Add(Rec("ARC", P(a.Center), V(a.Normal), N(a.Radius), P(a.StartPoint), P(a.EndPoint))); break;
                case Ellipse el: r.Add(Rec("ELLIPSE", P(el.Center), V(el.Normal), N(el.MajorRadius), N(el.MinorRadius), V(el.MajorAxis), V(el.MinorAxis))); break;
                case Polyline pl:
                    var rec = Rec("POLYLINE");
                    for (int i = 0; i < pl.NumberOfSegments; i++)
                    {
                        var arc = pl.GetArcSegmentAt(i);
                        Point3d a = pl.GetPoint3dAt(i), b = pl.GetPoint3dAt((i + 1) % pl.NumberOfVertices);
                        rec.AddRange(arc == null ? new[] { "LINE", P(a), P(b) } : new[] { "ARC", P(arc.Center), V(arc.Normal), N(arc.Radius), P(a), P(b) });
                    }
                    if (rec.Count > 1) r.Add(rec);
                    break;
                case Polyline3d p3:
                    var pts = p3.Vertices.Concat(p3.Closed && p3.Vertices.Count > 0 ? new[] { p3.Vertices[0] } : new Point3d[0]).Select(P).ToArray();
                    if (pts.Length > 1) r.Add(Rec(new[] { "3DPOLYLINE" }.Concat(pts).ToArray()));
                    break;
                case Curve cu: r.Add(Rec("LINE", P(cu.StartPoint), P(cu.EndPoint))); break;
                case DBText t: r.Add(Rec("TEXT", P(t.Position), V(t.Normal), N(t.Rotation), t.TextString, N(t.Height))); break;
                case MText m: r.Add(Rec("TEXT", P(m.Location), V(m.Normal), N(m.Rotation), m.Text, N(m.TextHeight))); break;
                case Hatch h: r.AddRange(HatchRecords(h)); break;
            }
            return r;
        }

        StringCollection Face(Face f)
        {
            string v = f.IsVoid ? "1" : "0";
            switch (f.Kind)
            {
                case SurfaceKind.Plane: return Rec(new[] { "PLANE" }.Concat(f.Loops[0].Select(P)).ToArray());
                case SurfaceKind.Cylinder:
                    if (Math.Abs(f.EndAngle - f.StartAngle) < 2 * Math.PI - 1e-9)
                    {
                        var arcs = new[] { f.Lower, f.Upper }.SelectMany(h => Arc3(f, f.Origin + f.Axis * h)).Select(P);
                        return Rec(new[] { "HALFCYLINDER" }.Concat(arcs).Concat(new[] { v }).ToArray());
                    }
                    return Rec("CYLINDER", P(f.Origin), N(f.Lower), N(f.Upper), N(f.Radius), V(f.Axis), v);
                case SurfaceKind.Sphere: return Rec("SPHERE", P(f.Origin), N(f.Radius), v);
                case SurfaceKind.Cone: return Rec("CONE", P(f.Origin), P(f.Apex), N(f.HalfAngle), N(f.Lower), V(f.Axis), V(f.RefAxis), N(f.Upper), N(f.Radius), v);
                case SurfaceKind.Torus: return Torus(f, f.MinorRadius, f.Radius < f.MinorRadius ? "1" : "0", v);
                default:
                    var t = Rec("TESSELLATE");
                    for (int i = 0; i < f.Mesh.Count; i++) { t.AddRange(f.Mesh[i].Select(P).ToArray()); t.Add("FACE=" + i); }
                    return t;
            }
        }

        /// <summary>The TORUS record of face f with tube radius minor, in the form the parsers read (see the top).</summary>
        static StringCollection Torus(Face f, double minor, string lemon, string v) =>
            Rec("TORUS", P(f.Origin), N(f.StartAngle - f.EndAngle), "0", N(f.Radius), N(minor), V(f.Axis), V(f.RefAxis.RotateBy(f.StartAngle + Math.PI / 2, f.Axis)), lemon, v);

        /// <summary>Start, middle and end of a partial cylinder's arc around centre.</summary>
        static IEnumerable<Point3d> Arc3(Face f, Point3d centre)
        {
            var arc = new CircularArc3d(centre, f.Axis, f.RefAxis, f.Radius, f.StartAngle, f.EndAngle);
            return new[] { arc.StartPoint, arc.EvaluatePoint((f.StartAngle + f.EndAngle) / 2), arc.EndPoint };
        }

        /// <summary>One HATCH record per loop, then the pattern lines clipped to the loops (even-odd), thinned by
        /// the hatch option.</summary>
        List<StringCollection> HatchRecords(Hatch h)
        {
            var loops = Enumerable.Range(0, h.NumberOfLoops).Select(i => Flatten(h.GetLoopPolyline(i))).Where(l => l.Count >= 3).ToList();
            var r = loops.Select(l => Rec(new[] { "HATCH" }.Concat(l.Select(P)).ToArray())).ToList();
            if (h.IsSolidFill || _hatch == 0 || h.PatternSpace <= 0 || loops.Count == 0)
                return r;
            var toPlane = Matrix3d.WorldToPlane(h.Normal);
            var plane = loops.Select(l => l.Select(p => p.TransformBy(toPlane)).ToList()).ToList();
            double z = plane[0][0].Z;
            var d = new Vector3d(Math.Cos(h.PatternAngle), Math.Sin(h.PatternAngle), 0);
            var n = new Vector3d(-d.Y, d.X, 0);
            var offs = plane.SelectMany(l => l).Select(p => p.GetAsVector().DotProduct(n)).ToList();
            int first = (int)Math.Ceiling(offs.Min() / h.PatternSpace), last = (int)Math.Floor(offs.Max() / h.PatternSpace);
            var toWorld = Matrix3d.PlaneToWorld(h.Normal);
            for (int k = first, i = 0; k <= last; k++, i++)
            {
                if (_hatch > 0 && (i * _hatch) % 100 >= _hatch)
                    continue;
                double o = k * h.PatternSpace;
                var ts = new List<double>();
                foreach (var l in plane)
                    for (int j = 0; j < l.Count; j++)
                    {
                        Vector3d a = l[j].GetAsVector(), b = l[(j + 1) % l.Count].GetAsVector();
                        double sa = a.DotProduct(n) - o, sb = b.DotProduct(n) - o;
                        if ((sa > 0) != (sb > 0))
                            ts.Add(a.DotProduct(d) + (b.DotProduct(d) - a.DotProduct(d)) * sa / (sa - sb));
                    }
                ts.Sort();
                for (int j = 0; j + 1 < ts.Count; j += 2)
                {
                    Func<double, Point3d> at = t => (Point3d.Origin + n * o + d * t + new Vector3d(0, 0, z)).TransformBy(toWorld);
                    r.Add(Rec("LINE", P(at(ts[j])), P(at(ts[j + 1]))));
                }
            }
            return r;
        }

        /// <summary>The loop's corners, with each arc segment replaced by points every 15 degrees at most.</summary>
        static List<Point3d> Flatten(Polyline pl)
        {
            var r = new List<Point3d>();
            for (int i = 0; i < pl.NumberOfSegments; i++)
            {
                var arc = pl.GetArcSegmentAt(i);
                r.Add(pl.GetPoint3dAt(i));
                if (arc == null) continue;
                int steps = (int)Math.Ceiling((arc.EndAngle - arc.StartAngle) / (Math.PI / 12));
                for (int s = 1; s < steps; s++)
                    r.Add(arc.EvaluatePoint(arc.StartAngle + (arc.EndAngle - arc.StartAngle) * s / steps));
            }
            return r;
        }
    }

    /// <summary>The form with out parameters (one caller passes the names and indices as out).</summary>
    public static class MgExplodedSolidsOut
    {
        public static void ExplodeSolid(this MgExplodedSolids m, ObjectId id, double unitMultiplier, string className, int maxFaces, double minArea, ref StringCollection entNames,
            bool exportMesh, bool includeAcad, int importingProgram, bool explodeBlocks, bool isBlock, Vector3d translation, out StringCollection subNames,
            bool exportNested, int hatchOptions, double insulationDiameter, out List<int> insulationIndices)
        {
            subNames = new StringCollection();
            insulationIndices = new List<int>();
            m.ExplodeSolid(id, unitMultiplier, className, maxFaces, minArea, ref entNames, exportMesh, includeAcad, importingProgram, explodeBlocks, isBlock, translation, ref subNames, exportNested, hatchOptions, insulationDiameter, ref insulationIndices);
        }
    }
}
