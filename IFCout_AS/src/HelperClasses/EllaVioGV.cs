/*
 * Holds the add-in's process-wide settings and runtime state as static fields that any code can
 * read or change, plus a few helpers around them. ReadLangRegistry sets bTranslate from a per-user
 * registry value, and Translate sends strings through a lazily created ep object only while that
 * flag is set. The three SetNextFlag methods read a registry value through
 * GeneralUtils.ReadFromRegistry and treat only "0" as off. They differ in the section they read
 * and in the answer they give when the read fails. GetEmbeddedImage loads a bitmap from the
 * assembly's manifest resources.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Windows;
using IFCout_AS.Models;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Media.Imaging;

namespace IFCout_AS.HelperClasses
{
    public static class EllaVioGV
    {
        internal static bool bAdeskAppVersion = false;
        internal static int MaxQuaziNum = 500000;
        internal static bool TesselateHoles = false;
        internal static bool HolesWasTesselated = false;
        internal static bool ExportGRID = false;
        internal static bool ExportWP = false;
        internal static List<CustomizedProps> _customProps = new List<CustomizedProps>();
        internal static List<Plant3DPartData> _EntityProps = new List<Plant3DPartData>();
        internal static bool ExportPropWithValues = false;
        internal static ExportedPropertyMode _ExportedPropertyMode = ExportedPropertyMode.Component;
        internal static bool _bUseMapping = false;
        internal static HashSet<string> allProps = new HashSet<string>();
        internal static bool bVELRENIAFree = false;
        internal static bool isquazi = false;
        /// <summary>
        /// Created by Translate on its first call while translation is enabled, then reused for
        /// later calls.
        /// </summary>
        public static IFCoutCommon.EntryPoint ep = null;
        public static ReleaseVersion _ReleaseVersion = ReleaseVersion.IFC4;
        internal static List<DatabaseIds> _databaseIds = new List<DatabaseIds>();

        public static bool _ShowColor = true;
        public static List<Topic> PropertyList = new List<Topic>();

        public static bool bUseBooleanOperator = false;

        public static List<TreeItemExport> SavedCategories = new List<TreeItemExport>();
        public static double _MinArea = 5.0;

        public static int RoundVal = 5;

        public static Matrix3d Mat = Matrix3d.Identity;
        public static bool _bWithKnots = false;

        public static string sFile = "IFCout_ADVS_Props.xml";
        public static string sFullPath = "";
        public static bool bCadTypeSet = false;
        public static bool TranformCheck = false;

        public static bool _IncludeBoltHole = true;

        internal static string FilePath = "";

        internal static string TempMessage = "TEMPORARILY AVAILABLE";
        internal static string _UserId = "";

        internal static string _ProductName = "IFCout";

        internal static bool AcadPlant = false;
        internal static string AcadVer = "";
        internal static bool bLineWasMoved = false;

        internal static string EntryDate = "";
        internal static DateTime StartTime = DateTime.Now;
        internal static DateTime EndTime = DateTime.Now;

        internal static string Email = "";
        internal static string LicMessage = "";

        internal static RibbonLabel textbox = new RibbonLabel();
        internal static string _AreaId = "XXX";
        internal static bool _AdskCustomer = false;

        // License Usage
        internal static bool m_bSignedIn = false;
        internal static string Key = "";
        internal static string IV = "";
        internal static string sLicenseStatus = "NOT VERIFIED";
        internal static int _activeMode = -1;
        internal static bool bNetworkLicense = false;

        internal static string key = "YOUR_KEY_HERE";
        internal static string _VELRENIAEmail = "info@example.com";
        internal static string pingMessage = " ";
        internal static int Timeout = 30000;

        // Variables for unmanaged code.
        internal static bool CalledFromSignInForm = false;
        internal static string _IsPointInBoundary = "";
        internal static string sLastMessage = "";
        internal static bool m_bExactPoint = false;
        internal static int bRevmo8CommandIssued = 0;
        internal static bool IncludeXref = false;
        internal static List<String> LogFileLines = new List<string>();

        public static bool _bIncludeAcadEntities = false;

        // Translate
        public static bool bTranslate = false;

        // Adding Application type - Civil 3D, CADmep, Advanse Steel, etc.
        internal static string AppType = "";

        public static string ActiveDouble = "";
        public static List<string> DocumentsActivated = new List<string>();
        /// <summary>
        /// Assigned by EllaVioCurrentGlobalVars.Update each time it makes a document's saved state
        /// current.
        /// </summary>
        public static Autodesk.AutoCAD.ApplicationServices.Document Doc = null;
        public static bool LINKo7RibbonIsLoaded = false;
        public static RibbonLabel _Linko7ConnectionLabel = null;
        public static RibbonButton _StartButton = null;
        public static string SharedModelFile = @"\SharedModelFile.l7sf";
        public static string SharedModelFileXML = @"\SharedModelFile.xml";

        public static TVNode tvn = null;
        public static List<string> _DWGNames = new List<string>();
        public static List<Database> _DWGDBs = new List<Database>();
        /// <summary>
        /// Reads csKey under the language Settings key plus csSection in HKEY_CURRENT_USER and
        /// returns true only for a non-empty value other than "en". A missing key gives null, which
        /// becomes "" and false. A present key without csKey gives the "" default and false. In
        /// both cases bTranslate is left as it was. A non-string value makes the cast throw, which
        /// also returns false. Example: "de" sets bTranslate and returns true, while "en" clears it
        /// and returns false.
        /// </summary>
        public static bool ReadLangRegistry(string csSection, string csKey, ref string csValue)
        {
            try
            {
                string RegSubKey = "HKEY_CURRENT_USER\\SOFTWARE\\VELRENIA Software Solutions LLC\\VELRENIALanguages\\Settings\\" + csSection;

                csValue = (string)Microsoft.Win32.Registry.GetValue(RegSubKey, csKey, "");
                if (csValue == null)
                {
                    csValue = "";
                    return false;
                }
                else if (csValue.Length == 0)
                {
                    return false;
                }

                // Any value that reaches this point turns translation on; only "en" turns it back
                // off just below.
                bTranslate = true;
                if (csValue.Equals("en"))
                {
                    bTranslate = false;
                    return false;
                }
                return true;
            }
            catch { return false; }
        }
        /// <summary>
        /// Returns s unchanged unless bTranslate is set. Otherwise it hands s to ep.Translate,
        /// creating ep first if needed. If creating ep or translating throws, it falls back to the
        /// untranslated s.
        /// </summary>
        public static string Translate(string s)
        {
            string ss = s;

            if (bTranslate == true)
            {
                
                try
                {
                    if (ep == null) ep = new IFCoutCommon.EntryPoint();
                    return ep.Translate(s);
                }
                catch
                {
                    return ss;
                }
            }
            else return ss;
        }

        /// <summary>
        /// Reads the flag for s from the "PropertiesTypes" section. A stored "0" gives false, any
        /// other stored value gives true, and a failed or throwing read gives false.
        /// SetNextFlagProp1 reads the same section but answers true on failure, so a missing entry
        /// is off here and on there.
        /// </summary>
        public static bool SetNextFlagProp(string s)
        {
            try
            {
                string csv = "";
                if (GeneralUtils.ReadFromRegistry("PropertiesTypes", s, ref csv) == true)
                {
                    if (csv.Equals("0"))
                    {
                        return false;
                    }
                    return true;
                }
                else
                    return false;
            }
            catch { return false; }
        }

        /// <summary>
        /// Same rule in the "PropertiesTypes_Acad" section, except that a missing value or an
        /// exception gives true. Example: a stored "1" and no entry at all both return true; only a
        /// stored "0" returns false.
        /// </summary>
        public static bool SetNextFlagPropAcad(string s)
        {
            try
            {
                string csv = "";
                if (GeneralUtils.ReadFromRegistry("PropertiesTypes_Acad", s, ref csv) == true)
                {
                    if (csv.Equals("0"))
                    {
                        return false;
                    }
                    return true;
                }
                else
                    return true;
            }
            catch { return true; }
        }

        /// <summary>
        /// Same section and rule as SetNextFlagProp, but a failed read or an exception returns
        /// true, so a key with no stored entry counts as set.
        /// </summary>
        public static bool SetNextFlagProp1(string s)
        {
            try
            {
                string csv = "";
                if (GeneralUtils.ReadFromRegistry("PropertiesTypes", s, ref csv) == true)
                {
                    if (csv.Equals("0"))
                    {
                        return false;
                    }
                    return true;
                }
                else
                    return true;
            }
            catch { return true; }
        }
        /// <summary>
        /// name must be the full manifest resource name including the namespace prefix, as the
        /// EntityView constructor passes it. If no resource has that name, the stream is null and
        /// BitmapFrame.Create throws. The catch then returns null, so callers get an empty image
        /// source instead of an exception.
        /// </summary>
        internal static BitmapSource GetEmbeddedImage(string name)
        {
            try
            {
                return BitmapFrame.Create(Assembly.GetExecutingAssembly().
                    GetManifestResourceStream(name));
            }
            catch { return null; }
        }
    }
}
