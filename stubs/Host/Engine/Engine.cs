// Stand-in of the host IDE: the engine and its projects (PELTELOR.ElreVia.Core).
using System.Collections.Generic;

namespace PELTELOR.ElreVia.Core
{
    /// <summary>A project the engine holds.</summary>
    public interface IProject
    {
        int Handle { get; }

        string Name { get; }

        string Path { get; }

        void SetDirty();
    }

    /// <summary>The open projects.</summary>
    public interface IProjects
    {
        IProject PrimaryProject { get; }

        IProject GetProjectByHandle(int nProjectHandle);

        IEnumerable<IProject> All { get; }
    }

    /// <summary>Reports the progress of a lengthy operation.</summary>
    public interface IProgressCallback
    {
        void NextTask(string stTask);

        void NextTask(string stTask, int nTotal, string stUnit);

        void TaskProgress(string stInfo);

        void Finish();
    }

    public interface IEngine
    {
    }

    public interface IEngine8 : IEngine
    {
    }

    public interface IEngine10 : IEngine8
    {
        IProjects Projects { get; }

        IProgressCallback StartLengthyOperation();
    }
}
