// Stand-in of the host IDE: the host program. Usage: ElreViaHost PROJECT [--script FILE.py]
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("Usage: ElreViaHost PROJECT [--script FILE.py]");
                return 2;
            }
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
                HostProject project = HostRuntime.Engine.HostProjects.OpenProject(args[0], primary: true);
                Console.WriteLine($"Primary project {project}");
                int script = Array.IndexOf(args, "--script");
                if (script > 0 && script + 1 < args.Length)
                {
                    return RunScript(args[script + 1]);
                }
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
    }
}
