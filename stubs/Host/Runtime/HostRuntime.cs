// Stand-in of the host IDE: the start — plug-in assemblies, system instances and DI.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Host
{
    /// <summary>
    /// Starts the host: registers its own assembly and the plug-in assemblies of a folder (those
    /// with a PlugInGuid), creates each [SystemInterface] class once and tells them when all exist.
    /// </summary>
    public static class HostRuntime
    {
        private static readonly List<object> s_systemInstances = new List<object>();

        public static TextWriter Log { get; set; } = Console.Out;

        public static HostEngine Engine { get; private set; }

        public static IReadOnlyList<object> SystemInstances => s_systemInstances;

        public static IEnumerable<Assembly> PlugIns => ComponentManager.Singleton.Assemblies.Where(a => a.GetCustomAttribute<PlugInGuidAttribute>() != null);

        public static bool Started => Engine != null;

        /// <summary>Starts once; later calls return at once.</summary>
        public static void Start(string plugInDirectory)
        {
            if (Started)
            {
                return;
            }
            ComponentManager.Singleton.AddAssembly(typeof(HostRuntime).Assembly);
            foreach (string file in Directory.GetFiles(plugInDirectory, "*.dll").OrderBy(f => f, StringComparer.Ordinal))
            {
                Assembly assembly;
                try
                {
                    assembly = Assembly.LoadFrom(file);
                }
                catch (BadImageFormatException)
                {
                    continue;
                }
                if (assembly.GetCustomAttribute<PlugInGuidAttribute>() != null)
                {
                    ComponentManager.Singleton.AddAssembly(assembly);
                }
            }
            Engine = new HostEngine();
            ComponentModel.Singleton.RegisterSharedInstance(Engine);

            foreach (Type type in PlugIns.SelectMany(ComponentManager.GetLoadableTypes)
                .Where(t => t.GetCustomAttribute<SystemInterfaceAttribute>(false) != null && !t.IsAbstract))
            {
                object instance = ComponentModel.CreateInstance(type);
                ComponentModel.Singleton.RegisterSharedInstance(instance);
                s_systemInstances.Add(instance);
            }
            foreach (ISystemInstanceRequiresInitialization instance in s_systemInstances.OfType<ISystemInstanceRequiresInitialization>())
            {
                instance.OnAllSystemInstancesAvailable();
            }
        }
    }
}
