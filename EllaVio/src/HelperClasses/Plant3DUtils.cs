/*
 * Collects AutoCAD Plant 3D data from the active drawing and its project. It lists drawing files,
 * finds which entity kinds and plant properties the model holds, and builds EntityData records
 * with readable names. Plant properties are read through a DataLinksManager cached in _dlm.
 * SetPlantLink fills that cache lazily, and every method that reads properties needs it set first.
 * Scans read entities inside transactions on the active database and drive the status bar progress
 * meter. ShowSteelElements alone commits a change to the drawing.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.PnPProject;
using Autodesk.ProcessPower.ProjectManager;
using EllaVio.Models;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;


namespace EllaVio.HelperClasses
{

	public class Plant3DUtils
	{
		// DataLinks
		private DataLinksManager _dlm = null;
		ReleaseVersion _ReleaseVersion = ReleaseVersion.IFC4;
		public int iTotalPlanes = 0;
		public int iNumDonePlanes = 0;
		public string sMessage = "";
		public Plant3DUtils(ReleaseVersion ReleaseVersion, List<Topic> propertyList) 
		{
			_ReleaseVersion = ReleaseVersion;
		}
        public Plant3DUtils()
		{
        }

        /// <summary>
        /// Appends to two parallel lists without clearing them, so a name and its path share an
        /// index. In Plant mode it lists each drawing of the current project part. Otherwise it
        /// lists every .dwg file under the active document's folder, subfolders included.
        /// Exceptions are swallowed, so the lists may end up partly filled or unchanged.
        /// </summary>
        public void SetProjectFile(ref List<string> ProjectFiles, ref List<string> ProjectFilesPath)
        {
            if (EllaVioGV.GetAcadVersionType() == AcadVersionType.PLANT)
            {
                Project project = PnPProjectUtils.GetProjectPartForCurrentDocument();
               
                if (project != null)
                {
                    try
                    {
                        string strProjectFolder = project.OwnerPlantProject.ProjectFolderPath;
                        foreach (PnPProjectFile item in project.ProjectFiles)
                        {
                            // Only drawing entries are listed; other project file kinds are
                            // skipped.
                            if (item is PnPProjectDrawing
                                 && item != null)
                            {
                                ProjectFiles.Add(item.Name);
                                // ResolveFileName sets the flag by reference; when it comes back
                                // true the resolved name is stored, otherwise the item's absolute
                                // file name.
                                bool blnOffine = false;
                                string fileName = item.ResolveFileName(ref blnOffine);
                                if (blnOffine)
                                {
                                    ProjectFilesPath.Add(fileName);
                                }
                                else
                                {
                                    ProjectFilesPath.Add(item.AbsoluteFileName);
                                }
                            }
                        }

                    }
                    catch
                    {

                    }  
                }
            }
            else
            {
                try
                {
                    // GetFileSystemEntries collects the whole match set before the loop runs, so
                    // if the listing throws, this branch adds nothing.
                    string[] dwgfiles = System.IO.Directory.GetFileSystemEntries(System.IO.Path.GetDirectoryName(Application.DocumentManager.MdiActiveDocument.Name), "*.dwg", System.IO.SearchOption.AllDirectories);
                    foreach (string str in dwgfiles)
                    {
                        ProjectFiles.Add(System.IO.Path.GetFileName(str));
                        ProjectFilesPath.Add(str);
                    }
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Returns true when a data links manager is cached. It fetches one only while _dlm is
        /// null, so after the first success it keeps the same manager until SetAllEntities clears
        /// it. A missing project part or any exception yields false.
        /// </summary>
        public bool SetPlantLink()
		{
			try
			{
				Project project = null;
                if (_dlm == null)
                {
                    project = PnPProjectUtils.GetProjectPartForCurrentDocument();
                    if (project != null)
                    {
                        _dlm = project.DataLinksManager;
                    }
                }
                return _dlm != null;
			}
			catch
			{
			}
			return false;
		}
		/// <summary>
		/// Builds the list of property names to request, with PnPClassName always first and then
		/// each checked topic. A checked PnPClassName topic is skipped so that name is not
		/// requested twice. For example, topics Size (checked), Tag (unchecked) and PnPClassName
		/// (checked) add PnPClassName and then Size.
		/// </summary>
		public void SetPlantProperties(ref System.Collections.Specialized.StringCollection propNames, List<Topic> propertyList)
		{
			propNames.Add("PnPClassName");
			foreach (Topic classname in propertyList)
			{
				if (classname.IsChecked && !classname.Name.Equals("PnPClassName"))
					propNames.Add(classname.Name);
			}
		}

		/// <summary>
		/// Reads the named properties of a linked entity and passes names and values together to
		/// plnt. It relies on _dlm having been set by SetPlantLink. An empty name list, an unlinked
		/// entity or any exception leaves plnt unchanged.
		/// </summary>
		public void AddPlantProperties(ref Plant3DPartData plnt, ObjectId id, System.Collections.Specialized.StringCollection PropNames)
		{
			try
			{
				if (PropNames.Count > 0)
				{
					if (_dlm.HasLinks(id))
					{
						System.Collections.Specialized.StringCollection plist = _dlm.GetProperties(id, PropNames, true);
						plnt.SetProperties(PropNames, plist);
					}
				}
			}
			catch 
			{
			}
		}

		/// <summary>
		/// Scans model space and appends one id and one display name per accepted entity to two
		/// parallel lists. It adds one checked Topic per distinct name to PlantFilterList. Plant
		/// objects are named by their PnPClassName property and generic geometry by its DXF name.
		/// It returns without change when no data links manager can be obtained.
		/// </summary>
		public void GetPlantEntities(ref List<Topic> PlantFilterList, ref ObjectIdCollection plantObjIds, ref List<string> entnames)
		{
			if (!SetPlantLink())
				return;
			HashSet<string> hs = new HashSet<string>();
			HashSet<string> hs1 = new HashSet<string>();
			Database db = Application.DocumentManager.MdiActiveDocument.Database;

			using (Transaction tr = db.TransactionManager.StartTransaction())
			{
				BlockTable blockTable = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
				// Process objects in the model space.

				ObjectId modelSpaceId = SymbolUtilityServices.GetBlockModelSpaceId(db);
				BlockTableRecord record = tr.GetObject(modelSpaceId, OpenMode.ForRead) as BlockTableRecord;

				// The ids are walked twice: this first pass only counts them so the progress meter
				// knows its total.
				System.Collections.Generic.IEnumerable<ObjectId> ids = record.Cast<ObjectId>();
				int iTotalCount = 0, count = 0;
				foreach (ObjectId id in ids)
					iTotalCount++;
				GeneralUtils.acedSetStatusBarProgressMeter(EllaVioGV.Translate("Getting ") + iTotalCount.ToString() + EllaVioGV.Translate(" Entities"), 0, iTotalCount);
				foreach (ObjectId id in ids)
				{
					Entity entity = tr.GetObject(id, OpenMode.ForRead, false, true) as Entity;
					GeneralUtils.acedSetStatusBarProgressMeterPos(count);
					// Erased entities are skipped, but count still advances below, so the meter
					// position keeps pace with the total.
					if (!id.IsErased && !id.IsEffectivelyErased)
					{
						// Plant object classes need a data link; an entity is kept only when
						// exactly one value comes back for PnPClassName, and otherwise it is
						// dropped without notice.
						if (id.ObjectClass.Name.Equals("AcPpDb3dEquipment")
							|| id.ObjectClass.Name.Equals("AcPpDb3dSupport")
							|| id.ObjectClass.Name.Equals("AcPpDb3dPipeInlineAsset")
							|| id.ObjectClass.Name.Equals("AcPpDb3dPipe")
							|| id.ObjectClass.Name.Equals("AcPpDb3dConnector")
							|| id.ObjectClass.Name.Equals("AcPpDb3dStructureMember")
							|| id.ObjectClass.Name.Equals("AcPpDb3dStructureGrating")
							|| id.ObjectClass.Name.Equals("AcPpDb3dStructureStair")
							|| id.ObjectClass.Name.Equals("AcPpDb3dStructureRailing")
							|| id.ObjectClass.Name.Equals("AcPpDb3dStructurePlate")
							|| id.ObjectClass.Name.Equals("AcPpDb3dStructureLadder")
							|| id.ObjectClass.Name.Equals("AcPpDb3dConnector")
							|| id.ObjectClass.Name.Equals("AcDbSurface")
							|| id.ObjectClass.Name.Equals("AcPpDb3dStructureAnchorage"))
						{

							try
							{
								if (_dlm.HasLinks(id))
								{
									System.Collections.Specialized.StringCollection PropNames = new System.Collections.Specialized.StringCollection();
									PropNames.Add("PnPClassName");
									System.Collections.Specialized.StringCollection plist = _dlm.GetProperties(id, PropNames, true);
									if (plist.Count == 1)
									{
										plantObjIds.Add(id);
										entnames.Add(plist[0]);
										// The set admits each class name once, so the filter list
										// gets one Topic per name, whose ID is the first entity
										// seen with that name.
										if (hs.Add(plist[0]))
										{
											Topic t = new Topic
											{
												IsChecked = true,
												Name = plist[0],
												Value = "",
												ID = id
											};
											PlantFilterList.Add(t);
										}
									}
								}
							}
							catch (Exception)
							{
							}
						}
						else if (id.ObjectClass.Name.Equals("AcDb3dSolid")
							|| id.ObjectClass.Name.Equals("AcDbRegion")
							|| id.ObjectClass.Name.Equals("AcDbLine")
							|| id.ObjectClass.Name.Equals("AcDbCircle")
							|| id.ObjectClass.Name.Equals("AcDbArc")
							|| id.ObjectClass.Name.Equals("AcDbEllipse")
							|| id.ObjectClass.Name.Equals("AcDbBlockReference")
							|| id.ObjectClass.Name.Equals("AcDb3dPolyline")
							|| id.ObjectClass.Name.Equals("AcDbPolyline"))
						{
							// Generic geometry needs no data link and is keyed by its DXF name,
							// for example LINE or 3DSOLID.
							plantObjIds.Add(id);
							string ename = id.ObjectClass.DxfName;
							entnames.Add(ename);
							if (hs.Add(ename))
							{
								Topic t = new Topic
								{
									IsChecked = true,
									Name = ename,
									Value = "",
									ID = id
								};
								PlantFilterList.Add(t);
							}
						}

					}
					count++;
				}
				GeneralUtils.acedRestoreStatusBar();
			}
		}
		/// <summary>
		/// Selects everything in the editor and keeps only structure members. Their ids, start
		/// points and end points go into three lists that stay aligned by index. If the selection
		/// does not return OK, it returns an empty list and leaves the point lists untouched. The
		/// transaction is never committed, which is harmless because it only reads.
		/// </summary>
		public List<ObjectId> GetAllSteelMembers(ref List<Autodesk.AutoCAD.Geometry.Point3d> startPts, ref List<Autodesk.AutoCAD.Geometry.Point3d> endPts)
		{
			List<ObjectId> allids = new List<ObjectId>();
			Document doc = Application.DocumentManager.MdiActiveDocument;
			using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
			{
				PromptSelectionResult res = doc.Editor.SelectAll();
				if (res.Status == PromptStatus.OK)
				{
					foreach (var selectedObject in res.Value)
					{
						if (selectedObject == null)
							continue;
						if (selectedObject.ObjectId.IsErased)
							continue;
						if (selectedObject.ObjectId.IsEffectivelyErased)
							continue;

						Entity entity = tr.GetObject(selectedObject.ObjectId, OpenMode.ForRead, false, true) as Entity;
						if (entity != null)
						{
							if (entity.ObjectId.ObjectClass.Name.Equals("AcPpDb3dStructureMember"))
							{
								// Endpoints come from the member viewed as a Curve.
								Curve cu = entity as Curve;
								startPts.Add(cu.StartPoint);
								endPts.Add(cu.EndPoint);
								allids.Add(entity.ObjectId);
							}
						}
					}
				}
   
			}
			return allids;
		}

		/// <summary>
		/// Sets the Visible flag of every structure member found by GetAllSteelMembers to bVal.
		/// </summary>
		public void ShowSteelElements(bool bVal)
		{
			List<Point3d> spts = new List<Point3d>();
			List<Point3d> epts = new List<Point3d>();
			List<ObjectId> ids = GetAllSteelMembers(ref spts, ref epts);
			Document activeDoc = Application.DocumentManager.MdiActiveDocument;
			Database db = activeDoc.Database;
			using (Transaction tr = db.TransactionManager.StartTransaction())
			{
				foreach (ObjectId id in ids)
				{
					// Entities are opened for write, including erased ones, which the checks below
					// then skip.
					Entity ent = tr.GetObject(id, OpenMode.ForWrite, false, true) as Entity;
					if (ent == null)
						continue;
					if (id.IsErased)
						continue;
					if (id.IsEffectivelyErased)
						continue;
					ent.Visible = bVal;
				}
				// Without this commit the transaction would roll back on dispose and the
				// visibility change would be lost.
				tr.Commit();
			}
		}

		/// <summary>
		/// Builds one EntityData per usable id and appends it to _AllEntities. Plant and structure
		/// objects are described from five plant properties. Other entities are described by their
		/// DXF name. It returns false when no data links manager is available or the outer block
		/// throws; failures on single entities are swallowed and still end in true.
		/// </summary>
		internal bool SetAllEntities(ObjectIdCollection allids, ref List<EntityData> _AllEntities)
		{
			if (!SetPlantLink())
				return false;
			System.Collections.Specialized.StringCollection PropNames = new System.Collections.Specialized.StringCollection();
			
			// The order here fixes the indexes used below: 0 ShortDescription, 1 PartSizeLongDesc,
			// 2 LineNumberTag, 3 PnPClassName, 4 Size.
			PropNames.Add("ShortDescription");
			PropNames.Add("PartSizeLongDesc");
			PropNames.Add("LineNumberTag");
			PropNames.Add("PnPClassName");
			PropNames.Add("Size");
			
			try
			{
				GeneralUtils.acedSetStatusBarProgressMeter(EllaVioGV.Translate("Getting ") + allids.Count.ToString() + EllaVioGV.Translate(" Entities"), 0, allids.Count);
				int count = 0;
                using (Transaction tr = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
				{
					foreach (ObjectId gobjId in allids)
					{
						try
						{
							if (gobjId.IsErased || gobjId.IsEffectivelyErased)
								continue;
							// Only ids that are not erased move the meter.
							GeneralUtils.acedSetStatusBarProgressMeterPos(count);
							count++;
							Entity gent = tr.GetObject(gobjId, OpenMode.ForRead, false, true) as Entity;
							EntityData item = new EntityData();
							if (gent != null)
							{
								{
									// Piping objects are matched by their .NET type and structure
									// objects by class name. A match without data links is neither
									// described nor added, and it does not fall through to the DXF
									// branch.
									if (gent is Pipe || gent is InlineAsset || gent is Equipment || gent is Support
										|| gobjId.ObjectClass.Name == "AcPpDb3dStructureMember"
										|| gobjId.ObjectClass.Name == "AcPpDb3dStructureAnchorage"
										|| gobjId.ObjectClass.Name == "AcPpDb3dStructureStair"
										|| gobjId.ObjectClass.Name == "AcPpDb3dStructureRailing"
										|| gobjId.ObjectClass.Name == "AcPpDb3dStructurePlate"
										|| gobjId.ObjectClass.Name == "AcPpDb3dConnector"
										|| gobjId.ObjectClass.Name == "AcPpDb3dStructureLadder")
									{
										System.Collections.Specialized.StringCollection cls = new System.Collections.Specialized.StringCollection();
										cls.Add("PnPClassName");
										if (_dlm.HasLinks(gobjId))
										{
                                            System.Collections.Specialized.StringCollection plistcls = _dlm.GetProperties(gobjId, cls, true);
											// Connectors and welds are left out by a
											// case-insensitive substring test on the class name,
											// so a class named Buttweld becomes BUTTWELD and is
											// skipped.
											if (plistcls[0].ToUpper().Contains("P3DCONNECTOR") || plistcls[0].ToUpper().Contains("BUTTWELD") || plistcls[0].ToUpper().Contains("TAPWELD") || plistcls[0].ToUpper().Contains("SOCKETWELD"))
												continue;
											System.Collections.Specialized.StringCollection plist = _dlm.GetProperties(gobjId, PropNames, true);
											// A blank short description falls back to the class
											// name.
											string val = plist[0];
											if (val.Trim().Length == 0)
												val = plist[3];
											// The name reads Size, description and then the long
											// description in brackets. For example, Size 2,
											// ShortDescription blank, class Valve and long
											// description Gate valve give "2 Valve [Gate valve]".
											item.Name = plist[4] + " " + val + " [" + plist[1] + "]";
											item.LongDescription = plist[1];
											item.EID = gobjId;
											item.Category = plist[3];
											item.LineNumber = plist[2];
											// Railings, members and anchorages replace that
											// default name with their own forms.
											if (gobjId.ObjectClass.Name == "AcPpDb3dStructureRailing")
											{
												item.Name = "Structure Railing " +  val + " [" + plist[1] + "]";
											}
                                            else if (gobjId.ObjectClass.Name == "AcPpDb3dStructureMember")
                                            {
                                                item.Name = plist[4];
                                            }
                                            else if (gobjId.ObjectClass.Name == "AcPpDb3dStructureAnchorage")
											{
												item.Name = "Footing " +  plist[4];
											}
											_AllEntities.Add(item);
										}
									}
									else
									{
										// The DXF name serves as category, name and long
										// description alike.
										item.Category = gobjId.ObjectClass.DxfName;
										item.Name = gobjId.ObjectClass.DxfName;
										item.LongDescription = gobjId.ObjectClass.DxfName;
										item.EID = gobjId;
										_AllEntities.Add(item);
									}
								}
							}
						}
						catch(Exception ex)
						{
							// A disposed-object error clears the cached manager so that the next
							// SetAllEntities or SetAllPlantProperties call, through SetPlantLink,
							// fetches a fresh one.
							if (ex.Message.Contains("Cannot access a disposed object"))
							{
								_dlm = null;
							}

                        }
					}
				}
				GeneralUtils.acedRestoreStatusBar();
				return true;
			}
			catch
			{
				GeneralUtils.acedRestoreStatusBar();
				return false;
			}
		}


		/// <summary>
		/// Runs only in Plant mode with a data links manager available. For the first selected
		/// entity of each listed plant class, it adds every property name that entity carries to
		/// PropertyList as a checked Topic. Names already added from another class are not
		/// repeated.
		/// </summary>
		public void SetAllPlantProperties(ref List<Topic> PropertyList)
		{
			if ( EllaVioGV.GetAcadVersionType() != AcadVersionType.PLANT)
				return;
			if (!SetPlantLink())
				return;
			bool blockSelected = false;

			Document acDoc = Application.DocumentManager.MdiActiveDocument;
			using (Transaction tr = acDoc.Database.TransactionManager.StartTransaction())
			{
				PromptSelectionResult res = acDoc.Editor.SelectAll();
				if (res.Status == PromptStatus.OK)
				{
					HashSet<string> hs = new HashSet<string>();
					HashSet<string> hs1 = new HashSet<string>();
					foreach (var selectedObject in res.Value)
					{
						try
						{
							if (selectedObject != null)
							{
								if (selectedObject.ObjectId.IsErased)
									continue;
								if (selectedObject.ObjectId.IsEffectivelyErased)
									continue;
								ObjectId gobjId = selectedObject.ObjectId;
								Entity gent = tr.GetObject(gobjId, OpenMode.ForRead, false, true) as Entity;
								if (gobjId.ObjectClass.Name.Equals("AcPpDb3dEquipment")
									|| gobjId.ObjectClass.Name.Equals("AcPpDb3dSupport")
									|| gobjId.ObjectClass.Name.Equals("AcPpDb3dPipeInlineAsset")
									|| gobjId.ObjectClass.Name.Equals("AcPpDb3dPipe")
									|| gobjId.ObjectClass.Name.Equals("AcPpDb3dStructureMember")
									|| gobjId.ObjectClass.Name.Equals("AcPpDb3dStructureGrating")
									|| gobjId.ObjectClass.Name.Equals("AcPpDb3dStructureStair")
									|| gobjId.ObjectClass.Name.Equals("AcPpDb3dStructureRailing")
									|| gobjId.ObjectClass.Name.Equals("AcPpDb3dStructurePlate")
									|| gobjId.ObjectClass.Name.Equals("AcPpDb3dStructureLadder")
									|| gobjId.ObjectClass.Name.Equals("AcPpDb3dStructureAnchorage"))

								{
									// Each class is examined once, through its first selected
									// entity. If that entity has no links, the class adds nothing,
									// even when later entities of the class are linked.
									if (hs.Add(gobjId.ObjectClass.Name))
									{
										if (_dlm.HasLinks(gobjId))
										{
											Dictionary<string, string> plist = _dlm.GetAllProperties(gobjId, true);
											foreach (var item in plist)
											{
												// Property names are deduplicated across all
												// classes, and each Topic's ID is the entity that
												// first exposed that name.
												if (hs1.Add(item.Key))
												{
													Topic t = new Topic
													{
														IsChecked = true,
														Name = item.Key,
														Value = "",
														ID = gobjId
													};
													PropertyList.Add(t);
												}
											}
										}
									}
								}
							}
						}
						catch
						{

						}
					}
				}
			}
		}

	}
}
