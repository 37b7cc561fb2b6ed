// Stand-in for the CAD host program: starts a plug-in inside the AutoCAD stand-in as AutoCAD would. It
// opens a drawing (empty, or a file in the stand-in's text format), loads the plug-in, runs its
// IExtensionApplication.Initialize, creates the ribbon and loads the workspace, runs the commands named
// on the command line by their [CommandMethod] names ("Name", "_.Name", "._Name"), reports each command's
// unhandled exception as AutoCAD does, closes the drawing and runs Terminate. What the editor writes goes
// to standard output.
//   mono Host.exe [--drawing FILE] [--sysvar NAME=VALUE].. [--pick all|id,id] PLUGIN.dll [COMMAND]..
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.AutoCAD.Runtime;
using AutoCAD.StandIn;

namespace Host
{
    /// <summary>Runs a command on this thread and afterwards everything it posted back (async void
    /// continuations and their exceptions), until its asynchronous operations have completed.</summary>
    class CommandContext : SynchronizationContext
    {
        readonly Queue<KeyValuePair<SendOrPostCallback, object>> _queue = new Queue<KeyValuePair<SendOrPostCallback, object>>();
        int _pending;
        public override void Post(SendOrPostCallback d, object state) { lock (_queue) { _queue.Enqueue(new KeyValuePair<SendOrPostCallback, object>(d, state)); Monitor.Pulse(_queue); } }
        public override void Send(SendOrPostCallback d, object state) => d(state);
        public override void OperationStarted() => Interlocked.Increment(ref _pending);
        public override void OperationCompleted() { Interlocked.Decrement(ref _pending); lock (_queue) Monitor.Pulse(_queue); }

        public void Run(string name, Action action)
        {
            var old = Current;
            SetSynchronizationContext(this);
            try
            {
                Guard(name, action);
                while (true)
                {
                    KeyValuePair<SendOrPostCallback, object> item;
                    lock (_queue)
                    {
                        if (_queue.Count == 0 && Volatile.Read(ref _pending) <= 0) break;
                        // Unlike AutoCAD, whose main thread keeps pumping for as long as a
                        // command's asynchronous work lasts, this host waits at most 60 seconds
                        // for the next posted callback, then leaves the command unfinished and
                        // goes on.
                        if (_queue.Count == 0 && !Monitor.Wait(_queue, TimeSpan.FromSeconds(60)))
                        {
                            Console.WriteLine("\n" + name + " is still waiting after 60 s; the host goes on.");
                            break;
                        }
                        if (_queue.Count == 0) continue;
                        item = _queue.Dequeue();
                    }
                    Guard(name, () => item.Key(item.Value));
                }
            }
            finally { SetSynchronizationContext(old); }
        }

        /// <summary>Runs action; an exception is printed the way AutoCAD shows an unhandled one.</summary>
        public static void Guard(string name, Action action)
        {
            try { action(); }
            catch (System.Exception ex)
            {
                while (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
                Console.WriteLine("\nUnhandled exception in " + name + ":\n************** Exception Text **************\n" + ex);
            }
        }
    }

    static class Program
    {
        static int Main(string[] args)
        {
            string drawing = null, pick = null, plugin = null;
            var commands = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--drawing") drawing = args[++i];
                else if (args[i] == "--pick") pick = args[++i];
                else if (args[i] == "--sysvar") { var kv = args[++i].Split(new[] { '=' }, 2); Application.SetSystemVariable(kv[0], kv[1]); }
                else if (plugin == null) plugin = args[i];
                else commands.Add(args[i]);
            }
            if (plugin == null)
            {
                Console.Error.WriteLine("usage: Host.exe [--drawing FILE] [--sysvar NAME=VALUE].. [--pick all|id,id] PLUGIN.dll [COMMAND]..");
                return 2;
            }
            var dir = Path.GetDirectoryName(Path.GetFullPath(plugin));
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
            {
                var f = Path.Combine(dir, new AssemblyName(e.Name).Name + ".dll");
                return File.Exists(f) ? Assembly.LoadFrom(f) : null;
            };
            var asm = Assembly.LoadFrom(plugin);
            foreach (var r in asm.GetReferencedAssemblies())
                try { Assembly.Load(r); } catch (System.Exception) { }
            Console.WriteLine("AutoCAD stand-in " + Application.GetSystemVariable("ACADVER") + ", plug-in " + asm.GetName().Name);

