// Stand-in of the host IDE: the script engine's interfaces for script drivers (PELTELOR.ElreVia.ScriptEngine).
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.ScriptEngine.BasicFunctionality;

namespace PELTELOR.ElreVia.ScriptEngine
{
    /// <summary>A driver the script engine loads into each script run: it publishes its objects there.</summary>
    public interface IScriptDriver
    {
        void OnDriverLoad(IScriptExecutor executor);
    }

    /// <summary>A script run: the names its script sees.</summary>
    public interface IScriptExecutor
    {
        void ProvideObjectForScript(string stName, object value);
    }

    /// <summary>Gives the script objects of the extendable types further attributes.</summary>
    public interface IObjectExtender
    {
        IEnumerable<Type> ExtendableTypes { get; }

        IEnumerable<object> GetExtensions<T>(IExtendedObject<T> extendedObject) where T : IBaseObject<T>;
    }

    /// <summary>The script engine: makes a .NET type (an enum, say) reachable from scripts.</summary>
    public interface IScriptEngine
    {
        object PrepareType(Type type);
    }

    /// <summary>The script objects of projects and of their objects, extended by the object extenders.</summary>
    public interface IScriptDriverProjects
    {
        /// <summary>Null when the handle names no open project.</summary>
        IExtendedObject<IScriptProject> CreateScriptProject(int nProjectHandle);

        IExtendedObject<IScriptObject> CreateScriptObject(IExtendedObject<IScriptProject> scriptProject, Guid objectGuid);
    }
}

namespace PELTELOR.ElreVia.ScriptEngine.BasicFunctionality
{
    /// <summary>A script object of the host (a project, an object of a project).</summary>
    public interface IBaseObject<T> where T : IBaseObject<T>
    {
    }

    /// <summary>A script object as scripts see it: its own attributes and those of its extensions.</summary>
    public interface IExtendedObject<T> where T : IBaseObject<T>
    {
        T BaseObject { get; }
    }

    public interface IScriptProject : IBaseObject<IScriptProject>
    {
        int handle { get; }
    }

    public interface IScriptObject : IBaseObject<IScriptObject>
    {
        Guid guid { get; }
    }
}
