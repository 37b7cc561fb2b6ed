// Stand-in for GeometryGym.Ifc (see DatabaseIfc.cs): the project, building, elements and property sets that
// IFCoutCommon creates, with the relations they imply (project aggregates the building, the building contains
// the elements, property sets define the elements), and the enums IFCoutCommon names.
using System;
using System.Collections.Generic;

namespace GeometryGym.Ifc
{
    /// <summary>
    /// Builds the IFC entities for a project, its building, the elements in it and their property
    /// sets, and each entity writes its own STEP attribute list from Args for the requested
    /// release. Constructors record relations as they go: the project creates the aggregation of
    /// its building, and any product built with a host is added to that building. The building's
    /// first contained product creates its single containment relation, which shares the building's
    /// live list, so products added later are still written into it. Elements share one attribute
    /// order: product attributes, an unset Tag, any class-specific extras, then PredefinedType
    /// where the release has it. Before IFC4, distribution elements are written under a generic
    /// class name instead, and property sets without properties, along with their relations, are
    /// flagged to be skipped.
    /// </summary>
    public enum ShapeRepresentationType { Curve3D, GeometricCurveSet, Tessellation, Text }
    /// <summary>
    /// This enum lacks INTERSECTION, which the IFC schema's boolean operator has, and the other
    /// enums here likewise hold only the members IFCoutCommon names rather than the schema's full
    /// lists.
    /// </summary>
    public enum IfcBooleanOperator { UNION, DIFFERENCE }
    public enum IfcBoxAlignment { BOTTOM_LEFT }
    public enum IfcKnotType { PIECEWISE_BEZIER_KNOTS }
    public enum IfcProfileTypeEnum { AREA }
    public enum IfcTextPath { LEFT }
    public enum IfcTrimmingPreference { CARTESIAN, PARAMETER }
    public enum IfcAnnotationTypeEnum { TEXT }
    public enum IfcBeamTypeEnum { BEAM, SPANDREL, T_BEAM, NOTDEFINED }
    public enum IfcBoilerTypeEnum { STEAM }
    public enum IfcBuildingElementProxyTypeEnum { ELEMENT }
    public enum IfcColumnTypeEnum { COLUMN }
    public enum IfcCompressorTypeEnum { USERDEFINED }
    public enum IfcCoveringTypeEnum { FLOORING }
    public enum IfcDiscreteAccessoryTypeEnum { ELASTIC_CUSHION }
    public enum IfcElectricMotorTypeEnum { USERDEFINED }
    public enum IfcFastenerTypeEnum { WELD }
    public enum IfcFlowInstrumentTypeEnum { PRESSUREGAUGE, THERMOMETER, USERDEFINED }
    public enum IfcFootingTypeEnum { CAISSON_FOUNDATION, FOOTING_BEAM, PAD_FOOTING }
    public enum IfcHeatExchangerTypeEnum { SHELLANDTUBE, TURNOUTHEATING }
    public enum IfcMechanicalFastenerTypeEnum { ANCHORBOLT, BOLT }
    public enum IfcMemberTypeEnum { BRACE, CHORD, MEMBER, PLATE, RAFTER, STRINGER, NOTDEFINED }
    public enum IfcPipeFittingTypeEnum { BEND, CONNECTOR, JUNCTION, OBSTRUCTION, TRANSITION }
    public enum IfcPipeSegmentTypeEnum { FLEXIBLESEGMENT }
    public enum IfcPlateTypeEnum { BASE_PLATE }
    public enum IfcPumpTypeEnum { CIRCULATOR }
    public enum IfcRailingTypeEnum { HANDRAIL }
    public enum IfcSlabTypeEnum { FLOOR, LANDING }
    public enum IfcStairTypeEnum { STRAIGHT_RUN_STAIR, LADDER }
    public enum IfcTankTypeEnum { STORAGE }
    public enum IfcUnitaryEquipmentTypeEnum { USERDEFINED }
    public enum IfcValveTypeEnum { CHECK }
    public enum IfcWallTypeEnum { POLYGONAL }

