/*
 * Turns an Advance Steel object, found from its AutoCAD ObjectId, into the flat property record
 * (Plant3DPartData) that the exporter reads. ADSEntity.SetEntityProps opens the object and fills
 * colour, id and class name. It then picks one wrapper class by runtime type. Each wrapper's
 * constructor or SetParentData copies the object's values into three parallel lists (keys, text
 * values and display names), and the record then takes those lists. Bolt-pattern wrappers build
 * their lists through a chain of SetParentData calls, most derived first. After the type switch,
 * atomic elements get their mark set again and any non-blank user attributes appended.
 */
using Autodesk.AdvanceSteel.Modelling;
using Autodesk.AutoCAD.DatabaseServices;
using IFCout_AS.HelperClasses;
using System;

namespace IFCout_AS.Models
{
    //ADS object
    class ADSBeam : ADSMainAlias
    {
       /// <summary>
       /// Reads each value once into the fields, then appends one entry per property to propKeys,
       /// propValues and propDisplayKeys. The three lists are matched by position, so an entry
       /// added to one must go at the same place in the other two. ShrinkValue is neither read nor
       /// listed here.
       /// </summary>
       internal ADSBeam(Beam beam)
        {
            ProfSectionName = beam.ProfSectionName;
            ProfSectionType = beam.ProfSectionType;
            ProfName = beam.ProfName;
            Runname = beam.Runname;
            Angle = beam.Angle;
            PaintArea = beam.GetPaintArea();
            WeightPerM = beam.GetWeightPerMeter();
            SysLength = beam.SysLength;
            Deviation = beam.Deviation;
            propKeys.Add("ProfSectionName"); propKeys.Add("ProfSectionType"); propKeys.Add("ProfName"); propKeys.Add("Runname");
            propKeys.Add("Angle"); propKeys.Add("PaintArea"); propKeys.Add("WeightPerMeter"); propKeys.Add("SysLength"); propKeys.Add("Deviation");
            // Numbers become text through ToString() under the current culture, so the decimal
            // separator follows the machine's settings.
            propValues.Add(ProfSectionName); propValues.Add(ProfSectionType); propValues.Add(ProfName); propValues.Add(Runname); propValues.Add(Angle.ToString());
            propValues.Add(PaintArea.ToString()); propValues.Add(WeightPerM.ToString()); propValues.Add(SysLength.ToString()); propValues.Add(Deviation.ToString());
            propDisplayKeys.Add("Profile Section Name"); propDisplayKeys.Add("Profile Section Type"); propDisplayKeys.Add("Profile Name"); propDisplayKeys.Add("Run Name");
            propDisplayKeys.Add("Angle"); propDisplayKeys.Add("Paint Area"); propDisplayKeys.Add("Weight Per Meter"); propDisplayKeys.Add("System Length"); propDisplayKeys.Add("Deviation");
            SetParentData(beam);
        }
        /// <summary>
        /// Leaves every field blank or zero and adds nothing to the three lists.
        /// </summary>
        internal ADSBeam()
        {
            ProfSectionName = "";
            ProfSectionType = "";
            ProfName = "";
            Runname = "";
            Angle = 0.0;
            PaintArea = 0.0;
            WeightPerM = 0.0;
            SysLength = 0.0;
            Deviation = 0.0;
            ShrinkValue = 0.0;
        }

        protected string ProfSectionName { get; set; }
        protected string ProfSectionType { get; set; }
        protected string ProfName { get; set; } 
        protected string Runname { get; set; }
        protected double Angle { get; set; }
        protected double PaintArea { get; set; }
        protected double WeightPerM { get; set; }
        protected double SysLength { get; set; }
        protected double Deviation { get; set; }
        protected double ShrinkValue { get; set; }
    }
    class ADSBAsePlate : ADSMainAlias
    {
        /// <summary>
        /// Serves plates, slabs and isolated footings alike, read through their shared PlateBase
        /// members. A null plate returns at once, leaving the fields at their defaults and the
        /// lists without entries.
        /// </summary>
        internal ADSBAsePlate(Autodesk.AdvanceSteel.Modelling.PlateBase plate)
        {
            if (plate == null) return;
            Width = plate.Width;
            Radius = plate.Radius;
            Length = plate.Length;
            Thickness = plate.Thickness;
            Area = plate.GetArea();
            propKeys.Add("Width"); propKeys.Add("Radius"); propKeys.Add("Length");  propKeys.Add("Thickness");
            propKeys.Add("Area");
            propValues.Add(Width.ToString()); propValues.Add(Radius.ToString()); 
            propValues.Add(Length.ToString()); propValues.Add(Thickness.ToString());
            propValues.Add(Area.ToString());
            propDisplayKeys.Add("Width");
            propDisplayKeys.Add("Radius");
            propDisplayKeys.Add("Length");
            propDisplayKeys.Add("Thickness");
            propDisplayKeys.Add("Area");
            SetParentData(plate);
        }
        /// <summary>
        /// Derived constructors that name no base constructor run this one, so the fields start at
        /// zero.
        /// </summary>
        internal ADSBAsePlate()
        {
            Width = 0.0;
            Radius = 0.0;
            Length = 0.0;
            Thickness = 0.0;
            Area = 0.0;
        }

