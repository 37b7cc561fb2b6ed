/*
 * Wraps one IFCGenerator and drives an export through it. The constructor maps the IFCVersion to a
 * GeometryGym release, creates the generator and hands it the mode, release, file, colour flag and
 * units. The setters only store options in fields. GenerateIFCModel pushes those options to the
 * mode's utilities object (IfcUtils when _imode is 0, IfcUtils_ADVS for any other value) before
 * each model, so options must be set before that call. CreateTheIFCFile then writes the file
 * through the same object and keeps its message in csMessage, while Translate and SetLanguage
 * forward to the shared translation helpers and the language dialog.
 */
using System.Collections.Generic;

using GeometryGym.Ifc;
using System;
using System.Windows;
using System.Net.Http;
using static IFCoutCommon.EllaVioGV;

namespace IFCoutCommon
{
    public class EntryPoint
    {
        /// <summary>
        /// These fields start at the values GenerateIFCModel passes on when no setter has run:
        /// entity count 0, file-size reduction on, component property mode, layers off, an empty
        /// group tab name, null custom properties and empty feature lists.
        /// </summary>
        int NumOFEntities = 0;
        bool _UseMapping = false;
        bool _IsFree = false;
        bool m_bExactPoint { get; set; } = false;
        bool _bReduceFileSize = true;

        GeometryGym.Ifc.ReleaseVersion _ReleaseVersion = GeometryGym.Ifc.ReleaseVersion.IFC4X3;
        int _imode = 0;

        string _sFile = "";
        IFCGenerator _IFCGenerator;
        private List<string> _MappingData = new List<string>();
        bool _bShowColor = false;
        bool _bAdeskAppVersion = false;

        ExportedPropertyMode _ExportedPropertyMode = ExportedPropertyMode.Component;
        bool _bExportLayer = false;
        string _GroupTabName = "";
        private List<CustomizedProps> _customProps;
        List<Feature> _uFeatures = new List<Feature>();
        List<Feature> _vFeatures= new List<Feature>();
        bool _bExportWithValueOnly = false;

        /// <summary>
        /// Returns the count from the current mode's utilities object, or 0 when the generator or
        /// that object is null.
        /// </summary>
        public int Count()
        {
            int iStatus = 0;
            if (_imode == 0)
            {
                if (_IFCGenerator != null && _IFCGenerator.IfcUtils != null)
                    iStatus = _IFCGenerator.IfcUtils.GetCount();
            }
            else
            {
                if (_IFCGenerator != null && _IFCGenerator.IfcUtils_ADVS != null)
                    iStatus = _IFCGenerator.IfcUtils_ADVS.GetCount();
            }
            return iStatus;
        }
        /// <summary>
        /// Keeps the caller's list reference, so later changes the caller makes to that list are
        /// seen here.
        /// </summary>
        public void SetMapping(List<string> MappingData, bool UseMapping)
        {
            _MappingData = MappingData;
            _UseMapping = UseMapping;

        }

        public void SetNumOFEntities(int num)
        {
            NumOFEntities = num;
        }

        public bool ExactPoint()
        {
            return m_bExactPoint;
        }

        public void ReduceFileSize(bool bval)
        {
            _bReduceFileSize = bval;
        }

        public bool IsAdesk()
        {
            return _bAdeskAppVersion;

        }

        /// <summary>
        /// Any IFCVersion other than IFC2x3, IFC4 or IFC2x2 keeps the IFC4X3 default, and units
        /// default to millimetres.
        /// </summary>
        public EntryPoint(int imode, string sFile, IFCVersion release, bool bShowColor, IFCUnits units = IFCUnits.Millimetre)
        {
            if (release == IFCVersion.IFC2x3)
                _ReleaseVersion = GeometryGym.Ifc.ReleaseVersion.IFC2X3;
            else if (release == IFCVersion.IFC4)
                _ReleaseVersion = GeometryGym.Ifc.ReleaseVersion.IFC4;
            else if (release == IFCVersion.IFC2x2)
                _ReleaseVersion = GeometryGym.Ifc.ReleaseVersion.IFC2X2;

            _imode = imode; //0-RDS, 1-ADVS
            _sFile = sFile;
            _bShowColor = bShowColor;
            _IFCGenerator = new IFCGenerator();
            _IFCGenerator.SetFilePath(_sFile);

            _IFCGenerator.Set(_imode, _ReleaseVersion, _sFile, _bShowColor, units);
        }

        string _IsPointInBoundary = "";
        string IsPointInBoundary()
        {
            if (_IsPointInBoundary.Length == 0)
            {
                try
                {
                    string sm = SteelMemberCode.Concrete() + SteelMemberCode.Steel() + SteelMemberCode.Roof().Trim();
                    _IsPointInBoundary = SteelMemberCode.Ceiling(sm).Trim();

                }
                catch
                {
                    return _IsPointInBoundary;
                }
            }
            return _IsPointInBoundary;
        }

        public void SetExportedPropertyMode(ExportedPropertyMode mode)
        {
            _ExportedPropertyMode = mode;
        }

        public void SetExportLayer(bool b)
        {
            _bExportLayer = b;
        }

        public void SetGroupTabName(string sname)
        {
            _GroupTabName = sname;
        }