    public class IfcOrganization : IfcEntity
    {
        internal readonly string Name;
        public IfcOrganization(DatabaseIfc db, string name) : base(db) => Name = name;
        internal override object[] Args(ReleaseVersion v) => new object[] { null, Name, null, null, null };
    }

    /// <summary>
    /// The project's units: the chosen length unit (SI, or converted from the metre for inch and foot), square and
    /// cubic metres, and radians.
    /// </summary>
    public class IfcUnitAssignment : IfcEntity
    {
        public enum Length { Millimetre, Centimetre, Metre, Inch, Foot }

        readonly List<IfcEntity> _units = new List<IfcEntity>();

        internal IfcUnitAssignment(DatabaseIfc db, Length length) : base(db)
        {
            if (length == Length.Inch || length == Length.Foot)
            {
                var dims = new StepEntity(db, "IFCDIMENSIONALEXPONENTS", new object[] { 1, 0, 0, 0, 0, 0, 0 });
                var factor = new StepEntity(db, "IFCMEASUREWITHUNIT",
                    new object[] { new Step.Typed("IFCLENGTHMEASURE", length == Length.Inch ? 0.0254 : 0.3048), SI("LENGTHUNIT", null, "METRE") });
                _units.Add(new StepEntity(db, "IFCCONVERSIONBASEDUNIT", new object[] { dims, StepEntity.Enum("LENGTHUNIT"), length.ToString().ToUpperInvariant(), factor }));
            }
            else
                _units.Add(SI("LENGTHUNIT", length == Length.Millimetre ? "MILLI" : length == Length.Centimetre ? "CENTI" : null, "METRE"));
            _units.Add(SI("AREAUNIT", null, "SQUARE_METRE"));
            _units.Add(SI("VOLUMEUNIT", null, "CUBIC_METRE"));
            _units.Add(SI("PLANEANGLEUNIT", null, "RADIAN"));
        }

        StepEntity SI(string type, string prefix, string name) => new StepEntity(Db, "IFCSIUNIT",
            new object[] { Step.Derived, StepEntity.Enum(type), prefix == null ? null : StepEntity.Enum(prefix), StepEntity.Enum(name) });

        internal override object[] Args(ReleaseVersion v) => new object[] { _units };
    }

    public abstract class IfcRoot : IfcEntity
    {
        public Guid Guid { get; set; } = Guid.NewGuid();
        public string Name { get; set; }

        internal IfcRoot(DatabaseIfc db) : base(db) { }

        internal object[] RootArgs => new object[] { Step.GlobalId(Guid), Db?.OwnerHistory, Name, null };

        /// <summary>
        /// The attributes of a relation IFCoutCommon never names: a new GlobalId, the owner history, no name or description.
        /// </summary>
        internal static object[] Rooted(DatabaseIfc db, params object[] rest) =>
            Join(new object[] { Step.GlobalId(Guid.NewGuid()), db?.OwnerHistory, null, null }, rest);
    }

    public class IfcProject : IfcRoot
    {
        readonly IfcUnitAssignment _units;

        public IfcProject(IfcBuilding building, string name, IfcUnitAssignment.Length length) : base(building?.Db)
        {
            Name = name;
            _units = new IfcUnitAssignment(Db, length);
            new StepEntity(Db, "IFCRELAGGREGATES", Rooted(Db, this, new[] { building }));
        }

        internal override object[] Args(ReleaseVersion v) => Join(RootArgs, null, null, null, new[] { Db.Context }, _units);
    }

    public abstract class IfcProduct : IfcRoot
    {
        public string ObjectType { get; set; }
        internal IfcLocalPlacement Placement;
        internal IfcProductDefinitionShape Representation;

        internal IfcProduct(DatabaseIfc db) : base(db) { }

        /// <summary>
        /// A product without its own placement is placed at the building's origin; the building contains it.
        /// </summary>
        internal IfcProduct(IfcBuilding host, IfcLocalPlacement placement, IfcProductDefinitionShape representation) : base(host?.Db)
        {
            Placement = placement ?? host?.ElementPlacement;
            Representation = representation;
            host?.Contain(this);
        }

