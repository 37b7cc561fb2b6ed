// Stand-in for GeometryGym.Ifc, the IFC library that IFCoutCommon writes through (no registry here serves it).
// It holds only the types and members IFCoutCommon calls. DatabaseIfc keeps the entities that IFCoutCommon creates, and WriteFile
// writes them to a STEP (ISO 10303-21) .ifc text file in the chosen release.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Text;

namespace GeometryGym.Ifc
{
    public enum ReleaseVersion { IFC2X2, IFC2X3, IFC4, IFC4X3 }

    /// <summary>
    /// The application and organisation named in the owner history and the file header.
    /// </summary>
    public class FactoryIfc
    {
        public string ApplicationVersion { get; set; } = "1.0";
        public string ApplicationFullName { get; set; } = "GeometryGym.Ifc stand-in";
        public IfcOrganization Organization { get; set; }
    }

    /// <summary>
    /// One IFC model. Entities register here when created; WriteFile numbers them in creation order and adds every
    /// entity they reference that is not registered, so each #n written is defined.
    /// </summary>
    public class DatabaseIfc
    {
        internal readonly List<IfcEntity> Entities = new List<IfcEntity>();
        internal readonly ReleaseVersion Release;
        internal readonly IfcEntity OwnerHistory;
        IfcEntity _context;

        public double Tolerance { get; set; } = 1e-5;
        public FactoryIfc Factory { get; } = new FactoryIfc();

