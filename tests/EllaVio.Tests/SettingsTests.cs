using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;
using EllaVio;
using EllaVio.HelperClasses;
using EllaVio.Models;
using Microsoft.Win32;
using Xunit;
using App = Autodesk.AutoCAD.ApplicationServices.Core.Application;

/// <summary>The settings, units and view jobs, below their WPF windows: the code each window calls, as it calls it.</summary>
public class SettingsTests : IDisposable
{
    /// <summary>
    /// The key is deleted with throwOnMissingSubKey false, both before and after each test, so a
    /// missing key is no error and no test sees values another one wrote.
    /// </summary>
    const string Key = @"SOFTWARE\VELRENIA Software Solutions LLC\EllaVio";
    /// <summary>
    /// xUnit makes a new instance for each test, so every test gets its own folder for the drawing
    /// and the property files.
    /// </summary>
    readonly string _dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

    public SettingsTests()
    {
        Registry.CurrentUser.DeleteSubKeyTree(Key, false);
        Directory.CreateDirectory(_dir);
    }

    public void Dispose()
    {
        // Documents are closed before the folder is deleted, because the open drawing file lives
        // in it.
        App.DocumentManager.CloseAll();
        PlantApplication.CurrentProject = null;
        // Puts back the plain AutoCAD type, millimetre IFC units and multiplier row 2, which Open
        // and the Units test change.
        EllaVioGV.SetAcadVersionType(AcadVersionType.PLAIN);
        EllaVioCurrentGlobalVars._IFCUnits = IFCUnits.Millimetre;
        EllaVioCurrentGlobalVars.SetUnitMultiplier(2);
        Registry.CurrentUser.DeleteSubKeyTree(Key, false);
        Directory.Delete(_dir, true);
    }

    /// <summary>Opens a drawing of a Plant project (PLANT) or plain AutoCAD, written from these lines.</summary>
    Document Open(bool plant, params string[] lines)
    {
        // Every call writes the same d.dwg and sets a new CurrentProject, so a second Open in one
        // test replaces both the drawing and the project.
        string file = Path.Combine(_dir, "d.dwg");
        File.WriteAllLines(file, lines);
        PlantApplication.CurrentProject = new PlantProject("P", _dir);
        // Registering the file in the Piping part lets GetProjectPartForCurrentDocument find a
        // part for the active document, because Holds compares full paths.
        PlantApplication.CurrentProject.ProjectParts["Piping"].AddDrawing(file);
        EllaVioGV.SetAcadVersionType(plant ? AcadVersionType.PLANT : AcadVersionType.PLAIN);
        // The version type is set before the drawing opens.
        return App.DocumentManager.Open(file);
    }

    /// <summary>What the export commands run, once the licence check has passed, before their windows.</summary>
    static void SetExportProp() =>
        typeof(MyCommands).GetMethod("SetExportProp", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new MyCommands(), null);

    /// <summary>Writes the file as SettingsView.SaveToXML / SaveGroupsToXML do.</summary>
    string Save(CustomizedPropsFile f, string ext)
    {
        // The extension distinguishes the standard file (.ifsp) from the tabbed one (.ifcp), so
        // both can sit in the folder together.
        string file = Path.Combine(_dir, "props" + ext);
        using (var w = new StreamWriter(file))
            new XmlSerializer(f.GetType()).Serialize(w, f);
        return file;
    }

    static void Write(string section, string pairs)
    {
        // Splits at spaces, then at '='. For example, "PropertiesMode=1 StandardPropFilePath=f"
        // gives two calls in the section: (PropertiesMode, 1) and (StandardPropFilePath, f).
        foreach (var p in pairs.Split(' ').Select(s => s.Split('=')))
            GeneralUtils.WriteToRegistry(section, p[0], p[1]);
    }