        protected double Width { get; set; }
        protected double Radius { get; set; }
        protected double Length { get; set; }
        protected double Thickness { get; set; }
        protected double Area { get; set; }
    }
    class ADSWall : ADSBAsePlate
    {
        /// <summary>
        /// The parameterless base constructor runs first, so no Width, Radius, Length, Thickness or
        /// Area entries are added. A wall's lists hold Height, plus whatever SetParentData(wall)
        /// adds; for example, a wall 3000 high gives one own entry, Height = "3000".
        /// </summary>
        internal ADSWall(Autodesk.AdvanceSteel.Modelling.Wall wall)
        {
            Height = wall.Height;
            propKeys.Add("Height");
            propValues.Add(Height.ToString());
            propDisplayKeys.Add("Height");
            SetParentData(wall);
        }
        internal ADSWall()
        {
            Height = 0.0;
        }
        protected double Height { get; set; }
    }
    class ADSWeld : ADSAtomicObject
    {
        /// <summary>
        /// Copies the weld's texts and sizes, then lists seven entries in the same order in all
        /// three lists before passing the weld to SetParentData.
        /// </summary>
        internal ADSWeld(WeldPoint wld)
        {
            Prefix = wld.Prefix;
            DoubleWeldText = wld.DoubleWeldText; MainWeldText = wld.MainWeldText; AdditionalData = wld.AdditionalData; Length = wld.Length; Thickness = wld.Thickness; Pitch = wld.Pitch;
            propKeys.Add("Prefix"); propKeys.Add("DoubleWeldText");  propKeys.Add("MainWeldText"); propKeys.Add("AdditionalData"); propKeys.Add("Length");  propKeys.Add("Thickness"); propKeys.Add("Pitch");
            propValues.Add(Prefix);propValues.Add(DoubleWeldText);propValues.Add(MainWeldText);propValues.Add(AdditionalData);propValues.Add(Length.ToString());
            propValues.Add(Thickness.ToString()); propValues.Add(Pitch.ToString());
            propDisplayKeys.Add("Prefix");propDisplayKeys.Add("Double Weld Text");propDisplayKeys.Add("Main Weld Text");propDisplayKeys.Add("Additional Data");propDisplayKeys.Add("Length");propDisplayKeys.Add("Thickness");propDisplayKeys.Add("Pitch");
            SetParentData(wld);
        }
        protected string Prefix { get; set; }
        protected string DoubleWeldText { get; set; }
        protected string MainWeldText { get; set; }
        protected string AdditionalData { get; set; }
        protected double Length { get; set; }
        protected double Thickness { get; set; }
        protected double Pitch { get; set; }
    }
    class ADSBoltPattern : ADSAtomicObject
    {
        /// <summary>
        /// Takes a BoltPattern parameter, so it is a new overload beside the inherited
        /// SetParentData rather than a replacement. It adds NumberOfScrews first and only then
        /// calls the base version.
        /// </summary>
        internal void SetParentData(BoltPattern pattern)
        {
            NumberOfScrews = pattern.NumberOfScrews;
            propKeys.Add("NumberOfScrews");
            propValues.Add(NumberOfScrews.ToString());
            propDisplayKeys.Add("Number Of Screws");
            base.SetParentData(pattern);
        }
        internal ADSBoltPattern()
        {
        }
        internal int NumberOfScrews { get; set; }
    }
    class ADSScrewBoltPattern : ADSBoltPattern
    {
        /// <summary>
        /// Lists the six screw-bolt entries, then calls base.SetParentData. The argument is a
        /// ScrewBoltPattern and therefore also a BoltPattern, so ADSBoltPattern's overload runs
        /// next and adds NumberOfScrews. The resulting order is Annotation through Screw Length,
        /// then Number Of Screws, then the base class's entries.
        /// </summary>
        internal void SetParentData(ScrewBoltPattern pattern)
        {
            Annotation = pattern.Annotation;
            BoltAssembly = pattern.BoltAssembly;
            Grade = pattern.Grade;
            Standard = pattern.Standard;
            ScrewDiameter = pattern.ScrewDiameter;
            ScrewLength = pattern.ScrewLength;

            propKeys.Add("Annotation");propKeys.Add("BoltAssembly");propKeys.Add("Grade");propKeys.Add("Standard");propKeys.Add("ScrewDiameter");propKeys.Add("ScrewLength");
            propValues.Add(Annotation); propValues.Add(BoltAssembly); propValues.Add(Grade); propValues.Add(Standard); propValues.Add(ScrewDiameter.ToString());
            propValues.Add(ScrewLength.ToString());
            propDisplayKeys.Add("Annotation"); propDisplayKeys.Add("Bolt Assembly"); propDisplayKeys.Add("Grade"); propDisplayKeys.Add("Standard"); propDisplayKeys.Add("Screw Diameter");
            propDisplayKeys.Add("Screw Length");
            base.SetParentData(pattern);
        }
        internal ADSScrewBoltPattern()
        {
        }
        protected string Annotation { get; set; }
        protected string BoltAssembly { get; set; }
        protected string Grade { get; set; }
        protected string Standard { get; set; }        
        protected double ScrewDiameter { get; set; }
        protected double ScrewLength { get; set; }
    }
    class ADSAnchorPattern : ADSScrewBoltPattern
    {
        /// <summary>
        /// The parameterless ADSScrewBoltPattern constructor runs first and lists nothing. This
        /// body lists AnchorPartName and Radius; the entries added by the inherited SetParentData
        /// overload chosen for an AnchorPattern come after these two.
        /// </summary>
        internal ADSAnchorPattern(AnchorPattern pattern)
        {
            AnchorPartName = pattern.AnchorPartName;
            Radius = pattern.Radius;
            propKeys.Add("AnchorPartName"); propKeys.Add("Radius");
            
            propValues.Add(AnchorPartName); propValues.Add(Radius.ToString());
            
            propDisplayKeys.Add("Anchor Part Name"); propDisplayKeys.Add("Radius");
            SetParentData(pattern);
        }
        protected string AnchorPartName { get; set; }
        protected double Radius { get; set; }
    }
    class ADSSpecialPart : ADSAtomicObject
    {
        internal ADSSpecialPart(SpecialPart sppart)
        {
            // Display names are appended before values here, unlike the other wrappers, but the
            // order within each list still matches.
            BlockName = sppart.BlockName; Depth = sppart.Depth; Width = sppart.Width; Length = sppart.Length; PaintArea = sppart.PaintArea; Scale = sppart.Scale; Weight = sppart.Weight;
            propDisplayKeys.Add("Block Name"); propDisplayKeys.Add("Depth"); propDisplayKeys.Add("Width"); propDisplayKeys.Add("Length"); propDisplayKeys.Add("Paint Area"); propDisplayKeys.Add("Scale"); propDisplayKeys.Add("Weight");
            propValues.Add(BlockName); propValues.Add(Depth.ToString()); propValues.Add(Width.ToString()); propValues.Add(Length.ToString()); propValues.Add(PaintArea.ToString()); propValues.Add(Scale.ToString()); propValues.Add(Weight.ToString());
            // Keyed as displayed: the writer names a special part after its "Block Name".
            propKeys.AddRange(propDisplayKeys);
            SetParentData(sppart);
        }
        internal ADSSpecialPart()
        {
        }
        protected string BlockName { get; set; }
        protected double Depth { get; set; }
        protected double Width { get; set; }
        protected double Length { get; set; }
        protected double PaintArea { get; set; }
        protected double Scale { get; set; }
        protected double Weight { get; set; }
    }
    class ADSEntity : RootADSObject
    {
        /// <summary>
        /// AutoCAD id of the drawing object; SetEntityProps looks up the Advance Steel id from it
        /// on each call.
        /// </summary>
        ObjectId _acadID = ObjectId.Null;