        internal object[] ProductArgs => Join(RootArgs, ObjectType, Placement, Representation);
    }

    public class IfcBuilding : IfcProduct
    {
        readonly List<IfcProduct> _contained = new List<IfcProduct>();
        IfcLocalPlacement _elementPlacement;

        public IfcBuilding(DatabaseIfc db, string name) : base(db)
        {
            Name = name;
            Placement = new IfcLocalPlacement(new IfcAxis2Placement3D(new IfcCartesianPoint(db, 0, 0, 0)));
        }

        internal IfcLocalPlacement ElementPlacement => _elementPlacement ?? (_elementPlacement =
            new IfcLocalPlacement(new IfcAxis2Placement3D(new IfcCartesianPoint(Db, 0, 0, 0))) { PlacementRelTo = Placement });

        internal void Contain(IfcProduct product)
        {
            if (_contained.Count == 0)
                new StepEntity(Db, "IFCRELCONTAINEDINSPATIALSTRUCTURE", Rooted(Db, _contained, this));
            _contained.Add(product);
        }

        internal override object[] Args(ReleaseVersion v) => Join(ProductArgs, null, StepEntity.Enum("ELEMENT"), null, null, null);
    }

    public class IfcAnnotation : IfcProduct
    {
        public IfcAnnotationTypeEnum? PredefinedType { get; set; }
        public IfcAnnotation(IfcBuilding host, IfcLocalPlacement placement, IfcProductDefinitionShape representation) : base(host, placement, representation) { }
        internal override object[] Args(ReleaseVersion v) => v >= ReleaseVersion.IFC4X3 ? Join(ProductArgs, (object)PredefinedType) : ProductArgs;
    }

    public class IfcGridAxis : IfcEntity
    {
        readonly string _tag;
        readonly IfcCurve _curve;
        readonly bool _sameSense;
        public IfcGridAxis(string axisTag, IfcCurve axisCurve, bool sameSense) : base(axisCurve?.Db)
        {
            _tag = axisTag;
            _curve = axisCurve;
            _sameSense = sameSense;
        }
        internal override object[] Args(ReleaseVersion v) => new object[] { _tag, _curve, _sameSense };
    }

    public class IfcGrid : IfcProduct
    {
        readonly List<IfcGridAxis> _uAxes, _vAxes;
        public IfcGrid(IfcBuilding host, IfcAxis2Placement3D placement, List<IfcGridAxis> uAxes, List<IfcGridAxis> vAxes)
            : base(host, new IfcLocalPlacement(placement) { PlacementRelTo = host?.Placement }, null)
        {
            _uAxes = new List<IfcGridAxis>(uAxes);
            _vAxes = new List<IfcGridAxis>(vAxes);
        }
        internal override object[] Args(ReleaseVersion v)
        {
            object[] a = Join(ProductArgs, _uAxes, _vAxes, null);
            return v >= ReleaseVersion.IFC4 ? Join(a, (object)null) : a;
        }
    }

    /// <summary>
    /// Element attributes: product, Tag, any class attributes, then PredefinedType where the release has it.
    /// </summary>
    public abstract class IfcElement : IfcProduct
    {
        internal IfcElement(IfcBuilding host, IfcLocalPlacement placement, IfcProductDefinitionShape representation) : base(host, placement, representation) { }
        internal virtual object Predefined => null;
        internal virtual bool HasPredefined(ReleaseVersion v) => v >= ReleaseVersion.IFC4;
        internal virtual object[] Extra(ReleaseVersion v) => new object[0];

        internal override object[] Args(ReleaseVersion v)
        {
            object[] a = Join(Join(ProductArgs, (object)null), Extra(v));
            return HasPredefined(v) ? Join(a, Predefined) : a;
        }
    }

    /// <summary>
    /// An element with a PredefinedType. In IFC2X3 some classes carry it too (predefined2x3), and distribution
    /// elements are written as their IFC2X3 generic class (name2x3) without it.
    /// </summary>
    public abstract class IfcElement<T> : IfcElement where T : struct, Enum
    {
        readonly string _name2x3;
        readonly bool _predefined2x3;
        public T? PredefinedType { get; set; }