    [Fact]
    public void Settings_SavedPropertyFilesAreWhatTheExportReads()
    {
        Open(true);
        var std = new CustomizedPropsFile { GroupName = "Pipes" };
        std._CustomizedProps.Add(new CustomizedProps { Name = "Standard", _PropData = { new PropData { Property = "Size", ModifiedProperty = "Nominal Size" } } });
        // Mode 1 with a standard file path should give Standard mode and the file's Size rename in
        // PropertyList.
        Write("Settings", "PropertiesMode=1 StandardPropFilePath=" + Save(std, ".ifsp"));
        SetExportProp();
        Assert.Equal(ExportedPropertyMode.Standard, EllaVioGV._ExportedPropertyMode);
        Assert.Equal("Size=Nominal Size", string.Join(",", EllaVioGV.PropertyList.Select(p => p.Property + "=" + p.ModifiedProperty)));

        var tabs = new CustomizedPropsFile();
        tabs._CustomizedProps.Add(new CustomizedProps { Name = "Process", OrignalName = "ALL", _PropData = { new PropData { Property = "Tag", ModifiedProperty = "Tag No" } } });
        // The standard path from the first half stays in the registry, so the Tabbed result shows
        // that mode 2 makes the code read the customized file instead.
        Write("Settings", "PropertiesMode=2 CustomizedPropFilePath=" + Save(tabs, ".ifcp"));
        SetExportProp();
        Assert.Equal(ExportedPropertyMode.Tabbed, EllaVioGV._ExportedPropertyMode);
        Assert.Equal("Process:Tag No", string.Join(",", EllaVioGV._CustomizedPropsFile._CustomizedProps.Select(c => c.Name + ":" + c._PropData.Single().ModifiedProperty)));
    }

    [Fact]
    public void Units_SavedChoiceGivesTheMultiplierWithoutAsking()
    {
        // UnitsView's OK: IFC file in metres, drawing in millimetres (row 2), "do not ask me again".
        EllaVioCurrentGlobalVars._IFCUnits = IFCUnits.Metre;
        // Row 2 is the drawing's millimetres; the index of that multiplier is what the OK button
        // stores as UNITSMULTIPLIER.
        EllaVioCurrentGlobalVars.SetUnitMultiplier(2);
        Write("Settings", "UNITS=2 UNITSDONOTASK=YES UNITSMULTIPLIER=" + EllaVioCurrentGlobalVars.MultiplierIndex());
        Write("Units", "IFCUnits=" + (int)IFCUnits.Metre);
        // Metre output from millimetre drawing units scales by 0.001: 2500 × 0.001 = 2.5.
        Assert.Equal(2.5, GeneralUtils.MultBy(2500));

        // A new session: SetUnits finds "do not ask" and runs SetUnitMultiplier(GetSavedUnits()).
        EllaVioCurrentGlobalVars._IFCUnits = IFCUnits.Millimetre;
        EllaVioCurrentGlobalVars.SetUnitMultiplier((int)typeof(GeneralUtils).GetMethod("GetSavedUnits", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null));
        Assert.Equal(0.001, EllaVioCurrentGlobalVars.UnitMultiplier());
    }

