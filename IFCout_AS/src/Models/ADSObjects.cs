using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.ConstructionTypes;
using System.Collections.Generic;

namespace IFCout_AS.Models
{
    /// <summary>
    /// Base of the Advance Steel readers. propKeys, propValues and propDisplayKeys are parallel
    /// lists, matched by index, that SetEntityProps hands to the part as PropNames, PropValues and
    /// propDisplayKeys.
    /// </summary>
    class RootADSObject
    {
        internal List<string> propKeys = new List<string>();
        internal List<string> propValues = new List<string>();
        internal List<string> propDisplayKeys = new List<string>();
    }

    /// <summary>
    /// Any Advance Steel object, also a feature or a construction attached to a part.
    /// </summary>
    class ADSConstructionElement : RootADSObject
    {
        /// <summary>
        /// Adds the named properties the object carries (Material, Coating, Volume, Model Role
        /// ...) in their order: the name as key and display key (the writer reads such names as
        /// "BOM: Name"), and the value as text ("" when unset).
        /// </summary>
        internal void SetParentData(FilerObject obj)
        {
            foreach (string name in obj.PropertyNames)
            {
                propKeys.Add(name);
                propValues.Add(obj.GetProperty(name)?.ToString() ?? "");
                propDisplayKeys.Add(name);
            }
        }
    }

    /// <summary>
    /// A part: welds, bolt patterns and special parts, and through ADSMainAlias beams and plates.
    /// </summary>
    class ADSAtomicObject : ADSConstructionElement
    {
        /// <summary>
        /// Adds the mark fields and the hole count, then the object's named properties.
        /// </summary>
        internal void SetParentData(AtomicElement elem)
        {
            propKeys.Add("Assembly"); propKeys.Add("MainPartPrefix"); propKeys.Add("MainPartNumber"); propKeys.Add("NumberOfHoles");
            propValues.Add(elem.Assembly); propValues.Add(elem.MainPartPrefix); propValues.Add(elem.MainPartNumber); propValues.Add(elem.NumberOfHoles.ToString());
            propDisplayKeys.Add("Assembly"); propDisplayKeys.Add("Main Part Prefix"); propDisplayKeys.Add("Main Part Number"); propDisplayKeys.Add("Number Of Holes");
            base.SetParentData(elem);
        }
    }

    /// <summary>
    /// Beams and plates, the main members of an assembly.
    /// </summary>
    class ADSMainAlias : ADSAtomicObject
    {
    }
}