        internal IfcElement(IfcBuilding host, IfcLocalPlacement placement, IfcProductDefinitionShape representation, string name2x3 = null, bool predefined2x3 = false)
            : base(host, placement, representation)
        {
            _name2x3 = name2x3;
            _predefined2x3 = predefined2x3;
        }

        internal override object Predefined => PredefinedType;
        internal override bool HasPredefined(ReleaseVersion v) => _predefined2x3 || base.HasPredefined(v);
        internal override string StepName(ReleaseVersion v) => v < ReleaseVersion.IFC4 && _name2x3 != null ? _name2x3 : base.StepName(v);
    }

    /// <summary>
    /// IFCoutCommon passes no distribution system (always null), so none is written.
    /// </summary>
    public abstract class IfcDistributionElement<T> : IfcElement<T> where T : struct, Enum
    {
        internal IfcDistributionElement(IfcBuilding host, IfcLocalPlacement placement, IfcProductDefinitionShape representation, IfcRoot system, string name2x3)
            : base(host, placement, representation, name2x3) { }
    }

    public class IfcBeam : IfcElement<IfcBeamTypeEnum>
    {
        public IfcBeam(IfcBuilding host, IfcLocalPlacement placement, IfcProductDefinitionShape representation) : base(host, placement, representation) { }
    }

    public class IfcColumn : IfcElement<IfcColumnTypeEnum>
    {
        public IfcColumn(IfcBuilding host, IfcLocalPlacement placement, IfcProductDefinitionShape representation) : base(host, placement, representation) { }
    }

    public class IfcMember : IfcElement<IfcMemberTypeEnum>
    {
        public IfcMember(IfcBuilding host, IfcLocalPlacement placement, IfcProductDefinitionShape representation) : base(host, placement, representation) { }
    }

    public class IfcPlate : IfcElement<IfcPlateTypeEnum>
    {
        public IfcPlate(IfcBuilding host, IfcLocalPlacement placement, IfcProductDefinitionShape representation) : base(host, placement, representation) { }
    }

    public class IfcWall : IfcElement<IfcWallTypeEnum>
    {
        public IfcWall(IfcBuilding host, IfcLocalPlacement placement, IfcProductDefinitionShape representation) : base(host, placement, representation) { }
    }

    public class IfcDiscreteAccessory : IfcElement<IfcDiscreteAccessoryTypeEnum>
    {
        public IfcDiscreteAccessory(IfcBuilding host, IfcLocalPlacement placement, IfcProductDefinitionShape representation) : base(host, placement, representation) { }
    }

    public class IfcFastener : IfcElement<IfcFastenerTypeEnum>
    {
        public IfcFastener(IfcBuilding host, IfcLocalPlacement placement, IfcProductDefinitionShape representation) : base(host, placement, representation) { }
    }

    /// <summary>
    /// NominalDiameter and NominalLength (unset) come before PredefinedType.
    /// </summary>
    public class IfcMechanicalFastener : IfcElement<IfcMechanicalFastenerTypeEnum>
    {
        public IfcMechanicalFastener(IfcBuilding host, IfcLocalPlacement placement, IfcProductDefinitionShape representation) : base(host, placement, representation) { }
        internal override object[] Extra(ReleaseVersion v) => new object[] { null, null };
    }

    public class IfcSlab : IfcElement<IfcSlabTypeEnum>
    {
        public IfcSlab(IfcBuilding host, IfcLocalPlacement placement, IfcProductDefinitionShape representation) : base(host, placement, representation, null, true) { }
    }

    public class IfcFooting : IfcElement<IfcFootingTypeEnum>
    {
        public IfcFooting(IfcBuilding host, IfcLocalPlacement placement, IfcProductDefinitionShape representation) : base(host, placement, representation, null, true) { }
    }

    public class IfcStair : IfcElement<IfcStairTypeEnum>
    {
        public IfcStair(IfcBuilding host, IfcLocalPlacement placement, IfcProductDefinitionShape representation) : base(host, placement, representation, null, true) { }
    }

