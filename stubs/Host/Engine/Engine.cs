// Stand-in of the host IDE: the engine and its projects (PELTELOR.ElreVia.Core).
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.Core
{
    /// <summary>A project the engine holds.</summary>
    public interface IProject
    {
        int Handle { get; }

        string Name { get; }

        string Path { get; }

        bool ReadOnly { get; }

        /// <summary>The nodes selected in the project tree.</summary>
        ISVNode[] SelectedSVNodes { get; }

        void SetDirty();

        /// <summary>Writes the project file (not for read-only projects).</summary>
        void Save();

        /// <summary>Closes the project unless a ProjectClosing handler cancels; true when closed.</summary>
        bool Close();
    }

    /// <summary>The open projects.</summary>
    public interface IProjects
    {
        IProject PrimaryProject { get; }

        IProject GetProjectByHandle(int nProjectHandle);

        IEnumerable<IProject> All { get; }
    }

    [Flags]
    public enum ProjectAttributes
    {
        None = 0,
        /// <summary>The project's objects cannot be changed and it is never written.</summary>
        ReadOnly = 1,
    }

    public interface IProjects5 : IProjects
    {
        /// <summary>
        /// Creates a project file stNewProjectFileName in stNewProjectDirectory holding the objects
        /// of the source's nodes (with their GUIDs); it does not become the primary project.
        /// </summary>
        IProject CreateProject(string stNewProjectDirectory, string stNewProjectFileName, string stProfileName, Profile profile, IProjectSource source, ProjectAttributes attributes);
    }

    /// <summary>Reports the progress of a lengthy operation.</summary>
    public interface IProgressCallback
    {
        void NextTask(string stTask);

        void NextTask(string stTask, int nTotal, string stUnit);

        void TaskProgress(string stInfo);

        void Finish();
    }

    public enum PromptChoice
    {
        OKCancel,
        YesNo,
        YesNoCancel,
    }

    public enum PromptResult
    {
        OK,
        Cancel,
        Yes,
        No,
    }

    /// <summary>Messages to the user; each has a key by which the user may silence it.</summary>
    public interface IMessageService
    {
        void Error(string stMessage, string stMessageKey);

        void Information(string stMessage, string stMessageKey);
    }

    public interface IMessageService3 : IMessageService
    {
        PromptResult Prompt(string stMessage, PromptChoice choice, PromptResult defaultResult, string stMessageKey);
    }

    public interface IMessageService4 : IMessageService3
    {
        /// <summary>Asks the user to pick one of the choices; the index picked, -1 when dismissed.</summary>
        int MultipleChoicePrompt(string stMessage, string[] choices, int nDefaultChoice, bool bCancelable, string stMessageKey);
    }

    /// <summary>Folders for temporary files.</summary>
    public interface ITemporaryFileService
    {
        /// <summary>The folder for the given key (the same folder for the same key), created when missing.</summary>
        string GetTempFolder(string stKey);
    }

    /// <summary>The primary project changed; handles are -1 for none.</summary>
    public class PrimaryProjectSwitchedEventArgs : EventArgs
    {
        public PrimaryProjectSwitchedEventArgs(int nOldProjectHandle, int nNewProjectHandle)
        {
            OldProjectHandle = nOldProjectHandle;
            NewProjectHandle = nNewProjectHandle;
        }

        public int OldProjectHandle { get; }

        public int NewProjectHandle { get; }
    }

    public interface IEngine
    {
        IMessageService MessageService { get; }

        IProgressCallback StartLengthyOperation();

        event EventHandler<PrimaryProjectSwitchedEventArgs> BeforePrimaryProjectSwitched;

        event EventHandler<PrimaryProjectSwitchedEventArgs> PrimaryProjectSwitched;
    }

    public interface IEngine8 : IEngine
    {
        ITemporaryFileService TemporaryFileService { get; }
    }

    public interface IEngine10 : IEngine8
    {
        IProjects Projects { get; }

        /// <summary>The main window; null in batch mode.</summary>
        IFrame Frame { get; }

        ICommandManager CommandManager { get; }

        /// <summary>Calls the delegate on the main window's thread (at once when there is none); waits when bSynchronous.</summary>
        object InvokeInPrimaryThread(Delegate method, object[] args, bool bSynchronous);
    }
}
