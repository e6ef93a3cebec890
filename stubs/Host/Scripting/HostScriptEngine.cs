// Stand-in of the host IDE: the script engine — runs Python scripts with IronPython, with the projects, the drivers and the object extenders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using IronPython.Hosting;
using IronPython.Runtime.Types;
using Microsoft.Scripting.Hosting;
using Microsoft.Scripting.Runtime;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.ScriptEngine;
using PELTELOR.ElreVia.ScriptEngine.BasicFunctionality;
using PythonEngine = Microsoft.Scripting.Hosting.ScriptEngine;

namespace PELTELOR.ElreVia.Host
{
    /// <summary>
    /// Runs a Python file: the script sees `projects` (`projects.primary`) and what the script
    /// drivers provide; script objects get the attributes of the object extenders.
    /// </summary>
    [TypeGuid("{3E9B5A27-C16D-4F08-B2A4-58D7E0C3F914}")]
    public class HostScriptEngine : IScriptEngine, IScriptDriverProjects
    {
        private readonly PythonEngine m_python = Python.CreateEngine();

        /// <summary>The shared instance, the one the drivers get through DI.</summary>
        public static HostScriptEngine Instance => (HostScriptEngine)ComponentModel.Singleton.GetSharedInstance(typeof(HostScriptEngine));

        public object PrepareType(Type type) => DynamicHelpers.GetPythonTypeFromType(type);

        public IExtendedObject<IScriptProject> CreateScriptProject(int nProjectHandle)
        {
            return HostRuntime.Engine.HostProjects.GetHostProject(nProjectHandle) == null ? null : Extend<IScriptProject>(new HostScriptProject(this, nProjectHandle));
        }

        public IExtendedObject<IScriptObject> CreateScriptObject(IExtendedObject<IScriptProject> scriptProject, Guid objectGuid)
        {
            return Extend<IScriptObject>(new HostScriptObject(this, scriptProject.BaseObject.handle, objectGuid));
        }

        private IExtendedObject<T> Extend<T>(T baseObject) where T : IBaseObject<T>
        {
            var extended = new ExtendedObject<T>(m_python.Operations, baseObject);
            foreach (IObjectExtender extender in ComponentModel.Singleton.GetSharedInstances<IObjectExtender>().Where(e => e.ExtendableTypes.Any(t => t.IsAssignableFrom(typeof(T)))))
            {
                extended.Extensions.AddRange(extender.GetExtensions(extended));
            }
            return extended;
        }

        /// <summary>Runs a Python file; what it prints goes to output. A script error is thrown.</summary>
        public void ExecuteFile(string path, Stream output)
        {
            m_python.Runtime.IO.SetOutput(output, Encoding.UTF8);
            ScriptScope scope = m_python.CreateScope();
            scope.SetVariable("projects", new HostScriptProjects(this));
            var executor = new Executor(scope);
            foreach (IScriptDriver driver in ComponentModel.Singleton.GetSharedInstances<IScriptDriver>())
            {
                driver.OnDriverLoad(executor);
            }
            m_python.ExecuteFile(path, scope);
        }

        /// <summary>A script error as Python shows it (traceback).</summary>
        public string FormatException(Exception exception) => m_python.GetService<ExceptionOperations>().FormatException(exception);

        private class Executor : IScriptExecutor
        {
            private readonly ScriptScope m_scope;

            public Executor(ScriptScope scope)
            {
                m_scope = scope;
            }

            public void ProvideObjectForScript(string stName, object value) => m_scope.SetVariable(stName, value);
        }

        /// <summary>The script objects of the nodes, with their subtrees when recursive.</summary>
        internal IList<IExtendedObject<IScriptObject>> ScriptObjects(int nProjectHandle, IEnumerable<IPSNode> nodes, bool recursive)
        {
            IExtendedObject<IScriptProject> project = CreateScriptProject(nProjectHandle);
            var result = new List<IExtendedObject<IScriptObject>>();
            void Add(IEnumerable<IPSNode> level)
            {
                foreach (IPSNode node in level)
                {
                    result.Add(CreateScriptObject(project, node.ObjectGuid));
                    if (recursive)
                    {
                        Add(node.GetNodes());
                    }
                }
            }
            Add(nodes);
            return result;
        }
    }

    /// <summary>A script object with the attributes of its extensions, then those of its base object.</summary>
    public class ExtendedObject<T> : IExtendedObject<T> where T : IBaseObject<T>
    {
        private readonly ObjectOperations m_operations;

        public ExtendedObject(ObjectOperations operations, T baseObject)
        {
            m_operations = operations;
            BaseObject = baseObject;
        }

        public T BaseObject { get; }

        public List<object> Extensions { get; } = new List<object>();

        /// <summary>Python's attribute lookup for a name this class does not have.</summary>
        [SpecialName]
        public object GetBoundMember(string name)
        {
            foreach (object target in Extensions.Append(BaseObject))
            {
                if (m_operations.TryGetMember(target, name, out object value))
                {
                    return value;
                }
            }
            return OperationFailed.Value;
        }

        public override string ToString() => BaseObject.ToString();
    }

    /// <summary>The script's `projects`.</summary>
    public class HostScriptProjects
    {
        private readonly HostScriptEngine m_engine;

        internal HostScriptProjects(HostScriptEngine engine)
        {
            m_engine = engine;
        }

        /// <summary>The primary project, or None.</summary>
        public IExtendedObject<IScriptProject> primary
        {
            get
            {
                int? handle = HostRuntime.Engine.Projects.PrimaryProject?.Handle;
                return handle == null ? null : m_engine.CreateScriptProject(handle.Value);
            }
        }
    }

    public class HostScriptProject : IScriptProject
    {
        private readonly HostScriptEngine m_engine;

        internal HostScriptProject(HostScriptEngine engine, int nProjectHandle)
        {
            m_engine = engine;
            handle = nProjectHandle;
        }

        public int handle { get; }

        public IList<IExtendedObject<IScriptObject>> get_children(bool recursive = false)
        {
            return m_engine.ScriptObjects(handle, HostRuntime.Engine.HostProjects.GetHostProject(handle).Structure.RootNodes, recursive);
        }

        public override string ToString() => HostRuntime.Engine.HostProjects.GetHostProject(handle)?.ToString() ?? $"project {handle}";
    }

    public class HostScriptObject : IScriptObject
    {
        private readonly HostScriptEngine m_engine;
        private readonly int m_nProjectHandle;

        internal HostScriptObject(HostScriptEngine engine, int nProjectHandle, Guid objectGuid)
        {
            m_engine = engine;
            m_nProjectHandle = nProjectHandle;
            guid = objectGuid;
        }

        public Guid guid { get; }

        private IPSNode Node => HostRuntime.Engine.HostProjects.GetHostProject(m_nProjectHandle).Structure.FindNode(guid, true);

        public string name => Node.GetName(false);

        public IList<IExtendedObject<IScriptObject>> get_children(bool recursive = false)
        {
            return m_engine.ScriptObjects(m_nProjectHandle, Node.GetNodes(), recursive);
        }

        public override string ToString() => name;
    }
}
