// Stand-in for the AutoCAD .NET API, namespace Autodesk.AutoCAD.DatabaseServices (drawing side): object
// ids, database objects, the in-memory drawing database with its block and layer tables, layer states
// (with .las import/export), transactions that roll back what they opened for write unless committed,
// extended data and the external-reference graph.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode { ForRead = 0, ForWrite = 1, ForNotify = 2 }
    public enum FileOpenMode { OpenForReadAndReadShare = 1, OpenForReadAndWriteNoShare = 2, OpenForReadAndAllShare = 3, OpenTryForReadShare = 4 }

    public struct ObjectId : IComparable<ObjectId>
    {
        readonly long _id;
        internal ObjectId(long id) { _id = id; }
        public ObjectId(IntPtr oldId) { _id = oldId.ToInt64(); }
        public static ObjectId Null => default(ObjectId);
        public IntPtr OldIdPtr => new IntPtr(_id);
        internal DBObject Object => DBObject.Lookup(_id);
        public bool IsNull => _id == 0;
        public bool IsValid => Object != null;
        public bool IsResident => Object != null;
        public bool IsErased => Object?.IsErased ?? false;
        /// <summary>Erased itself, or owned by an erased object.</summary>
        public bool IsEffectivelyErased { get { for (var o = Object; o != null; o = o.OwnerId.Object) if (o.IsErased) return true; return false; } }
        public bool IsWellBehaved => Object != null && !Object.IsErased;
        public RXClass ObjectClass => Object?.GetRXClass();
        public Database Database => Object?.Database;
        public DBObject GetObject(OpenMode mode) => GetObject(mode, false, false);
        /// <summary>
        /// Without a top transaction this stub opens the object directly, while AutoCAD's
        /// ObjectId.GetObject needs an active transaction and throws when there is none.
        /// </summary>
        public DBObject GetObject(OpenMode mode, bool openErased, bool forceOpenOnLockedLayer)
        {
            var tr = Database?.TransactionManager.TopTransaction;
            return tr != null ? tr.GetObject(this, mode, openErased, forceOpenOnLockedLayer) : Transaction.Open(this, mode, openErased, forceOpenOnLockedLayer, null);
        }
        public int CompareTo(ObjectId other) => _id.CompareTo(other._id);
        public static bool operator ==(ObjectId a, ObjectId b) => a._id == b._id;
        public static bool operator !=(ObjectId a, ObjectId b) => a._id != b._id;
        public override bool Equals(object o) => o is ObjectId i && i._id == _id;
        public override int GetHashCode() => _id.GetHashCode();
        public override string ToString() => "(" + _id + ")";
    }

    public class ObjectIdCollection : IEnumerable<ObjectId>, IDisposable
    {
        readonly List<ObjectId> _ids = new List<ObjectId>();
        public ObjectIdCollection() { }
        public int Count => _ids.Count;
        public ObjectId this[int i] => _ids[i];
        public int Add(ObjectId id) { _ids.Add(id); return _ids.Count - 1; }
        public bool Contains(ObjectId id) => _ids.Contains(id);
        public void Clear() => _ids.Clear();
        public IEnumerator<ObjectId> GetEnumerator() => _ids.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _ids.GetEnumerator();
        public void Dispose() { }
    }

    public class DBObjectCollection : IEnumerable<DBObject>, IDisposable
    {
        readonly List<DBObject> _items = new List<DBObject>();
        public int Count => _items.Count;
        public DBObject this[int i] => _items[i];
        public int Add(DBObject o) { _items.Add(o); return _items.Count - 1; }
        public IEnumerator<DBObject> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _items.GetEnumerator();
        public void Dispose() { }
    }

    public struct TypedValue
    {
        public TypedValue(int typeCode, object value) { TypeCode = (short)typeCode; Value = value; }
        public TypedValue(int typeCode) : this(typeCode, null) { }
        public short TypeCode { get; }
        public object Value { get; }
        public override string ToString() => "(" + TypeCode + "," + Value + ")";
    }

    public class ResultBuffer : IEnumerable<TypedValue>, IDisposable
    {
        readonly List<TypedValue> _values = new List<TypedValue>();
        public ResultBuffer() { }
        public ResultBuffer(params TypedValue[] values) { _values.AddRange(values); }
        public void Add(TypedValue value) => _values.Add(value);
        public TypedValue[] AsArray() => _values.ToArray();
        public IEnumerator<TypedValue> GetEnumerator() => _values.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _values.GetEnumerator();
        public void Dispose() { }
    }

    /// <summary>A database-resident object. Ids are process-wide, so an id leads to its object from any database.</summary>
    public class DBObject : RXObject
    {
        static readonly Dictionary<long, DBObject> _all = new Dictionary<long, DBObject>();
        static long _next = 0x100;
        List<TypedValue> _xdata = new List<TypedValue>();
        internal static DBObject Lookup(long id) { lock (_all) return _all.TryGetValue(id, out var o) ? o : null; }

        internal static void RegisterClasses()
        {
            foreach (var c in new[] {
                new object[] { typeof(DBObject), "AcDbObject", "" }, new object[] { typeof(Entity), "AcDbEntity", "" }, new object[] { typeof(Curve), "AcDbCurve", "" },
                new object[] { typeof(Line), "AcDbLine", "LINE" }, new object[] { typeof(Circle), "AcDbCircle", "CIRCLE" }, new object[] { typeof(Arc), "AcDbArc", "ARC" },
                new object[] { typeof(Polyline), "AcDbPolyline", "LWPOLYLINE" }, new object[] { typeof(Polyline3d), "AcDb3dPolyline", "POLYLINE" }, new object[] { typeof(Ellipse), "AcDbEllipse", "ELLIPSE" },
                new object[] { typeof(DBText), "AcDbText", "TEXT" }, new object[] { typeof(MText), "AcDbMText", "MTEXT" }, new object[] { typeof(Hatch), "AcDbHatch", "HATCH" },
                new object[] { typeof(BlockReference), "AcDbBlockReference", "INSERT" }, new object[] { typeof(Solid3d), "AcDb3dSolid", "3DSOLID" }, new object[] { typeof(DBPoint), "AcDbPoint", "POINT" },
                new object[] { typeof(BlockTable), "AcDbBlockTable", "TABLE" }, new object[] { typeof(LayerTable), "AcDbLayerTable", "TABLE" },
                new object[] { typeof(BlockTableRecord), "AcDbBlockTableRecord", "BLOCK_RECORD" }, new object[] { typeof(LayerTableRecord), "AcDbLayerTableRecord", "LAYER" } })
                RXClass.Register((Type)c[0], (string)c[1], (string)c[2]);
        }

        public ObjectId ObjectId { get; private set; }
        public ObjectId OwnerId { get; internal set; }
        public Database Database { get; private set; }
        public bool IsErased { get; private set; }

        /// <summary>Gives the object an id in db (used when it is appended to a table or block).</summary>
        internal ObjectId AddTo(Database db, ObjectId owner)
        {
            if (!ObjectId.IsNull)
                throw new Runtime.AcadException(ErrorStatus.InvalidInput, "object is already in a database");
            lock (_all) { ObjectId = new ObjectId(++_next); _all[_next] = this; }
            Database = db; OwnerId = owner;
            db.Track(this);
            db.TransactionManager.TopTransaction?.Created(this);
            return ObjectId;
        }
        public void Erase() => Erase(true);
        /// <summary>
        /// This stub erases or unerases an object in any state, unlike AutoCAD, which throws unless
        /// the object is open for write.
        /// </summary>
        public void Erase(bool erasing)
        {
            Database?.TransactionManager.TopTransaction?.Snapshot(this);
            IsErased = erasing;
        }

        public ResultBuffer XData
        {
            get => _xdata.Count == 0 ? null : new ResultBuffer(_xdata.ToArray());
            // Any application name is accepted here, while AutoCAD throws when a name in value has
            // no record in the drawing's registered-application table.
            set
            {
                // Each application named in value replaces that application's data; one with no data removes it.
                var apps = Split(_xdata);
                foreach (var g in Split(value?.AsArray().ToList() ?? new List<TypedValue>()))
                    apps[g.Key] = g.Value;
                _xdata = apps.Where(g => g.Value.Count > 1).SelectMany(g => g.Value).ToList();
            }
        }
        static Dictionary<string, List<TypedValue>> Split(List<TypedValue> values)
        {
            var r = new Dictionary<string, List<TypedValue>>(StringComparer.OrdinalIgnoreCase);
            List<TypedValue> cur = null;
            foreach (var v in values)
            {
                if (v.TypeCode == 1001)
                    r[(string)v.Value] = cur = new List<TypedValue>();
                if (cur == null)
                    throw new Runtime.AcadException(ErrorStatus.InvalidInput, "extended data must start with an application name (1001)");
                cur.Add(v);
            }
            return r;
        }

        /// <summary>A copy outside any database; subclasses copy their own lists.</summary>
        public virtual object Clone()
        {
            var c = (DBObject)MemberwiseClone();
            c.ObjectId = ObjectId.Null; c.Database = null; c.OwnerId = ObjectId.Null;
            c._xdata = new List<TypedValue>(_xdata);
            return c;
        }
        /// <summary>Puts every field of snapshot (a copy made earlier) back into this object.</summary>
        internal void RestoreFrom(DBObject snapshot)
        {
            for (var t = GetType(); t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.Name != "<ObjectId>k__BackingField" && f.Name != "<Database>k__BackingField" && f.Name != "<OwnerId>k__BackingField")
                        f.SetValue(this, f.GetValue(snapshot));
        }
    }

    public class SymbolTableRecord : DBObject
    {
        public string Name { get; set; } = "";
    }

    public abstract class SymbolTable : DBObject, IEnumerable<ObjectId>
    {
        List<ObjectId> _ids = new List<ObjectId>();
        public bool Has(string name) => Find(name) != null;
        public bool Has(ObjectId id) => _ids.Contains(id);
        public ObjectId this[string name] => Find(name)?.ObjectId ?? throw new Runtime.AcadException(ErrorStatus.KeyNotFound, name);
        internal SymbolTableRecord Find(string name) => _ids.Select(i => i.Object as SymbolTableRecord).FirstOrDefault(r => r != null && !r.IsErased && string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));
        /// <summary>
        /// This stub needs no write-open table and checks no symbol-name rules, and a duplicate
        /// name gives DuplicateKey, where AutoCAD reports eDuplicateRecordName.
        /// </summary>
        public ObjectId Add(SymbolTableRecord record)
        {
            if (Database == null)
                throw new Runtime.AcadException(ErrorStatus.NotApplicable, "the table is not in a database");
            if (Has(record.Name))
                throw new Runtime.AcadException(ErrorStatus.DuplicateKey, record.Name);
            Database.TransactionManager.TopTransaction?.Snapshot(this);
            var id = record.AddTo(Database, ObjectId);
            _ids.Add(id);
            return id;
        }
        public IEnumerator<ObjectId> GetEnumerator() => _ids.Where(i => !i.IsErased).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public override object Clone() { var c = (SymbolTable)base.Clone(); c._ids = new List<ObjectId>(_ids); return c; }
    }

    public class BlockTable : SymbolTable { }
    public class LayerTable : SymbolTable { }

    public class LayerTableRecord : SymbolTableRecord
    {
        public Colors.Color Color { get; set; } = Colors.Color.FromColorIndex(Colors.ColorMethod.ByAci, 7);
        public bool IsOff { get; set; }
        public bool IsFrozen { get; set; }
        public bool IsLocked { get; set; }
    }

    public class BlockTableRecord : SymbolTableRecord, IEnumerable<ObjectId>
    {
        public const string ModelSpace = "*Model_Space";
        public const string PaperSpace = "*Paper_Space";
        List<ObjectId> _ids = new List<ObjectId>();
        public Geometry.Point3d Origin { get; set; }
        /// <summary>The file of an external reference; empty for an ordinary block.</summary>
        public string PathName { get; set; } = "";
        public bool IsFromExternalReference => PathName.Length > 0;
        /// <summary>The drawing an external reference resolves to (stand-in: read when the host drawing is read).</summary>
        public Database XrefDatabase { get; set; }
        public ObjectId AppendEntity(Entity entity)
        {
            if (Database == null)
                throw new Runtime.AcadException(ErrorStatus.NotApplicable, "the block is not in a database");
            Database.TransactionManager.TopTransaction?.Snapshot(this);
            // This stub creates a missing layer named by the entity, while AutoCAD adds no layer
            // on append.
            Database.EnsureLayer(entity.Layer);
            var id = entity.AddTo(Database, ObjectId);
            _ids.Add(id);
            return id;
        }
        /// <summary>
        /// Erased entities are listed too, while AutoCAD's enumerator skips them unless
        /// IncludingErased is used.
        /// </summary>
        public IEnumerator<ObjectId> GetEnumerator() => _ids.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public override object Clone() { var c = (BlockTableRecord)base.Clone(); c._ids = new List<ObjectId>(_ids); return c; }
    }

    public class TransactionManager
    {
        readonly List<Transaction> _stack = new List<Transaction>();
        internal TransactionManager(Database db) { Database = db; }
        public Database Database { get; }
        public Transaction TopTransaction => _stack.Count == 0 ? null : _stack[_stack.Count - 1];
        public Transaction StartTransaction() { var t = new Transaction(this); _stack.Add(t); return t; }
        internal void End(Transaction t) => _stack.Remove(t);
    }

    /// <summary>Objects opened for write are copied first; Dispose without Commit puts the copies back and
    /// erases what the transaction created.</summary>
    public class Transaction : IDisposable
    {
        readonly TransactionManager _tm;
        readonly Dictionary<DBObject, DBObject> _snapshots = new Dictionary<DBObject, DBObject>();
        readonly List<DBObject> _created = new List<DBObject>();
        bool _done;
        internal Transaction(TransactionManager tm) { _tm = tm; }
        public TransactionManager TransactionManager => _tm;

        internal static DBObject Open(ObjectId id, OpenMode mode, bool openErased, bool forceOpenOnLockedLayer, Transaction tr)
        {
            if (id.IsNull)
                throw new Runtime.AcadException(ErrorStatus.NullObjectId);
            var o = id.Object ?? throw new Runtime.AcadException(ErrorStatus.InvalidInput, "unknown object id " + id);
            if (o.IsErased && !openErased)
                throw new Runtime.AcadException(ErrorStatus.WasErased);
            if (mode == OpenMode.ForWrite)
            {
                if (!forceOpenOnLockedLayer && o is Entity e && e.LayerId.Object is LayerTableRecord l && l.IsLocked)
                    throw new Runtime.AcadException(ErrorStatus.OnLockedLayer, e.Layer);
                tr?.Snapshot(o);
            }
            return o;
        }
        public DBObject GetObject(ObjectId id, OpenMode mode) => GetObject(id, mode, false, false);
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased) => GetObject(id, mode, openErased, false);
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased, bool forceOpenOnLockedLayer)
        {
            if (_done)
                throw new Runtime.AcadException(ErrorStatus.NotApplicable, "the transaction has ended");
            return Open(id, mode, openErased, forceOpenOnLockedLayer, this);
        }
        internal void Snapshot(DBObject o) { if (!_done && !_snapshots.ContainsKey(o) && !_created.Contains(o)) _snapshots[o] = (DBObject)o.Clone(); }
        internal void Created(DBObject o) => _created.Add(o);
        public void Commit()
        {
            if (_done)
                throw new Runtime.AcadException(ErrorStatus.NotApplicable, "the transaction has ended");
            _done = true;
            _tm.End(this);
            // A nested transaction's changes become part of the enclosing one.
            var parent = _tm.TopTransaction;
            if (parent != null)
            {
                foreach (var s in _snapshots) if (!parent._snapshots.ContainsKey(s.Key)) parent._snapshots[s.Key] = s.Value;
                parent._created.AddRange(_created);
            }
        }
        public void Abort()
        {
            if (_done) return;
            _done = true;
            foreach (var s in _snapshots) s.Key.RestoreFrom(s.Value);
            foreach (var o in _created) o.Erase();
            _tm.End(this);
        }
        public void Dispose() => Abort();
    }

    [Flags]
    public enum LayerStateMasks { None = 0, On = 1, Frozen = 2, Locked = 4, Plot = 8, NewViewport = 16, Color = 32, LineType = 64, LineWeight = 128, PlotStyle = 256, CurrentViewport = 512, Transparency = 1024, All = 2047 }

    /// <summary>Named layer states. A .las file here is plain text: "LAYERSTATE\tname\tmask", then one line
    /// per layer "name\toff\tfrozen\tlocked\tcolour" (0/1 flags, colour as ACI index or r,g,b).</summary>
    public class LayerStateManager
    {
        class State { public LayerStateMasks Mask; public List<string[]> Layers = new List<string[]>(); }
        readonly Dictionary<string, State> _states = new Dictionary<string, State>(StringComparer.OrdinalIgnoreCase);
        readonly Database _db;
        internal LayerStateManager(Database db) { _db = db; }
        public bool HasLayerState(string name) => _states.ContainsKey(name);
        public void DeleteLayerState(string name) { if (!_states.Remove(name)) throw new Runtime.AcadException(ErrorStatus.KeyNotFound, name); }
        public void SaveLayerState(string name, LayerStateMasks mask, ObjectId viewportId)
        {
            var s = new State { Mask = mask };
            foreach (var r in Records())
                s.Layers.Add(new[] { r.Name, r.IsOff ? "1" : "0", r.IsFrozen ? "1" : "0", r.IsLocked ? "1" : "0", r.Color.IsByAci ? r.Color.ColorIndex.ToString() : r.Color.Red + "," + r.Color.Green + "," + r.Color.Blue });
            _states[name] = s;
        }
        /// <summary>
        /// This stub ignores viewportId and restoreFlags, and only the On, Frozen, Locked and Color
        /// bits act. AutoCAD honours the flags and the viewport and restores the other masked
        /// properties as well.
        /// </summary>
        public void RestoreLayerState(string name, ObjectId viewportId, int restoreFlags, LayerStateMasks mask)
        {
            if (!_states.TryGetValue(name, out var s))
                throw new Runtime.AcadException(ErrorStatus.KeyNotFound, name);
            var m = mask & (s.Mask == LayerStateMasks.None ? LayerStateMasks.All : s.Mask);
            foreach (var l in s.Layers)
            {
                var r = _db.LayerTable.Find(l[0]) as LayerTableRecord;
                if (r == null) continue;
                _db.TransactionManager.TopTransaction?.Snapshot(r);
                if ((m & LayerStateMasks.On) != 0) r.IsOff = l[1] == "1";
                if ((m & LayerStateMasks.Frozen) != 0) r.IsFrozen = l[2] == "1";
                if ((m & LayerStateMasks.Locked) != 0) r.IsLocked = l[3] == "1";
                if ((m & LayerStateMasks.Color) != 0)
                {
                    var c = l[4].Split(',');
                    r.Color = c.Length == 3 ? Colors.Color.FromRgb(byte.Parse(c[0]), byte.Parse(c[1]), byte.Parse(c[2])) : Colors.Color.FromColorIndex(Colors.ColorMethod.ByAci, short.Parse(c[0]));
                }
            }
        }
        /// <summary>
        /// The file is this stub's tab-separated text, which AutoCAD's .las import can't read, and
        /// ImportLayerState reads only this form.
        /// </summary>
        public void ExportLayerState(string name, string fileName)
        {
            if (!_states.TryGetValue(name, out var s))
                throw new Runtime.AcadException(ErrorStatus.KeyNotFound, name);
            File.WriteAllLines(global::AutoCAD.StandIn.DrawingFile.LocalPath(fileName), new[] { "LAYERSTATE\t" + name + "\t" + (int)s.Mask }.Concat(s.Layers.Select(l => string.Join("\t", l))));
        }
        public void ImportLayerState(string fileName)
        {
            var lines = File.ReadAllLines(global::AutoCAD.StandIn.DrawingFile.LocalPath(fileName));
            State s = null;
            foreach (var f in lines.Select(l => l.Split('\t')))
            {
                if (f[0] == "LAYERSTATE" && f.Length == 3)
                    _states[f[1]] = s = new State { Mask = (LayerStateMasks)int.Parse(f[2]) };
                else if (s != null && f.Length == 5)
                    s.Layers.Add(f);
                else if (f[0].Length > 0)
                    throw new Runtime.AcadException(ErrorStatus.InvalidInput, "not a layer state file: " + fileName);
            }
        }
        IEnumerable<LayerTableRecord> Records() => _db.LayerTable.Select(i => i.Object as LayerTableRecord).Where(r => r != null);
    }

    public enum XrefStatus { NotAnXref = 0, Resolved = 1, Unloaded = 2, Unreferenced = 3, FileNotFound = 4, Unresolved = 5 }

    public class XrefGraphNode
    {
        public string Name { get; internal set; }
        public Database Database { get; internal set; }
        public ObjectId BlockTableRecordId { get; internal set; }
        public XrefStatus XrefStatus { get; internal set; }
    }

    /// <summary>The host drawing (first) and its external references.</summary>
    public class XrefGraph
    {
        internal readonly List<XrefGraphNode> Nodes = new List<XrefGraphNode>();
        public XrefGraphNode HostDrawing => Nodes[0];
        public XrefGraphNode GetXrefNode(ObjectId btrId) => Nodes.FirstOrDefault(n => n.BlockTableRecordId == btrId);
    }

    public class Database : IDisposable
    {
        readonly List<DBObject> _objects = new List<DBObject>();
        public Database() : this(true, true) { }
        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            TransactionManager = new TransactionManager(this);
            LayerStateManager = new LayerStateManager(this);
            if (buildDefaultDrawing)
                BuildDefault();
        }
        void BuildDefault()
        {
            BlockTableId = new BlockTable().AddTo(this, ObjectId.Null);
            LayerTableId = new LayerTable().AddTo(this, ObjectId.Null);
            LayerTable.Add(new LayerTableRecord { Name = "0" });
            BlockTable.Add(new BlockTableRecord { Name = BlockTableRecord.ModelSpace });
            BlockTable.Add(new BlockTableRecord { Name = BlockTableRecord.PaperSpace });
        }
        public TransactionManager TransactionManager { get; }
        public LayerStateManager LayerStateManager { get; }
        public ObjectId BlockTableId { get; private set; }
        public ObjectId LayerTableId { get; private set; }
        public string Filename { get; internal set; } = "";
        public int ApproxNumObjects { get { lock (_objects) return _objects.Count; } }
        internal BlockTable BlockTable => (BlockTable)BlockTableId.Object;
        internal LayerTable LayerTable => (LayerTable)LayerTableId.Object;
        internal void Track(DBObject o) { lock (_objects) _objects.Add(o); }
        /// <summary>Model space of this drawing (stand-in shortcut for hosts and tests).</summary>
        public BlockTableRecord ModelSpaceRecord => (BlockTableRecord)BlockTable[BlockTableRecord.ModelSpace].Object;

        internal void EnsureLayer(string name)
        {
            if (!string.IsNullOrEmpty(name) && !LayerTable.Has(name))
                LayerTable.Add(new LayerTableRecord { Name = name });
        }

        /// <summary>Reads a drawing in the stand-in's text format (see AutoCAD.StandIn.DrawingFile).</summary>
        public void ReadDwgFile(string fileName, FileOpenMode mode, bool allowCPConversion, string password)
        {
            var path = global::AutoCAD.StandIn.DrawingFile.LocalPath(fileName);
            if (!File.Exists(path))
                throw new Runtime.AcadException(ErrorStatus.FileNotFound, fileName);
            if (BlockTableId.IsNull)
                BuildDefault();
            global::AutoCAD.StandIn.DrawingFile.Read(this, path);
            Filename = fileName;
        }
        public void CloseInput(bool closeFile) { }

        /// <summary>The host drawing and one node per external reference, each pointing at its drawing.</summary>
        public XrefGraph GetHostDwgXrefGraph(bool includeGhosts)
        {
            // includeGhosts is ignored, and a reference is only Resolved or FileNotFound here,
            // while AutoCAD also reports unloaded, unreferenced and unresolved references.
            var g = new XrefGraph();
            g.Nodes.Add(new XrefGraphNode { Name = Path.GetFileNameWithoutExtension(Filename), Database = this, XrefStatus = XrefStatus.NotAnXref });
            foreach (var id in BlockTable)
                if (id.Object is BlockTableRecord b && b.IsFromExternalReference)
                {
                    var n = new XrefGraphNode { Name = b.Name, Database = b.XrefDatabase, BlockTableRecordId = id, XrefStatus = b.XrefDatabase != null ? XrefStatus.Resolved : XrefStatus.FileNotFound };
                    g.Nodes.Add(n);
                }
            return g;
        }
        public void Dispose() { }
    }

    public static class SymbolUtilityServices
    {
        public static ObjectId GetBlockModelSpaceId(Database db) => db.BlockTable[BlockTableRecord.ModelSpace];
    }
}
