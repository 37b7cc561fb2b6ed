/*
 * Keeps static settings and session values shared across the plug-in: export options, geometry
 * limits, licensing and sign-in text, ribbon controls and the active AutoCAD document. The
 * language lookups read a per-user registry value and set bTranslate. Translate then uses
 * bTranslate to decide whether to pass strings through a lazily created EntryPoint, so a lookup
 * has to run before translation can take effect. GetEmbeddedImage loads a bitmap from this
 * assembly's manifest resources. Every member is static, so values persist for as long as the
 * assembly stays loaded and are shared by all documents.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Windows;
using EntryPoint = IFCoutCommon.EntryPoint;
using EllaVio.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace EllaVio.HelperClasses
{
    internal static class EllaVioGV
    {
        internal static bool bAdeskAppVersion = false;

        public static CustomizedPropsFile _CustomizedPropsFile = new CustomizedPropsFile();
        internal static bool _bUseMapping = false;
        internal static int ImportingProgram = 1;
        internal static int MaxQuaziNum = 2000;
        internal static bool ExportLayer = false;
        internal static bool _bExportWithValueOnly = true;
        internal static List<CustomizedProps> _PropListData = new List<CustomizedProps>();
        internal static ExportedPropertyMode _ExportedPropertyMode = ExportedPropertyMode.Component;
        internal static bool bVELRENIAFree = false;
        internal static bool isquazi = false;
        /// <summary>
        /// Created on the first Translate call that needs it, then reused.
        /// </summary>
        internal static EntryPoint ep = null;
        internal static List<BrepSimpleClone> combinedbreps = null;
        internal static List<PropData> PropertyList = new List<PropData>();
        internal static int MaxNumEntities = 500;
        internal static bool AddInsulation = false;
        internal static List<DatabaseIds> _databaseIds = new List<DatabaseIds>();
        internal static bool bUseActualProperties = false;
        internal static bool ExportNestedEntities = false;
        internal static int _HatchPatternOptions = -1;
        internal static bool bExplodeBlock = false;
        internal static bool bMoveToOrigin = false;
        internal static double InsulationTranceperancy = 0.4;
        internal static double _MinArea = 5;
        internal static int RoundVal = 5;
        /// <summary>
        /// Identity by default, so an unchanged Mat applies no transform.
        /// </summary>
        internal static Matrix3d Mat = Matrix3d.Identity;
        internal static bool m_bExportMesh = true;
        internal static bool _bIncludeAcadEntities = false;
        internal static bool _ExplodeBlocksCheck = false;
        internal static bool bCadTypeSet = false;
        internal static bool TranformCheck = false;
        internal static string FilePath = "";
        internal static string TempMessage = "TEMPORARILY AVAILABLE";
        internal static string _UserId = "";
        internal static string _ProductName = "IFCout";
        /// <summary>
        /// Private, and read and written only through the two accessors below.
        /// </summary>
        static AcadVersionType _AcadVersionType = AcadVersionType.PLAIN;

        internal static AcadVersionType GetAcadVersionType()
        {
            return _AcadVersionType;
        }
        internal static void SetAcadVersionType(AcadVersionType ty)
        {
            _AcadVersionType = ty;
        }

        internal static string AcadVer = "";
        internal static bool bLineWasMoved = false;
        internal static string EntryDate = "";

        /// <summary>
        /// Both start at the moment the class is first initialized, not at any export run.
        /// </summary>
        internal static DateTime StartTime = DateTime.Now;
        internal static DateTime EndTime = DateTime.Now;
        internal static string Email = "";
        internal static string LicMessage = "";
        /// <summary>
        /// The label is built during static initialization, so it exists before any ribbon code
        /// reads it.
        /// </summary>
        internal static RibbonLabel textbox = new RibbonLabel();
        internal static string _AreaId = "XXX";
        internal static bool _AdskCustomer = false;
        internal static bool m_bSignedIn= false;

        internal static string Key = "";
        internal static string IV = "";
        internal static string sLicenseStatus = "NOT VERIFIED"; //per client request must be in english
        internal static int _activeMode = -1;
        internal static bool bNetworkLicense = false;

        internal static string key = "YOUR_KEY_HERE";
        internal static string _VELRENIAEmail = "support@vendor.example";
        internal static string pingMessage = " ";

        internal static int Timeout = 30000;
        internal static bool CalledFromSignInForm = false;

        internal static string _IsPointInBoundary = "";
        internal static bool UsePipeColor = false;
        internal static int bRevmo8CommandIssued = 0;
        internal static bool IncludeXref = false;

        internal static int R = 0;
        internal static int G = 255;
        internal static int B = 0;
        internal static bool bTranslate = false;

        internal static bool m_bShowColor = true;
        internal static string AppType = "";
        internal static string ActiveDouble = "";
        internal static List<string> DocumentsActivated = new List<string>();
        internal static Autodesk.AutoCAD.ApplicationServices.Document Doc = null;
        internal static bool LINKo7RibbonIsLoaded = false;
        internal static RibbonLabel _Linko7ConnectionLabel = null;
        internal static RibbonButton _StartButton = null;


        /// <summary>
        /// The leading backslash lets these names be appended directly to a directory path.
        /// </summary>
        internal static string SharedModelFile = "\\SharedModelFile.l7sf";
        internal static string SharedModelFileXML = "\\SharedModelFile.xml";
        internal static TVNode tvn = null;
        internal static List<string> _DWGNames = new List<string>();
        internal static List<Database> _DWGDBs = new List<Database>();


        /// <summary>
        /// Returns true only when the value is present, not empty and not "en", and in that case
        /// sets bTranslate to true. "en" clears bTranslate and returns false. A missing or empty
        /// value returns false and leaves bTranslate unchanged. For example, "de" gives true, and
        /// "" gives false with csValue set to "".
        /// </summary>
        internal static bool ReadLangRegistry2(string csSection, string csKey, ref string csValue)
        {
            try
            {
                string csPath2 = "HKEY_CURRENT_USER\\SOFTWARE\\VELRENIA Software Solutions LLC\\VELRENIALanguages" + "\\" + "Settings" + "\\" + csSection;

                // Registry.GetValue returns null when the key path does not exist, and "" when
                // only the value is absent. A non-string value makes the cast throw, which the
                // catch turns into false.
                csValue = (string)Microsoft.Win32.Registry.GetValue(csPath2, csKey, "");
                if (csValue == null)
                {
                    csValue = "";
                    return false;
                }

                if (csValue.Length == 0)
                    return false;

                bTranslate = true;
                if (csValue.Equals("en"))
                {
                    bTranslate = false;
                    return false;
                }
                return true;
            }
            catch
            {

                return false;
            }
        }

        /// <summary>
        /// Same registry path, results and bTranslate rules as ReadLangRegistry2.
        /// </summary>
        internal static bool ReadLangRegistry(string csSection, string csKey, ref string csValue)
        {
            try
            {
                string csPath2 = "HKEY_CURRENT_USER\\SOFTWARE\\VELRENIA Software Solutions LLC\\VELRENIALanguages" + "\\" + "Settings" + "\\" + csSection;

                // If this line throws, csValue keeps whatever the caller passed in.
                csValue = (string)Microsoft.Win32.Registry.GetValue(csPath2, csKey, "");
                if (csValue == null)
                {
                    csValue = "";
                    return false;
                }

                if (csValue.Length == 0)
                    return false;

                bTranslate = true;
                if (csValue.Equals("en"))
                {
                    bTranslate = false;
                    return false;
                }
                return true;
            }
            catch
            {

                return false;
            }
        }
       /// <summary>
       /// Returns s unchanged while bTranslate is false. Otherwise it returns the EntryPoint
       /// result, falling back to s if construction or translation throws, so callers always get a
       /// string.
       /// </summary>
       internal static string Translate(string s)
        {
            string sTranslated;
            string sOriginal = s;

            if (bTranslate)
            {
                try
                {
                    if (ep == null)
                        ep = new EntryPoint();

                    sTranslated = ep.Translate(s);
                }
                catch
                {
                    sTranslated = sOriginal;
                }
            }
            else
                return sOriginal;

            return sTranslated;
        }

        /// <summary>
        /// name must be the full manifest resource name. A missing resource makes
        /// GetManifestResourceStream return null, BitmapFrame.Create then throws, and the method
        /// returns null, so callers must handle null.
        /// </summary>
        internal static System.Windows.Media.Imaging.BitmapSource GetEmbeddedImage(string name)
        {
            try
            {
                return System.Windows.Media.Imaging.BitmapFrame.Create(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(name));

            }
            catch
            {
                return null;
            }

        }


    }
}