            Autodesk.AutoCAD.ApplicationServices.Document doc;
            try { doc = Application.DocumentManager.Open(drawing != null ? Path.GetFullPath(drawing) : null); }
            catch (Autodesk.AutoCAD.Runtime.AcadException ex)
            {
                Console.WriteLine("Can't open " + drawing + ": " + ex.Message);
                return 1;
            }
            Console.WriteLine("Drawing " + doc.Name + ": " + doc.Database.ModelSpaceRecord.Count() + " entities in model space");
            if (pick != null)
                doc.Editor.Picks = doc.Database.ModelSpaceRecord.Where(id => pick == "all" || (id.GetObject(OpenMode.ForRead) is Entity e && e.StandInProperties.TryGetValue("id", out var n) && pick.Split(',').Contains(n))).ToList();

            CommandTable.Load(asm);
            Type[] types;
            try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException ex) { types = ex.Types.Where(t => t != null).ToArray(); }
            var appType = asm.GetCustomAttributes(typeof(ExtensionApplicationAttribute), false).Cast<ExtensionApplicationAttribute>().Select(a => a.Type).FirstOrDefault()
                ?? types.FirstOrDefault(t => !t.IsAbstract && Implements(t));
            IExtensionApplication app = null;
            var context = new CommandContext();
            if (appType != null)
            {
                Console.WriteLine("\nInitialize " + appType.FullName);
                context.Run("Initialize", () => { app = (IExtensionApplication)Activator.CreateInstance(appType); app.Initialize(); });
            }
            context.Run("ribbon creation", () => RibbonServices.CreateRibbonPaletteSet());
            context.Run("workspace loading", () => RibbonServices.RibbonPaletteSet.LoadWorkspace());
            foreach (var tab in RibbonServices.RibbonPaletteSet.RibbonControl.Tabs)
                Console.WriteLine("\nRibbon tab " + tab.Title + ": " + string.Join(" | ", tab.Panels.Where(p => p.Source != null).Select(p => p.Source.Title + " [" + string.Join(", ", p.Source.Items.Select(i => i.Text)) + "]")));

            foreach (var c in commands)
            {
                RunCommand(context, c);
                // Input queued on the document is split at spaces and line breaks, and every piece
                // is run as a command name of its own. AutoCAD instead hands the words after a
                // command to that command's prompts.
                for (string input; (input = doc.TakePendingInput()) != null;)
                    foreach (var cmd in input.Split(new[] { ' ', '\n', '\r', '\x03' }, StringSplitOptions.RemoveEmptyEntries))
                        RunCommand(context, cmd);
            }

            context.Run("closing the drawing", () => Application.DocumentManager.CloseAll());
            if (app != null)
            {
                Console.WriteLine("\nTerminate " + appType.FullName);
                context.Run("Terminate", () => app.Terminate());
            }
            Console.WriteLine();
            return 0;
        }

        /// <summary>Whether t implements IExtensionApplication; a class Mono can't lay out (a field of a WPF type) still counts.</summary>
        static bool Implements(Type t)
        {
            try { return typeof(IExtensionApplication).IsAssignableFrom(t); }
            catch (TypeLoadException) { return t.GetInterfaces().Contains(typeof(IExtensionApplication)); }
        }

        static void RunCommand(CommandContext context, string name)
        {
            Console.Write("\nCommand: " + name);
            if (CommandTable.IsDefined(name))
                context.Run("command " + CommandTable.Normalize(name), () => CommandTable.Invoke(name));
            else
                Console.Write("\nUnknown command \"" + CommandTable.Normalize(name) + "\".  Press F1 for help.");
            Console.WriteLine();
        }
    }
}