        public void SetcustomProps(List<CustomizedProps> customProps)
        {
            _customProps = customProps;
        }

        public void SetExportWithValueOnly(bool b)
        {
            _bExportWithValueOnly = b;
        }

        /// <summary>
        /// Forwards to IfcUtils whatever _imode is, and does nothing when IfcUtils is null.
        /// </summary>
        public void GenerateIFCModelAll(List<Point3D> UniquePoints, bool isQuazy)
        {

            if (_IFCGenerator != null)
                _IFCGenerator.IfcUtils?.GenerateIFCModelAll(UniquePoints);
        }
        public void SetFeatures(List<Feature> uFeatures, List<Feature> vFeatures)
        {
            _uFeatures = uFeatures;
            _vFeatures = vFeatures;
        }
        /// <summary>
        /// In either mode a null utilities object makes the first setter throw. The empty catch
        /// turns that, like any generation error, into a silent no-op.
        /// </summary>
        public void GenerateIFCModel(BrepSimpleClone brepSimpleClone, bool isQuazy)
        {
            if (_imode == 0)
            {
                if (_IFCGenerator != null)
                    try
                    {
                        _IFCGenerator.IfcUtils.SetGroupTabName(_GroupTabName);
                        _IFCGenerator.IfcUtils.SetcustomProps(_customProps);
                        _IFCGenerator.IfcUtils.ReduceFileSize(_bReduceFileSize);
                        _IFCGenerator.IfcUtils.SetExportedPropertyMode(_ExportedPropertyMode);
                        _IFCGenerator.IfcUtils.SetExportLayer(_bExportLayer);
                        _IFCGenerator.IfcUtils.SetNumOFEntities(NumOFEntities);
                        _IFCGenerator.IfcUtils.SetExportWithValueOnly(_bExportWithValueOnly);
                        _IFCGenerator.IfcUtils.SetQuazi(isQuazy);

                        _IFCGenerator.IfcUtils?.GenerateIFCModel(brepSimpleClone);
                    }
                    catch
                    {
                    }
            }
            else
            {
                if (_IFCGenerator != null)
                    try
                    {
                        // Mode 1 gets the features but no group tab name or reduce-size flag.
                        _IFCGenerator.IfcUtils_ADVS.SetFeatures(_uFeatures, _vFeatures);
                        _IFCGenerator.IfcUtils_ADVS.SetcustomProps(_customProps);
                        _IFCGenerator.IfcUtils_ADVS.SetExportedPropertyMode(_ExportedPropertyMode);
                        _IFCGenerator.IfcUtils_ADVS.SetExportLayer(_bExportLayer);
                        _IFCGenerator.IfcUtils_ADVS.SetNumOFEntities(NumOFEntities);
                        _IFCGenerator.IfcUtils_ADVS.SetExportWithValueOnly(_bExportWithValueOnly);
                        _IFCGenerator.IfcUtils_ADVS.SetQuazi(isQuazy);
                        _IFCGenerator.IfcUtils_ADVS?.GenerateIFCModel(brepSimpleClone);
                    }
                    catch
                    {
                    }
            }
        }
        /// <summary>
        /// Opens the language dialog modally and waits for it to close.
        /// </summary>
        public void SetLanguage()
        {
            LanguageView langView = new LanguageView();
            _ = langView.ShowDialog();
        }
        public string Translate(string s)
        {
            // The flag is static, so this enables translation for every later EllaVioGV.Translate
            // call, not only this one.
            bTranslate = true;
            return EllaVioGV.Translate(s);
        }
        /// <summary>
        /// Returns true only when the utilities call returned true; a null utilities object gives
        /// null through ?. and so returns false. csMessage is cleared first and then holds either
        /// the utilities message or the exception text. In mode 0 an exception is also shown in a
        /// message box.
        /// </summary>
        public bool CreateTheIFCFile()
        {
            csMessage = "";
            bool? bstatus = false;
            if (_imode == 0)
            {
                if (_IFCGenerator != null)
                {
                    try
                    {
                        bstatus = _IFCGenerator.IfcUtils?.CreateTheIFCFile();
                        csMessage = _IFCGenerator.IfcUtils?.csMessage;
                    }
                    catch (Exception e)
                    {
                        csMessage = e.Message;
                        System.Windows.Forms.MessageBox.Show(csMessage);
                    }
                }
            }
            else
            {
                if (_IFCGenerator != null)
                {
                    try
                    {
                        bstatus = _IFCGenerator.IfcUtils_ADVS?.CreateTheIFCFile();
                        csMessage = _IFCGenerator.IfcUtils_ADVS?.csMessage;
                    }

                    catch (Exception e)
                    {
                        csMessage = e.Message;
                    }
                }
            }
            if (bstatus == true)
                return true;
            else
                return false;
        }

        string retCode = "";
        public string GetIFCCode()
        {
            return retCode;
        }

        public string csMessage = "";

        public string EntryDate = "";

        /// <summary>
        /// Leaves _IFCGenerator null, so Count returns 0, the generate methods do nothing and
        /// CreateTheIFCFile returns false. DisplayMessage builds an instance this way only to
        /// report errors.
        /// </summary>
        public EntryPoint()
        {
        }

        public void ReportError(string sprod, string smsg)
        {
        }
    }
}
