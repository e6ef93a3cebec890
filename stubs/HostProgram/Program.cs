// Stand-in of the host IDE: the host program. Usage: ElreViaHost PROJECT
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
                Console.Error.WriteLine("Usage: ElreViaHost PROJECT");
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
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                return 1;
            }
        }
    }
}
