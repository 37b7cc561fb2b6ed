// Stand-in for the AutoCAD .NET API, namespace Autodesk.AutoCAD.Runtime: command and extension
// attributes, the extension-application interface, runtime classes (RXClass), the module linker
// and AutoCAD's exception (AcadException).
using System;
using System.Collections.Generic;
using System.IO;

namespace Autodesk.AutoCAD.Runtime
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName) { GlobalName = globalName; }
        public string GlobalName { get; }
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ExtensionApplicationAttribute : Attribute
    {
        public ExtensionApplicationAttribute(Type type) { Type = type; }
        public Type Type { get; }
    }

    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    public enum ErrorStatus { OK = 0, InvalidInput = 5, NullObjectId = 51, WasErased = 52, KeyNotFound = 73, NotApplicable = 110, DuplicateKey = 158, OnLockedLayer = 172, FileNotFound = 3012, LoadFailed = 3021 }

    /// <summary>AutoCAD's own exception (named apart from System.Exception here, since the plug-ins import both
    /// namespaces and write Exception): its message is the error status name, as AutoCAD reports it.</summary>
    public class AcadException : System.Exception
    {
        public AcadException(ErrorStatus status) : base("e" + status) { ErrorStatus = status; }
        public AcadException(ErrorStatus status, string message) : base("e" + status + ": " + message) { ErrorStatus = status; }
        public ErrorStatus ErrorStatus { get; }
    }

    /// <summary>A runtime class: Name as in AcDbLine, DxfName as in LINE.</summary>
    public class RXClass
    {
        static readonly Dictionary<Type, RXClass> _byType = new Dictionary<Type, RXClass>();
        static RXClass() { DatabaseServices.DBObject.RegisterClasses(); }
        public RXClass(string name, string dxfName, RXClass parent = null) { Name = name; DxfName = dxfName; MyParent = parent; }
        public string Name { get; }
        public string DxfName { get; }
        public RXClass MyParent { get; }
        /// <summary>Registers the class a managed type stands for (used by the stand-ins of host products too).</summary>
        public static RXClass Register(Type type, string name, string dxfName)
        {
            lock (_byType)
            {
                var parent = type.BaseType != null ? Find(type.BaseType) : null;
                return _byType[type] = new RXClass(name, dxfName, parent);
            }
        }
        internal static RXClass Find(Type t)
        {
            lock (_byType)
            {
                for (; t != null; t = t.BaseType)
                    if (_byType.TryGetValue(t, out var c))
                        return c;
            }
            return null;
        }
        public override string ToString() => Name;
    }

    public class RXObject : IDisposable
    {
        public static RXClass GetClass(Type type) => RXClass.Find(type) ?? new RXClass(type.Name, type.Name.ToUpperInvariant());
        public virtual RXClass GetRXClass() => GetClass(GetType());
        public void Dispose() { }
    }

    /// <summary>Loads ObjectARX/ObjectDBX modules: the stand-in loads the file as an assembly and records it.</summary>
    public class DynamicLinker
    {
        readonly List<string> _loaded = new List<string>();
        public bool IsModuleLoaded(string name)
        {
            lock (_loaded)
                return _loaded.Exists(m => string.Equals(Path.GetFileName(m), Path.GetFileName(name.Replace('\\', '/')), StringComparison.OrdinalIgnoreCase));
        }
        public bool LoadModule(string fileName, bool printit, bool asCmd)
        {
            var path = global::AutoCAD.StandIn.DrawingFile.LocalPath(fileName);
            if (!File.Exists(path))
                throw new AcadException(ErrorStatus.FileNotFound, fileName);
            try { System.Reflection.Assembly.LoadFrom(path); }
            catch (System.Exception ex) { throw new AcadException(ErrorStatus.LoadFailed, fileName + ": " + ex.Message); }
            if (!IsModuleLoaded(path))
                lock (_loaded)
                    _loaded.Add(path);
            if (printit)
                ApplicationServices.Core.Application.WriteToCommandLine("Module " + Path.GetFileName(path) + " loaded.");
            return true;
        }
    }

    public static class SystemObjects
    {
        public static DynamicLinker DynamicLinker { get; } = new DynamicLinker();
    }
}
