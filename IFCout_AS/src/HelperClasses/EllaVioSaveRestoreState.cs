/*
 * Keeps one state object per document, keyed by document name, and converts from a chosen
 * length-unit index to the export unit. _savedState stays null until Update is called. Update
 * looks up or creates the document's EllaVioGlobalVars and also sets EllaVioGV.Doc.
 * SetUnitMultiplier reads _IFCUnits at the moment it is called, so the unit must be set first.
 * UnitMultiplier and MultiplierIndex return what the last accepted call stored.
 */
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace IFCout_AS.HelperClasses
{
    public static class EllaVioCurrentGlobalVars
    {
        public static bool _bUnitsSet = false;
        public static Dictionary<string, EllaVioGlobalVars> SavedStates;
        public static IFCUnits _IFCUnits = IFCUnits.Millimetre;
        private static int _iMultiplierIndex = 1;
        /// <summary>
        /// Stays -1 until SetUnitMultiplier is called with an index from 0 to 4; the starting index
        /// of 1 does not set a matching factor.
        /// </summary>
        private static double _dUnitrMultiplier = -1;
        public static double UnitMultiplier()
        {
            return _dUnitrMultiplier;
        }
        public static int MultiplierIndex()
        {
            return _iMultiplierIndex;
        }
        /// <summary>
        /// Stores the factor that turns a length in the unit chosen by index into _IFCUnits. Index
        /// 0 is metre, 1 centimetre, 2 millimetre, 3 foot and 4 inch, as the rows where the factor
        /// is 1 show. Example: index 3 with _IFCUnits at Millimetre gives 304.8, so 2 feet become
        /// 609.6. A negative index changes nothing. An index above 4, or an _IFCUnits value with no
        /// row, keeps the previous factor. Changing _IFCUnits later does not recompute the factor.
        /// </summary>
        public static void SetUnitMultiplier(int index)
        {
            if (index < 0)
            {
                return;
            }
            _iMultiplierIndex = index;
            if (index == 0)
            {
                //M
                if (_IFCUnits == IFCUnits.Millimetre) _dUnitrMultiplier = 1000;
                else if (_IFCUnits == IFCUnits.Centimetre) _dUnitrMultiplier = 100;
                else if (_IFCUnits == IFCUnits.Metre) _dUnitrMultiplier = 1;
                else if (_IFCUnits == IFCUnits.Foot) _dUnitrMultiplier = 3.28084;
                else if (_IFCUnits == IFCUnits.Inch) _dUnitrMultiplier = 39.3701;
            }
            else if (index == 1)
            {
                if (_IFCUnits == IFCUnits.Millimetre) _dUnitrMultiplier = 10;
                else if (_IFCUnits == IFCUnits.Centimetre) _dUnitrMultiplier = 1;
                else if (_IFCUnits == IFCUnits.Metre) _dUnitrMultiplier = 0.01;
                else if (_IFCUnits == IFCUnits.Foot) _dUnitrMultiplier = 0.0328084;
                else if (_IFCUnits == IFCUnits.Inch) _dUnitrMultiplier = 0.393701;
            }
            else if (index == 2)
            {
                if (_IFCUnits == IFCUnits.Millimetre) _dUnitrMultiplier = 1;
                else if (_IFCUnits == IFCUnits.Centimetre) _dUnitrMultiplier = 0.1;
                else if (_IFCUnits == IFCUnits.Metre) _dUnitrMultiplier = 0.001;
                else if (_IFCUnits == IFCUnits.Foot) _dUnitrMultiplier = 0.00328084;
                else if (_IFCUnits == IFCUnits.Inch) _dUnitrMultiplier = 0.0393701;
            }
            else if (index == 3)
            {
                //F
                if (_IFCUnits == IFCUnits.Millimetre) _dUnitrMultiplier = 304.8;
                else if (_IFCUnits == IFCUnits.Centimetre) _dUnitrMultiplier = 30.48;
                else if (_IFCUnits == IFCUnits.Metre) _dUnitrMultiplier = 0.3048;
                else if (_IFCUnits == IFCUnits.Foot) _dUnitrMultiplier = 1;
                else if (_IFCUnits == IFCUnits.Inch) _dUnitrMultiplier = 12;
            }
            else if (index == 4)
            {
                //I
                if (_IFCUnits == IFCUnits.Millimetre) _dUnitrMultiplier = 25.4;
                else if (_IFCUnits == IFCUnits.Centimetre) _dUnitrMultiplier = 2.54;
                else if (_IFCUnits == IFCUnits.Metre) _dUnitrMultiplier = 0.0254;
                else if (_IFCUnits == IFCUnits.Foot) _dUnitrMultiplier = 0.0833333;
                else if (_IFCUnits == IFCUnits.Inch) _dUnitrMultiplier = 1;

            }
        }
        public static bool DonotaskAgain = false;

        /// <summary>
        /// Null until Update runs. Afterwards it is the same object stored in SavedStates under the
        /// current document name, so changes made through it are still there when that document
        /// becomes current again.
        /// </summary>
        public static EllaVioGlobalVars _savedState = null;
        public static EllaVioGlobalVars _savedStateBackup = new EllaVioGlobalVars();

        /// <summary>
        /// Makes doc's state current and points EllaVioGV.Doc at doc, creating the state the
        /// first time a document name is seen. Documents with the same Name share one state.
        /// </summary>
        public static void Update(Document doc)
        {
            // On the first call the dictionary does not exist yet, so it is created with this
            // document as its only entry.
            if (SavedStates == null)
            {
                SavedStates = new Dictionary<string, EllaVioGlobalVars>();
                _savedState = new EllaVioGlobalVars();
                SavedStates.Add(doc.Name, _savedState);
                EllaVioGV.Doc = doc;
                return;
            }
            // The lookup keeps Dictionary.Add from throwing on a name that is already present.
            if (SavedStates.ContainsKey(doc.Name))
            {
                _savedState = SavedStates[doc.Name];
                EllaVioGV.Doc = doc;
            }
            else
            {
                _savedState = new EllaVioGlobalVars();
                SavedStates.Add(doc.Name, _savedState);
                EllaVioGV.Doc = doc;
            }
        }
    }
    public class EllaVioGlobalVars
    {
        public Document Doc;
    }
}
