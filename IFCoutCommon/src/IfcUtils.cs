/*
 * Builds an IFC model with the GeometryGym library from exported parts, one part per call, and
 * writes it to a file. The constructor creates the database, the building, the project with its
 * length unit and the file path. GenerateIFCModel stores each part in shared fields, resets
 * ShapeArray, and then runs DoOneEntity and CreateFromRepresentation. DoOneEntity turns the part's
 * primitives into shape items and passes them to AddShape. CreateFromRepresentation wraps
 * ShapeArray into _rep and picks an IFC element class from the part's names through SetEntProp and
 * PrimitiveEnt. Because _brepSimpleClone, ShapeArray, _rep and entNames are shared fields, parts
 * must go through GenerateIFCModel one at a time, and CreateTheIFCFile writes everything
 * afterwards.
 */
using GeometryGym.Ifc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Media.Media3D;

namespace IFCoutCommon
{
    /// <summary>
    /// Works on fields declared in IFCGenerator, mainly _db, _building, _project, _rep and
    /// ShapeArray, so every element these methods create is placed in the one database and building
    /// made by the constructor.
    /// </summary>
    class IfcUtils : IFCGenerator
    {

        /// <summary>
        /// Turns one flat polygon into a single IfcFace and appends it to the caller's list. The
        /// list stays unchanged when the polygon has fewer than three points or when any vertex
        /// lies within 0.0001 of the origin. For example, the triangle (0,0,0), (1,0,0), (0,1,0)
        /// adds nothing, because its first vertex ends the loop.
        /// </summary>
        protected void ExportPlane(IFCFlatPlane pl , ref List<IfcFace> faces)
        {
            // Collects the face's vertices in input order; the poly loop takes them in exactly
            // this order.
            List<IfcCartesianPoint> IfcPoints = new List<IfcCartesianPoint>();

            if (pl._points != null)
            {
                // A loop needs at least three vertices, so a point list with two entries or fewer
                // gives no face.
                if (pl._points.Count > 2)
                {
                    bool bOriginExist = true;
                    foreach (PointXYZ pt in pl._points)
                    {
                        // Compares the distance to the origin against a fixed 0.0001 tolerance,
                        // not _db.Tolerance. The first vertex that hits this clears the flag and
                        // stops the loop, so the points gathered so far are thrown away.
                        if (Math.Abs(pt.DistanceTo(new PointXYZ(0d, 0d, 0d))) <= 0.0001)
                        {
                            bOriginExist = false;
                            break;
                        }

                        IfcCartesianPoint cpt = null;
                        // GetPointFromList fills cpt through its ref parameter. The point is built
                        // again from its x, y and z values rather than passed on as it is.
                        GetPointFromList(ref cpt, new PointXYZ(pt.x,pt.y, pt.z));

                        IfcPoints.Add(cpt);
                    }

                    if (bOriginExist)
                    {
                        // The outer bound is made with orientation true, so the loop's vertex
                        // order gives the face's direction.
                        IfcFace fc = new IfcFace(new IfcFaceOuterBound(new IfcPolyLoop(IfcPoints), true));
                        faces.Add(fc);
                    }
                }
            }

        }
        /// <summary>
        /// Prepares the database, building, project and unit, and records the output path. All of
        /// this must be in place before any part is passed to GenerateIFCModel or CreateHatch,
        /// because they attach elements to _building in _db.
        /// </summary>
        internal IfcUtils(ReleaseVersion release, string _sFile, bool bShowColor, IFCUnits units)
        {
            _IFCUnits = units;
            m_bShowColor = bShowColor;
            _ReleaseVersion = release;
            _iCounter = 0;
            _db = new DatabaseIfc(true, _ReleaseVersion);
            // Tolerance is ten to the power of minus RoundVal; a RoundVal of 4, for instance,
            // gives 0.0001.
            _db.Tolerance = Math.Pow(10, -RoundVal);
            // The output file name without its folder or extension names both the building and the
            // project, so "plant.ifc" gives "plant".
            string sPart = Path.GetFileNameWithoutExtension(_sFile);
            _building = new IfcBuilding(_db, sPart);
            _db.Factory.ApplicationVersion = CurrentVersion;
            _db.Factory.ApplicationFullName = "IFCoutCommon";

            _db.Factory.Organization = new IfcOrganization(_db, "VELRENIA Software Solutions LLC");

            // Maps the chosen unit to the project's length unit. Any value not listed falls back
            // to millimetres, the same as Millimetre.
            if (_IFCUnits == IFCUnits.Millimetre)
            {
                _project = new IfcProject(_building, sPart, IfcUnitAssignment.Length.Millimetre);
            }
            else if (_IFCUnits == IFCUnits.Centimetre)
            {
                _project = new IfcProject(_building, sPart, IfcUnitAssignment.Length.Centimetre);
            }
            else if (_IFCUnits == IFCUnits.Foot)
            {
                _project = new IfcProject(_building, sPart, IfcUnitAssignment.Length.Foot);
            }
            else if (_IFCUnits == IFCUnits.Inch)
            {
                _project = new IfcProject(_building, sPart, IfcUnitAssignment.Length.Inch);
            }
            else if (_IFCUnits == IFCUnits.Metre)
            {
                _project = new IfcProject(_building, sPart, IfcUnitAssignment.Length.Metre);
            }
            else
            {
                _project = new IfcProject(_building, sPart, IfcUnitAssignment.Length.Millimetre);
            }

            // Kept for CreateTheIFCFile, which writes the database to this path.
            sFile = _sFile;
        }

        /// <summary>
        /// Creates a new IfcDirection in _db from the vector's three components on every call. The
        /// body never looks up or reuses an earlier direction.
        /// </summary>
        private void GetDirectionFromList(ref IfcDirection cpt, VectorXYZ pt)
        {
            cpt = new IfcDirection(_db, pt.x,pt.y,pt.z);
        }

