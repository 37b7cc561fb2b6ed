// Stand-in for the Plant 3D API, namespaces Autodesk.ProcessPower.ProjectManager (a Plant project with
// its folder and parts; each part has its own PnPDatabase behind a DataLinksManager and a list of
// project files, its drawings) and Autodesk.ProcessPower.PlantInstance (PlantApplication, which holds
// the project the host has set as current).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AutoCAD.StandIn;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.ProjectManager
{
    public class PnPProjectFile
    {
        readonly string _relative;
        internal PnPProjectFile(Project part, string fileName)
        {
            Part = part;
            AbsoluteFileName = Path.GetFullPath(DrawingFile.LocalPath(fileName));
            Name = Path.GetFileNameWithoutExtension(AbsoluteFileName);
            var root = Path.GetFullPath(DrawingFile.LocalPath(part.OwnerPlantProject.ProjectFolderPath)).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            _relative = AbsoluteFileName.StartsWith(root, StringComparison.OrdinalIgnoreCase) ? AbsoluteFileName.Substring(root.Length) : Path.GetFileName(AbsoluteFileName);
        }
        internal Project Part { get; }
        public string Name { get; }
        /// <summary>Where the file was when it was added to the project.</summary>
        public string AbsoluteFileName { get; }
        /// <summary>The file's place under the project's current folder; found tells whether a file is there.</summary>
        public string ResolveFileName(ref bool found)
        {
            var path = Path.Combine(DrawingFile.LocalPath(Part.OwnerPlantProject.ProjectFolderPath), _relative);
            found = File.Exists(path);
            return path;
        }
    }

    public class PnPProjectDrawing : PnPProjectFile
    {
        internal PnPProjectDrawing(Project part, string fileName) : base(part, fileName) { }
    }

    /// <summary>A part of a Plant project (e.g. "Piping"); a PlantProject is its own owner.</summary>
    public class Project
    {
        readonly List<PnPProjectFile> _files = new List<PnPProjectFile>();
        internal Project(string name, Project owner, string folder)
        {
            Name = name;
            OwnerPlantProject = owner ?? this;
            ProjectFolderPath = folder;
            if (owner != null) DataLinksManager = new DataLinksManager(new PnPDatabase());
        }
        public string Name { get; }
        public string ProjectFolderPath { get; set; }
        public Project OwnerPlantProject { get; }
        /// <summary>The part's links into its database; null for the project itself.</summary>
        public DataLinksManager DataLinksManager { get; }
        public IEnumerable<PnPProjectFile> ProjectFiles => _files.ToList();
        /// <summary>Adds a drawing file to this part.</summary>
        public PnPProjectDrawing AddDrawing(string fileName)
        {
            if (DataLinksManager == null) throw new InvalidOperationException("drawings belong to a project part");
            var d = new PnPProjectDrawing(this, fileName);
            _files.Add(d);
            return d;
        }
        internal bool Holds(string fileName)
        {
            var full = Path.GetFullPath(DrawingFile.LocalPath(fileName));
            bool found = false;
            return _files.Any(f => string.Equals(f.AbsoluteFileName, full, StringComparison.OrdinalIgnoreCase)
                || string.Equals(Path.GetFullPath(f.ResolveFileName(ref found)), full, StringComparison.OrdinalIgnoreCase));
        }
    }

    public class ProjectPartCollection : IEnumerable<Project>
    {
        readonly List<Project> _parts = new List<Project>();
        internal void Add(Project p) => _parts.Add(p);
        /// <summary>The part of that name, or null.</summary>
        public Project this[string name] => _parts.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
        public IEnumerator<Project> GetEnumerator() => _parts.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A Plant project in a folder; it starts with the part "Piping".</summary>
    public class PlantProject : Project
    {
        public PlantProject(string name, string folder) : base(name, null, folder) { AddPart("Piping"); }
        public ProjectPartCollection ProjectParts { get; } = new ProjectPartCollection();
        public Project AddPart(string name)
        {
            if (ProjectParts[name] != null) throw new ArgumentException("part " + name + " exists");
            var p = new Project(name, this, Path.Combine(ProjectFolderPath, name));
            ProjectParts.Add(p);
            return p;
        }
    }

    public static class PnPProjectUtils
    {
        /// <summary>The part of the current project that holds the active drawing; null when none does.</summary>
        public static Project GetProjectPartForCurrentDocument()
        {
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            var file = doc == null ? "" : doc.Database.Filename.Length > 0 ? doc.Database.Filename : doc.Name;
            if (file.Length == 0) return null;
            return PlantInstance.PlantApplication.CurrentProject?.ProjectParts.FirstOrDefault(p => p.Holds(file));
        }
    }
}

namespace Autodesk.ProcessPower.PlantInstance
{
    public static class PlantApplication
    {
        /// <summary>The open Plant project (set by the host); null when none is open.</summary>
        public static ProjectManager.PlantProject CurrentProject { get; set; }
        /// <summary>The current project's part of that name, or null.</summary>
        public static ProjectManager.Project ProjectPart(string name) => CurrentProject.ProjectParts[name];
    }
}