    public class IfcRailing : IfcElement<IfcRailingTypeEnum>
    {
        public IfcRailing(IfcBuilding host, IfcLocalPlacement placement, IfcProductDefinitionShape representation) : base(host, placement, representation, null, true) { }
    }

    public class IfcCovering : IfcElement<IfcCoveringTypeEnum>
    {
        public IfcCovering(IfcBuilding host, IfcLocalPlacement placement, IfcProductDefinitionShape representation) : base(host, placement, representation, null, true) { }
    }

    /// <summary>
    /// In IFC2X3 the attribute after Tag is CompositionType, left unset.
    /// </summary>
    public class IfcBuildingElementProxy : IfcElement<IfcBuildingElementProxyTypeEnum>
    {
        public IfcBuildingElementProxy(IfcBuilding host, IfcLocalPlacement placement, IfcProductDefinitionShape representation) : base(host, placement, representation) { }
        internal override object[] Extra(ReleaseVersion v) => v < ReleaseVersion.IFC4 ? new object[] { null } : base.Extra(v);
    }

    /// <summary>
    /// Only IFC4X3 gives a virtual element a PredefinedType.
    /// </summary>
    public class IfcVirtualElement : IfcElement
    {
        public IfcVirtualElement(IfcBuilding host, IfcLocalPlacement placement, IfcProductDefinitionShape representation) : base(host, placement, representation) { }
        internal override bool HasPredefined(ReleaseVersion v) => v >= ReleaseVersion.IFC4X3;
    }

    /// <summary>
    /// Steel grade and the mesh's bar data are unset; IFC4 adds PredefinedType and the bending shape after them.
    /// </summary>
    public class IfcReinforcingMesh : IfcElement
    {
        public IfcReinforcingMesh(IfcBuilding host, IfcLocalPlacement placement, IfcProductDefinitionShape representation) : base(host, placement, representation) { }
        internal override object[] Extra(ReleaseVersion v) => new object[9];
        internal override object[] Args(ReleaseVersion v) => v >= ReleaseVersion.IFC4 ? Join(base.Args(v), null, null) : base.Args(v);
    }

    public class IfcPipeSegment : IfcDistributionElement<IfcPipeSegmentTypeEnum>
    {
        public IfcPipeSegment(IfcBuilding host, IfcLocalPlacement placement, IfcProductDefinitionShape representation, IfcRoot system)
            : base(host, placement, representation, system, "IFCFLOWSEGMENT") { }
    }

    public class IfcPipeFitting : IfcDistributionElement<IfcPipeFittingTypeEnum>
    {
        public IfcPipeFitting(IfcBuilding host, IfcLocalPlacement placement, IfcProductDefinitionShape representation, IfcRoot system)
            : base(host, placement, representation, system, "IFCFLOWFITTING") { }
    }

    public class IfcValve : IfcDistributionElement<IfcValveTypeEnum>
    {
        public IfcValve(IfcBuilding host, IfcLocalPlacement placement, IfcProductDefinitionShape representation, IfcRoot system)
            : base(host, placement, representation, system, "IFCFLOWCONTROLLER") { }
    }

    public class IfcPump : IfcDistributionElement<IfcPumpTypeEnum>
    {
        public IfcPump(IfcBuilding host, IfcLocalPlacement placement, IfcProductDefinitionShape representation, IfcRoot system)
            : base(host, placement, representation, system, "IFCFLOWMOVINGDEVICE") { }
    }

    public class IfcCompressor : IfcDistributionElement<IfcCompressorTypeEnum>
    {
        public IfcCompressor(IfcBuilding host, IfcLocalPlacement placement, IfcProductDefinitionShape representation, IfcRoot system)
            : base(host, placement, representation, system, "IFCFLOWMOVINGDEVICE") { }
    }

    public class IfcTank : IfcDistributionElement<IfcTankTypeEnum>
    {
        public IfcTank(IfcBuilding host, IfcLocalPlacement placement, IfcProductDefinitionShape representation, IfcRoot system)
            : base(host, placement, representation, system, "IFCFLOWSTORAGEDEVICE") { }
    }