        /// <summary>
        /// Exports a hatch as a curve set and registers it at once as an IfcReinforcingMesh in the
        /// building. Only CELine curves are taken; every other curve type in _curves is skipped.
        /// The method replaces ShapeArray and _rep, so it must not be called between DoOneEntity
        /// and CreateFromRepresentation for some other part.
        /// </summary>
        internal void CreateHatch(BrepSimpleClone brepSimpleClone)
        {
            List<IfcCartesianPoint> IfcCPs = new List<IfcCartesianPoint>();
            List<IfcGeometricSetSelect> setsSelect = new List<IfcGeometricSetSelect>();
            foreach (CECurve ci in brepSimpleClone._curves)
            {
                if (ci is CELine)
                {
                    CELine curve = ci as CELine;
                    IfcCartesianPoint start = null;
                    // Start and end points come through GetPointFromList, the same helper
                    // ExportPlane uses for its vertices.
                    GetPointFromList(ref start,new PointXYZ(curve.StartPt.x, curve.StartPt.y, curve.StartPt.z));
                    IfcCartesianPoint end = null;
                    GetPointFromList(ref end, new PointXYZ(curve.EndPt.x, curve.EndPt.y, curve.EndPt.z));
                    // Each straight segment becomes its own two-point polyline.
                    IfcPolyline line = new IfcPolyline(start, end);
                    
                    if (m_bShowColor)
                    {
                        // Colour is applied only when at least one channel is above zero, so a
                        // pure black hatch (0,0,0) gets no curve style even with colours switched
                        // on.
                        if (brepSimpleClone.RED > 0 || brepSimpleClone.GREEN > 0 || brepSimpleClone.BLUE > 0)
                        {
                            // Dividing by 255d maps each 0 to 255 channel into the 0 to 1 range
                            // IFC expects; a channel of 128 becomes about 0.502.
                            IfcColourRgb cwColour = new IfcColourRgb(_db, brepSimpleClone.RED / 255d, brepSimpleClone.GREEN / 255d, brepSimpleClone.BLUE / 255d);
                            IfcCurveStyle cstyle = new IfcCurveStyle(_db);
                            cstyle.CurveColour = cwColour;
                            // Building the styled item with the line and the curve style is the
                            // step that ties the colour to the curve.
                            IfcStyledItem si = new IfcStyledItem(line, cstyle);
                        }
                    }

                    setsSelect.Add(line);
                }
            }
            // All segments go into one geometric set, so the whole hatch becomes one
            // representation item.
            IfcGeometricSet crst = new IfcGeometricSet(setsSelect);

            shaprep = ShapeRepresentationType.GeometricCurveSet;
            // The element is placed at the origin with default axes, so the point coordinates are
            // used exactly as given.
            IfcLocalPlacement lp = new IfcLocalPlacement(new IfcAxis2Placement3D(new IfcCartesianPoint(_db, 0, 0, 0)));
            IfcShapeRepresentation shape = new IfcShapeRepresentation(crst, ShapeRepresentationType.Curve3D);
            shape.RepresentationType = "Curve3D";
            shape.RepresentationIdentifier = "Body";

            // A fresh list holds only this hatch's shape, so nothing left from an earlier part
            // goes into the hatch.
            ShapeArray = new List<IfcShapeRepresentation>();
            ShapeArray.Add(shape);

            _rep = new IfcProductDefinitionShape(ShapeArray);
            // The constructor attaches the mesh element to _building together with the placement
            // and _rep.
            IfcReinforcingMesh ConcreteElement = new IfcReinforcingMesh(_building, lp, _rep);
        }

        /// <summary>
        /// Creates an element for plain drawing entities and returns true when it made one. When
        /// the part has at least one XDATA entry whose first entry holds property values, a virtual
        /// element is made whatever the name is. Otherwise the name decides: the 2D entity names
        /// give a virtual element, the solid and surface names give a building element proxy, and
        /// any other name returns false without creating anything.
        /// </summary>
        private bool PrimitiveEnt(string StructuralName)
        {
            if (_brepSimpleClone._plnt != null)
            {
                if (_brepSimpleClone._plnt.XDATAListCol != null)
                {
                    if (_brepSimpleClone._plnt.XDATAListCol.Count > 0)
                    {
                        // Only the first XDATA entry is checked; property values held in later
                        // entries do not trigger this path.
                        if (_brepSimpleClone._plnt.XDATAListCol[0].PropValues.Count > 0)
                        {
                            IfcVirtualElement cylinder = new IfcVirtualElement(_building, null, _rep);
                            cylinder.Name = StructuralName;
                            // The entity's properties are attached through SetPropertiesAcad, not
                            // SetProperties as in SetEntProp.
                            SetPropertiesAcad(cylinder, StructuralName);

                            return true;
                        }
                    }
                }
            }


            // Comparing the upper-cased name makes these checks ignore case, so "Line" and "line"
            // both match "LINE".
            if (StructuralName.ToUpper().Equals("LINE") || StructuralName.ToUpper().Equals("ARC") || StructuralName.ToUpper().Equals("CIRCLE")
                || StructuralName.ToUpper().Equals("TEXT") || StructuralName.ToUpper().Equals("LWPOLYLINE") || StructuralName.ToUpper().Equals("ACPPSTRUCTUREGRID")
                || StructuralName.ToUpper().Equals("ELLIPSE") || StructuralName.ToUpper().Equals("HATCH") || StructuralName.ToUpper().Equals("MTEXT"))
            {
                IfcVirtualElement cylinder = new IfcVirtualElement(_building, null, _rep);
                cylinder.Name = StructuralName;
                SetPropertiesAcad(cylinder, StructuralName);

                return true;
            }

            // Solids, surfaces, meshes, regions, block inserts and 3D faces become building
            // element proxies, because they carry real geometry rather than 2D linework.
            if (StructuralName.ToUpper().Equals("3DSOLID") || StructuralName.ToUpper().Equals("SURFACE") || StructuralName.ToUpper().Equals("PLANESURFACE")
                || StructuralName.ToUpper().Equals("MESH") || StructuralName.ToUpper().Equals("BODY") ||StructuralName.ToUpper().Equals("REGION")
                || StructuralName.ToUpper().Equals("INSERT") || StructuralName.ToUpper().Equals("3DFACE"))
            {
                IfcBuildingElementProxy bproxy = new IfcBuildingElementProxy(_building, null, _rep);
                bproxy.Name = StructuralName;
                SetPropertiesAcad(bproxy, StructuralName);
                return true;
            }

            // This test is case-sensitive, unlike the ones above; "acdbpolyfacemesh" does not
            // match here and goes on to SetEntProp's later checks.
            if (StructuralName.Equals("AcDbPolyFaceMesh"))
            {
                IfcBuildingElementProxy bproxy = new IfcBuildingElementProxy(_building, null, _rep);
                bproxy.Name = StructuralName;
                SetPropertiesAcad(bproxy, StructuralName);

                return true;
            }


            return false;
        }

