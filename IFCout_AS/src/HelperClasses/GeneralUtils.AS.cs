using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.AutoCAD.DatabaseServices;
using EllaVioDBX.ExplodedSolids;
using IFCout_AS.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace IFCout_AS.HelperClasses
{
    public static partial class GeneralUtils
    {
        /// <summary>
        /// Reads the Advance Steel object behind id into plnt and returns true, or returns false
        /// when id is no Advance Steel object or it cannot be read. plnt gets the DXF class name
        /// with its AST prefix (ASTBEAM, ASTPLATE, ASTGRID ...), the properties the Settings tree
        /// keeps, the model role, and then either a grid's axes (also into myGrid) or a part's
        /// hole and fillet features and bodies. A part with holes is exploded through mgExplode
        /// instead when holes are tessellated: its brep goes straight into _AllBreps and
        /// HolesWasTesselated is set.
        /// </summary>
        public static bool GetASData(ObjectId id, ref Plant3DPartData plnt, Transaction acTrans, ref IFCoutGrid myGrid, MgExplodedSolids mgExplode, ref List<BrepSimpleClone> _AllBreps)
        {
            try
            {
                Autodesk.AdvanceSteel.CADAccess.FilerObject asObj = Autodesk.AdvanceSteel.CADAccess.DatabaseManager.Open(Autodesk.AdvanceSteel.CADAccess.DatabaseManager.GetFilerObjectId(new Autodesk.AdvanceSteel.CADLink.Database.ObjectId(id.OldIdPtr), false));
                if (asObj == null || new ADSEntity(id).SetEntityProps(acTrans, ref plnt) == false)
                    return false;
                KeepCheckedProps(plnt);
                // SetEntityProps strips "AST"; the writer tells the classes apart by the full name.
                plnt.PnPClassName = id.ObjectClass.DxfName;
                plnt.RoleDescription = Convert.ToString(asObj.GetProperty("Model Role"));
                if (asObj is Autodesk.AdvanceSteel.Modelling.Grid grid)
                {
                    myGrid.Origin = grid.Origin;
                    myGrid.uAxes.AddRange(grid.UAxes);
                    myGrid.vAxes.AddRange(grid.VAxes);
                    myGrid.TagsU.AddRange(grid.TagsU);
                    myGrid.TagsV.AddRange(grid.TagsV);
                    plnt.Features.AddRange(grid.UAxes.Zip(grid.TagsU, GridLine).Concat(grid.VAxes.Zip(grid.TagsV, GridLine)));
                    return true;
                }
                AtomicElement part = asObj as AtomicElement;
                if (part == null)
                    return true;
                // A part the module gives nothing for goes on with its features and bodies.
                int iBreps = _AllBreps.Count;
                if (EllaVioGV._IncludeBoltHole && EllaVioGV.TesselateHoles && part.NumberOfHoles > 0)
                    Tesselate(mgExplode, acTrans, ref plnt, id, ref _AllBreps, false);
                if (_AllBreps.Count > iBreps)
                {
                    EllaVioGV.HolesWasTesselated = true;
                    return true;
                }
                SetHoles(part, ref plnt);
                // No body leaves modelbodies null, so the part (a weld, say) is still written.
                if (part.Bodies.Count > 0)
                    plnt.modelbodies = part.Bodies.Select(b => new ModelBody { vertices = b.Vertices.Select(MultBy).ToArray(), faces = b.Faces }).ToList();
                return true;
            }
            catch
            {
                return false;
            }
        }

        private static Feature GridLine(Autodesk.AdvanceSteel.Geometry.Curve3d axis, string tag)
        {
            return new Feature { Tag1 = tag, StartPt = MultBy(axis.StartPoint), EndPt = MultBy(axis.EndPoint) };
        }

        /// <summary>
        /// Scales an Advance Steel point through MultBy, as the parsers scale plain entities.
        /// </summary>
        private static Autodesk.AdvanceSteel.Geometry.Point3d MultBy(Autodesk.AdvanceSteel.Geometry.Point3d p)
        {
            return new Autodesk.AdvanceSteel.Geometry.Point3d(MultBy(p.x), MultBy(p.y), MultBy(p.z));
        }

        /// <summary>
        /// Drops the properties unchecked in the Settings tree (IsChecked; user attributes sit
        /// under USER ATTRIBUTES, the rest under the part's class). In Tabbed mode SetCheckedProp
        /// adds each property a custom tab lists once more under its display name, the name the
        /// tabs use. The three lists stay parallel.
        /// </summary>
        private static void KeepCheckedProps(Plant3DPartData plnt)
        {
            List<string> keys = new List<string>(), values = new List<string>(), shown = new List<string>();
            for (int i = 0; i < plnt.PropNames.Count && i < plnt.PropValues.Count && i < plnt.propDisplayKeys.Count; i++)
            {
                string shownKey = plnt.propDisplayKeys[i];
                string parent = shownKey.StartsWith("User Attribute") ? "USER ATTRIBUTES" : plnt.PnPClassName;
                if (IsChecked(new TreeItemEx(shownKey, new TreeItemEx(parent, null))))
                {
                    keys.Add(plnt.PropNames[i]);
                    values.Add(plnt.PropValues[i]);
                }
                SetCheckedProp(ref keys, ref values, parent, shownKey, plnt.PropValues[i]);
                while (shown.Count < keys.Count)
                    shown.Add(shownKey);
            }
            plnt.PropNames = keys;
            plnt.PropValues = values;
            plnt.propDisplayKeys = shown;
        }

        /// <summary>
        /// The pair of RestoreLayerState: saves the lock state of the layers as "CurrentLayerState"
        /// (replacing a state of that name) and exports it to CurrentLayerState.las in the local
        /// application data folder, the file RestoreLayerState imports. Errors are ignored.
        /// </summary>
        public static void SaveLayerStates()
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            LayerStateManager layerMgr = doc.Database.LayerStateManager;
            string _stateSetName = "CurrentLayerState";
            try
            {
                string localFile = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\CurrentLayerState.las";
                if (layerMgr.HasLayerState(_stateSetName))
                    layerMgr.DeleteLayerState(_stateSetName);
                layerMgr.SaveLayerState(_stateSetName, LayerStateMasks.Locked, ObjectId.Null);
                File.Delete(localFile);
                layerMgr.ExportLayerState(_stateSetName, localFile);
            }
            catch (Exception)
            { }
        }
    }
}
