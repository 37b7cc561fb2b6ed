/*
 * Converts parts, one at a time, into IFC entities in a single database, then writes that database
 * to the file named at construction. For each part, GenerateIFCModel stores the clone and its part
 * in shared fields, starts a fresh ShapeArray and calls DoOneEntity. DoOneEntity turns grid
 * features, planar shells, tessellations, curves, texts and primitive solids into shapes through
 * AddShape. CreateFromRepresentation then wraps the collected shapes in one product definition and
 * creates one element, chosen by the part's class name or role text. The constructor must run
 * first, and CreateTheIFCFile last, after every part has been added.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Linq;
using GeometryGym.Ifc;
using GeometryGym.Exchange;
using GeometryGym.STEP;
using System.Windows.Media.Media3D;


namespace IFCoutCommon
{
    /// <summary>
    /// Holds the state for one export run: the database, building and project set up in the
    /// constructor, and per-part fields that each GenerateIFCModel call overwrites before the
    /// helper methods read them.
    /// </summary>
    internal class IfcUtils_ADVS : IFCGenerator
    {
        private List<CEOpening> openings;
        private IfcBooleanResult boolean;
        double gridfact = 1;
        /// <summary>
        /// Sets up the database for the chosen release and a building named after the output file.
        /// It also creates a project whose length unit follows units. _iCounter starts at zero and
        /// counts the elements created later.
        /// </summary>
        internal IfcUtils_ADVS(ReleaseVersion release, string _sFile, bool bShowColor, IFCUnits units)
        {
            _IFCUnits = units;
            m_bShowColor = bShowColor;
            _ReleaseVersion = release;
            _iCounter = 0;
            _db = new DatabaseIfc(true, release);
            // The database tolerance is the precision of RoundVal decimals, so geometry that
            // differs by less than that amount may be treated as coincident.
            _db.Tolerance = Math.Pow(10, -RoundVal);
           
            // The file name without folder or extension names both the building and the project;
            // for example "Hall.ifc" gives "Hall".
            string projname = Path.GetFileNameWithoutExtension(_sFile);
            _building = new IfcBuilding(_db, projname);
            // Identifies the exporting application, its version and an organisation to the
            // database factory.
            _db.Factory.ApplicationFullName = "IFCoutCommon";
            _db.Factory.ApplicationVersion = CurrentVersion;
            _db.Factory.Organization = new IfcOrganization(_db, "Example Engineering Ltd");
            // Picks the project's length unit. Any unit value not listed falls to the last branch
            // and gets millimetres, the same as the Millimetre case. No coordinate in this class
            // is scaled, so the input geometry must already be in the chosen unit.
            if(_IFCUnits== IFCUnits.Millimetre)
            {
                _project = new IfcProject(_building, projname, IfcUnitAssignment.Length.Millimetre);
            } else if (_IFCUnits == IFCUnits.Centimetre)
            {
                _project = new IfcProject(_building, projname, IfcUnitAssignment.Length.Centimetre);
            }
            else if (_IFCUnits == IFCUnits.Foot)
            {
                _project = new IfcProject(_building, projname, IfcUnitAssignment.Length.Foot);
            } else if (_IFCUnits == IFCUnits.Inch)
            {
                _project = new IfcProject(_building, projname, IfcUnitAssignment.Length.Inch);
            }
            else if(_IFCUnits== IFCUnits.Metre)
            {
                _project = new IfcProject(_building, projname, IfcUnitAssignment.Length.Metre);
            }
            else
            {
                _project = new IfcProject(_building, projname, IfcUnitAssignment.Length.Millimetre);
            }
            // Kept for CreateTheIFCFile, which writes the database to this path.
            sFile = _sFile;  
        }
        /// <summary>
        /// Builds a database point from pt. If construction throws, the exception is swallowed and
        /// cpt keeps the value it held, which is null for every caller here.
        /// </summary>
        private void GetPointFromList(ref IfcCartesianPoint cpt, PointXYZ pt)
        {
            try
            {
                cpt = new IfcCartesianPoint(_db, pt.x, pt.y, pt.z);
            } catch (Exception)
            {

            }
        } 
        /// <summary>
        /// Unlike GetPointFromList, this has no try block, so any exception goes to the caller's
        /// handler.
        /// </summary>
        private void GetDirectionFromList(ref IfcDirection cpt, VectorXYZ pt)
        {
            cpt = new IfcDirection(_db, pt.x, pt.y, pt.z);
        }

        /// <summary>
        /// Turns each flat plane into faces through ExportPlane and gathers all of them into one
        /// closed shell, returned through shell. A plane that throws is skipped, so the shell holds
        /// only the faces that were built.
        /// </summary>
        private void DoOneShell1(List<IFCFlatPlane> planes, ref IfcClosedShell shell)
        {
            List<IfcFace> lst = new List<IfcFace>();
            foreach (IFCFlatPlane pl in planes)
            {
                try
                {
                    ExportPlane(pl, ref lst);
                } catch
                {

                }
            }
            shell = new IfcClosedShell(lst);
        }
        /// <summary>
        /// Uses the same face gathering as DoOneShell1, but wraps the closed shell straight away in
        /// a faceted brep returned through model. DoOneEntity uses it for each shell of
        /// _Multiplanes.
        /// </summary>
        private void DoOneShell(List<IFCFlatPlane> planes, ref IfcFacetedBrep model)
        {
            List<IfcFace> lst = new List<IfcFace>();
            foreach (IFCFlatPlane pl in planes)
            {
                try
                {
                    ExportPlane(pl, ref lst);
                } catch
                {

                }
            }
            IfcClosedShell clshell = new IfcClosedShell(lst);
            model = new IfcFacetedBrep(clshell);
        }
        /// <summary>
        /// Cuts each feature of the current part out of model by chaining boolean differences, then
        /// adds the final result as one solid shape. Hole features become a disk swept from StartPt
        /// to EndPt; the others become an outline extruded along the feature normal. With features
        /// A, B and C the result is ((model − A) − B) − C. If any step throws, the catch skips
        /// AddShape, so no shape is added for this brep.
        /// </summary>
        private void SetOpenings(IfcFacetedBrep model)
        {
            try
            {
                // A part without features adds no shape from here at all; DoOneEntity adds the
                // plain brep itself in that case.
                if (_currentPart.Features.Count > 0)
                {
                    
                    IfcBooleanResult boolresult = null;
                    int iCount = 0;
                    List<PointXYZ> refpts = new List<PointXYZ>();
                    foreach (Feature feat in _currentPart.Features)
                    {
                        // IsHole picks which of the two kinds of cutting solid is built for this
                        // feature.
                        if(feat.IsHole)
                        {
                            List<System.Tuple<double, double, double>> pts = new List<System.Tuple<double, double, double>>();
                            pts.Add(new System.Tuple<double, double, double>(feat.StartPt.x, feat.StartPt.y, feat.StartPt.z));
                            pts.Add(new System.Tuple<double, double, double>(feat.EndPt.x, feat.EndPt.y, feat.EndPt.z));
                            IfcSolidModel sml = null;
                            // The radius is half of HoleDimOrXDist, so a value of 22 gives a disk
                            // of radius 11 swept along the two-point polyline.
                            sml = new IfcSweptDiskSolid(new IfcPolyline(_db, pts), feat.HoleDimOrXDist * 0.5);
                            // The first cut starts from the brep, and each later cut starts from
                            // the previous result, so all cuts stack on one tree.
                            if (iCount == 0)
                            {
                                boolresult = new IfcBooleanResult(IfcBooleanOperator.DIFFERENCE, model, sml);
                            }
                            else
                            {
                                boolresult = new IfcBooleanResult(IfcBooleanOperator.DIFFERENCE, boolresult, sml);
                            }
                            iCount++;
                        } else
                        {
                            // The extrusion depth is five times HoleDepthOrYDist; for example, 4
                            // gives a depth of 20 along the feature normal.
                            double offset = feat.HoleDepthOrYDist * 5.0;
                            IfcAxis2Placement3D strpt = new IfcAxis2Placement3D(new IfcCartesianPoint(_db, 0,0,0));
                            strpt.Axis = new IfcDirection(_db, feat.Normal.x, feat.Normal.y, feat.Normal.z);
                            List<IfcCartesianPoint> cpts = new List<IfcCartesianPoint>();
                            // Each feature point becomes a database point of the profile polyline,
                            // in the order given.
                            foreach (PointXYZ pt in feat.FeaturesPts)
                            {
                                cpts.Add(new IfcCartesianPoint(_db, pt.x, pt.y, pt.z));
                            }
                            IfcPolyline polyline = new IfcPolyline(cpts);
                            IfcArbitraryClosedProfileDef recprofile = new IfcArbitraryClosedProfileDef("Default", polyline);
                            // The profile uses FeaturesPts as its points, is placed by a placement
                            // at Center and is extruded along Normal.
                            IfcAxis2Placement3D recplace = new IfcAxis2Placement3D(new IfcCartesianPoint(_db, feat.Center.x, feat.Center.y, feat.Center.z));
                            IfcExtrudedAreaSolid rectsolid = new IfcExtrudedAreaSolid(recprofile, recplace, 
                                new IfcDirection(_db, feat.Normal.x, feat.Normal.y, feat.Normal.z), offset);
                            if(iCount==0)
                            {
                                boolresult = new IfcBooleanResult(IfcBooleanOperator.DIFFERENCE, model, rectsolid);
                            } else
                            {
                                boolresult = new IfcBooleanResult(IfcBooleanOperator.DIFFERENCE, boolresult, rectsolid);
                            }
                            
                            iCount++;
                        }
                    }
                   

                    // Adds the last boolean result, which holds every cut; model alone is added
                    // when no result was built.
                    if ((iCount >0) && (boolresult != null))
                    {
                        AddShape(boolresult, SolidModel);
                    } else
                    {
                        AddShape(model, SolidModel);
                    }
                } 
            } catch
            {

            }
        }
        /// <summary>
        /// Appends one face per point list in tesel._AllPoints to faces, each bounded by a single
        /// polygon loop through the list's points in order. Lists with fewer than three points give
        /// no face; for example, lists of 4, 2 and 3 points add two faces.
        /// </summary>
        private void DoTesselate(IFCTessellate tesel, ref List<IfcFace> faces)
        {
            for(int j=0;j< tesel._AllPoints.Count;j++)
            {
                List<PointXYZ> pts = tesel._AllPoints[j];
                List<IfcCartesianPoint> loop2 = new List<IfcCartesianPoint>();
                for (int k = 0; k < pts.Count; k++)
                {
                    PointXYZ pt = pts[k];
                    IfcCartesianPoint cpt2 = new IfcCartesianPoint(_db, pt.x, pt.y, pt.z);
                    loop2.Add(cpt2);
                }
                if (pts.Count >= 3)
                {
                    IfcFace face1 = new IfcFace(new IfcFaceOuterBound(new IfcPolyLoop(loop2), true));
                    faces.Add(face1);
                }
            }
        }
        /// <summary>
        /// Converts every geometry collection of the clone into shapes through AddShape. Most
        /// collections have their own try block, so a failure in one kind of geometry does not stop
        /// the others. Grid features are handled before the part check. Several sections read the
        /// _brepSimpleClone field instead of the parameter; GenerateIFCModel sets both to the same
        /// object.
        /// </summary>
        private void DoOneEntity(BrepSimpleClone brepSimpleClone)
        {
            try
            {
                // Each U and V grid feature becomes a named axis: Tag1 gives the name, and the
                // curve is a two-point 2D line from the X and Y of its start and end points. Z is
                // dropped.
                List<IfcGridAxis> uGridAxis = new List<IfcGridAxis>();
                List<IfcGridAxis> vGridAxis = new List<IfcGridAxis>();
                foreach (Feature uFeatures in _uFeatures)
                {
                    List<Tuple<double, double>> pts = new List<Tuple<double, double>>();
                    pts.Add(new Tuple<double, double>(uFeatures.StartPt.x, uFeatures.StartPt.y));
                    pts.Add(new Tuple<double, double>(uFeatures.EndPt.x, uFeatures.EndPt.y));
                    IfcIndexedPolyCurve grdCurv = new IfcIndexedPolyCurve(new IfcCartesianPointList2D(_db, pts));
                    IfcGridAxis UAxis = new IfcGridAxis(uFeatures.Tag1, grdCurv, false);
                    uGridAxis.Add(UAxis);
                }
                foreach (Feature vFeatures in _vFeatures)
                {
                    List<Tuple<double, double>> pts = new List<Tuple<double, double>>();
                    pts.Add(new Tuple<double, double>(vFeatures.StartPt.x, vFeatures.StartPt.y));
                    pts.Add(new Tuple<double, double>(vFeatures.EndPt.x, vFeatures.EndPt.y));
                    IfcIndexedPolyCurve grdCurv = new IfcIndexedPolyCurve(new IfcCartesianPointList2D(_db, pts));
                    IfcGridAxis VAxis = new IfcGridAxis(vFeatures.Tag1, grdCurv, false);
                    vGridAxis.Add(VAxis);
                }
                // A grid placed at the origin is created only when at least one U or V axis
                // exists.
                if ((uGridAxis.Count > 0) || (vGridAxis.Count > 0))
                {
                    IfcAxis2Placement3D loc = new IfcAxis2Placement3D(new IfcCartesianPoint(_db, 0, 0, 0));
                    IfcGrid grd = new IfcGrid(_building, loc, uGridAxis, vGridAxis);
                }
                // _uFeatures and _vFeatures are cleared after use, so the next part does not add
                // the same axes again.
                _uFeatures.Clear();
                _vFeatures.Clear();
                // The part check comes after the grid so grid features are still handled, although
                // GenerateIFCModel already returns early when the part is null.
                if (brepSimpleClone._plnt == null) return;


                // Each inner plane list of _Multiplanes becomes its own faceted brep. The counter
                // i pairs shell number i with AllPoints[i], which CreateAllPoints loads into
                // cartpts and AllPointsIndexes before the shell is built.
                if (brepSimpleClone._Multiplanes.Count > 0)
                {
                    int i = 0;
                    List<IfcShell> lsts = new List<IfcShell>();
                    try
                    {
                        foreach (List<IFCFlatPlane> oneShells in brepSimpleClone._Multiplanes)
                        {
                            try
                            {
                                // The point cache is reset for each shell, so indexes from one
                                // shell never reach the next.
                                cartpts = new List<IfcCartesianPoint>();
                                AllPointsIndexes = new List<int>();
                                CreateAllPoints(i);

                                IfcFacetedBrep closedset = null;
                                DoOneShell(oneShells, ref closedset);

                                // Each shell is added as its own Brep shape, so one clone can give
                                // several solids.
                                AddShape(closedset, "Brep");
                            }
                            catch (Exception)
                            {

                            }
                            // i advances even when a shell failed, which keeps later shells
                            // matched to their own AllPoints entries.
                            i++;
                        }
                    }
                    catch
                    {

                    }
                }
                // The single plane list becomes one closed shell. If the part has features, the
                // brep goes to SetOpenings to have them cut out; otherwise it is added as it is.
                if (brepSimpleClone._planes.Count > 0)
                {
                    try
                    {
                        List<IfcShell> lsts = new List<IfcShell>();
                        cartpts = new List<IfcCartesianPoint>();
                        AllPointsIndexes = new List<int>();
                        // This list always takes its point cache from AllPoints[0].
                        CreateAllPoints(0);

                        IfcClosedShell shell = null;
                        DoOneShell1(brepSimpleClone._planes, ref shell);
                        if(shell != null)
                        {
                            IfcFacetedBrep closedset = new IfcFacetedBrep(shell);
                            if (_currentPart.Features.Count > 0)
                            {
                                SetOpenings(closedset);
                            }
                            else
                            {
                                AddShape(closedset, "Brep");
                            }
                        }
                    }
                    catch
                    {

                    }
                }
                // All tessellations are merged into one face list and exported as a single
                // shell-based surface model, not as a solid.
                if(brepSimpleClone._tesselates.Count >0)
                {
                    List<IfcFace> allfaces = new List<IfcFace>();
                    foreach(IFCTessellate tess in _brepSimpleClone._tesselates)
                    {
                        DoTesselate(tess, ref allfaces);
                    }
                    if(allfaces.Count > 0)
                    {
                        IfcShellBasedSurfaceModel srfModel = new IfcShellBasedSurfaceModel(new IfcClosedShell(allfaces));
                        AddShape(srfModel, "Brep");
                    }
                }
                // Each curve is exported by its runtime type as a separate Curve3D shape. The try
                // wraps the whole loop, so a curve that throws ends the export of every curve
                // after it.
                if (brepSimpleClone._curves.Count>0)
                {
                    try
                    {
                        foreach (CECurve cec in brepSimpleClone._curves)
                        {
                            if (cec is CELine)
                            {
                                CELine elem = cec as CELine;
                                if (elem != null)
                                {
                                    IfcCartesianPoint pnt1 = null;
                                    // A failure inside GetPointFromList leaves pnt1 null.
                                    GetPointFromList(ref pnt1, new PointXYZ(elem.StartPt.x, elem.StartPt.y, elem.StartPt.z));
                                    IfcCartesianPoint pnt2 = null;
                                    GetPointFromList(ref pnt2, new PointXYZ(elem.EndPt.x, elem.EndPt.y, elem.EndPt.z));
                                    IfcPolyline line = new IfcPolyline(pnt1, pnt2);
                                    AddShape(line, "Curve3D");
                                }
                            }
                            else if (cec is CECircle)
                            {
                                CECircle elem = cec as CECircle;
                                if (elem != null)
                                {
                                    IfcDirection normal = null;
                                    GetDirectionFromList(ref normal, elem.Normal);

                                    IfcDirection axis = null;
                                    GetDirectionFromList(ref axis, elem.Perp);

                                    IfcCartesianPoint cent = null;
                                    GetPointFromList(ref cent, new PointXYZ(elem.Center.x, elem.Center.y, elem.Center.z));
                                    // The circle is placed with Center as its origin, Normal as
                                    // its axis and Perp as its local X direction, with radius
                                    // Radius.
                                    IfcCircle cirl = new IfcCircle(new IfcAxis2Placement3D(cent,normal,axis),elem.Radius);
                                    AddShape(cirl, "Curve3D");
                                }
                            }
                            else if (cec is CEEllipse)
                            {
                                CEEllipse elem = cec as CEEllipse;
                                if (elem != null)
                                {
                                    IfcDirection normal = null;
                                    GetDirectionFromList(ref normal, elem.Normal);

                                    IfcDirection axis = null;
                                    GetDirectionFromList(ref axis, elem.Perp);

                                    IfcCartesianPoint cent = null;
                                    GetPointFromList(ref cent, new PointXYZ(elem.Center.x, elem.Center.y, elem.Center.z));

                                    // Uses the same placement as the circle. MajorRadius and
                                    // MinorRadius are the semi-axes along the local X direction
                                    // and the direction perpendicular to it.
                                    IfcEllipse cirl = new IfcEllipse(new IfcAxis2Placement3D(cent, normal, axis), elem.MajorRadius, elem.MinorRadius);
                                    AddShape(cirl, "Curve3D");
                                }
                            }
                            else if (cec is CEPolyline)
                            {
                                CEPolyline elem = cec as CEPolyline;
                                if (elem != null)
                                {
                                    // Each segment is exported on its own, so a polyline of n
                                    // lines gives n separate two-point Curve3D shapes.
                                    foreach (CELine line in elem.Lines)
                                    {
                                        
                                        IfcCartesianPoint pnt1 = null;
                                        GetPointFromList(ref pnt1, new PointXYZ(line.StartPt.x, line.StartPt.y, line.StartPt.z));
                                        IfcCartesianPoint pnt2 = null;
                                        GetPointFromList(ref pnt2, new PointXYZ(line.EndPt.x, line.EndPt.y, line.EndPt.z));
                                        IfcPolyline ln = new IfcPolyline(pnt1, pnt2);
                                        AddShape(ln, "Curve3D");
                                    }
                                }
                            }
                            else if (cec is CEArc)
                            {
                                CEArc elem = cec as CEArc;
                                if (elem != null)
                                {
                                    IfcCartesianPoint pnt1 = null;
                                    GetPointFromList(ref pnt1, new PointXYZ(elem.Pt1.x, elem.Pt1.y, elem.Pt1.z));
                                    IfcCartesianPoint pnt2 = null;
                                    GetPointFromList(ref pnt2, new PointXYZ(elem.Pt2.x, elem.Pt2.y, elem.Pt2.z));
                                    IfcCartesianPoint pnt3 = null;
                                    GetPointFromList(ref pnt3, new PointXYZ(elem.Pt3.x, elem.Pt3.y, elem.Pt3.z));
                                    IfcDirection normal = null;
                                    GetDirectionFromList(ref normal, elem.Normal);



                                    // The arc is a circle of CalculatedRadius with Pt1 as its
                                    // placement origin and Normal as its axis. It is trimmed
                                    // between Pt2 and Pt3, which are given as points, with
                                    // parameter trimming preferred.
                                    IfcAxis2Placement3D place2 = new IfcAxis2Placement3D(pnt1);
                                    place2.Axis = normal;
                                    IfcCircle circ = new IfcCircle(place2, elem.CalculatedRadius);
                                    circ.Position = place2;
                                    IfcTrimmingSelect sel1 = new IfcTrimmingSelect(pnt2);
                                    IfcTrimmingSelect sel2 = new IfcTrimmingSelect(pnt3);
                                    bool bl = false;
                                    IfcTrimmedCurve arc = new IfcTrimmedCurve(circ,sel1,sel2, bl, IfcTrimmingPreference.PARAMETER);
                                    // The arc is first built with sense false. When the result
                                    // reports no sense agreement, it is rebuilt with sense true,
                                    // and that second curve is the one exported.
                                    if(arc.SenseAgreement == false)
                                    {
                                        arc = new IfcTrimmedCurve(circ, sel1, sel2, !bl, IfcTrimmingPreference.PARAMETER);
                                    }
                                    AddShape(arc, "Curve3D");
                                }
                            }
                        }
                    } catch
                    {

                    }
                }
               
                // Texts go one by one to CreateText with no inner try, so an exception there
                // reaches only the outer handler, and the sections after it are then skipped for
                // this part.
                if (brepSimpleClone.Texts.Count >0)
                {

                    foreach (CEText ce in brepSimpleClone.Texts)
                    {
                        CreateText(ce);
                    }

                }
                //Export halfCylinders
                try
                {
                    // Only half cylinders not flagged bIsVoid are exported; the same flag filters
                    // toruses, spheres, cones and cylinders below.
                    if (_brepSimpleClone._halfCylinders.Count > 0)
                    {
                        foreach (IFCHalfCylinder hallCylid in _brepSimpleClone._halfCylinders)
                        {
                            if (!hallCylid.bIsVoid)
                            {
                                ExportHalfCylinder(hallCylid);
                            }
                        }
                    }
                } catch
                {
                }

                try
                {
                    if (_brepSimpleClone._toruses.Count > 0)
                    {
                        foreach (IFCTorus hallCylid in _brepSimpleClone._toruses)
                        {
                            if (!hallCylid.bIsVoid)
                            {
                                // A null from DoSingleTorus adds nothing; spheres and cones below
                                // follow the same rule.
                                IfcSolidModel sm = DoSingleTorus(hallCylid);
                                if (sm != null)
                                {
                                    AddShape(sm, SolidModel);
                                }

                            }
                        }
                    }
                }
                catch
                {
                }

                //exporting spheres
                try
                {
                    if (_brepSimpleClone._spheres.Count > 0)
                    {
                        foreach (IFCSphere sphr in _brepSimpleClone._spheres)
                        {
                            if (!sphr.bIsVoid)
                            {
                                IfcSolidModel sm = DoSingleSphere(sphr);
                                if (sm != null)
                                {
                                    AddShape(sm, SolidModel);
                                }
                            }
                        }
                    }
                }
                catch
                {
                }

                //export ccones
                try
                {
                    if (_brepSimpleClone._cones.Count > 0)
                    {
                        foreach (IFCCone cncs in _brepSimpleClone._cones)
                        {
                            if (!cncs.bIsVoid)
                            {
                                IfcSolidModel sm = DoSingleCone(cncs);
                                if (sm != null)
                                {
                                    AddShape(sm, SolidModel);
                                }
                            }
                        }
                    }
                }
                catch
                {
                }

                //externalSurfaces
                try
                {
                    // External surfaces are exported with no void filter.
                    if (_brepSimpleClone._externalSurfaces.Count > 0)
                    {
                        foreach (IFCExternalSurface extSurf in _brepSimpleClone._externalSurfaces)
                        {
                            ExportExtenalSurface(extSurf);
                        }
                    }
                }
                catch
                {
                }

                //Cylinders
                try
                {
                    if (_brepSimpleClone._cylinders.Count > 0)
                    {
                        // Collects the cylinders of Tee and Cross parts so they can be merged into
                        // one solid.
                        List<IfcSolidModel> cylids = new List<IfcSolidModel>();
                        foreach (IFCCylinder cyld in _brepSimpleClone._cylinders)
                        {
                            if (!cyld.bIsVoid)
                            {
                                IfcSolidModel sm = DoSingleCylinder(cyld);
                                // For clones named Tee or Cross, compared ignoring case, cylinders
                                // are collected instead of being added one by one.
                                if((_brepSimpleClone.Name.Equals("Tee", StringComparison.CurrentCultureIgnoreCase))
                                    || (_brepSimpleClone.Name.Equals("Cross", StringComparison.CurrentCultureIgnoreCase)))
                                {
                                    if(sm != null)
                                    {
                                        cylids.Add(sm);
                                    }
                                } 
                                else if (sm != null)
                                {
                                    AddShape(sm, SolidModel);
                                }
                            }
                        }
                        // One collected cylinder is added as it is. Two or more are joined by
                        // chained unions, so three give (c0 ∪ c1) ∪ c2 as one solid shape.
                        if (cylids.Count == 1)
                            AddShape(cylids[0], SolidModel);
                        else if(cylids.Count==2)
                        {
                            IfcBooleanResult itl = new IfcBooleanResult(IfcBooleanOperator.UNION, cylids[0], cylids[1]);
                            AddShape(itl, SolidModel);
                        } else if(cylids.Count > 2)
                        {
                            IfcBooleanResult itl = new IfcBooleanResult(IfcBooleanOperator.UNION, cylids[0], cylids[1]);
                            for (int i = 2; i < cylids.Count;i++)
                            {
                                itl = new IfcBooleanResult(IfcBooleanOperator.UNION, itl, cylids[i]);
                            }
                            AddShape(itl, SolidModel);
                        }
                    }
                } catch
                {
                }

                // IFCNurbSurface

                try
                {
                    // Each NURBS surface adds its faces to adfaces through
                    // SetFacesFromNurbSurface.
                    if (_brepSimpleClone._nurbSurfaces.Count > 0)
                    {
                        List<IfcAdvancedFace> adfaces = new List<IfcAdvancedFace>();
                        foreach (IFCNurbSurface nurbs in _brepSimpleClone._nurbSurfaces)
                        {
                            SetFacesFromNurbSurface(nurbs, ref adfaces);
                        }

                    }
                }
                catch
                {

                }
            } catch
            {

            }
        }

        /// <summary>
        /// Builds one face from the plane's outer loop of points, plus one inner bound for each
        /// list in _innerpoints, and appends it to faces. A plane with fewer than three outer
        /// points adds nothing. Every loop is flagged with orientation true and keeps the point
        /// order it was given.
        /// </summary>
        private void ExportPlane(IFCFlatPlane pl, ref List<IfcFace> faces)
        {
            // A copy of the outer points is used to build the loop; _points itself is not changed.
            List<PointXYZ> pts = new List<PointXYZ>();
            foreach (PointXYZ point in pl._points)
            {
                pts.Add(point);
            }
            List<IfcCartesianPoint> loop = new List<IfcCartesianPoint>();
            
            if (pts != null && (pts.Count > 2))
            {
                foreach (PointXYZ p in pts)
                {
                    IfcCartesianPoint cpt = new IfcCartesianPoint(_db, p.x, p.y, p.z);
                    loop.Add(cpt);
                }
                IfcFaceOuterBound outbound = new IfcFaceOuterBound(
                    new IfcPolyLoop(loop),
                    true);
                if (pl._points.Count > 0)
                {
                    List<IfcFaceBound> bounds = new List<IfcFaceBound>();
                    bounds.Add(outbound);
                    // Each inner list becomes a plain face bound instead of an outer bound, which
                    // marks it as a hole in the face.
                    for (int i = 0;i < pl._innerpoints.Count;i++)
                    {
                        List<PointXYZ> fillps = pl._innerpoints[i];
                        List<PointXYZ> pts2 = new List<PointXYZ>();
                        List<IfcCartesianPoint> loop2 = new List<IfcCartesianPoint>();
                        foreach (PointXYZ point in fillps)
                        {
                            pts2.Add(point);
                        }
                        foreach (PointXYZ p in pts2)
                        {
                            IfcCartesianPoint cpt = new IfcCartesianPoint(_db, p.x, p.y, p.z);
                            loop2.Add(cpt);
                        }
                        IfcFaceBound outbound1 = new IfcFaceBound(
                            new IfcPolyLoop(loop2),
                            true);
                        bounds.Add(outbound1);
                    }
                    // A plane with no inner lists still goes through this branch, with a bound
                    // list that holds only the outer bound.
                    IfcFace face1 = new IfcFace(bounds);
                    
                    faces.Add(face1);
                }
                else
                {
                    IfcFace face1 = new IfcFace(outbound);
                    faces.Add(face1);
                }
            }
        }
        /// <summary>
        /// Builds one face with an outer bound from index references when _indexes has three or
        /// more entries, resolving each index through the GetPointFromList overload that takes an
        /// int. When _indexes exists but has fewer than three entries, the face comes from _points
        /// instead, provided there are more than two. A null _indexes adds nothing.
        /// </summary>
        private void ExportPlane1(IFCFlatPlane pl, ref List<IfcFace> faces)
        {
            List<IfcCartesianPoint> pts = new List<IfcCartesianPoint>();
            if (pl._indexes != null)
            {
                if (pl._indexes.Count >= 3)
                {
                    foreach (int i in pl._indexes)
                    {
                        IfcCartesianPoint cpt = null;
                         GetPointFromList(ref cpt, i);
                        if(cpt != null)
                        {
                            pts.Add(cpt);
                        }
                    }
                    // The counts differ whenever any index left its point null, and then the whole
                    // face is dropped.
                    if (pl._indexes.Count == pts.Count)
                    {
                        IfcFace face1 = new IfcFace(new IfcFaceOuterBound(
                       new IfcPolyLoop(pts),
                       true));
                        faces.Add(face1);
                    }
                }
                else if (pl._points != null && (pl._points.Count > 2))
                {

                    for (int i = 0; i < pl._points.Count; i++)
                    {
                        IfcCartesianPoint cpt = new IfcCartesianPoint(_db, pl._points[i].x, pl._points[i].y, pl._points[i].z);
                        pts.Add(cpt);
                    }

                    IfcFace face1 = new IfcFace(new IfcFaceOuterBound(
                        new IfcPolyLoop(pts),
                        true));
                    faces.Add(face1);
                }
            }
        }
        /// <summary>
        /// Creates a plate in the building from the representation already in _rep and counts it.
        /// CreateFromRepresentation sets _rep for the current part before calling this.
        /// </summary>
        private void DoPlates()
        {
            IfcPlate plate = new IfcPlate(_building, null, _rep);
            plate.ObjectType = "PLATE";
            SetProperties(plate, "PLATE");
            _iCounter++;
        }
        private void AddOpening(IfcElement wall)
        {
        }
        /// <summary>
        /// Wraps ShapeArray in one product definition and creates one element for the current part.
        /// The element is chosen first by PnPClassName, then by RoleDescription, then by a few more
        /// class names, with a virtual element as the last resort. SetProperties receives a type
        /// label for each element, and _iCounter rises by one for each element. A part with no
        /// shapes creates nothing unless it is a weld.
        /// </summary>
        private void CreateFromRepresentation()
        {
            if (ShapeArray == null)
                return;
            // A weld is created even when the part produced no shapes.
            if (_currentPart.PnPClassName.ToUpper().Equals("ASTWELD", StringComparison.CurrentCultureIgnoreCase))
            {
                // With no shapes, the weld fastener is given no representation at all.
                IfcFastener fast = new IfcFastener(_building, null, ShapeArray.Count > 0 ? new IfcProductDefinitionShape(ShapeArray) : null);
                fast.PredefinedType = IfcFastenerTypeEnum.WELD;
                SetProperties(fast, "WELD");
                _iCounter++;
                return;
            }
            // _rep is replaced only when shapes exist. Returning otherwise keeps a _rep left from
            // a previous part from being given to this one.
            if (ShapeArray.Count > 0)
                _rep = new IfcProductDefinitionShape(ShapeArray);
            else
                return;
            if (_rep != null && (_currentPart !=null))
            {
                // Class-name checks come before role checks, so a plate or a slab is typed by its
                // class whatever its role text says.
                if (_currentPart.PnPClassName.ToUpper().Equals("ASTPLATE"))
                {
                    DoPlates();
                    return;
                }
                else if (_currentPart.PnPClassName.ToUpper().Equals("ASTSLAB"))
                {
                    // Every slab is typed as a floor.
                    IfcSlab slab = new IfcSlab(_building, null, _rep);
                    AddOpening(slab);
                    slab.PredefinedType = IfcSlabTypeEnum.FLOOR;
                    SetProperties(slab, "SLAB");
                    _iCounter++;
                    return;
                }
                else if (_currentPart.PnPClassName.Equals("ASTSPECIALPART", StringComparison.CurrentCultureIgnoreCase)
                    || (_currentPart.StructuralName.Equals("SpecialPart", StringComparison.CurrentCultureIgnoreCase)))
                {
                    IfcBuildingElementProxy spclpt = new IfcBuildingElementProxy(_building, null, _rep);
                    SetProperties(spclpt, "SpecialPart");
                    _iCounter++;
                    return;
                }
                else if (_currentPart.PnPClassName.Equals("ASTISOLATEDFOOTING", StringComparison.CurrentCultureIgnoreCase))
                {
                    IfcFooting isffttng = new IfcFooting(_building, null, _rep);
                    AddOpening(isffttng);
                    isffttng.PredefinedType = IfcFootingTypeEnum.PAD_FOOTING;
                    SetProperties(isffttng, "ISOLATEDFOOTING");
                    _iCounter++;
                    return;
                }
                else if (_currentPart.PnPClassName.Equals("ASTCONCRETEBEAM", StringComparison.CurrentCultureIgnoreCase))
                {
                    // Concrete beams get the T_BEAM type and bent beams the SPANDREL type, each
                    // with its own label.
                    IfcBeam bm = new IfcBeam(_building, null, _rep);
                    AddOpening(bm);
                    bm.PredefinedType = IfcBeamTypeEnum.T_BEAM;
                    SetProperties(bm, "CONCRETEBEAM");
                    _iCounter++;
                    return;
                }
                else if (_currentPart.PnPClassName.Equals("ASTBENTBEAM", StringComparison.CurrentCultureIgnoreCase))
                {
                    IfcBeam bm = new IfcBeam(_building, null, _rep);
                    AddOpening(bm);
                    bm.PredefinedType = IfcBeamTypeEnum.SPANDREL;
                    SetProperties(bm, "BENTBEAM");
                    _iCounter++;
                    return;
                }
                else if (_currentPart.PnPClassName.ToUpper().StartsWith("ASTBOLT"))
                {
                    IfcMechanicalFastener bolt = new IfcMechanicalFastener(_building, null, _rep);
                    bolt.PredefinedType = IfcMechanicalFastenerTypeEnum.BOLT;
                    SetProperties(bolt, "BOLT");
                    _iCounter++;
                    return;

                }
                else if(_currentPart.PnPClassName.ToUpper().Equals("ASTANCHOR"))
                {
                    // IFC2X3 gets the plain bolt type; other releases get the anchor bolt type and
                    // label.
                    if (_ReleaseVersion == ReleaseVersion.IFC2X3)
                    {
                        IfcMechanicalFastener anchr = new IfcMechanicalFastener(_building, null, _rep);
                        anchr.PredefinedType = IfcMechanicalFastenerTypeEnum.BOLT;
                        SetProperties(anchr, "BOLT");
                    }
                    else
                    {
                        IfcMechanicalFastener anchr = new IfcMechanicalFastener(_building, null, _rep);
                        anchr.PredefinedType = IfcMechanicalFastenerTypeEnum.ANCHORBOLT;
                        SetProperties(anchr, "ANCHORBOLT");
                    }
                    
                    _iCounter++;
                    return;
                }
                else
                {
                    // Role texts are upper-cased and compared exactly, so spacing and punctuation
                    // must match. The CLEAT and ENDPLATE bracket roles use a different dash
                    // character than the other bracket roles and match only with that exact
                    // character.
                    if (_currentPart.RoleDescription.ToUpper().Equals("BEAM"))
                    {
                        IfcBeam bm = new IfcBeam(_building, null, _rep);
                        AddOpening(bm);
                        bm.PredefinedType = IfcBeamTypeEnum.BEAM;
                        SetProperties(bm, "BEAM");
                    }
                    else if (_currentPart.RoleDescription.ToUpper().Equals("COLUMN"))
                    {
                        IfcColumn bm = new IfcColumn(_building, null, _rep);
                        AddOpening(bm);
                        bm.PredefinedType = IfcColumnTypeEnum.COLUMN;
                        SetProperties(bm, "COLUMN");
                    }
                    else if (_currentPart.RoleDescription.ToUpper().Equals("BRACE"))
                    {
                        IfcMember bm = new IfcMember(_building, null, _rep);
                        AddOpening(bm);
                        bm.PredefinedType = IfcMemberTypeEnum.BRACE;
                        SetProperties(bm, "BRACE");

                    }
                    else if ((_currentPart.RoleDescription.ToUpper().Equals("RAFTER")) ||
                        (_currentPart.RoleDescription.ToUpper().Equals("HIP RAFTER")) || (_currentPart.RoleDescription.ToUpper().Equals("CRANKED RAFTER")))
                    {
                        IfcMember bm = new IfcMember(_building, null, _rep);
                        AddOpening(bm);
                        bm.PredefinedType = IfcMemberTypeEnum.RAFTER;
                        SetProperties(bm, "RAFTER");

                    }
                    else if ((_currentPart.RoleDescription.ToUpper().Equals("VERTICAL BRACING")) || (_currentPart.RoleDescription.ToUpper().Equals("ROOF BRACING")))
                    {
                        IfcMember bm = new IfcMember(_building, null, _rep);
                        AddOpening(bm);
                        bm.PredefinedType = IfcMemberTypeEnum.BRACE;
                        SetProperties(bm, "BRACE");

                    }
                    else if (_currentPart.RoleDescription.ToUpper().Equals("TIE BEAM"))
                    {
                        IfcMember bm = new IfcMember(_building, null, _rep);
                        AddOpening(bm);
                        bm.PredefinedType = IfcMemberTypeEnum.MEMBER;
                        SetProperties(bm, "TIE_BEAM");

                    }
                    else if (_currentPart.RoleDescription.ToUpper().Contains("FOUNDATION"))
                    {
                        IfcFooting bm = new IfcFooting(_building, null, _rep);
                        bm.PredefinedType = IfcFootingTypeEnum.FOOTING_BEAM;
                        SetProperties(bm, "CONCRETEBEAM");

                    }
                    else if ((_currentPart.RoleDescription.ToUpper().Equals("FRAME")))
                    {
                        IfcMember bm = new IfcMember(_building, null, _rep);
                        bm.PredefinedType = IfcMemberTypeEnum.NOTDEFINED;
                        SetProperties(bm, "FRAME");
                    }
                    else if ((_currentPart.RoleDescription.ToUpper().Equals("STEP")))
                    {
                        IfcMember stepMem = new IfcMember(_building, null, _rep);
                        stepMem.PredefinedType = IfcMemberTypeEnum.NOTDEFINED;
                        SetProperties(stepMem, "STEP");
                    }
                    else if ((_currentPart.RoleDescription.ToUpper().Equals("STRINGER")))
                    {
                        IfcMember stepMem = new IfcMember(_building, null, _rep);
                        AddOpening(stepMem);
                        stepMem.PredefinedType = IfcMemberTypeEnum.STRINGER;
                        SetProperties(stepMem, "STRINGER");
                    }
                    else if ((_currentPart.RoleDescription.ToUpper().Equals("TOP LANDING")))
                    {
                        IfcMember lndgMem = new IfcMember(_building, null, _rep);
                        AddOpening(lndgMem);
                        lndgMem.PredefinedType = IfcMemberTypeEnum.PLATE;
                        SetProperties(lndgMem, "LANDING");
                    }
                    else if ((_currentPart.RoleDescription.ToUpper().Equals("BOTTOM LANDING")))
                    {
                        IfcMember lndgMem = new IfcMember(_building, null, _rep);
                        AddOpening(lndgMem);
                        lndgMem.PredefinedType = IfcMemberTypeEnum.PLATE;
                        SetProperties(lndgMem, "LANDING");
                    }
                    else if ((_currentPart.RoleDescription.ToUpper().Equals("RAILING HANDRAIL STAIR")))
                    {
                        IfcRailing stepMem = new IfcRailing(_building, null, _rep);
                        stepMem.PredefinedType = IfcRailingTypeEnum.HANDRAIL;
                        SetProperties(stepMem, "HANDRAIL");
                    }
                    else if ((_currentPart.RoleDescription.ToUpper().Equals("RAILING POST STAIR")))
                    {
                        IfcRailing stepMem = new IfcRailing(_building, null, _rep);
                        stepMem.PredefinedType = IfcRailingTypeEnum.HANDRAIL;
                        SetProperties(stepMem, "POST");
                    }
                    else if ((_currentPart.RoleDescription.ToUpper().Equals("RAILING KNEERAIL STAIR")))
                    {
                        IfcRailing stepMem = new IfcRailing(_building, null, _rep);
                        stepMem.PredefinedType = IfcRailingTypeEnum.HANDRAIL;
                        SetProperties(stepMem, "KNEERAIL");
                    }
                    else if ((_currentPart.RoleDescription.ToUpper().Equals("RAILING KICKPROFILE STAIR")))
                    {
                        IfcRailing stepMem = new IfcRailing(_building, null, _rep);
                        stepMem.PredefinedType = IfcRailingTypeEnum.HANDRAIL;
                        SetProperties(stepMem, "KICKPROFILE");
                    }
                    else if ((_currentPart.RoleDescription.ToUpper().Equals("CURVED BEAM")))
                    {
                        IfcBeam bm = new IfcBeam(_building, null, _rep);
                        AddOpening(bm);
                        bm.PredefinedType = IfcBeamTypeEnum.BEAM;
                        SetProperties(bm, "CURVED");
                    }
                    else if ((_currentPart.RoleDescription.ToUpper().Equals("TRUSS CHORD")))
                    {
                        IfcMember stepMem = new IfcMember(_building, null, _rep);
                        stepMem.PredefinedType = IfcMemberTypeEnum.CHORD;
                        SetProperties(stepMem, "CHORD");
                    }
                    else if ((_currentPart.RoleDescription.ToUpper().Equals("TRUSS BOTTOM CHORD")))
                    {
                        IfcMember stepMem = new IfcMember(_building, null, _rep);
                        stepMem.PredefinedType = IfcMemberTypeEnum.CHORD;
                        SetProperties(stepMem, "BOTTOM_CHORD");
                    }
                    else if ((_currentPart.RoleDescription.ToUpper().Equals("TRUSS TOP CHORD")))
                    {
                        IfcMember stepMem = new IfcMember(_building, null, _rep);
                        stepMem.PredefinedType = IfcMemberTypeEnum.CHORD;
                        SetProperties(stepMem, "TOP_CHORD");
                    }
                    else if ((_currentPart.RoleDescription.ToUpper().Equals("TRUSS DIAGONAL ELEMENT")))
                    {
                        // Diagonal and vertical truss elements both use the chord type, with the
                        // WEB label.
                        IfcMember stepMem = new IfcMember(_building, null, _rep);
                        stepMem.PredefinedType = IfcMemberTypeEnum.CHORD;
                        SetProperties(stepMem, "WEB");
                    }
                    else if ((_currentPart.RoleDescription.ToUpper().Equals("TRUSS VERTICAL ELEMENT")))
                    {
                        IfcMember stepMem = new IfcMember(_building, null, _rep);
                        stepMem.PredefinedType = IfcMemberTypeEnum.CHORD;
                        SetProperties(stepMem, "WEB");
                    }
                    else if ((_currentPart.RoleDescription.ToUpper().Equals("TURNBUCKLE BRACING")))
                    {
                        IfcMember stepMem = new IfcMember(_building, null, _rep);
                        stepMem.PredefinedType = IfcMemberTypeEnum.BRACE;
                        SetProperties(stepMem, "BRACE");
                    }
                    else if ((_currentPart.RoleDescription.ToUpper().Equals("GRATING")))
                    {
                        // Gratings become landing slabs, while the grate covers further down
                        // become floor slabs; both get the GRATING label.
                        IfcSlab stepMem = new IfcSlab(_building, null, _rep);
                        stepMem.PredefinedType = IfcSlabTypeEnum.LANDING;
                        SetProperties(stepMem, "GRATING");
                    }
                    else if ((_currentPart.RoleDescription.ToUpper().Equals("CLADDING PROFILE")))
                    {
                        // All three cladding roles become flooring coverings with the CLADDING
                        // label.
                        IfcCovering clad = new IfcCovering(_building, null, _rep);
                        clad.PredefinedType = IfcCoveringTypeEnum.FLOORING;
                        SetProperties(clad, "CLADDING");

                    }
                    else if ((_currentPart.RoleDescription.ToUpper().Equals("CLADDING SHEET")))
                    {
                        IfcCovering clad = new IfcCovering(_building, null, _rep);
                        clad.PredefinedType = IfcCoveringTypeEnum.FLOORING;
                        SetProperties(clad, "CLADDING");

                    }
                    else if ((_currentPart.RoleDescription.ToUpper().Equals("CLADDING FLASHING")))
                    {
                        IfcCovering clad = new IfcCovering(_building, null, _rep);
                        clad.PredefinedType = IfcCoveringTypeEnum.FLOORING;
                        SetProperties(clad, "CLADDING");

                    }
                    else if ((_currentPart.RoleDescription.ToUpper().Equals("ACIS OBJECTS")))
                    {
                        // The ACIS OBJECTS role passes an empty label to SetProperties.
                        IfcBuildingElementProxy proxy = new IfcBuildingElementProxy(_building, null, _rep);
                        proxy.PredefinedType = IfcBuildingElementProxyTypeEnum.ELEMENT;
                        SetProperties(proxy, "");
                    }
                    else if ((_currentPart.RoleDescription.ToUpper().Equals("EAVES BEAM BRACKET - STOOL")))
                    {
                        IfcMember bm = new IfcMember(_building, null, _rep);
                        bm.PredefinedType = IfcMemberTypeEnum.MEMBER;
                        SetProperties(bm, "BRACKET");

                    }
                    else if ((_currentPart.RoleDescription.ToUpper().Equals("EAVES BEAM BRACKET – CLEAT")))
                    {
                        IfcMember bm = new IfcMember(_building, null, _rep);
                        bm.PredefinedType = IfcMemberTypeEnum.MEMBER;
                        SetProperties(bm, "BRACKET");

                    }
                    else if ((_currentPart.RoleDescription.ToUpper().Equals("EAVES BEAM BRACKET – ENDPLATE")))
                    {
                        IfcMember bm = new IfcMember(_building, null, _rep);
                        bm.PredefinedType = IfcMemberTypeEnum.MEMBER;
                        SetProperties(bm, "BRACKET");

                    }
                    else if ((_currentPart.RoleDescription.ToUpper().Equals("EAVES BEAM BRACKET - END PLATE")))
                    {
                        IfcMember bm = new IfcMember(_building, null, _rep);
                        bm.PredefinedType = IfcMemberTypeEnum.MEMBER;
                        SetProperties(bm, "BRACKET");

                    }
                    else if ((_currentPart.RoleDescription.ToUpper().Equals("EAVES BEAM BRACKET - CLIP")))
                    {
                        IfcMember bm = new IfcMember(_building, null, _rep);
                        bm.PredefinedType = IfcMemberTypeEnum.MEMBER;
                        SetProperties(bm, "BRACKET");

                    }
                    else if ((_currentPart.RoleDescription.ToUpper().Equals("RAILING POST LANDING")))
                    {
                        IfcRailing railing = new IfcRailing(_building, null, _rep);
                        railing.PredefinedType = IfcRailingTypeEnum.HANDRAIL;
                        SetProperties(railing, "POST");

                    }
                    else if ((_currentPart.RoleDescription.ToUpper().Equals("RAILING KICKPROFILE LANDING")))
                    {
                        IfcRailing railing = new IfcRailing(_building, null, _rep);
                        AddOpening(railing);
                        railing.PredefinedType = IfcRailingTypeEnum.HANDRAIL;
                        SetProperties(railing, "KICKPROFILE");

                    }
                    else if ((_currentPart.RoleDescription.ToUpper().Equals("HAND RAIL")))
                    {
                        IfcRailing railing = new IfcRailing(_building, null, _rep);
                        AddOpening(railing);
                        railing.PredefinedType = IfcRailingTypeEnum.HANDRAIL;
                        SetProperties(railing, "HANDRAIL");

                    }
                    else if ((_currentPart.RoleDescription.ToUpper().Equals("RAILING HANDRAIL LANDING")))
                    {
                        IfcRailing railing = new IfcRailing(_building, null, _rep);
                        railing.PredefinedType = IfcRailingTypeEnum.HANDRAIL;
                        SetProperties(railing, "HANDRAIL");

                    }
                    else if ((_currentPart.RoleDescription.ToUpper().Equals("COLD ROLLED C SECTION")))
                    {
                        IfcMember bm = new IfcMember(_building, null, _rep);
                        bm.PredefinedType = IfcMemberTypeEnum.MEMBER;
                        SetProperties(bm, "COLD_ROLLED");

                    }
                    else if ((_currentPart.RoleDescription.ToUpper().Equals("COLD ROLLED EAVES BEAM")))
                    {
                        IfcMember bm = new IfcMember(_building, null, _rep);
                        AddOpening(bm);
                        bm.PredefinedType = IfcMemberTypeEnum.MEMBER;
                        SetProperties(bm, "EAVES_BEAM");

                    }
                    else if ((_currentPart.RoleDescription.ToUpper().Equals("COLD ROLLED FLOOR BEAM")))
                    {
                        IfcMember bm = new IfcMember(_building, null, _rep);
                        bm.PredefinedType = IfcMemberTypeEnum.MEMBER;
                        SetProperties(bm, "JOIST");

                    }
                    else if ((_currentPart.RoleDescription.ToUpper().Equals("COLD ROLLED SIDE RAIL")))
                    {
                        IfcMember bm = new IfcMember(_building, null, _rep);
                        AddOpening(bm);
                        bm.PredefinedType = IfcMemberTypeEnum.MEMBER;
                        SetProperties(bm, "SIDE_RAIL");

                    }
                    else if ((_currentPart.RoleDescription.ToUpper().Equals("RAILING KNEERAIL LANDING")))
                    {
                        IfcRailing railing = new IfcRailing(_building, null, _rep);
                        railing.PredefinedType = IfcRailingTypeEnum.HANDRAIL;
                        SetProperties(railing, "KNEERAIL");

                    }
                    else if ((_currentPart.RoleDescription.ToUpper().Equals("GRATE COVER - TOP")))
                    {
                        IfcSlab bm = new IfcSlab(_building, null, _rep);
                        bm.PredefinedType = IfcSlabTypeEnum.FLOOR;
                        SetProperties(bm, "GRATING");

                    }
                    else if ((_currentPart.RoleDescription.ToUpper().Equals("GRATE COVER - BOTTOM")))
                    {
                        IfcSlab bm = new IfcSlab(_building, null, _rep);
                        bm.PredefinedType = IfcSlabTypeEnum.FLOOR;
                        SetProperties(bm, "GRATING");

                    }
                    else if ((_currentPart.RoleDescription.ToUpper().Equals("HAUNCH BEAM")))
                    {
                        IfcBeam bm = new IfcBeam(_building, null, _rep);
                        bm.PredefinedType = IfcBeamTypeEnum.BEAM;
                        SetProperties(bm, "NOT_DEFINED");

                    }
                    else if ((_currentPart.RoleDescription.ToUpper().Equals("PURLIN")))
                    {
                        IfcBeam bm = new IfcBeam(_building, null, _rep);
                        bm.PredefinedType = IfcBeamTypeEnum.BEAM;
                        SetProperties(bm, "PURLIN");

                    }
                    else if ((_currentPart.RoleDescription.ToUpper().Equals("SOLID OBJECTS")))
                    {
                        IfcBuildingElementProxy bldg = new IfcBuildingElementProxy(_building, null, _rep);
                        SetProperties(bldg, "ACIS");
            } else if (_currentPart.RoleDescription.ToUpper().Equals("NUT"))
                    {
                        IfcBuildingElementProxy bldg = new IfcBuildingElementProxy(_building, null, _rep);
                        SetProperties(bldg, "NUT");
                    }
                    else if (_currentPart.RoleDescription.ToUpper().Equals("PAD"))
                    {
                        IfcBuildingElementProxy bldg = new IfcBuildingElementProxy(_building, null, _rep);
                        SetProperties(bldg, "PAD");
                    }
                    else if (_currentPart.RoleDescription.ToUpper().Equals("GROUP"))
                    {
                        IfcBuildingElementProxy bldg = new IfcBuildingElementProxy(_building, null, _rep);
                        SetProperties(bldg, "BLOCK");
                    }
                    else if (_currentPart.RoleDescription.ToUpper().Equals("FLAT"))
                    {
                        IfcBeam bldg = new IfcBeam(_building, null, _rep);
                        bldg.PredefinedType = IfcBeamTypeEnum.NOTDEFINED;
                        SetProperties(bldg, "NOT_DEFINED");
                    } else if (_currentPart.PnPClassName.Equals("ASTBEAM"))
                    {
                        IfcBeam bm = new IfcBeam(_building, null, _rep);
                        AddOpening(bm);
                        bm.PredefinedType = IfcBeamTypeEnum.BEAM;
                        SetProperties(bm, "BEAM");
                    } else if (_currentPart.PnPClassName.Equals("ASTWALL"))
                    {
                        IfcWall bldg = new IfcWall(_building, null, _rep);
                        AddOpening(bldg);
                        bldg.PredefinedType = IfcWallTypeEnum.POLYGONAL;
                        SetProperties(bldg, "WALL");
                    } 
                    else if (_currentPart.PnPClassName.Equals("ASTBLOCKREFERENCEEX"))
                    {
                        IfcBuildingElementProxy bldg = new IfcBuildingElementProxy(_building, null, _rep);
                        SetProperties(bldg, "BLOCK REFERENCE ");
                    }
                    else if (_currentPart.PnPClassName.Equals("TEXT"))
                    {
                        IfcBuildingElementProxy bldg = new IfcBuildingElementProxy(_building, null, _rep);
                        SetProperties(bldg, "BLOCK REFERENCE ");
                    }
                    else
                    {
                        // Anything still unmatched becomes a virtual element labelled
                        // NotSupported, so every part that has shapes still gets an element.
                        IfcVirtualElement bldg = new IfcVirtualElement(_building, null, _rep);
                        SetProperties(bldg, "NotSupported");
                    }
                    // Counted once, whichever role branch ran.
                    _iCounter++;
                }
            }
        }
        /// <summary>
        /// Appends one database point per entry of AllPoints[index] to cartpts, and its 0-based
        /// position to AllPointsIndexes; three points give the indexes 0, 1 and 2. An index past
        /// the end of AllPoints adds nothing. Callers reset both lists first, because this method
        /// only appends.
        /// </summary>
        private void CreateAllPoints(int index)
        {
            if (AllPoints.Count > index)
            {
                List<PointXYZ> lstms = AllPoints[index];
                int counter = 0;
                foreach (PointXYZ ms in lstms)
                {
                    IfcCartesianPoint point = new IfcCartesianPoint(_db, ms.x,ms.y, ms.z);
                    cartpts.Add(point);
                    AllPointsIndexes.Add(counter);
                    counter++;
                }
            }
        }
        /// <summary>
        /// Processes one clone. It returns at once when the clone or its part is null; otherwise it
        /// loads the shared per-part state, builds shapes with DoOneEntity and then the element
        /// with CreateFromRepresentation. _iNumAdded counts the clones that reached shape building,
        /// even when no element results.
        /// </summary>
        internal void GenerateIFCModel(BrepSimpleClone brepSimpleClone)
        {
            try
            {
                // An early return leaves the shared state from the previous part in place and does
                // not count in _iNumAdded.
                if (brepSimpleClone == null) return;
                if (brepSimpleClone._plnt == null) return;
                _brepSimpleClone = brepSimpleClone;
                // entNames, _currentPart and AllPoints are copied into shared fields that the
                // helper methods read during this call.
                entNames = _brepSimpleClone.entNames;

                // A fresh list for each part, so the shapes of the previous part are not reused.
                ShapeArray = new List<IfcShapeRepresentation>();
                _currentPart = _brepSimpleClone._plnt;
                AllPoints = _brepSimpleClone._AllPoints;
                DoOneEntity(_brepSimpleClone);
                _iNumAdded++;
                // Exceptions from element creation are swallowed here; the part then has shapes
                // but no element.
                try
                {
                    CreateFromRepresentation();
                }
                catch
                {

                }


            }
            catch
            {
            }
        }
        /// <summary>
        /// Writes the database to the path given at construction and returns whether that worked.
        /// csMessage is cleared first and then holds a failure text or the exception message, so
        /// callers read it after a false result.
        /// </summary>
        internal bool CreateTheIFCFile()
        {
            try
            {
                csMessage = "";
                if (_db == null)
                {
                    return false;
                }
                // WriteFile reports failure by returning false, and the fixed message is set; an
                // exception puts its own message in csMessage instead.
                if (_db.WriteFile(sFile))
                {
                    return true;
                }
                else
                    csMessage = "Could not save file. Permission id denied at distention folder.";
                return false;
            } catch (Exception ex)
            {
                csMessage=ex.Message;
                return false;
            }
        }
    }
}