        /// <summary>
        /// Picks the IFC element class for the current part and creates it with the shared _rep.
        /// The tests run in a fixed order and the first match wins: primitives first, then pipes,
        /// insulation, class-name valves and furnaces, then the structural names, equipment, and
        /// finally the class-name fittings. Every path creates exactly one element and returns
        /// true. The last fallback is a building element proxy named after StructuralName.
        /// </summary>
        private bool SetEntProp(string StructuralName,Plant3DPartData plnt)
        {
            if (PrimitiveEnt(StructuralName))
                return true;

            // A part counts as a pipe either by its structural name or by ExtendedType "PIPE".
            // Either test ignores case.
            if (StructuralName.Equals("AcPpDb3dPipe", StringComparison.CurrentCultureIgnoreCase) || plnt.ExtendedType.Equals("PIPE", StringComparison.CurrentCultureIgnoreCase))
            {
                // This class-name test is case-sensitive. A pipe whose class is "insulation"
                // therefore becomes a pipe segment, while the general insulation check below would
                // have ignored case.
                if (plnt.PnPClassName.Equals("Insulation"))
                {
                    IfcDiscreteAccessory pipe = new IfcDiscreteAccessory(_building, null, _rep);
                    pipe.PredefinedType = IfcDiscreteAccessoryTypeEnum.ELASTIC_CUSHION;
                    pipe.Name = "Pipe Insulation";

                    SetProperties(pipe, "Pipe Insulation");
                }
                else
                {
                    IfcPipeSegment pipe = new IfcPipeSegment(_building, null, _rep, null);
                    pipe.PredefinedType = IfcPipeSegmentTypeEnum.FLEXIBLESEGMENT;
                    pipe.Name = "Pipe";

                    SetProperties(pipe, "Pipe");

                }

                return true;
            }


            // Insulation on any part other than a pipe is named after the part's extended type;
            // ExtendedType "ELBOW" gives "ELBOW Insulation".
            if (plnt.PnPClassName.Equals("Insulation", StringComparison.CurrentCultureIgnoreCase))
            {
                IfcDiscreteAccessory t = new IfcDiscreteAccessory(_building, null, _rep);
                t.PredefinedType = IfcDiscreteAccessoryTypeEnum.ELASTIC_CUSHION;
                t.Name = plnt.ExtendedType + " Insulation";

                SetProperties(t, plnt.ExtendedType + " Insulation");

                return true;
            }

            // This runs before the structural-name checks, so any part whose class is Valve
            // becomes an IfcValve whatever its structural name.
            if ( plnt.PnPClassName.Equals("Valve",StringComparison.CurrentCultureIgnoreCase))
            {
                IfcValve valve = new IfcValve(_building, null, _rep, null);
                valve.PredefinedType = IfcValveTypeEnum.CHECK;
                valve.Name = plnt.PnPClassName;

                SetProperties(valve, plnt.PnPClassName);

                return true;
            }

            else if (plnt.PnPClassName.Equals("Furnace", StringComparison.CurrentCultureIgnoreCase))
            {
                IfcBoiler valve = new IfcBoiler(_building, null, _rep, null);
                valve.PredefinedType = IfcBoilerTypeEnum.STEAM;
                valve.Name = plnt.PnPClassName;

                SetProperties(valve, plnt.PnPClassName);

                return true;
            }



            // Only ExtendedType exactly "COLUMN", checked with case, gives a column. Every other
            // structure member, including "Column", becomes a beam. The property set name is the
            // fixed word, while Name carries the class name.
            if (StructuralName.Equals("AcPpDb3dStructureMember", StringComparison.CurrentCultureIgnoreCase))
            {
                if (plnt.ExtendedType.Equals("COLUMN"))
                {
                    IfcColumn column = new IfcColumn(_building, null, _rep);
                    column.PredefinedType = IfcColumnTypeEnum.COLUMN;
                    column.Name = plnt.PnPClassName;

                    SetProperties(column, "Column");

                    return true;
                }
                else
                {
                    IfcBeam column = new IfcBeam(_building, null, _rep);
                    column.PredefinedType = IfcBeamTypeEnum.BEAM;
                    column.Name = plnt.PnPClassName;

                    SetProperties(column, "Beam");

                    return true;

                }
            }

            if (StructuralName.Equals("AcPpDb3dConnector", StringComparison.CurrentCultureIgnoreCase))
            {
                IfcPipeFitting pipeFitting = new IfcPipeFitting(_building, null, _rep, null);
                pipeFitting.PredefinedType = IfcPipeFittingTypeEnum.CONNECTOR;
                pipeFitting.Name = plnt.PnPClassName;
                SetProperties(pipeFitting, "Connector");

                return true;
            }


            // Either the full structural name or the short "Support" ends up as an IfcMember; both
            // tests ignore case.
            if (StructuralName.Equals("AcPpDb3dSupport",StringComparison.CurrentCultureIgnoreCase) || StructuralName.Equals("Support",StringComparison.CurrentCultureIgnoreCase))
            {
                IfcMember support = new IfcMember(_building, null, _rep);
                support.PredefinedType = IfcMemberTypeEnum.STRINGER;
                support.Name = plnt.PnPClassName;

                SetProperties(support, "Pipe Support");
                return true;
            }


            // The structure branches below each map one structural name to one element class and
            // predefined type. They differ only in the fixed label passed to SetProperties.
            if (StructuralName.Equals("AcPpDb3dStructureRailing", StringComparison.CurrentCultureIgnoreCase))
            {
                IfcRailing obj = new IfcRailing(_building, null, _rep);
                obj.PredefinedType = IfcRailingTypeEnum.HANDRAIL;
                obj.Name = plnt.PnPClassName;

                SetProperties(obj, "Structure Railing");
                return true;
            }

            if (StructuralName.Equals("AcPpDb3dStructureGrating", StringComparison.CurrentCultureIgnoreCase))
            {
                IfcSlab obj = new IfcSlab(_building, null, _rep);
                obj.PredefinedType = IfcSlabTypeEnum.FLOOR;
                obj.Name = plnt.PnPClassName;

                SetProperties(obj, "Structure Grating");
                return true;
            }

            if (StructuralName.Equals("AcPpDb3dStructureStair", StringComparison.CurrentCultureIgnoreCase))
            {
                IfcStair obj = new IfcStair(_building, null, _rep);
                obj.PredefinedType = IfcStairTypeEnum.STRAIGHT_RUN_STAIR;
                obj.Name = plnt.PnPClassName;
                SetProperties(obj, "Structure Stair");
                return true;
            }

            // A ladder uses IfcStair with the LADDER type. Unlike the branches around it, its
            // property label is the class name.
            if (StructuralName.Equals("AcPpDb3dStructureLadder", StringComparison.CurrentCultureIgnoreCase))
            {
                IfcStair obj = new IfcStair(_building, null, _rep);
                obj.PredefinedType = IfcStairTypeEnum.LADDER;
                obj.Name = plnt.PnPClassName;
                SetProperties(obj, plnt.PnPClassName);
                return true;
            }

            if (StructuralName.Equals("AcPpDb3dStructurePlate", StringComparison.CurrentCultureIgnoreCase))
            {
                IfcPlate obj = new IfcPlate(_building, null, _rep);
                obj.PredefinedType = IfcPlateTypeEnum.BASE_PLATE;
                obj.Name = plnt.PnPClassName;
                SetProperties(obj, "Structure Plate");
                return true;
            }

            if (StructuralName.Equals("AcPpDb3dStructureAnchorage", StringComparison.CurrentCultureIgnoreCase))
            {
                IfcFooting obj = new IfcFooting(_building, null, _rep);
                obj.PredefinedType = IfcFootingTypeEnum.CAISSON_FOUNDATION;
                obj.Name = plnt.PnPClassName;
                SetProperties(obj, "Structure Anchorage");
                return true;
            }


            // An inline asset starts as a pipe fitting; a connector is that fitting with its own
            // type. The valve branch is not reached: the class-name check above takes every valve.
            if (StructuralName.Equals("AcPpDb3dPipeInlineAsset", StringComparison.CurrentCultureIgnoreCase))
            {
                // The fitting is created before the class name is tested, so the branches below
                // only set its predefined type and then share the naming and property code at the
                // end.
                IfcPipeFitting pipeFitting = new IfcPipeFitting(_building, null, _rep, null);
                // These class-name tests are case-sensitive, except the two that pass
                // CurrentCultureIgnoreCase.
                if (plnt.PnPClassName.Equals("Elbow"))
                {
                    pipeFitting.PredefinedType = IfcPipeFittingTypeEnum.BEND;                  
                }
                else if (plnt.PnPClassName.Equals("Reducer"))
                {
                    pipeFitting.PredefinedType = IfcPipeFittingTypeEnum.TRANSITION;
                }
                else if (plnt.PnPClassName.Contains("Flange") || plnt.PnPClassName.Equals("Tee"))
                {
                    pipeFitting.PredefinedType = IfcPipeFittingTypeEnum.JUNCTION;
                }
                else if (plnt.PnPClassName.Equals("Cap"))
                {
                    pipeFitting.PredefinedType = IfcPipeFittingTypeEnum.OBSTRUCTION;
                }
                else if (plnt.PnPClassName.Equals("Olet") || plnt.PnPClassName.Equals("Plug") || plnt.PnPClassName.Equals("Nipple"))
                {
                    pipeFitting.PredefinedType = IfcPipeFittingTypeEnum.JUNCTION;

                }
                else if (plnt.PnPClassName.Equals("Valve", StringComparison.CurrentCultureIgnoreCase))
                {
                    IfcValve valve = new IfcValve(_building, null, _rep, null);
                    valve.PredefinedType = IfcValveTypeEnum.CHECK;
                    valve.Name = plnt.PnPClassName;

                    SetProperties(valve, plnt.PnPClassName);
                    return true;
                }
                else if (plnt.PnPClassName.Equals("ACPPCONNECTOR", StringComparison.CurrentCultureIgnoreCase))
                {
                    // The connector branch reuses the fitting created above instead of building a
                    // new one, and labels its properties "Connector" instead of the class name.
                    IfcPipeFitting conctr = pipeFitting;
                    conctr.PredefinedType = IfcPipeFittingTypeEnum.CONNECTOR;
                    conctr.Name = plnt.PnPClassName;
                    SetProperties(conctr, "Connector");

                    return true;
                }
                else
                {
                    // Any other inline class name also becomes a junction.
                    pipeFitting.PredefinedType = IfcPipeFittingTypeEnum.JUNCTION;
                }
                pipeFitting.Name = plnt.PnPClassName;

                SetProperties(pipeFitting, plnt.PnPClassName);
                return true;
            }

            // Chooses equipment by class name. Exact names are tested first, then substrings in a
            // fixed order, so a name is taken by the first substring it holds. "MiscEquipment"
            // becomes a flow instrument through the "Equipment" test before the "Motor" or
            // "Compressor" tests are reached, and a name that matches none becomes unitary
            // equipment.
            if (StructuralName.Equals("AcPpDb3dEquipment", StringComparison.CurrentCultureIgnoreCase))
            {
                if (plnt.PnPClassName.Equals("Pump", StringComparison.CurrentCultureIgnoreCase))
                {
                    IfcPump pump = new IfcPump(_building, null, _rep, null);
                    pump.PredefinedType = IfcPumpTypeEnum.CIRCULATOR;
                    pump.Name = plnt.PnPClassName;

                    SetProperties(pump, plnt.PnPClassName);
                    return true;
                }
                else if (plnt.PnPClassName.Equals("HeatExchanger", StringComparison.CurrentCultureIgnoreCase))
                {
                    IfcHeatExchanger hExch = new IfcHeatExchanger(_building, null, _rep, null);
                    hExch.PredefinedType = IfcHeatExchangerTypeEnum.TURNOUTHEATING;
                    hExch.Name = plnt.PnPClassName;

                    SetProperties(hExch, plnt.PnPClassName);

                    return true;
                }
                else if (plnt.PnPClassName.Equals("Vessel", StringComparison.CurrentCultureIgnoreCase))
                {
                    // A vessel is exported as a shell-and-tube heat exchanger, the same as
                    // MiscEquipment further down.
                    IfcHeatExchanger hExch = new IfcHeatExchanger(_building, null, _rep, null);
                    hExch.PredefinedType = IfcHeatExchangerTypeEnum.SHELLANDTUBE;
                    hExch.Name = plnt.PnPClassName;

                    SetProperties(hExch, plnt.PnPClassName);

                    return true;
                }
                else if (plnt.PnPClassName.Equals("InlineInstrument", StringComparison.CurrentCultureIgnoreCase))
                {
                    IfcFlowInstrument instr = new IfcFlowInstrument(_building, null, _rep, null);
                    instr.PredefinedType = IfcFlowInstrumentTypeEnum.PRESSUREGAUGE;
                    instr.Name = plnt.PnPClassName;

                    SetProperties(instr, plnt.PnPClassName);

                    return true;
                }
                else if (plnt.PnPClassName.Equals("Tank", StringComparison.CurrentCultureIgnoreCase))
                {
                    IfcTank tank = new IfcTank(_building, null, _rep, null);
                    tank.PredefinedType = IfcTankTypeEnum.STORAGE;
                    tank.Name = plnt.PnPClassName;

                    SetProperties(tank, plnt.PnPClassName);

                    return true;
                }
                else if (plnt.PnPClassName.Contains("Equipment"))
                {
                    IfcFlowInstrument pipeFitting = new IfcFlowInstrument(_building, null, _rep, null);
                    pipeFitting.PredefinedType = IfcFlowInstrumentTypeEnum.USERDEFINED;                   
                    pipeFitting.Name = plnt.PnPClassName;

                    SetProperties(pipeFitting, plnt.PnPClassName);
                    return true;
                }
                else if (plnt.PnPClassName.Contains("Motor"))
                {
                    IfcElectricMotor pipeFitting = new IfcElectricMotor(_building, null, _rep, null);
                    pipeFitting.PredefinedType = IfcElectricMotorTypeEnum.USERDEFINED;
                    pipeFitting.Name = plnt.PnPClassName;

                    SetProperties(pipeFitting, plnt.PnPClassName);

                    return true;
                }
                else if (plnt.PnPClassName.Contains("Compressor"))
                {
                    IfcCompressor pipeFitting = new IfcCompressor(_building, null, _rep, null);
                    pipeFitting.PredefinedType = IfcCompressorTypeEnum.USERDEFINED;
                    pipeFitting.Name = plnt.PnPClassName;

                    SetProperties(pipeFitting, plnt.PnPClassName);

                    return true;
                }
                else if (plnt.PnPClassName.Contains("Nozzle"))
                {
                    IfcPipeFitting nozzel = new IfcPipeFitting(_building, null, _rep, null);
                    nozzel.PredefinedType = IfcPipeFittingTypeEnum.TRANSITION;                  
                    nozzel.Name = plnt.PnPClassName;

                    SetProperties(nozzel, plnt.PnPClassName);
                    return true;

                }
                else
                {
                    IfcUnitaryEquipment pipeFitting = new IfcUnitaryEquipment(_building, null, _rep, null);
                    pipeFitting.PredefinedType = IfcUnitaryEquipmentTypeEnum.USERDEFINED;                  
                    pipeFitting.Name = plnt.PnPClassName;

                    SetProperties(pipeFitting, plnt.PnPClassName);

                    return true;
                }
            }

            // From here on only the class name decides, for parts that no structural name above
            // has taken. Upper-casing makes the checks ignore case, so a "flange" part of any case
            // becomes a TRANSITION fitting in this branch.
            if (plnt.PnPClassName.ToUpper().Equals("REDUCER") || plnt.PnPClassName.ToUpper().Equals("FLANGE") || plnt.PnPClassName.ToUpper().Equals("P3DCONNECTOR") || plnt.PnPClassName.ToUpper().Equals("CONNECTOR")
                || plnt.PnPClassName.ToUpper().Equals("CAP"))
            {
                IfcPipeFitting pipeFitting = new IfcPipeFitting(_building, null, _rep, null);
                pipeFitting.PredefinedType = IfcPipeFittingTypeEnum.TRANSITION;               
                pipeFitting.Name = plnt.PnPClassName;

                SetProperties(pipeFitting, plnt.PnPClassName);
                return true;
            }

            // Elbows and olets from this point become BEND fittings. Inside the inline-asset
            // branch above, an olet became a junction instead.
            if (plnt.PnPClassName.ToUpper().Equals("ELBOW") || plnt.PnPClassName.ToUpper().Equals("OLET"))
            {
                IfcPipeFitting pipeFitting = new IfcPipeFitting(_building, null, _rep, null);
                pipeFitting.PredefinedType = IfcPipeFittingTypeEnum.BEND;                
                pipeFitting.Name = plnt.PnPClassName;

                SetProperties(pipeFitting, plnt.PnPClassName);
                return true;
            }

            // Pumps outside the equipment branch get the same circulator type as pumps inside it.
            if (plnt.PnPClassName.Equals("Pump", StringComparison.CurrentCultureIgnoreCase))
            {
                IfcPump pump = new IfcPump(_building, null, _rep, null);
                pump.PredefinedType = IfcPumpTypeEnum.CIRCULATOR;
                pump.Name = plnt.PnPClassName;

                SetProperties(pump, plnt.PnPClassName);
                return true;
            }

            // Tees, crosses and couplings reaching this point become TRANSITION fittings, while
            // the inline-asset branch makes tees junctions.
            if (plnt.PnPClassName.Equals("BlindFlange", StringComparison.CurrentCultureIgnoreCase) || plnt.PnPClassName.Equals("Tee", StringComparison.CurrentCultureIgnoreCase)
                || plnt.PnPClassName.Equals("Cross", StringComparison.CurrentCultureIgnoreCase) || plnt.PnPClassName.Equals("Coupling", StringComparison.CurrentCultureIgnoreCase)
                || plnt.PnPClassName.Equals("BlindFlange", StringComparison.CurrentCultureIgnoreCase) || plnt.PnPClassName.Equals("Flange", StringComparison.CurrentCultureIgnoreCase))
            {

                IfcPipeFitting pipeFitting = new IfcPipeFitting(_building, null, _rep, null);
                pipeFitting.PredefinedType = IfcPipeFittingTypeEnum.TRANSITION;
                pipeFitting.Name = plnt.PnPClassName;

                SetProperties(pipeFitting, plnt.PnPClassName);
                return true;
            }

            

            // Outside the equipment branch, MiscEquipment and Equipment become shell-and-tube heat
            // exchangers, not the flow instrument the equipment branch uses.
            if (plnt.PnPClassName.Equals("MiscEquipment", StringComparison.CurrentCultureIgnoreCase) || plnt.PnPClassName.Equals("Equipment", StringComparison.CurrentCultureIgnoreCase))
            {
                IfcHeatExchanger hExch = new IfcHeatExchanger(_building, null, _rep, null);
                hExch.PredefinedType = IfcHeatExchangerTypeEnum.SHELLANDTUBE;
                
                hExch.Name = plnt.PnPClassName;

                SetProperties(hExch, plnt.PnPClassName);
                return true;
            }


            if (plnt.PnPClassName.Equals("Tank", StringComparison.CurrentCultureIgnoreCase) )
            {
                IfcTank tank = new IfcTank(_building, null, _rep, null);
                tank.PredefinedType = IfcTankTypeEnum.STORAGE;              
                tank.Name = plnt.PnPClassName;

                SetProperties(tank, plnt.PnPClassName);
                return true;
            }

            if (plnt.PnPClassName.Equals("Vessel", StringComparison.CurrentCultureIgnoreCase))
            {
                IfcHeatExchanger hExch = new IfcHeatExchanger(_building, null, _rep, null);
                hExch.PredefinedType = IfcHeatExchangerTypeEnum.SHELLANDTUBE;
                hExch.Name = plnt.PnPClassName;

                SetProperties(hExch, plnt.PnPClassName);

                return true;
            }

            // Only the exact class name "Instrument" arrives here; it becomes a thermometer.
            // "InlineInstrument" under the equipment structural name was a pressure gauge.
            if (plnt.PnPClassName.Equals("Instrument", StringComparison.CurrentCultureIgnoreCase))
            {
                IfcFlowInstrument instr = new IfcFlowInstrument(_building, null, _rep, null);
                instr.PredefinedType = IfcFlowInstrumentTypeEnum.THERMOMETER;            
                instr.Name = plnt.PnPClassName;

                SetProperties(instr, plnt.PnPClassName);

                return true;
            }

           

            if (plnt.PnPClassName.Equals("Nozzle", StringComparison.CurrentCultureIgnoreCase))
            {
                IfcPipeFitting nozzel = new IfcPipeFitting(_building, null, _rep, null);
                nozzel.PredefinedType = IfcPipeFittingTypeEnum.TRANSITION;
                nozzel.Name = plnt.PnPClassName;

                SetProperties(nozzel, plnt.PnPClassName);
                return true;
            }

            if (plnt.PnPClassName.Equals("REVOLVEDSURFACE", StringComparison.CurrentCultureIgnoreCase))
            {
                IfcBuildingElementProxy bproxy = new IfcBuildingElementProxy(_building, null, _rep);
                bproxy.Name = plnt.PnPClassName;

                SetProperties(bproxy, plnt.PnPClassName);
                return true;
            }

            // The fallback for every name not matched above, so every part that reaches this
            // method ends up with an element.
            IfcBuildingElementProxy bproxyU = new IfcBuildingElementProxy(_building, null, _rep);
            bproxyU.Name = StructuralName;
            SetProperties(bproxyU, StructuralName);

            return true;
        }

