// Stand-in of the host IDE: the host program.
// Usage: ElreViaHost [PROJECT]                        the main window
//        ElreViaHost [PROJECT] TOKEN… [KEY=VALUE…]    batch mode: runs the command of the tokens
//        ElreViaHost [PROJECT] --script FILE.py       runs a script
// PROJECT is the first argument when it ends in .project; without it no project is open.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Messages;

namespace PELTELOR.ElreVia.Host
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            try
            {
                HostRuntime.Start(AppDomain.CurrentDomain.BaseDirectory);
                foreach (Assembly plugIn in HostRuntime.PlugIns)
                {
                    Console.WriteLine($"Plug-in {plugIn.GetName().Name} {plugIn.GetName().Version}");
                }
                foreach (object instance in HostRuntime.SystemInstances)
                {
                    Console.WriteLine($"System instance {instance.GetType().GetCustomAttribute<SystemInterfaceAttribute>().Name} ({instance.GetType().FullName})");
                }
                HostProject project = null;
                if (args.Length > 0 && args[0].EndsWith(".project", StringComparison.OrdinalIgnoreCase))
                {
                    project = HostRuntime.Engine.HostProjects.OpenProject(args[0], primary: true);
                    Console.WriteLine($"Primary project {project}");
                }
                string[] rest = args.Skip(project == null ? 0 : 1).ToArray();
                int script = Array.IndexOf(rest, "--script");
                if (script >= 0 && script + 1 < rest.Length)
                {
                    return RunScript(rest[script + 1]);
                }
                string[] tokens = rest.Where(a => !a.Contains('=')).ToArray();
                if (tokens.Length > 0)
                {
                    return RunBatch(project, tokens, rest.Where(a => a.Contains('=')));
                }
                Application.EnableVisualStyles();
                Application.Run(new MainWindow(project));
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                return 1;
            }
        }

        /// <summary>Runs a Python script with the host's script engine; it prints to the console.</summary>
        private static int RunScript(string path)
        {
            HostScriptEngine engine = HostScriptEngine.Instance;
            try
            {
                engine.ExecuteFile(path, Console.OpenStandardOutput());
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(engine.FormatException(ex));
                return 1;
            }
        }

        /// <summary>
        /// Batch mode: runs the command whose batch tokens are given with the KEY=VALUE pairs and
        /// the primary project's handle (if one is open), prints each message the plug-in adds and
        /// any exception, saves the project. Failure (exit 1): an exception or an error message.
        /// </summary>
        private static int RunBatch(HostProject project, string[] tokens, IEnumerable<string> pairs)
        {
            IBatchCommand command = HostRuntime.Engine.CommandManager.FindBatchCommand(tokens);
            if (command == null)
            {
                Console.Error.WriteLine($"No command '{string.Join(" ", tokens)}'. Batch commands:");
                foreach (IBatchCommand batchCommand in HostRuntime.Engine.CommandManager.Commands.OfType<IBatchCommand>())
                {
                    Console.Error.WriteLine("  " + string.Join(" ", batchCommand.BatchCommand));
                }
                return 2;
            }
            var arguments = new Dictionary<string, string>();
            if (project != null)
            {
                arguments[BatchArguments.PrimaryProjectHandleKey] = project.Handle.ToString();
            }
            foreach (string pair in pairs)
            {
                int separator = pair.IndexOf('=');
                arguments[pair.Substring(0, separator)] = pair.Substring(separator + 1);
            }
            bool failed = false;
            HostMessageStorage.Instance.MessageAdded += (s, e) =>
            {
                Console.WriteLine(HostMessageStorage.Format(e.Value));
                failed |= e.Value.Severity == Severity.Error;
            };
            Console.WriteLine($"Batch command {string.Join(" ", command.BatchCommand)} ({command.GetType().FullName})");
            try
            {
                BatchSynchronizationContext.Run(() => command.ExecuteBatch(arguments));
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine($"{ex.GetType().FullName}: {ex.Message}");
                failed = true;
            }
            if (project != null && !project.ReadOnly && HostRuntime.Engine.Projects.GetProjectByHandle(project.Handle) != null)
            {
                project.Save();
            }
            return failed ? 1 : 0;
        }

        /// <summary>
        /// Runs an action on this thread and then the work it posts back (continuations of its
        /// awaits) until none is pending and no pool thread works for it any more.
        /// </summary>
        private class BatchSynchronizationContext : SynchronizationContext
        {
            private readonly BlockingCollection<Action> m_queue = new BlockingCollection<Action>();

            public override void Post(SendOrPostCallback d, object state) => m_queue.Add(() => d(state));

            public static void Run(Action action)
            {
                var context = new BatchSynchronizationContext();
                SynchronizationContext previous = Current;
                SetSynchronizationContext(context);
                try
                {
                    action();
                    while (true)
                    {
                        Action next;
                        if (context.m_queue.TryTake(out next, 200))
                        {
                            next();
                        }
                        else if (ThreadPoolIdle())
                        {
                            break;
                        }
                    }
                }
                finally
                {
                    SetSynchronizationContext(previous);
                }
            }

            private static bool ThreadPoolIdle()
            {
                ThreadPool.GetAvailableThreads(out int available, out int availableIo);
                ThreadPool.GetMaxThreads(out int maximum, out int maximumIo);
                return available == maximum;
            }
        }
    }
}
