// Stand-in for the Plant 3D API, namespace Autodesk.ProcessPower.DataLinks: the DataLinksManager of a
// project part, which links drawing objects (by ObjectId) to rows of the part's PnPDatabase and reads
// their properties. An object the manager has not linked yet is linked the first time it is asked
// about, when the entity carries a Plant class name (PnPDataLinks.LinkData: drawing-file data).
// The bool of the property reads says whether the columns of the base tables count too.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.DataLinks
{
    public class DataLinksManager
    {
        readonly PnPDatabase _db;
        readonly Dictionary<ObjectId, int> _links = new Dictionary<ObjectId, int>();
        public DataLinksManager(PnPDatabase db) { _db = db ?? throw new ArgumentNullException(nameof(db)); }
        public PnPDatabase GetPnPDatabase() => _db;

        /// <summary>Links id to a new row of class className with these values; returns the row id.</summary>
        public int LinkObject(ObjectId id, string className, IDictionary<string, string> values)
        {
            if (id.IsNull) throw new ArgumentException("null object id");
            lock (_db)
                return _links[id] = _db.AddRow(className, values ?? new Dictionary<string, string>());
        }

        int Row(ObjectId id)
        {
            lock (_db)
            {
                if (_links.TryGetValue(id, out var r)) return r;
                if (id.IsValid && !id.IsErased && PnPDataLinks.LinkData.TryRead(id.GetObject(OpenMode.ForRead) as Entity, out var cls, out var values))
                    return LinkObject(id, cls, values);
                return -1;
            }
        }
        PnPDatabase.Row GetRow(int rowId) =>
            _db.Rows.TryGetValue(rowId, out var r) ? r : throw new ArgumentException("no row " + rowId);
        PnPDatabase.Row GetRow(ObjectId id) => GetRow(Row(id));

        public bool HasLinks(ObjectId id) => Row(id) > 0;
        /// <summary>The row id linked to id, or -1.</summary>
        public int FindAcPpRowId(ObjectId id) => Row(id);
        public string GetObjectClassname(ObjectId id) => GetRow(id).Table.Name;

        static IEnumerable<PnPColumn> Columns(PnPDatabase.Row r, bool inherited) =>
            inherited ? r.Table.AllColumns : r.Table.AllColumns.Where(c => r.Table.FindColumn(c.Name, false) != null);
        static string Value(PnPDatabase.Row r, string name) => r.Values.TryGetValue(name, out var v) ? v : "";

        public List<KeyValuePair<string, string>> GetAllProperties(int rowId, bool inherited)
        {
            lock (_db)
            {
                var r = GetRow(rowId);
                return Columns(r, inherited).Select(c => new KeyValuePair<string, string>(c.Name, Value(r, c.Name))).ToList();
            }
        }
        public Dictionary<string, string> GetAllProperties(ObjectId id, bool inherited) =>
            GetAllProperties(Row(id), inherited).ToDictionary(kv => kv.Key, kv => kv.Value);

        /// <summary>One value per name, in the order asked; "" for a name the row's columns don't hold.</summary>
        public StringCollection GetProperties(ObjectId id, StringCollection names, bool inherited)
        {
            lock (_db)
            {
                var r = GetRow(id);
                var cols = new HashSet<string>(Columns(r, inherited).Select(c => c.Name), StringComparer.OrdinalIgnoreCase);
                var s = new StringCollection();
                foreach (string n in names) s.Add(cols.Contains(n) ? Value(r, n) : "");
                return s;
            }
        }

        /// <summary>Writes values into the row linked to id (a name no column holds is refused).</summary>
        public void SetProperties(ObjectId id, StringCollection names, StringCollection values)
        {
            if (names.Count != values.Count) throw new ArgumentException("names and values differ in number");
            lock (_db)
            {
                var r = GetRow(id);
                for (int i = 0; i < names.Count; i++)
                {
                    if (r.Table.FindColumn(names[i], true) == null || PnPTable.SystemColumns.Contains(names[i], StringComparer.OrdinalIgnoreCase))
                        throw new ArgumentException("can't set " + names[i] + " of " + r.Table.Name);
                    r.Values[names[i]] = values[i] ?? "";
                }
            }
        }

        /// <summary>The names of all columns of the class table and their DefaultValue attributes.</summary>
        public void GetDefaultValuesForAllProperties(string className, ref StringCollection names, ref StringCollection values)
        {
            var t = _db.Tables[className] ?? throw new ArgumentException("no table " + className);
            foreach (var c in t.AllColumns)
            {
                names.Add(c.Name);
                values.Add(t.GetColumnAttribute(c.Name, "DefaultValue") ?? "");
            }
        }
    }
}