        /// <summary>
        /// Turns the shapes DoOneEntity collected into _rep and creates the part's IFC element. It
        /// returns without creating anything when ShapeArray is null or empty or the part is null.
        /// Any exception is swallowed, so a part that fails to classify leaves no element and no
        /// message.
        /// </summary>
        private void CreateFromRepresentation(Plant3DPartData plnt)
        {
            try
            {
                if (ShapeArray == null)
                {
                    return;
                }

                if (plnt == null)
                {
                    return;
                }

                if (ShapeArray.Count == 0)
                {
                    return;
                }

                // _rep must be set before SetEntProp runs, because every element constructor in
                // SetEntProp and PrimitiveEnt reads it.
                _rep = new IfcProductDefinitionShape(ShapeArray);
                // Counted once the representation exists, before classification, so a part still
                // counts if an element constructor later throws.
                _iCounter++;

                // The object class is the key used for classification; without one, the class
                // name, trimmed.
                string structuralName = plnt.StructuralName;

                if (structuralName.Length == 0)
                {
                    structuralName = plnt.PnPClassName.Trim();
                }

                // The element is already created inside SetEntProp, so nothing more is needed when
                // it reports success.
                if (SetEntProp(structuralName, plnt))
                {

                }
                else if (entNames != null)
                {
                    if (entNames.Count > 0)
                    {
                        // Entries are tried in order. Each empty entry creates a proxy named by
                        // the class name, and the first non-empty entry is classified and ends the
                        // loop. With entNames ["", "LINE"], one proxy is made and then a virtual
                        // element for LINE.
                        foreach (string ename in entNames)
                        {
                            if (ename != null)
                            {
                                if (ename.Length == 0)
                                {
                                    // Upper-casing makes this case-insensitive, so a class such as
                                    // "ControlPoint" gets no proxy at all.
                                    if (!plnt.PnPClassName.ToUpper().Contains("POINT"))
                                    {
                                        IfcBuildingElementProxy bproxyU = new IfcBuildingElementProxy(_building, null, _rep);
                                        bproxyU.Name = plnt.PnPClassName;
                                        // This overload of SetProperties takes no label, unlike
                                        // the calls in SetEntProp.
                                        SetProperties(bproxyU);
                                    }
                                }
                                else
                                {
                                    SetEntProp(ename, plnt);
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // An empty name list acts like a single empty entry, and a proxy is made
                        // unless the class name holds "POINT".
                        if (!plnt.PnPClassName.ToUpper().Contains("POINT"))
                        {
                            IfcBuildingElementProxy bproxyU = new IfcBuildingElementProxy(_building, null, _rep);
                            bproxyU.Name = plnt.PnPClassName;
                            SetProperties(bproxyU);
                        }
                    }
                }
                else
                {
                    // With no entNames list at all, the same proxy rule applies.
                    if (!plnt.PnPClassName.ToUpper().Contains("POINT"))
                    {
                        IfcBuildingElementProxy bproxyU = new IfcBuildingElementProxy(_building, null, _rep);
                        bproxyU.Name = plnt.PnPClassName;
                        SetProperties(bproxyU);
                    }
                }
            }
            catch ( Exception e)
            {
                
            }
        }

        /// <summary>
        /// Writes the whole database to the path given to the constructor and returns whether that
        /// worked. It returns false without touching csMessage when there is no database. When
        /// WriteFile reports failure, it shows a fixed message in a message box. When an exception
        /// is thrown, it keeps the exception text in csMessage and shows nothing.
        /// </summary>
        internal bool CreateTheIFCFile()
        {
            try
            {
                if (_db == null)
                {
                    return false;
                }

                // Cleared first, so after a successful write csMessage is empty and no earlier
                // error remains.
                csMessage = "";

                if (_db.WriteFile(sFile))
                {
                    return true;
                }
                else
                {
                    csMessage = "Could not save file. Permission id denied at distention folder.";
                    System.Windows.Forms.MessageBox.Show(csMessage);
                }

                return false;
            }
            catch ( Exception e)
            {
                csMessage = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Exports one part. The steps are to store the part in the shared fields, build its shapes
        /// with DoOneEntity, then turn them into an element with CreateFromRepresentation. A null
        /// clone or a clone with no part data is ignored. Exceptions are swallowed, so one bad part
        /// does not stop the caller from passing the next.
        /// </summary>
        internal void GenerateIFCModel(BrepSimpleClone brepSimpleClone)
        {
            try
            {
                if (brepSimpleClone == null)
                {
                    return;
                }

                if (brepSimpleClone._plnt == null)
                {
                    return;
                }

                _brepSimpleClone = brepSimpleClone;

                {
                    // entNames is read later by CreateFromRepresentation as its fallback name
                    // list.
                    entNames = _brepSimpleClone.entNames;

                    // A fresh list for each part, so shapes from the previous part are never added
                    // to this one's representation.
                    ShapeArray = new List<IfcShapeRepresentation>();
                    _currentPart = _brepSimpleClone._plnt;
                    // DoOneEntity compares this Name with "Tee" and "Cross" to decide whether
                    // cylinders are unioned, so it must be set before DoOneEntity runs.
                    _brepSimpleClone.Name = brepSimpleClone._plnt.PnPClassName;

                    DoOneEntity();
                    try
                    {
                        CreateFromRepresentation(brepSimpleClone._plnt);
                        // Counts each part after CreateFromRepresentation returns without
                        // throwing, including parts it left without an element.
                        _iNumAdded++;
                    }
                    catch ( Exception e)
                    {
                    }

                }
            }
            catch
            {
            }

        }

        /// <summary>
        /// Converts every primitive list of the current part into IFC geometry. Each list has its
        /// own try block, so a failure in one kind of primitive still lets the others export. Void
        /// primitives, marked bIsVoid, are skipped wherever that flag is checked. Parts with curves
        /// end after the curve block, so their texts are not exported.
        /// </summary>
        private void DoOneEntity()
        {
            try
            {
                if (_brepSimpleClone != null)
                {
                    if (_brepSimpleClone._plnt != null)
                    {
                        // A part whose ExtendedType is PIPE uses only its first cylinder and
                        // returns at once, so no other primitive of that part is exported. If
                        // DoSingleCylinder gives null, the method carries on with the full export
                        // below.
                        if (_brepSimpleClone._plnt.ExtendedType.Equals("PIPE", StringComparison.CurrentCultureIgnoreCase))
                        {
                            if (_brepSimpleClone._cylinders.Count > 0)
                            {

                                IFCCylinder aCylinder = _brepSimpleClone._cylinders[0];

                                IfcSolidModel cylinder = DoSingleCylinder(aCylinder);
                                if (cylinder != null)
                                {
                                    AddShape(cylinder, SolidModel);
                                    return;
                                }

                            }
                        }
                    }

                }
            }
            catch
            {

            }

            try
            {
                if (_brepSimpleClone._halfCylinders.Count > 0)
                {
                    foreach (IFCHalfCylinder dh in _brepSimpleClone._halfCylinders)
                    {
                        if (!dh.bIsVoid)
                        {
                            // Half cylinders go through ExportHalfCylinder, which this method does
                            // not follow up with AddShape.
                            ExportHalfCylinder(dh);
                        }
                    }
                }
            }
            catch
            { }

            try
            {

                if (_brepSimpleClone._toruses.Count > 0)
                {
                    foreach (IFCTorus dh in _brepSimpleClone._toruses)
                    {
                        if (!dh.bIsVoid)
                        {
                            IfcSolidModel soliModel = DoSingleTorus(dh);
                            if (soliModel != null)
                            {
                                AddShape(soliModel, SolidModel);
                            }
                        }
                    }
                }
            }
            catch
            { }

            try
            {

                if (_brepSimpleClone._spheres.Count > 0)
                {
                    foreach (IFCSphere dh in _brepSimpleClone._spheres)
                    {
                        if (!dh.bIsVoid)
                        {
                            IfcSolidModel soliModel = DoSingleSphere(dh);
                            if (soliModel != null)
                            {
                                AddShape(soliModel, SolidModel);
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            try
            {
                if (_brepSimpleClone._cones.Count > 0)
                {
                    foreach (IFCCone dc in _brepSimpleClone._cones)
                    {
                        if (!dc.bIsVoid)
                        {
                            IfcSolidModel soliModel = DoSingleCone(dc);
                            if (soliModel != null)
                            {
                                AddShape(soliModel, SolidModel);
                            }
                        }
                    }
                }
            }
            catch
            { }

            
            try
            {
            if (_brepSimpleClone._externalSurfaces.Count > 0)
            {
                // External surfaces have no void check here; each one goes to
                // ExportExtenalSurface.
                foreach (IFCExternalSurface dc in _brepSimpleClone._externalSurfaces)
                {
                    ExportExtenalSurface(dc);
                }
            }
            }
            catch
            { }

            try
            {

                // Cylinders of a Tee or Cross part are first gathered so they can be joined into
                // one solid. Cylinders of every other part are added one by one.
                if (_brepSimpleClone._cylinders.Count > 0)
                {
                    List<IfcSolidModel> cylinders = new List<IfcSolidModel>();

                    foreach (IFCCylinder dc in _brepSimpleClone._cylinders)
                    {
                        if (!dc.bIsVoid)
                        {
                            IfcSolidModel cylinder = DoSingleCylinder(dc);

                            if (_brepSimpleClone.Name.Equals("Tee",StringComparison.CurrentCultureIgnoreCase) || _brepSimpleClone.Name.Equals("Cross",StringComparison.CurrentCultureIgnoreCase))
                            {
                                if (cylinder != null)
                                {
                                    cylinders.Add(cylinder);
                                }
                            }
                            else
                            {

                                if (cylinder != null)
                                {
                                    AddShape(cylinder, SolidModel);
                                }
                            }
                        }
                    }

                    // One gathered cylinder needs no boolean and is added as it is.
                    if (cylinders.Count == 1)
                    {
                        AddShape(cylinders[0], SolidModel);
                    }
                    else if (cylinders.Count == 2)
                    {
                        IfcBooleanResult boolResult = new IfcBooleanResult(
                             IfcBooleanOperator.UNION, cylinders[0], cylinders[1]);

                        AddShape(boolResult, SolidModel);
                    }
                    else if (cylinders.Count > 2)
                    {
                        // Three or more cylinders are joined into a chain nested to the left. For
                        // four cylinders the result is UNION(UNION(UNION(c0, c1), c2), c3).
                        IfcBooleanResult boolResult = new IfcBooleanResult
                           (IfcBooleanOperator.UNION, cylinders[0], cylinders[1]);

                        for (int i = 2; i < cylinders.Count; i++)
                        {
                            IfcBooleanResult boolResult3 = new IfcBooleanResult(IfcBooleanOperator.UNION, boolResult, cylinders[i]);

                            boolResult = boolResult3;
                        }
                        
                        AddShape(boolResult, SolidModel);
                    }
                }
            }
            catch
            {
            }

            try
            {
                if (_brepSimpleClone._nurbSurfaces.Count > 0 )
                {
                    List<IfcAdvancedFace> faces = new List<IfcAdvancedFace>();

					// Each NURBS surface goes to SetFacesFromNurbSurface with the one face list
					// local to this block.
					foreach ( IFCNurbSurface ns in _brepSimpleClone._nurbSurfaces )
					{
						SetFacesFromNurbSurface(ns, ref faces);

					}
                }
            }
            catch
            { }


            try
            {

                if (_brepSimpleClone._planes.Count > 0)
                {
                    // All flat planes of the part share one face list, so they end up as a single
                    // closed shell in one faceted brep.
                    List<IfcFace> faces = new List<IfcFace>();

                    foreach (IFCFlatPlane vf in _brepSimpleClone._planes)
                    {
                        ExportPlane(vf, ref faces);
                    }

                    // When ExportPlane dropped every plane, no brep is made for them.
                    if (faces.Count > 0)
                    {
                        IfcFacetedBrep fBrep = new IfcFacetedBrep(new
                            IfcClosedShell(faces));
                        AddShape(fBrep, "Brep");
                    }
                }
            }
            catch
            { }
            
            try
            {

                if (_brepSimpleClone._tesselates.Count > 0)
                {
                    // Tessellated pieces are gathered the same way as the planes, into their own
                    // faceted brep.
                    List<IfcFace> faces = new List<IfcFace>();

                    foreach (IFCTessellate vf in _brepSimpleClone._tesselates)
                    {
                        DoTesselate(vf, ref faces);
                    }

                    if (faces.Count > 0)
                    {
                        IfcFacetedBrep fBrep = new IfcFacetedBrep(new
                            IfcClosedShell(faces));
                        AddShape(fBrep, "Brep");
                    }
                }
            }
            catch
            {
            }

            try
            {
                // Whenever the part has any curves, this block returns at its end. The text
                // export below then never runs for that part.
                if (_brepSimpleClone._curves.Count > 0)
                {
                    List<IfcGeometricSetSelect> setsSelect = new List<IfcGeometricSetSelect>();

                    // Each curve type has its own setter, and a setter that leaves its result null
                    // just drops that curve.
                    foreach (CECurve ci in _brepSimpleClone._curves)
                    {
                        if (ci is CELine)
                        {
                            IfcPolyline line = null;
                            SetLine(ref line, ci);
                            if (line != null)
                            {
                                setsSelect.Add(line);
                            }
                        }
                        else if (ci is CEArc)
                        {
                            IfcTrimmedCurve trimCurve = null;
                            SetArc(ref trimCurve, ci);
                            if (trimCurve != null)
                            {
                                setsSelect.Add(trimCurve);
                            }
                        }
                        else if (ci is CECircle)
                        {
                            IfcCircle circle = null;
                            SetCircle(ref circle, ci);
                            if (circle != null)
                            {
                                setsSelect.Add(circle);
                            }
                        }
                        else if (ci is CEEllipse)
                        {
                            IfcEllipse line = null;
                            SetEllipse(ref line, ci);
                            if (line != null)
                            {
                                setsSelect.Add(line);
                            }
                        }
                        else if (ci is CEPolyline)
                        {
                            CEPolyline ePline = ci as CEPolyline;
                            if (ePline != null)
                            {
                                // Polyline segments are added all lines first and then all arcs,
                                // so the set does not keep the polyline's original segment order.
                                List<CEArc> arcs = ePline.Arcs;
                                foreach (CELine line in ePline.Lines)
                                {
                                    IfcPolyline linePart = null;
                                    SetLine(ref linePart, line);
                                    if (linePart != null)
                                    {
                                        setsSelect.Add(linePart);
                                    }
                                }
                                foreach (CEArc arc in arcs)
                                {
                                    IfcTrimmedCurve trimCurve = null;
                                    SetArc(ref trimCurve, arc);
                                    if (trimCurve != null)
                                    {
                                        setsSelect.Add(trimCurve);
                                    }
                                }
                            }
                        }
                    }

                    // An empty set adds no shape, but the return below still runs.
                    if (setsSelect.Count > 0)
                    {
                        IfcGeometricSet crst = new IfcGeometricSet(setsSelect);

                        shaprep = ShapeRepresentationType.GeometricCurveSet;
                        AddShape(crst, "Curve3D");
                    }
                    return;
                }
            }
            catch
            {

            }

            try
            {
                // Texts are exported only when the part has no external surfaces, whose outlines
                // ExportExtenalSurface has written.
                if (_brepSimpleClone._externalSurfaces.Count == 0)
                {
                    // Each text goes through CreateText, which is outside the shape list collected
                    // above.
                    foreach (CEText one in _brepSimpleClone.Texts)
                    {
                        CreateText(one);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds the shared point index _pi in _db from the given unique points. If
        /// PointIndex.Build throws, the exception is swallowed and _pi keeps whatever value it had
        /// before.
        /// </summary>
        internal void GenerateIFCModelAll(List<Point3D> UniquePoints)
        {
            try
            {
                _pi = PointIndex.Build(UniquePoints, _db);

                int iCt = _pi.UniquePoints.Count;
            }
            catch
            {
            }
        }
    }
}
