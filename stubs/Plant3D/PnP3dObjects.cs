// Stand-in for the Plant 3D API, namespaces Autodesk.ProcessPower.PnP3dObjects (the plant parts a
// drawing holds: pipes, inline assets such as valves, equipment, supports; their runtime classes are
// AcPpDb3dPipe, AcPpDb3dPipeInlineAsset, AcPpDb3dEquipment, AcPpDb3dSupport), PnPProject (the factory
// through which the AutoCAD stand-in's drawing reader makes them from "ENTITY class=..." lines) and
// PnPDataLinks (the Plant data a drawing-file entity carries). A part's shape is the entities it is
// made of (Entity.StandInParts: what it explodes into); its Plant data lives in a DataLinksManager.
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.ProcessPower.PnP3dObjects
{
    public abstract class Part : Entity
    {
        internal static readonly Dictionary<string, System.Type> Classes = new Dictionary<string, System.Type>
        {
            { "AcPpDb3dPipe", typeof(Pipe) }, { "AcPpDb3dPipeInlineAsset", typeof(InlineAsset) },
            { "AcPpDb3dEquipment", typeof(Equipment) }, { "AcPpDb3dSupport", typeof(Support) }
        };
        static Part()
        {
            foreach (var c in Classes) RXClass.Register(c.Value, c.Key, c.Key.ToUpperInvariant());
        }
        protected Part() { }
    }

    public class Pipe : Part { }
    public class InlineAsset : Part { }
    public class Equipment : Part { }
    public class Support : Part { }
}

namespace Autodesk.ProcessPower.PnPProject
{
    /// <summary>Makes the part of a Plant runtime class for the drawing reader; null for other classes.</summary>
    public class PlantEntityFactory : global::AutoCAD.StandIn.IEntityFactory
    {
        public Entity Create(string className, IDictionary<string, string> values) =>
            PnP3dObjects.Part.Classes.TryGetValue(className, out var t) ? (Entity)System.Activator.CreateInstance(t) : null;
    }
}

namespace PnPDataLinks
{
    public static class LinkData
    {
        /// <summary>The Plant class name (value PnPClassName) and the other values an entity carries from
        /// the drawing file; false when it carries no class name.</summary>
        public static bool TryRead(Entity e, out string className, out Dictionary<string, string> values)
        {
            className = null; values = null;
            if (e == null || !e.StandInProperties.TryGetValue("PnPClassName", out className) || string.IsNullOrEmpty(className))
                return false;
            values = e.StandInProperties.Where(kv => !kv.Key.Equals("id", System.StringComparison.OrdinalIgnoreCase) && !kv.Key.Equals("PnPClassName", System.StringComparison.OrdinalIgnoreCase)).ToDictionary(kv => kv.Key, kv => kv.Value);
            return true;
        }
    }
}