        /// <summary>
        /// With ownerHistory set, every rooted entity names one owner history (user, application, creation time).
        /// </summary>
        public DatabaseIfc(bool ownerHistory, ReleaseVersion release)
        {
            Release = release;
            if (!ownerHistory)
                return;
            var person = new StepEntity(this, "IFCPERSON", new object[] { null, Environment.UserName, null, null, null, null, null, null });
            var user = new StepEntity(this, "IFCPERSONANDORGANIZATION", v => new object[] { person, Organization, null });
            var app = new StepEntity(this, "IFCAPPLICATION", v => new object[] { Organization, Factory.ApplicationVersion, Factory.ApplicationFullName, Factory.ApplicationFullName });
            OwnerHistory = new StepEntity(this, "IFCOWNERHISTORY", new object[] { user, app, null, StepEntity.Enum("ADDED"), null, null, null, (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds() });
        }

        IfcOrganization Organization => Factory.Organization ?? (Factory.Organization = new IfcOrganization(null, "Unknown"));

        /// <summary>
        /// The 3D model context every shape representation and the project refer to; its precision is Tolerance.
        /// </summary>
        internal IfcEntity Context => _context ?? (_context = new StepEntity(this, "IFCGEOMETRICREPRESENTATIONCONTEXT",
            v => new object[] { null, "Model", 3, Tolerance, Wcs, null }));
        IfcAxis2Placement3D _wcs;
        IfcAxis2Placement3D Wcs => _wcs ?? (_wcs = new IfcAxis2Placement3D(new IfcCartesianPoint(this, 0, 0, 0)));

        /// <summary>
        /// Writes the model as ISO 10303-21 text; false when the file cannot be written.
        /// </summary>
        public bool WriteFile(string path)
        {
            var ids = new Dictionary<IfcEntity, int>();
            var order = new List<IfcEntity>();
            Func<IfcEntity, int> id = e =>
            {
                if (!ids.TryGetValue(e, out int n))
                {
                    ids[e] = n = order.Count + 1;
                    order.Add(e);
                    if (e.Db == null)
                        e.Db = this;
                }
                return n;
            };
            foreach (IfcEntity e in Entities.ToList())
                if (!e.Skip)
                    id(e);
            var data = new StringBuilder();
            for (int i = 0; i < order.Count; i++)
                data.Append('#').Append(i + 1).Append('=').Append(order[i].StepName(Release)).Append('(')
                    .Append(string.Join(",", order[i].Args(Release).Select(a => Step.Value(a, id)))).Append(");\n");
            string[] schema = { "IFC2X2_FINAL", "IFC2X3", "IFC4", "IFC4X3_ADD2" };
            string view = Release < ReleaseVersion.IFC4 ? "CoordinationView_V2.0" : "DesignTransferView_V1.0";
            string text = "ISO-10303-21;\nHEADER;\n"
                + $"FILE_DESCRIPTION(({Step.Str("ViewDefinition [" + view + "]")}),'2;1');\n"
                + $"FILE_NAME({Step.Str(Path.GetFileName(path))},'{DateTime.Now:yyyy-MM-ddTHH:mm:ss}',(''),({Step.Str(Organization.Name)}),"
                + $"'GeometryGym.Ifc stand-in',{Step.Str(Factory.ApplicationFullName + " " + Factory.ApplicationVersion)},'');\n"
                + $"FILE_SCHEMA(('{schema[(int)Release]}'));\nENDSEC;\n\nDATA;\n{data}ENDSEC;\n\nEND-ISO-10303-21;\n";
            try
            {
                File.WriteAllText(path, text, Encoding.ASCII);
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Base of every entity: its STEP name and its attributes in the schema's order for a release.
    /// </summary>
    public abstract class IfcEntity
    {
        internal DatabaseIfc Db;

        internal IfcEntity(DatabaseIfc db = null)
        {
            Db = db;
            db?.Entities.Add(this);
        }

        internal virtual bool Skip => false;
        internal virtual string StepName(ReleaseVersion v) => GetType().Name.ToUpperInvariant();
        internal abstract object[] Args(ReleaseVersion v);
        internal static object[] Join(object[] head, params object[] tail) => head.Concat(tail).ToArray();
        internal static DatabaseIfc DbOf(object o) => (o as IfcEntity)?.Db ?? (o as IEnumerable)?.OfType<IfcEntity>().FirstOrDefault()?.Db;
    }

    /// <summary>
    /// An entity IFCoutCommon never names (units, owner history, context, relations): a STEP name and its attribute values.
    /// </summary>
    internal sealed class StepEntity : IfcEntity
    {
        readonly string _name;
        readonly Func<ReleaseVersion, object[]> _args;

        internal StepEntity(DatabaseIfc db, string name, Func<ReleaseVersion, object[]> args) : base(db)
        {
            _name = name;
            _args = args;
        }

        internal StepEntity(DatabaseIfc db, string name, object[] args) : this(db, name, v => args) { }

        internal override string StepName(ReleaseVersion v) => _name;
        internal override object[] Args(ReleaseVersion v) => _args(v);
        internal static Step.Raw Enum(string s) => new Step.Raw("." + s + ".");
    }

    /// <summary>
    /// The STEP text of one attribute value.
    /// </summary>
    internal static class Step
    {
        internal sealed class Raw
        {
            internal readonly string Text;
            internal Raw(string text) => Text = text;
        }

        internal sealed class Typed
        {
            internal readonly string Type;
            internal readonly object Value;
            internal Typed(string type, object value)
            {
                Type = type;
                Value = value;
            }
        }

        internal static readonly Raw Derived = new Raw("*");

        internal static string Value(object a, Func<IfcEntity, int> id)
        {
            switch (a)
            {
                case null: return "$";
                case Raw r: return r.Text;
                case IfcEntity e: return e.Skip ? "$" : "#" + id(e);
                case string s: return Str(s);
                case bool b: return b ? ".T." : ".F.";
                case Enum e: return "." + e + ".";
                case double d: return Real(d);
                case int i: return i.ToString(CultureInfo.InvariantCulture);
                case Typed t: return t.Type + "(" + Value(t.Value, id) + ")";
                case IfcLengthMeasure m: return m.StepType + "(" + Real(m.Value) + ")";
                case IEnumerable l: return "(" + string.Join(",", l.Cast<object>().Select(x => Value(x, id))) + ")";
            }
            throw new NotSupportedException(a.GetType().Name);
        }

        /// <summary>
        /// A real always carries a decimal point: 1 gives "1." and 1E-05 gives "1.E-05".
        /// </summary>
        internal static string Real(double d)
        {
            if (double.IsNaN(d) || double.IsInfinity(d))
                return "$";
            string s = d.ToString("R", CultureInfo.InvariantCulture);
            int e = s.IndexOf('E');
            return s.Contains(".") ? s : e < 0 ? s + "." : s.Insert(e, ".");
        }

        /// <summary>
        /// Quotes are doubled, backslashes doubled, and characters outside printable ASCII written as \X2\hhhh\X0\
        /// (\X4\ for characters beyond the basic plane).
        /// </summary>
        internal static string Str(string s)
        {
            var sb = new StringBuilder("'");
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\'' || c == '\\')
                    sb.Append(c).Append(c);
                else if (c >= 0x20 && c < 0x7F)
                    sb.Append(c);
                else if (char.IsSurrogatePair(s, i))
                    sb.Append("\\X4\\").Append(char.ConvertToUtf32(s, i++).ToString("X8")).Append("\\X0\\");
                else
                {
                    sb.Append("\\X2\\");
                    do
                        sb.Append(((int)s[i]).ToString("X4"));
                    while (++i < s.Length && (s[i] < 0x20 || s[i] >= 0x7F) && !char.IsSurrogatePair(s, i));
                    i--;
                    sb.Append("\\X0\\");
                }
            }
            return sb.Append('\'').ToString();
        }

        /// <summary>
        /// The 22-character IFC form of a GUID: its 128 bits in base 64 over 0-9, A-Z, a-z, _ and $.
        /// </summary>
        internal static string GlobalId(Guid g)
        {
            const string digits = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz_$";
            BigInteger n = BigInteger.Parse("0" + g.ToString("N"), NumberStyles.HexNumber);
            var s = new char[22];
            for (int i = 21; i >= 0; i--, n /= 64)
                s[i] = digits[(int)(n % 64)];
            return new string(s);
        }
    }
}

namespace GeometryGym.STEP
{
    // IFCoutCommon imports this namespace without using a type from it.
    internal static class Namespace { }
}

namespace GeometryGym.Exchange
{
    // IFCoutCommon imports this namespace without using a type from it.
    internal static class Namespace { }
}