    [Fact]
    public void View_ListsPartsByTypeAndLineNumberAndIsolatesThem()
    {
        var doc = Open(true,
            "ENTITY class=AcPpDb3dPipe PnPClassName=Pipe Size=4in LineNumberTag=L-100 {", "SOLID cylinder=57,1000", "}",
            "ENTITY class=AcPpDb3dPipe PnPClassName=Pipe Size=2in LineNumberTag=L-200 {", "SOLID cylinder=30,500", "}",
            "ENTITY class=AcPpDb3dEquipment PnPClassName=Tank LineNumberTag=L-100 {", "SOLID sphere=500", "}",
            "LINE from=0,0,0 to=0,5000,0");
        // LevelGridView.ListAllEntities on a Plant drawing.
        var ids = new ObjectIdCollection();
        List<int> r = new List<int>(), g = new List<int>(), b = new List<int>();
        GeneralUtils.SetAllEntities(ref ids, ref r, ref g, ref b);
        var all = new List<EntityData>();
        Assert.True(new Plant3DUtils().SetAllEntities(ids, ref all));
        // Parts are listed by PnPClassName and line number; the plain line has an empty line
        // number, so "LINE " sorts first.
        Assert.Equal("LINE |Pipe L-100|Pipe L-200|Tank L-100", string.Join("|", all.Select(e => e.Category + " " + e.LineNumber).OrderBy(s => s)));

        // Isolate, Hide and Show All on the listed pipes, as the palette's buttons call them.
        var pipes = new ObjectIdCollection();
        foreach (var e in all.Where(e => e.Category == "Pipe"))
            pipes.Add(e.EID);
        // Counts the visible model-space entities: 4 in this drawing, the three parts and the
        // line.
        Func<int> visible = () => doc.Database.ModelSpaceRecord.Count(id => ((Entity)id.GetObject(OpenMode.ForRead)).Visible);
        using (doc.LockDocument())
        {
            // Isolate is Show All off, followed by showing the chosen ids, so only the two pipes
            // stay visible.
            GeneralUtils.ShowAll(false);
            GeneralUtils.ShowElements(pipes, true);
            GeneralUtils.RefreshDB();
        }
        Assert.Equal(2, visible());
        // The other entities are already hidden, so hiding the pipes leaves nothing visible.
        GeneralUtils.ShowElements(pipes, false);
        Assert.Equal(0, visible());
        GeneralUtils.ShowAll(true);
        Assert.Equal(4, visible());

        // A structure anchorage is listed as a footing of its size.
        Open(true, "ENTITY class=AcPpDb3dStructureAnchorage PnPClassName=Footing Size=F1 {", "SOLID box=500,500,300", "}");
        // Both lists are emptied so the check sees only the new drawing's entries.
        ids.Clear();
        all.Clear();
        GeneralUtils.SetAllEntities(ref ids, ref r, ref g, ref b);
        Assert.True(new Plant3DUtils().SetAllEntities(ids, ref all));
        Assert.Equal("Footing F1", all.Single().Name);
    }

    [Fact]
    public void ExportProp_OnlyYesSetsAFlag_AndUncheckedTopicsAreLeftOut()
    {
        // Plain AutoCAD drawing with two lines carrying XDATA of the apps PIPING and NOTES, which
        // become property topics.
        Open(false, "LINE from=0,0,0 to=1,0,0", "XDATA app=PIPING 1000=P-1", "LINE from=0,0,0 to=0,1,0", "XDATA app=NOTES 1000=n");
        // The lower-case "yes" for ExportWithValueOnly is expected to leave that flag false; only
        // the exact value YES sets a flag.
        Write("Settings", "ExportToRevit=YES ExportLayer=YES ExportNestedEntities=YES IsMixedUnits=YES ShowColor=NO ExportWithValueOnly=yes IncludeAcadEntities=NO");
        // NOTES=0 unchecks that topic, so PropertyList keeps only PIPING.
        Write("AcadProp", "NOTES=0");
        SetExportProp();
        // ExportToRevit=YES gives ImportingProgram 0; NO gives 1, as the second half checks.
        Assert.Equal(0, EllaVioGV.ImportingProgram);
        Assert.True(EllaVioGV.ExportLayer && EllaVioGV.ExportNestedEntities && EllaVioCurrentGlobalVars.IsMixedUnits);
        Assert.False(EllaVioGV.m_bShowColor || EllaVioGV._bExportWithValueOnly || EllaVioGV._bIncludeAcadEntities);
        Assert.Equal("PIPING", string.Join(",", EllaVioGV.PropertyList.Select(p => p.Property)));

        // Only these two keys are rewritten; the rest keep the values written above.
        Write("Settings", "ExportToRevit=NO ExportLayer=NO");
        SetExportProp();
        Assert.Equal(1, EllaVioGV.ImportingProgram);
        Assert.False(EllaVioGV.ExportLayer);
    }
}
