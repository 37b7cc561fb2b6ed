/*
 * Follows the units, settings and entity-view jobs at the level of the calls their windows make,
 * using a fresh document with one beam, one plate and one plain line. Registry values written by
 * one step are read back by the step a later session or window would run, as the export does: unit
 * choice, saved tab files and checked properties. The view tests toggle visibility inside a locked
 * document and read it back per object. The constructor and Dispose clear the registry subtree,
 * the settings folder and the static globals, so tests do not see each other's choices.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.Modelling;
using Autodesk.AutoCAD.DatabaseServices;
using IFCout_AS.HelperClasses;
using IFCout_AS.Models;
using Microsoft.Win32;
using Xunit;
using Acad = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using P = Autodesk.AdvanceSteel.Geometry.Point3d;

/// <summary>The units, settings and view jobs below their WPF windows (UnitsView, SettingsView,
/// EntityView): the code each window calls once the licence check has passed, as it calls it.</summary>
public class JobsTests : IDisposable
{
    const string Key = @"SOFTWARE\VELRENIA Software Solutions LLC\EllaVioAS";
    readonly string _dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
    readonly ObjectId _beam, _plate, _line;

    public JobsTests()
    {
        // Clearing first makes each test start as a first session, even after an interrupted run.
        Registry.CurrentUser.DeleteSubKeyTree(Key, false);
        Directory.CreateDirectory(_dir);
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _dir);
        BlockTableRecord ms = Acad.DocumentManager.Open(null).Database.ModelSpaceRecord;
        // Assembly "A", prefix "B" and number "1" make the beam's mark "AB1"; the plate, with no
        // assembly, is "P7".
        _beam = DatabaseManager.Append(ms, new StraightBeam(new P(0, 0, 0), new P(6000, 0, 0)) { ProfName = "HEA200", Assembly = "A", MainPartPrefix = "B", MainPartNumber = "1" }, "ASTBEAM");
        _plate = DatabaseManager.Append(ms, new Plate { Width = 200, Length = 300, MainPartPrefix = "P", MainPartNumber = "7" }, "ASTPLATE");
        // A plain line that belongs to no steel object; the view tests use it to see what
        // isolation hides.
        _line = ms.AppendEntity(new Line());
        // A new list, so a test's tabs never carry over from another test.
        EllaVioGV._customProps = new List<CustomizedProps>();
    }

    public void Dispose()
    {
        Acad.DocumentManager.CloseAll();
        DatabaseManager.Clear();
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
        Registry.CurrentUser.DeleteSubKeyTree(Key, false);
        Directory.Delete(_dir, true);
        EllaVioGV.SavedCategories.Clear();
        // Units are marked unchosen again, since the flag is static.
        EllaVioCurrentGlobalVars._bUnitsSet = false;
    }

    /// <summary>A new session: nothing chosen yet (the multiplier of metres to metres).</summary>
    static void NewSession()
    {
        EllaVioCurrentGlobalVars._bUnitsSet = false;
        EllaVioCurrentGlobalVars._IFCUnits = IFCUnits.Metre;
        EllaVioCurrentGlobalVars.SetUnitMultiplier(0);
    }

    [Fact]
    public void Units_ChoiceSetsTheMultiplierAndTheRegistryTheExportReads()
    {
        // UnitsView.OKButton1_Click: IFC file in millimetres (combo 2), drawing in feet (list 3), do not ask again.
        NewSession();
        // Cast 2 is millimetres, as the next session's assertion confirms.
        EllaVioCurrentGlobalVars._IFCUnits = (IFCUnits)2;
        // Multiplier index 3 gives a feet-to-millimetres factor of 304.8, so MultBy(2) is 609.6.
        EllaVioCurrentGlobalVars.SetUnitMultiplier(3);
        GeneralUtils.WriteToRegistry("Settings", "UNITS", "3");
        GeneralUtils.WriteToRegistry("Settings", "UNITSDONOTASK", "YES");
        // The multiplier's index is stored, so the next session can rebuild the same factor.
        GeneralUtils.WriteToRegistry("Settings", "UNITSMULTIPLIER", EllaVioCurrentGlobalVars.MultiplierIndex().ToString());
        GeneralUtils.WriteToRegistry("Units", "IFCUnits", "2");
        Assert.Equal(609.6, GeneralUtils.MultBy(2));

        // The next session's export: GeneralUtils.SetUnits takes the stored choice without the dialog.
        NewSession();
        // The reloaded choice needs the dialog flag set and the stored units and multiplier,
        // restoring both the IFC unit and the 304.8 factor.
        Assert.True(GeneralUtils.SetSavedUnits());
        Assert.True(EllaVioCurrentGlobalVars._bUnitsSet);
        Assert.Equal(IFCUnits.Millimetre, EllaVioCurrentGlobalVars._IFCUnits);
        Assert.Equal(609.6, GeneralUtils.MultBy(2));
        Assert.EndsWith("factor: 304.8", GeneralUtils.GetUnitsUsed("2"));
    }

    /// <summary>SettingsView: the tab list written as SaveFile writes it, its path kept as ShowSaveAs keeps it.</summary>
    string SaveTabs()
    {
        var tab = new CustomizedProps { Name = "Steel", OrignalName = "BEAM" };
        tab._PropData.Add(new PropData { Property = "Profile Name", ModifiedProperty = "Profile", ClassName = "BEAM" });
        EllaVioGV._customProps.Add(tab);
        string file = Path.Combine(_dir, "tabs.ifcp");
        // Serialises the whole tab list as XML into the .ifcp file.
        using (var w = new StreamWriter(file))
            new XmlSerializer(typeof(List<CustomizedProps>)).Serialize(w, EllaVioGV._customProps);
        // The path is kept in the registry, where the next window reads it.
        GeneralUtils.WriteToRegistry("Settings", "CustomizedPropFilePath", file);
        return file;
    }

    [Fact]
    public void Settings_TabsSavedToAnIfcpFileAreOpenedAgain()
    {
        SaveTabs();
        EllaVioGV._customProps = new List<CustomizedProps>();
        // The next SettingsView constructor (and EllaVioASExport): the path from the registry, then SetGroups.
        string path = "";
        Assert.True(GeneralUtils.ReadFromRegistry("Settings", "CustomizedPropFilePath", ref path));
        // SetGroups loads the file back into the static tab list; the renamed Profile survives the
        // round trip.
        Assert.True(GeneralUtils.SetGroups(path, false));
        CustomizedProps tab = EllaVioGV._customProps.Single();
        PropData p = tab._PropData.Single();
        Assert.Equal("Steel BEAM: BEAM Profile Name as Profile", $"{tab.Name} {tab.OrignalName}: {p.ClassName} {p.Property} as {p.ModifiedProperty}");
    }

    [Fact]
    public void Settings_PropertyChoicesAreWrittenAndReadBack()
    {
        // SettingsView.Window_Loaded: one sample per class, a tree of its properties checked by IsChecked.
        EllaVioGV.SavedCategories.Clear();
        GeneralUtils.SetInitialProp();
        // SetStandardProps fills _EntityProps with one sample per class, each with its display
        // keys.
        GeneralUtils.SetStandardProps();
        var tree = new List<TreeItemEx>();
        foreach (Plant3DPartData y in EllaVioGV._EntityProps)
        {
            var tvx = new TreeItemEx(y.PnPClassName.Replace("AST", ""), null) { IsSelected = true };
            foreach (string s in y.propDisplayKeys)
            {
                var item = new TreeItemEx(s, tvx);
                // With no saved choices, every property starts checked.
                item.IsSelected = GeneralUtils.IsChecked(item);
                tvx.Children.Add(item);
            }
            tree.Add(tvx);
        }
        Assert.Equal("BEAM PLATE", string.Join(" ", tree.Select(t => t.Name)));
        Assert.All(tree.SelectMany(t => t.Children), c => Assert.True(c.IsSelected));

        // The user unchecks the beam's Paint Area and the whole plate class; OKButton_Click saves the choices.
        tree[0].Children.Single(c => c.Name == "Paint Area").IsSelected = false;
        // Unchecking the plate clears its children too: only child states are saved below, and the
        // plate's Width reads back unchecked.
        tree[1].IsSelected = false;
        var list = tree.SelectMany(t => t.Children).Select(s => new TreeItemExport { Name = s.Name, ParentName = s._parent.Name, _isSelected = s.IsSelected }).ToList();
        // Saved to sFullPath, which lies under the test folder because of the settings override.
        using (var w = new StreamWriter(EllaVioGV.sFullPath))
            new XmlSerializer(list.GetType()).Serialize(w, list);
        Assert.StartsWith(Path.Combine(_dir, "IFCoutADS"), EllaVioGV.sFullPath);

        // ExportOptionsView's constructor reads them back for the export.
        EllaVioGV.SavedCategories.Clear();
        GeneralUtils.SetInitialProp();
        // Builds a one-child tree just to ask whether a class property is checked.
        Func<string, string, bool> isChecked = (cls, prop) => GeneralUtils.IsChecked(new TreeItemEx(prop, new TreeItemEx(cls, null)));
        Assert.False(isChecked("BEAM", "Paint Area"));
        Assert.True(isChecked("BEAM", "Profile Name"));
        Assert.False(isChecked("PLATE", "Width"));
    }

    static string Visible(params ObjectId[] ids) =>
        string.Join(" ", ids.Select(id => ((Entity)id.GetObject(OpenMode.ForRead, true, false)).Visible ? "shown" : "hidden"));

    /// <summary>An EntityView button: its calls in the locked document, then RefreshDB.</summary>
    static void Click(Action calls)
    {
        // The document is locked while the visibility changes and the refresh happen, as a button
        // click does.
        using (Acad.DocumentManager.MdiActiveDocument.LockDocument())
        {
            calls();
            GeneralUtils.RefreshDB();
        }
    }

    /// <summary>EntityView.Isolate_Click on the listed ids.</summary>
    static void Isolate(ObjectIdCollection listed) => Click(() => { GeneralUtils.ShowAll(false); GeneralUtils.ShowElements(listed, true); });

    [Fact]
    public void View_ListsTypeMarkAndPropertiesIsolatesAndShowsAll()
    {
        // EntityView.ListAllEntities: the Advance Steel objects with their type and mark; the line is no part.
        var ids = new ObjectIdCollection();
        var parts = new List<Plant3DPartData>();
        List<int> r = new List<int>(), g = new List<int>(), b = new List<int>();
        HashSet<string> marks = new HashSet<string>(), types = new HashSet<string>();
        // Fills the ids, parts, colours, marks and type names in one pass; the line gives no part,
        // mark or type.
        GeneralUtils.SetAllEntitiesFull(ref ids, ref parts, ref r, ref g, ref b, ref marks, ref types);
        Assert.Equal("BEAM AB1, PLATE P7", string.Join(", ", parts.Select(p => p.Category.Replace("AST", "") + " " + p.Mark)));
        Assert.Equal("BEAM PLATE", string.Join(" ", types));
        Assert.Equal("AB1 P7", string.Join(" ", marks));
        // EntityList_SelectionChanged: display key i shows value i.
        Assert.Equal("HEA200", parts[0].PropValues[parts[0].propDisplayKeys.IndexOf("Profile Name")]);
        Assert.Equal("200", parts[1].PropValues[parts[1].propDisplayKeys.IndexOf("Width")]);

        // Type BEAM chosen (ListFilteredEntities), then Isolate, Hide, Show All.
        var listed = new ObjectIdCollection();
        foreach (Plant3DPartData p in parts.Where(p => p.Category.Replace("AST", "") == "BEAM"))
            listed.Add(p.ObjectId);
        var acad = (AutoCAD.StandIn.AcadApplication)Autodesk.AutoCAD.ApplicationServices.Application.AcadApplication;
        int zooms = acad.ZoomCount;
        Isolate(listed);
        Assert.Equal("shown hidden hidden", Visible(_beam, _plate, _line));
        // Isolating also zooms once.
        Assert.Equal(zooms + 1, acad.ZoomCount);
        Click(() => GeneralUtils.ShowElements(listed, false));
        Assert.Equal("hidden hidden hidden", Visible(_beam, _plate, _line));
        Click(() => GeneralUtils.ShowAll(true));
        Assert.Equal("shown shown shown", Visible(_beam, _plate, _line));
    }

    [Fact]
    public void View_IsolatePassesOverAListedPartErasedSinceListing()
    {
        var listed = new ObjectIdCollection { _beam, _plate };
        using (var t = Acad.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
        {
            // The plate is erased after it was listed, so Isolate gets a stale id.
            t.GetObject(_plate, OpenMode.ForWrite).Erase();
            t.Commit();
        }
        Isolate(listed);
        // Isolate passes over the erased id without failing: the beam is shown and the line
        // hidden.
        Assert.Equal("shown hidden", Visible(_beam, _line));
    }

    [Fact]
    public void PropertyMode_TabsAddTheirPropertiesOnlyInTabbedMode()
    {
        // UseCustomizedPropCheck_Checked_1 sets Tabbed, the Standard radio (UseCustomizedPropCheck_Checked) Component.
        string Added(ExportedPropertyMode mode)
        {
            EllaVioGV._ExportedPropertyMode = mode;
            var keys = new List<string>();
            var values = new List<string>();
            // The key added is the original property name, not the tab's renamed Profile.
            GeneralUtils.SetCheckedProp(ref keys, ref values, "BEAM", "Profile Name", "HEA200");
            GeneralUtils.SetCheckedProp(ref keys, ref values, "BEAM", "Paint Area", "6.8");
            return string.Join(" ", keys.Zip(values, (k, v) => k + "=" + v));
        }
        // Tabbed mode with no tabs adds nothing.
        Assert.Equal("", Added(ExportedPropertyMode.Tabbed));
        SaveTabs();
        // Component mode ignores the tab even once it exists.
        Assert.Equal("", Added(ExportedPropertyMode.Component));
        // Tabbed with the tab adds only the property the tab lists; Paint Area is not in it.
        Assert.Equal("Profile Name=HEA200", Added(ExportedPropertyMode.Tabbed));
        // The mode is static, so it is reset for other tests.
        EllaVioGV._ExportedPropertyMode = ExportedPropertyMode.Component;
    }
}
