// Stand-in for the Advance Steel object database (Autodesk.AdvanceSteel.CADLink.Database.ObjectId,
// Autodesk.AdvanceSteel.CADAccess.DatabaseManager and FilerObject): a table of Advance Steel objects
// keyed by the AutoCAD id's OldIdPtr, which a host or test fills with DatabaseManager.Register.
using System;
using System.Collections.Generic;

namespace Autodesk.AdvanceSteel.CADLink.Database
{
    public struct ObjectId : IEquatable<ObjectId>
    {
        public ObjectId(IntPtr ptr)
        {
            Ptr = ptr;
        }

        internal IntPtr Ptr { get; }
        public static ObjectId kNull => default;
        public bool IsNull => Ptr == IntPtr.Zero;

        public bool Equals(ObjectId other) => Ptr == other.Ptr;
        public override bool Equals(object obj) => obj is ObjectId o && Equals(o);
        public override int GetHashCode() => Ptr.GetHashCode();
        public static bool operator ==(ObjectId a, ObjectId b) => a.Equals(b);
        public static bool operator !=(ObjectId a, ObjectId b) => !a.Equals(b);
    }
}

namespace Autodesk.AdvanceSteel.CADAccess
{
    using Autodesk.AdvanceSteel.CADLink.Database;

    public static class DatabaseManager
    {
        static readonly Dictionary<IntPtr, FilerObject> _objects = new Dictionary<IntPtr, FilerObject>();
        static long _lastOwnHandle;

        /// <summary>
        /// Makes obj the Advance Steel object behind the AutoCAD entity acadId (replacing any
        /// earlier one) and returns its Advance Steel id, which equals new ObjectId(acadId.OldIdPtr).
        /// </summary>
        public static ObjectId Register(Autodesk.AutoCAD.DatabaseServices.ObjectId acadId, FilerObject obj)
        {
            if (acadId.OldIdPtr == IntPtr.Zero) throw new ArgumentException("null AutoCAD id", nameof(acadId));
            return Add(acadId.OldIdPtr, obj);
        }

        /// <summary>
        /// Appends to space an AutoCAD entity whose class (Name and DxfName) is dxfName, such as
        /// "ASTBEAM", and registers obj for it.
        /// </summary>
        public static Autodesk.AutoCAD.DatabaseServices.ObjectId Append(Autodesk.AutoCAD.DatabaseServices.BlockTableRecord space, FilerObject obj, string dxfName)
        {
            var ent = new Autodesk.AutoCAD.DatabaseServices.Entity { StandInClass = new Autodesk.AutoCAD.Runtime.RXClass(dxfName, dxfName, Autodesk.AutoCAD.Runtime.RXObject.GetClass(typeof(Autodesk.AutoCAD.DatabaseServices.Entity))) };
            Autodesk.AutoCAD.DatabaseServices.ObjectId id = space.AppendEntity(ent);
            Register(id, obj);
            return id;
        }

        /// <summary>
        /// Stores an object that has no AutoCAD entity (a feature) under a negative handle of its
        /// own; an object already stored keeps its id.
        /// </summary>
        public static ObjectId Add(FilerObject obj)
        {
            return obj.Id.IsNull ? Add(new IntPtr(--_lastOwnHandle), obj) : obj.Id;
        }

        static ObjectId Add(IntPtr handle, FilerObject obj)
        {
            _objects[handle] = obj ?? throw new ArgumentNullException(nameof(obj));
            return obj.Id = new ObjectId(handle);
        }

        /// <summary>Empties the table (a new drawing, or between tests).</summary>
        public static void Clear()
        {
            _objects.Clear();
        }

        /// <summary>
        /// The Advance Steel id of the object stored under cadId, or kNull when there is none (the
        /// entity is no Advance Steel object). The flag is accepted and not used here.
        /// </summary>
        public static ObjectId GetFilerObjectId(ObjectId cadId, bool flag)
        {
            return _objects.ContainsKey(cadId.Ptr) ? cadId : ObjectId.kNull;
        }

        /// <summary>The object stored under id, or null.</summary>
        public static FilerObject Open(ObjectId id)
        {
            return _objects.TryGetValue(id.Ptr, out FilerObject obj) ? obj : null;
        }
    }

    /// <summary>
    /// Base of every Advance Steel object. Besides its typed members it keeps named properties in
    /// the order they were first set (e.g. "Material", "Coating", "Volume").
    /// </summary>
    public class FilerObject
    {
        public enum eFilletTypes { kFilletStraight, kFilletConcav, kFilletConvex }

        readonly List<string> _names = new List<string>();
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public ObjectId Id { get; internal set; }

        public IEnumerable<string> PropertyNames => _names;

        public void SetProperty(string name, object value)
        {
            if (!_values.ContainsKey(name)) _names.Add(name);
            _values[name] = value;
        }

        /// <summary>The value set under name, or null.</summary>
        public object GetProperty(string name)
        {
            return _values.TryGetValue(name, out object v) ? v : null;
        }
    }
}

namespace Autodesk.AdvanceSteel.DotNetRoots.Units
{
    // IFCout_AS imports this namespace and uses nothing from it.
    internal static class Unit
    {
    }
}