        Autodesk.AdvanceSteel.CADLink.Database.ObjectId _asId = Autodesk.AdvanceSteel.CADLink.Database.ObjectId.kNull;
        internal ADSEntity(ObjectId acadID)
        {
            _acadID = acadID;
        }
        /// <summary>
        /// Fills plnt for the object behind _acadID and returns true. It returns false when the
        /// Advance Steel object can't be opened or any step throws, and plnt may already be partly
        /// filled by then. The caller supplies the open transaction and keeps ownership of it.
        /// </summary>
        internal bool SetEntityProps(Transaction acTrans, ref Plant3DPartData plnt)
        {
            try
            {
                // The AutoCAD id's OldIdPtr is wrapped as an Advance Steel CADLink id so
                // DatabaseManager can map it to the matching filer object id.
                _asId = Autodesk.AdvanceSteel.CADAccess.DatabaseManager.GetFilerObjectId(new Autodesk.AdvanceSteel.CADLink.Database.ObjectId(_acadID.OldIdPtr), false);
                Autodesk.AdvanceSteel.CADAccess.FilerObject ent = Autodesk.AdvanceSteel.CADAccess.DatabaseManager.Open(_asId);
                // A null result means there is no Advance Steel object to read; plnt is left
                // untouched.
                if (ent == null) return false;
                // Opened for read only; openErased is false, and the last argument opens the
                // entity even on a locked layer.
                Entity asEnt = (Entity)acTrans.GetObject(_acadID, OpenMode.ForRead, false, true);
                if (asEnt.Color != null)
                {
                    IFCout_AS.HelperClasses.GeneralUtils.SetColor(asEnt, ref plnt, acTrans);
                }
                plnt.IsStructural = false;
                plnt.ObjectId = _acadID;
                // Every "AST" in the DXF class name is removed, not only a leading one: a name
                // such as "ASTBEAM" becomes "BEAM".
                plnt.PnPClassName = _acadID.ObjectClass.DxfName.Replace("AST", "");                

                // Branches are tested top to bottom and only the first match runs, so a new type
                // must go above any base type it derives from, or the base branch takes it. Each
                // filled branch hands the wrapper's three lists to plnt and builds Mark.
                if (ent is WeldPoint)
                {
                    WeldPoint asEntnt = ent as WeldPoint;
                    Models.ADSWeld welding = new Models.ADSWeld(asEntnt);
                    plnt.PropNames = welding.propKeys;
                    plnt.PropValues = welding.propValues;
                    plnt.propDisplayKeys = welding.propDisplayKeys;
                    // Mark is plain concatenation with no separator: assembly "A", prefix "B" and
                    // number 12 give "AB12".
                    plnt.Mark = asEntnt.Assembly + asEntnt.MainPartPrefix + asEntnt.MainPartNumber;
                }
                else if (ent is Beam)
                {
                    Beam asEntnt = ent as Beam;
                    Models.ADSBeam beam = new Models.ADSBeam(asEntnt);
                    plnt.PropNames = beam.propKeys;
                    plnt.PropValues = beam.propValues;
                    plnt.propDisplayKeys = beam.propDisplayKeys;
                    plnt.Mark = asEntnt.Assembly + asEntnt.MainPartPrefix + asEntnt.MainPartNumber;
                }
                else if (ent is Plate)
                {
                    Plate asEntnt = ent as Plate;
                    Models.ADSBAsePlate plate = new Models.ADSBAsePlate(asEntnt);
                    plnt.PropNames = plate.propKeys;
                    plnt.PropValues = plate.propValues;
                    plnt.propDisplayKeys = plate.propDisplayKeys;
                    plnt.Mark = asEntnt.Assembly + asEntnt.MainPartPrefix + asEntnt.MainPartNumber;
                }
                else if (ent is Slab)
                {
                    Slab asEntnt = ent as Slab;
                    Models.ADSBAsePlate slab = new Models.ADSBAsePlate(asEntnt);
                    plnt.PropNames = slab.propKeys;
                    plnt.PropValues = slab.propValues;
                    plnt.propDisplayKeys = slab.propDisplayKeys;
                    plnt.Mark = asEntnt.Assembly + asEntnt.MainPartPrefix + asEntnt.MainPartNumber;
                }
                else if (ent is Wall)
                {
                    Wall asEntnt = ent as Wall;
                    Models.ADSWall wall = new Models.ADSWall(asEntnt);
                    plnt.PropNames = wall.propKeys;
                    plnt.PropValues = wall.propValues;
                    plnt.propDisplayKeys = wall.propDisplayKeys;
                    plnt.Mark = asEntnt.Assembly + asEntnt.MainPartPrefix + asEntnt.MainPartNumber;
                }
                else if (ent is AnchorPattern)
                {
                    AnchorPattern asEntnt = ent as AnchorPattern;
                    Models.ADSAnchorPattern anchorpattern = new ADSAnchorPattern(asEntnt);
                    plnt.PropNames = anchorpattern.propKeys;
                    plnt.PropValues = anchorpattern.propValues;
                    plnt.propDisplayKeys = anchorpattern.propDisplayKeys;
                    plnt.Mark = asEntnt.Assembly + asEntnt.MainPartPrefix + asEntnt.MainPartNumber;
                }
                else if (ent is SpecialPart)
                {
                    SpecialPart asEntnt = ent as SpecialPart;
                    Models.ADSSpecialPart sppart = new ADSSpecialPart(asEntnt);
                    plnt.PropNames = sppart.propKeys;
                    plnt.PropValues = sppart.propValues;
                    plnt.propDisplayKeys = sppart.propDisplayKeys;
                    plnt.Mark = asEntnt.Assembly + asEntnt.MainPartPrefix + asEntnt.MainPartNumber;
                }
                else if (ent is BoltPattern)
                {
                    BoltPattern asEntnt = ent as BoltPattern;
                    // The wrapper starts empty and is filled through SetParentData, since
                    // ADSScrewBoltPattern has no constructor taking a pattern.
                    Models.ADSScrewBoltPattern screwboltpattern = new ADSScrewBoltPattern();
                    // A bolt pattern that is not a ScrewBoltPattern becomes null here; its first
                    // property read then throws, and the catch returns false.
                    screwboltpattern.SetParentData(asEntnt as Autodesk.AdvanceSteel.Modelling.ScrewBoltPattern);
                    plnt.PropNames = screwboltpattern.propKeys;
                    plnt.PropValues = screwboltpattern.propValues;
                    plnt.propDisplayKeys = screwboltpattern.propDisplayKeys;
                    plnt.Mark = asEntnt.Assembly + asEntnt.MainPartPrefix + asEntnt.MainPartNumber;
                }
                else if (ent is PlateContourNotch)
                {
                }
                else if (ent is PlateFeatVertFillet)
                {
                    PlateFeatVertFillet asEntnt = ent as PlateFeatVertFillet;
                    Models.ADSConstructionElement vertFillet = new ADSConstructionElement();
                    vertFillet.SetParentData(asEntnt);
                }
                else if (ent is PlateFeatShortening)
                {
                    PlateFeatShortening asEntnt = ent as PlateFeatShortening;
                    Models.ADSConstructionElement feataShortening = new ADSConstructionElement();
                    feataShortening.SetParentData(asEntnt);
                }
                else if (ent is Autodesk.AdvanceSteel.ConstructionTypes.CompoundConstructionObject)
                {
                    Autodesk.AdvanceSteel.ConstructionTypes.CompoundConstructionObject asEntnt = ent as Autodesk.AdvanceSteel.ConstructionTypes.CompoundConstructionObject;
                    Models.ADSConstructionElement compoundObject = new ADSConstructionElement();
                    compoundObject.SetParentData(asEntnt);
                }
                else if (ent is PlateFoldRelation)
                {
                    PlateFoldRelation asEntnt = ent as PlateFoldRelation;
                    Models.ADSConstructionElement feataShortening = new ADSConstructionElement();
                    feataShortening.SetParentData(asEntnt);
                }
                else if (ent is BeamMultiContourNotch)
                {
                    BeamMultiContourNotch asEntnt = ent as BeamMultiContourNotch;
                    Models.ADSConstructionElement multiContourNotch = new ADSConstructionElement();
                    multiContourNotch.SetParentData(asEntnt);
                }
                else if (ent is ConnectionHoleBeam)
                {
                    ConnectionHoleBeam asEntnt = ent as ConnectionHoleBeam;
                    Models.ADSConstructionElement multiContourNotch = new ADSConstructionElement();
                    multiContourNotch.SetParentData(asEntnt);
                }
                else if (ent is UserDefinedPoint)
                {
                }
                else if (ent is Autodesk.AdvanceSteel.ConstructionTypes.UserAutoConstructionObject)
                {
                    Autodesk.AdvanceSteel.ConstructionTypes.UserAutoConstructionObject asEntnt = ent as Autodesk.AdvanceSteel.ConstructionTypes.UserAutoConstructionObject;
                    Models.ADSConstructionElement userAutoConstruction = new ADSConstructionElement();
                    userAutoConstruction.SetParentData(asEntnt);
                }
                else if (ent is Autodesk.AdvanceSteel.Modelling.ConnectionHolePlate)
                {
                    ConnectionHolePlate asEntnt = ent as ConnectionHolePlate;
                    Models.ADSConstructionElement barehole = new ADSConstructionElement();
                    barehole.SetParentData(asEntnt);
                }
                else if (ent is BeamShortening)
                {
                    BeamShortening asEntnt = ent as BeamShortening;
                    Models.ADSConstructionElement multiContourNotch = new ADSConstructionElement();
                    multiContourNotch.SetParentData(asEntnt);
                }
                else if (ent is Autodesk.AdvanceSteel.ConstructionHelper.Camera)
                {
                }
                else if (ent is Grid1D)
                {
                }
                else if (ent is Autodesk.AdvanceSteel.BuildingStructure.ModelViewObject)
                {
                }
                else if (ent is FootingIsolated)
                {
                    FootingIsolated asEntnt = ent as FootingIsolated;
                    // Isolated footings reuse the plate wrapper, so width, radius, length,
                    // thickness and area are read through PlateBase.
                    Models.ADSBAsePlate footing = new ADSBAsePlate(asEntnt);
                    plnt.PropNames = footing.propKeys;
                    plnt.PropValues = footing.propValues;
                    plnt.propDisplayKeys = footing.propDisplayKeys;
                    plnt.Mark = asEntnt.Assembly + asEntnt.MainPartPrefix + asEntnt.MainPartNumber;
                }
                else if (ent is Autodesk.AdvanceSteel.ConstructionTypes.AreaObject)
                {
                }

                // Runs after the type switch for every atomic element, so the Mark set there is
                // replaced with the same assembly, prefix and number concatenation.
                if (ent is Autodesk.AdvanceSteel.ConstructionTypes.AtomicElement)
                {  // for all atomic object we get mark and user attributes
                    Autodesk.AdvanceSteel.ConstructionTypes.AtomicElement atObj = (Autodesk.AdvanceSteel.ConstructionTypes.AtomicElement)ent;
                    plnt.Mark = atObj.Assembly + atObj.MainPartPrefix + atObj.MainPartNumber;
                    // Checks user attribute slots 0 to 9 and appends only slots with non-blank
                    // text, adding name, display name and value together so the lists stay
                    // aligned.
                    for (int i = 0; i < 10; i++)
                    {
                        if (atObj.GetUserAttribute(i).Trim().Length > 0)
                        {
                            // Slot 9 needs its own name because the two-digit pattern below would
                            // give "User Attribute 010". Slot 0 gives "User Attribute 01" and slot
                            // 8 gives "User Attribute 09".
                            if (i == 9)
                            {
                                plnt.PropNames.Add("User Attribute 10");
                                plnt.propDisplayKeys.Add("User Attribute 10");
                                // The value is stored untrimmed; Trim is used only for the blank
                                // test.
                                plnt.PropValues.Add(atObj.GetUserAttribute(i));
                            }
                            else
                            {
                                plnt.PropNames.Add("User Attribute 0" + (i + 1).ToString());
                                plnt.propDisplayKeys.Add("User Attribute 0" + (i + 1).ToString());
                                plnt.PropValues.Add(atObj.GetUserAttribute(i));
                            }
                        }
                    }
                }
                return true;
            }
            catch
            {
                // Any exception from the id lookup, the open or the property reads is swallowed
                // and reported only as false.
                return false;
            }
        }

    }
}
