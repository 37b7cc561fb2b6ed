// Stand-in's own drawing file (no AutoCAD format): a plain text file read into the in-memory database.
// One item a line, "KEYWORD positional key=value ..." ("quoted values" may hold spaces); '#' starts a
// comment; a line ending in '{' opens what it made (a block, a solid, an entity made of parts) until a
// line '}'. Points and vectors are x,y,z (or x,y); point lists are p;p;p; angles are in degrees.
//   LAYER name [color=..] [off] [frozen] [locked]
//   BLOCK name [origin=p] [xref=file] {      (an xref reads file, relative to this one)
//   LINE from=p to=p | CIRCLE center=p radius=r [normal=v] | ARC center=p radius=r start=a end=a [normal=v]
//   ELLIPSE center=p major=v ratio=k [start=a end=a] [normal=v] | POINT at=p
//   POLYLINE pts=x,y;.. [bulges=b;..] [closed=1] [elevation=z] [normal=v] | POLYLINE3D pts=p;.. [closed=1]
//   TEXT at=p height=h [rotation=a] text=".." [normal=v] | MTEXT at=p height=h [rotation=a] [width=w] text=".."
//   HATCH [pattern=ANSI31] [angle=a] [space=s] [normal=v] [elevation=z] loop=x,y;.. [loop=..]
//   INSERT block=name at=p [rotation=a] [scale=s|sx,sy,sz] [normal=v]
//   SOLID [box=l,w,h | sphere=r | cylinder=r,h | cone=r,h[,top] | torus=R,r] [at=p] [{ FACE lines }]
//   FACE PLANE loop=p;.. [loop=hole..] | FACE CYLINDER origin=p axis=v ref=v radius=r lower=l upper=u
//   FACE SPHERE origin=p radius=r | FACE CONE origin=p axis=v ref=v radius=r halfangle=a lower=l upper=u
//   FACE TORUS origin=p axis=v ref=v radius=R minor=r [start=a end=a] | FACE OTHER mesh=p;p;p|p;p;p
//       (any FACE: void=1 for a face of a hole; CYLINDER/CONE: start=a end=a for a partial side)
//   ENTITY class=AcPpDb3dPipe [dxf=..] [name=value ..] [{ parts }]   (an object of a product stand-in)
//   XDATA app=name code=value ..             (extended data of the entity on the line before)
// Every entity takes layer=, color= (ACI number, bylayer, byblock or r,g,b), visible=0 and id=name (a
// name the host selects by); other name=value pairs become its StandInProperties. ENTITY asks the
// IEntityFactory implementations of the loaded assemblies first, so product stand-ins make their own
// classes; otherwise it makes a plain Entity that reports the class given.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.Brep;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace AutoCAD.StandIn
{
    /// <summary>Makes the entity for an ENTITY line of class className, or gives null when the class is not its.</summary>
    public interface IEntityFactory
    {
        Entity Create(string className, IDictionary<string, string> values);
    }

    /// <summary>The COM application object; ZoomExtents counts calls (there is no view to change).</summary>
    public class AcadApplication
    {
        public int ZoomCount { get; private set; }
        public void ZoomExtents() => ZoomCount++;
    }

    public static class DrawingFile
    {
        static readonly string[] Common = { "layer", "color", "visible", "id" };

        /// <summary>A path as the plug-ins write it (with "\\"), as this machine reads it.</summary>
        public static string LocalPath(string p) => Path.DirectorySeparatorChar == '/' ? p.Replace('\\', '/') : p;

        public static void Read(Database db, string path)
        {
            var stack = new Stack<object>();
            stack.Push(db.ModelSpaceRecord);
            object last = null;
            int n = 0;
            foreach (var raw in File.ReadAllLines(path))
            {
                n++;
                var line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                try
                {
                    if (line == "}") { if (stack.Count < 2) throw new FormatException("'}' without '{'"); stack.Pop(); continue; }
                    bool open = line.EndsWith("{");
                    var toks = Regex.Matches(open ? line.Substring(0, line.Length - 1) : line, "(?:[^\\s\"]+|\"[^\"]*\")+").Cast<Match>().Select(m => m.Value.Replace("\"", "")).ToList();
                    var kw = toks[0].ToUpperInvariant();
                    var pos = toks.Skip(1).Where(t => !t.Contains("=")).ToList();
                    var kv = toks.Skip(1).Where(t => t.Contains("=")).Select(t => t.Split(new[] { '=' }, 2)).ToList();
                    var v = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    foreach (var p in kv) v[p[0]] = p[1];
                    object made = null;
                    if (kw == "LAYER")
                    {
                        var r = new LayerTableRecord { Name = pos[0], IsOff = pos.Contains("off"), IsFrozen = pos.Contains("frozen"), IsLocked = pos.Contains("locked") };
                        if (v.ContainsKey("color")) r.Color = Colour(v["color"]);
                        db.LayerTableIdObject().Add(r);
                    }
                    else if (kw == "BLOCK")
                    {
                        var b = new BlockTableRecord { Name = pos[0], Origin = v.ContainsKey("origin") ? P(v["origin"]) : Point3d.Origin };
                        if (v.ContainsKey("xref"))
                        {
                            b.PathName = v["xref"];
                            var file = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(path)), v["xref"]);
                            if (File.Exists(file)) { b.XrefDatabase = new Database(true, true); b.XrefDatabase.ReadDwgFile(file, FileOpenMode.OpenForReadAndAllShare, false, null); }
                        }
                        db.BlockTableIdObject().Add(b);
                        made = b;
                    }
                    else if (kw == "XDATA")
                    {
                        var e = last as Entity ?? throw new FormatException("XDATA without an entity before it");
                        var rb = new ResultBuffer(new TypedValue(1001, v["app"]));
                        foreach (var p in kv.Where(p => p[0] != "app"))
                        {
                            int code = int.Parse(p[0]);
                            rb.Add(new TypedValue(code, code >= 1010 && code <= 1013 ? P(p[1]) : code >= 1040 && code <= 1042 ? (object)D(p[1]) : code == 1070 ? (object)short.Parse(p[1]) : code == 1071 ? (object)int.Parse(p[1]) : p[1]));
                        }
                        e.XData = rb;
                    }
                    else if (kw == "FACE")
                        ((stack.Peek() as Solid3d) ?? throw new FormatException("FACE outside a SOLID { }")).Faces.Add(MakeFace(pos[0], v, kv));
                    else
                    {
                        var e = MakeEntity(kw, v, kv, db);
                        foreach (var k in Common) if (v.ContainsKey(k) && k != "id") Apply(e, k, v[k]);
                        foreach (var p in v) if (!Used.Contains(p.Key.ToLowerInvariant())) e.StandInProperties[p.Key] = p.Value;
                        var c = stack.Peek();
                        if (c is BlockTableRecord btr) btr.AppendEntity(e);
                        else ((Entity)c).StandInParts.Add(e);
                        made = last = e;
                    }
                    if (open)
                        stack.Push(made ?? throw new FormatException("'{' after a line that makes nothing to open"));
                }
                catch (System.Exception ex) when (!(ex is Autodesk.AutoCAD.Runtime.AcadException))
                {
                    throw new Autodesk.AutoCAD.Runtime.AcadException(ErrorStatus.InvalidInput, path + ":" + n + ": " + ex.Message);
                }
            }
        }

        static readonly HashSet<string> Used = new HashSet<string> { "layer", "color", "visible", "from", "to", "center", "radius", "normal", "start", "end", "major", "ratio", "at", "pts", "bulges", "closed", "elevation", "height", "rotation", "text", "width", "pattern", "angle", "space", "loop", "block", "scale", "box", "sphere", "cylinder", "cone", "torus", "class", "dxf" };

        static void Apply(Entity e, string k, string value)
        {
            if (k == "layer") e.Layer = value;
            else if (k == "color") e.Color = Colour(value);
            else if (k == "visible") e.Visible = value != "0";
        }

        static Autodesk.AutoCAD.Colors.Color Colour(string s)
        {
            var l = s.ToLowerInvariant();
            if (l == "bylayer") return Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByLayer, 256);
            if (l == "byblock") return Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByBlock, 0);
            var c = s.Split(',');
            return c.Length == 3 ? Autodesk.AutoCAD.Colors.Color.FromRgb(byte.Parse(c[0]), byte.Parse(c[1]), byte.Parse(c[2])) : Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByAci, short.Parse(s));
        }

        static double D(string s) => double.Parse(s, CultureInfo.InvariantCulture);
        static double A(Dictionary<string, string> v, string k, double dflt) => v.ContainsKey(k) ? D(v[k]) * Math.PI / 180 : dflt;
        static double[] Nums(string s) => s.Split(',').Select(D).ToArray();
        static Point3d P(string s) { var a = Nums(s); return new Point3d(a[0], a[1], a.Length > 2 ? a[2] : 0); }
        static Vector3d V(Dictionary<string, string> v, string k, Vector3d dflt) => v.ContainsKey(k) ? P(v[k]).GetAsVector() : dflt;
        static List<Point3d> Pts(string s) => s.Split(';').Select(P).ToList();

        static Entity MakeEntity(string kw, Dictionary<string, string> v, List<string[]> kv, Database db)
        {
            switch (kw)
            {
                case "LINE": return new Line(P(v["from"]), P(v["to"]));
                case "CIRCLE": return new Circle(P(v["center"]), V(v, "normal", Vector3d.ZAxis), D(v["radius"]));
                case "ARC": return new Arc(P(v["center"]), V(v, "normal", Vector3d.ZAxis), D(v["radius"]), A(v, "start", 0), A(v, "end", 0));
                case "ELLIPSE": return new Ellipse(P(v["center"]), V(v, "normal", Vector3d.ZAxis), P(v["major"]).GetAsVector(), D(v["ratio"]), A(v, "start", 0), A(v, "end", 2 * Math.PI));
                case "POINT": return new DBPoint(P(v["at"]));
                case "POLYLINE":
                    {
                        var pl = new Polyline { Normal = V(v, "normal", Vector3d.ZAxis), Elevation = v.ContainsKey("elevation") ? D(v["elevation"]) : 0, Closed = v.ContainsKey("closed") && v["closed"] != "0" };
                        var b = v.ContainsKey("bulges") ? v["bulges"].Split(';').Select(D).ToList() : new List<double>();
                        var pts = Pts(v["pts"]);
                        for (int i = 0; i < pts.Count; i++) pl.AddVertexAt(i, new Point2d(pts[i].X, pts[i].Y), i < b.Count ? b[i] : 0, 0, 0);
                        return pl;
                    }
                case "POLYLINE3D": return new Polyline3d(Poly3dType.SimplePoly, new Point3dCollection(Pts(v["pts"]).ToArray()), v.ContainsKey("closed") && v["closed"] != "0");
                case "TEXT": return new DBText { Position = P(v["at"]), Height = D(v["height"]), Rotation = A(v, "rotation", 0), TextString = v["text"], Normal = V(v, "normal", Vector3d.ZAxis) };
                case "MTEXT": return new MText { Location = P(v["at"]), TextHeight = D(v["height"]), Rotation = A(v, "rotation", 0), Contents = v["text"], Width = v.ContainsKey("width") ? D(v["width"]) : 0, Normal = V(v, "normal", Vector3d.ZAxis) };
                case "HATCH":
                    {
                        var h = new Hatch { Normal = V(v, "normal", Vector3d.ZAxis), Elevation = v.ContainsKey("elevation") ? D(v["elevation"]) : 0, PatternAngle = A(v, "angle", 0), PatternSpace = v.ContainsKey("space") ? D(v["space"]) : 1 };
                        h.SetHatchPattern(HatchPatternType.PreDefined, v.ContainsKey("pattern") ? v["pattern"] : "SOLID");
                        foreach (var l in kv.Where(p => p[0] == "loop"))
                            h.AppendLoop(HatchLoopTypes.Polyline, new Point2dCollection(Pts(l[1]).Select(p => new Point2d(p.X, p.Y)).ToArray()), null);
                        return h;
                    }
                case "INSERT":
                    {
                        var s = v.ContainsKey("scale") ? Nums(v["scale"]) : new[] { 1.0 };
                        return new BlockReference(P(v["at"]), db.BlockTableIdObject()[v["block"]]) { Rotation = A(v, "rotation", 0), Normal = V(v, "normal", Vector3d.ZAxis), ScaleFactors = s.Length == 3 ? new Scale3d(s[0], s[1], s[2]) : new Scale3d(s[0]) };
                    }
                case "SOLID":
                    {
                        var so = new Solid3d();
                        Func<string, double[]> g = k => Nums(v[k]);
                        if (v.ContainsKey("box")) so.CreateBox(g("box")[0], g("box")[1], g("box")[2]);
                        else if (v.ContainsKey("sphere")) so.CreateSphere(g("sphere")[0]);
                        else if (v.ContainsKey("cylinder")) so.CreateFrustum(g("cylinder")[1], g("cylinder")[0], g("cylinder")[0], g("cylinder")[0]);
                        else if (v.ContainsKey("cone")) so.CreateFrustum(g("cone")[1], g("cone")[0], g("cone")[0], g("cone").Length > 2 ? g("cone")[2] : 0);
                        else if (v.ContainsKey("torus")) so.CreateTorus(g("torus")[0], g("torus")[1]);
                        if (v.ContainsKey("at")) so.TransformBy(Matrix3d.Displacement(P(v["at"]).GetAsVector()));
                        return so;
                    }
                case "ENTITY":
                    {
                        var cls = v["class"];
                        var e = Factories().Select(f => f.Create(cls, v)).FirstOrDefault(x => x != null)
                            ?? new Entity { StandInClass = new RXClass(cls, v.ContainsKey("dxf") ? v["dxf"] : cls.ToUpperInvariant(), RXObject.GetClass(typeof(Entity))) };
                        return e;
                    }
                default: throw new FormatException("unknown item " + kw);
            }
        }

        static Face MakeFace(string kind, Dictionary<string, string> v, List<string[]> kv)
        {
            var f = new Face((SurfaceKind)Enum.Parse(typeof(SurfaceKind), kind, true))
            {
                Origin = v.ContainsKey("origin") ? P(v["origin"]) : Point3d.Origin, Axis = V(v, "axis", Vector3d.ZAxis).GetNormal(), RefAxis = V(v, "ref", Vector3d.XAxis).GetNormal(),
                Radius = v.ContainsKey("radius") ? D(v["radius"]) : 0, MinorRadius = v.ContainsKey("minor") ? D(v["minor"]) : 0, HalfAngle = A(v, "halfangle", 0),
                Lower = v.ContainsKey("lower") ? D(v["lower"]) : 0, Upper = v.ContainsKey("upper") ? D(v["upper"]) : 0,
                StartAngle = A(v, "start", 0), EndAngle = A(v, "end", 2 * Math.PI), IsVoid = v.ContainsKey("void") && v["void"] != "0"
            };
            foreach (var l in kv.Where(p => p[0] == "loop")) f.Loops.Add(Pts(l[1]));
            if (v.ContainsKey("mesh")) f.Mesh.AddRange(v["mesh"].Split('|').Select(m => Pts(m).ToArray()));
            return f;
        }

        static readonly List<IEntityFactory> _factories = new List<IEntityFactory>();
        static readonly HashSet<System.Reflection.Assembly> _scanned = new HashSet<System.Reflection.Assembly>();
        /// <summary>The IEntityFactory implementations found in the loaded assemblies.</summary>
        public static List<IEntityFactory> Factories()
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (!_scanned.Add(asm)) continue;
                Type[] types;
                try { types = asm.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException ex) { types = ex.Types.Where(t => t != null).ToArray(); }
                foreach (var t in types)
                    try
                    {
                        if (typeof(IEntityFactory).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface && t.GetConstructor(Type.EmptyTypes) != null && !_factories.Any(f => f.GetType() == t))
                            _factories.Add((IEntityFactory)Activator.CreateInstance(t));
                    }
                    catch (TypeLoadException) { } // a class Mono can't lay out (a field of a WPF type) is no factory

            }
            return _factories;
        }

        static BlockTable BlockTableIdObject(this Database db) => (BlockTable)db.BlockTableId.GetObject(OpenMode.ForRead);
        static LayerTable LayerTableIdObject(this Database db) => (LayerTable)db.LayerTableId.GetObject(OpenMode.ForRead);
    }
}
