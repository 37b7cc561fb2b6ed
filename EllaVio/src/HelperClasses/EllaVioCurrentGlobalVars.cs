/*
 * Holds process-wide static state for the current drawing: the chosen export unit index, the
 * length multiplier derived from it, and a map of saved states, one per document.
 * SetUnitMultiplier reads _IFCUnits when it runs, so _IFCUnits must be set first, and the stored
 * multiplier does not follow later changes to it. Update points _savedState at the current
 * document's entry, creating the entry the first time, and copies the document into EllaVioGV.Doc.
 * EllaVioGlobalVars is the per-document state record and holds only a Document reference.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System.Collections.Generic;

namespace EllaVio.HelperClasses
{
    static class EllaVioCurrentGlobalVars
    {
        internal static bool _bUnitsSet = false;
        internal static bool IsMixedUnits = false;
        /// <summary>
        /// Target unit for conversion. SetUnitMultiplier reads it only at call time.
        /// </summary>
        internal static IFCUnits _IFCUnits = IFCUnits.Millimetre;
        /// <summary>
        /// Starts at 1 while UnitMultiplier still returns -1.0, so the index and the multiplier
        /// only agree after SetUnitMultiplier has run.
        /// </summary>
        private static int _iMultiplierIndex = 1;

        /// <summary>
        /// Returns the last factor stored by SetUnitMultiplier, or -1.0 if no call has yet matched
        /// an index and unit pair.
        /// </summary>
        internal static double UnitMultiplier()
        {
            return _dUnitrMultiplier;
        }

        internal static int MultiplierIndex()
        {
            return _iMultiplierIndex;
        }
        /// <summary>
        /// index gives the unit that lengths are measured in (0 metre, 1 centimetre, 2 millimetre,
        /// 3 foot, 4 inch), and the stored factor converts that unit into _IFCUnits. For example,
        /// index 3 with Millimetre stores 304.8, so 2 ft becomes 609.6. An index above 4 is still
        /// recorded, but the multiplier keeps its previous value. An _IFCUnits value that no branch
        /// lists also leaves the multiplier unchanged.
        /// </summary>
        internal static void SetUnitMultiplier(int index)
        {
            // A negative index changes neither the index nor the multiplier.
            if (index < 0)
                return;
            _iMultiplierIndex = index;

            if (index == 0) // export in meters
            {
                // Metres to the target unit: with Millimetre, 1.5 × 1000 = 1500.
                if (_IFCUnits == IFCUnits.Millimetre)
                    _dUnitrMultiplier = 1000.0;
                else if (_IFCUnits == IFCUnits.Metre)
                    _dUnitrMultiplier = 1.0;
                else if (_IFCUnits == IFCUnits.Centimetre)
                    _dUnitrMultiplier = 100.0;
                else if (_IFCUnits== IFCUnits.Foot)
                    _dUnitrMultiplier = 3.28084;
                else if (_IFCUnits == IFCUnits.Inch)
                    _dUnitrMultiplier = 39.3701;
            }
            else if (index == 1) // export in centimeter
            {
                // Each branch gives 1.0 when _IFCUnits equals the index's own unit.
                if (_IFCUnits == IFCUnits.Centimetre)
                    _dUnitrMultiplier = 1.0;

                else if (_IFCUnits == IFCUnits.Metre)
                    _dUnitrMultiplier = .01;

                else if (_IFCUnits == IFCUnits.Millimetre)
                    _dUnitrMultiplier = 10.0;

                else if (_IFCUnits == IFCUnits.Foot)
                    _dUnitrMultiplier = 0.0328084;

                else if (_IFCUnits == IFCUnits.Inch)
                    _dUnitrMultiplier = 0.393701;
            }
            else if (index == 2) //export in millimeter
            {
                // Millimetres to the target unit: with Metre, 250 × 0.001 = 0.25.
                if (_IFCUnits == IFCUnits.Millimetre)
                    _dUnitrMultiplier = 1.0;

                else if (_IFCUnits == IFCUnits.Metre)
                    _dUnitrMultiplier = .001;

                else if (_IFCUnits == IFCUnits.Centimetre)
                    _dUnitrMultiplier = .1;
                else if (_IFCUnits == IFCUnits.Foot)
                    _dUnitrMultiplier = 0.00328084;
                else if (_IFCUnits == IFCUnits.Inch)
                    _dUnitrMultiplier = 0.0393701;
            }
            else if (index == 3) //export in feet
            {
                // Feet to the target unit: with Inch, 12 inches per foot.
                if (_IFCUnits == IFCUnits.Foot)
                    _dUnitrMultiplier = 1.0;

                else if (_IFCUnits == IFCUnits.Metre)
                    _dUnitrMultiplier = 0.3048;
                else if (_IFCUnits == IFCUnits.Centimetre)
                    _dUnitrMultiplier = 30.48;
                else if (_IFCUnits == IFCUnits.Millimetre)
                    _dUnitrMultiplier = 304.8;
                else if (_IFCUnits == IFCUnits.Inch)
                    _dUnitrMultiplier = 12;
            }
            else if (index == 4) //export in inches
            {
                // Inches to the target unit. The Foot factor 0.0833333 is rounded, so 12 in gives
                // 0.9999996 ft, not exactly 1.
                if (_IFCUnits == IFCUnits.Inch)
                    _dUnitrMultiplier = 1.0;

                else if (_IFCUnits == IFCUnits.Metre)
                    _dUnitrMultiplier = 0.0254;
                else if (_IFCUnits == IFCUnits.Centimetre)
                    _dUnitrMultiplier = 2.54;
                else if (_IFCUnits == IFCUnits.Millimetre)
                    _dUnitrMultiplier = 25.4;
                else if (_IFCUnits == IFCUnits.Foot)
                    _dUnitrMultiplier = 0.0833333;
            }
        }


        /// <summary>
        /// -1.0 marks that no factor has been computed yet.
        /// </summary>
        private static double _dUnitrMultiplier = -1.0;
        /// <summary>
        /// Points at the SavedStates entry for the active document. Update replaces it on each
        /// call.
        /// </summary>
        internal static EllaVioGlobalVars _savedState = null;
        internal static bool DonotaskAgain = false;

        internal static EllaVioGlobalVars _savedStateBackup = new EllaVioGlobalVars();
        /// <summary>
        /// Keyed by Document.Name and null until the first Update. Adding an existing name would
        /// throw, so Update checks ContainsKey first.
        /// </summary>
        internal static Dictionary<string, EllaVioGlobalVars> SavedStates;

        /// <summary>
        /// Makes doc's saved state current, creating it the first time that document name is seen,
        /// and records doc in EllaVioGV.Doc. doc must not be null. Two documents with the same Name
        /// share a single state.
        /// </summary>
        internal static void Update(Document doc)
        {
            // First call ever: creates the map and the first state together.
            if (SavedStates == null)
            {
                SavedStates = new Dictionary<string, EllaVioGlobalVars>();
                _savedState = new EllaVioGlobalVars();

                SavedStates.Add(doc.Name, _savedState);
                EllaVioGV.Doc = doc;
                return;
            }

            // Returning to a known name reuses the stored object, so changes made through
            // _savedState persist when documents are switched.
            if (SavedStates.ContainsKey(doc.Name))
            {
                _savedState = SavedStates[doc.Name];
                EllaVioGV.Doc = doc;
                return;
            }
            _savedState = new EllaVioGlobalVars();
            SavedStates.Add(doc.Name, _savedState);
            EllaVioGV.Doc = doc;
        }
    }

    class EllaVioGlobalVars
    {
        public Document Doc;


    }
}