    public class IfcBoiler : IfcDistributionElement<IfcBoilerTypeEnum>
    {
        public IfcBoiler(IfcBuilding host, IfcLocalPlacement placement, IfcProductDefinitionShape representation, IfcRoot system)
            : base(host, placement, representation, system, "IFCENERGYCONVERSIONDEVICE") { }
    }

    public class IfcHeatExchanger : IfcDistributionElement<IfcHeatExchangerTypeEnum>
    {
        public IfcHeatExchanger(IfcBuilding host, IfcLocalPlacement placement, IfcProductDefinitionShape representation, IfcRoot system)
            : base(host, placement, representation, system, "IFCENERGYCONVERSIONDEVICE") { }
    }

    public class IfcElectricMotor : IfcDistributionElement<IfcElectricMotorTypeEnum>
    {
        public IfcElectricMotor(IfcBuilding host, IfcLocalPlacement placement, IfcProductDefinitionShape representation, IfcRoot system)
            : base(host, placement, representation, system, "IFCENERGYCONVERSIONDEVICE") { }
    }

    public class IfcUnitaryEquipment : IfcDistributionElement<IfcUnitaryEquipmentTypeEnum>
    {
        public IfcUnitaryEquipment(IfcBuilding host, IfcLocalPlacement placement, IfcProductDefinitionShape representation, IfcRoot system)
            : base(host, placement, representation, system, "IFCENERGYCONVERSIONDEVICE") { }
    }

    /// <summary>
    /// IFC2X3 writes it as a distribution control element, whose ControlElementId (unset) follows Tag.
    /// </summary>
    public class IfcFlowInstrument : IfcDistributionElement<IfcFlowInstrumentTypeEnum>
    {
        public IfcFlowInstrument(IfcBuilding host, IfcLocalPlacement placement, IfcProductDefinitionShape representation, IfcRoot system)
            : base(host, placement, representation, system, "IFCDISTRIBUTIONCONTROLELEMENT") { }
        internal override object[] Extra(ReleaseVersion v) => v < ReleaseVersion.IFC4 ? new object[] { null } : base.Extra(v);
    }

    // Properties

    public abstract class IfcProperty : IfcEntity
    {
        internal IfcProperty(DatabaseIfc db) : base(db) { }
    }

    /// <summary>
    /// The value is a label, or a text when longer than a label may be (255 characters); a null value is unset.
    /// </summary>
    public class IfcPropertySingleValue : IfcProperty
    {
        readonly string _name, _value;
        public IfcPropertySingleValue(DatabaseIfc db, string name, string value) : base(db)
        {
            _name = name;
            _value = value;
        }
        internal override object[] Args(ReleaseVersion v) =>
            new object[] { _name, null, _value == null ? null : new Step.Typed(_value.Length > 255 ? "IFCTEXT" : "IFCLABEL", _value), null };
    }

    /// <summary>
    /// A set with no properties is not written (IFC requires at least one), nor is its relation.
    /// </summary>
    public class IfcPropertySet : IfcRoot
    {
        readonly List<IfcProperty> _properties = new List<IfcProperty>();

        public IfcPropertySet(DatabaseIfc db, string name) : base(db) => Name = name;

        public IfcPropertySet(string name, List<IfcProperty> properties) : base(DbOf(properties))
        {
            Name = name;
            _properties.AddRange(properties);
        }

        public void AddProperty(IfcProperty property) => _properties.Add(property);
        internal override bool Skip => _properties.Count == 0;
        internal override object[] Args(ReleaseVersion v) => Join(RootArgs, _properties);
    }

    public class IfcRelDefinesByProperties : IfcRoot
    {
        readonly IfcElement _object;
        readonly IfcPropertySet _set;

        public IfcRelDefinesByProperties(IfcElement relatedObject, IfcPropertySet propertySet) : base(relatedObject?.Db ?? propertySet?.Db)
        {
            _object = relatedObject;
            _set = propertySet;
        }

        internal override bool Skip => _set == null || _set.Skip;
        internal override object[] Args(ReleaseVersion v) => Join(RootArgs, new[] { _object }, _set);
    }
}
