// Stand-in for the Plant 3D API, namespace Autodesk.ProcessPower.DataObjects: the project-part
// database (PnPDatabase) with its class tables (PnPTable: a table derives from a base table and sees
// the base's columns), columns (PnPColumn with named attributes such as DisplayName, DefaultValue)
// and the rows that hold each linked part's values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Autodesk.ProcessPower.DataObjects
{
    public class PnPColumn
    {
        internal readonly Dictionary<string, string> Attributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public PnPColumn(string name, string displayName = null, string defaultValue = null)
        {
            Name = name;
            Attributes["DisplayName"] = displayName ?? name;
            if (defaultValue != null) Attributes["DefaultValue"] = defaultValue;
        }
        public string Name { get; }
    }

    public class PnPTable
    {
        /// <summary>The columns every root table (a table without a base) starts with.</summary>
        internal static readonly string[] SystemColumns = { "PnPID", "PnPClassName", "PnPGuid" };
        readonly List<PnPColumn> _columns = new List<PnPColumn>();
        internal PnPTable(PnPDatabase db, string name, PnPTable baseTable)
        {
            Database = db; Name = name; BaseTable = baseTable;
            if (baseTable == null)
                foreach (var c in SystemColumns) _columns.Add(new PnPColumn(c));
        }
        internal PnPDatabase Database { get; }
        public string Name { get; }
        public PnPTable BaseTable { get; }
        /// <summary>Names of the tables whose base is this one.</summary>
        public StringCollection DerivedTables
        {
            get { var s = new StringCollection(); s.AddRange(Database.Tables.Where(t => t.BaseTable == this).Select(t => t.Name).ToArray()); return s; }
        }
        /// <summary>The base tables' columns, then this table's own.</summary>
        public IList<PnPColumn> AllColumns => (BaseTable?.AllColumns ?? Enumerable.Empty<PnPColumn>()).Concat(_columns).ToList();
        public PnPColumn AddColumn(string name, string displayName = null, string defaultValue = null)
        {
            if (FindColumn(name, true) != null)
                throw new ArgumentException("column " + name + " already in " + Name);
            var c = new PnPColumn(name, displayName, defaultValue);
            _columns.Add(c);
            return c;
        }
        internal PnPColumn FindColumn(string name, bool inherited) =>
            (inherited ? AllColumns : _columns).FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
        /// <summary>An attribute of a column this table sees; null when the column has no such attribute.</summary>
        public string GetColumnAttribute(string columnName, string attributeName)
        {
            var c = FindColumn(columnName, true) ?? throw new ArgumentException("no column " + columnName + " in " + Name);
            return c.Attributes.TryGetValue(attributeName, out var v) ? v : null;
        }
    }

    public class PnPTableCollection : IEnumerable<PnPTable>
    {
        readonly List<PnPTable> _tables = new List<PnPTable>();
        internal void Add(PnPTable t) => _tables.Add(t);
        public int Count => _tables.Count;
        /// <summary>The table of that name, or null.</summary>
        public PnPTable this[string name] => _tables.FirstOrDefault(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
        public IEnumerator<PnPTable> GetEnumerator() => _tables.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class PnPDatabase
    {
        internal sealed class Row
        {
            public PnPTable Table;
            public readonly Dictionary<string, string> Values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }
        internal readonly Dictionary<int, Row> Rows = new Dictionary<int, Row>();
        int _nextRow;
        public PnPTableCollection Tables { get; } = new PnPTableCollection();

        /// <summary>Adds a class table below baseTable (null: a root table with the system columns).</summary>
        public PnPTable AddTable(string name, string baseTable = null)
        {
            if (Tables[name] != null)
                throw new ArgumentException("table " + name + " exists");
            PnPTable b = null;
            if (baseTable != null)
                b = Tables[baseTable] ?? throw new ArgumentException("no base table " + baseTable);
            var t = new PnPTable(this, name, b);
            Tables.Add(t);
            return t;
        }

        /// <summary>A new row of the class table (made as a root table when missing); a value whose
        /// name no column of the table carries adds that column to the class table.</summary>
        internal int AddRow(string className, IEnumerable<KeyValuePair<string, string>> values)
        {
            var t = Tables[className] ?? AddTable(className);
            var r = new Row { Table = t };
            int id = ++_nextRow;
            foreach (var kv in values)
            {
                if (t.FindColumn(kv.Key, true) == null) t.AddColumn(kv.Key);
                r.Values[kv.Key] = kv.Value ?? "";
            }
            r.Values["PnPID"] = id.ToString();
            r.Values["PnPClassName"] = t.Name;
            if (!r.Values.TryGetValue("PnPGuid", out var g) || g.Length == 0) r.Values["PnPGuid"] = Guid.NewGuid().ToString();
            Rows[id] = r;
            return id;
        }
    }
}
