// Stand-in of the host IDE: the engine, holding the open projects and the primary one.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.Host
{
    /// <summary>The open projects of the stand-in engine.</summary>
    public class HostProjects : IProjects5
    {
        private readonly HostEngine m_engine;
        private readonly List<HostProject> m_projects = new List<HostProject>();
        private int m_nextHandle = 1;

        internal HostProjects(HostEngine engine)
        {
            m_engine = engine;
        }

        public IProject PrimaryProject { get; private set; }

        public IEnumerable<IProject> All => m_projects;

        /// <summary>Raised before a project closes; a handler may cancel.</summary>
        public event EventHandler<ProjectClosingEventArgs> ProjectClosing;

        public IProject GetProjectByHandle(int nProjectHandle) => GetHostProject(nProjectHandle);

        public HostProject GetHostProject(int nProjectHandle)
        {
            return m_projects.FirstOrDefault(p => p.Handle == nProjectHandle);
        }

        /// <summary>Opens a project file, creating an empty one when it does not exist.</summary>
        public HostProject OpenProject(string path, bool primary)
        {
            if (!File.Exists(path))
            {
                new HostProjectFile().Write(path);
            }
            var project = new HostProject(m_nextHandle++, path);
            project.Load(HostProjectFile.Read(path));
            m_projects.Add(project);
            if (primary)
            {
                SetPrimaryProject(project);
            }
            return project;
        }

        public IProject CreateProject(string stNewProjectDirectory, string stNewProjectFileName, string stProfileName, Profile profile, IProjectSource source, ProjectAttributes attributes)
        {
            var project = new HostProject(m_nextHandle++, Path.Combine(stNewProjectDirectory, stNewProjectFileName), attributes.HasFlag(ProjectAttributes.ReadOnly));
            project.Structure.Filling = true;
            void Take(Guid parentGuid, IProjectSourceNode node)
            {
                project.Structure.Add(parentGuid, node.ObjectGuid, node.GetObject(), node.Name, node.GetProperties(), -1);
                node.MarkAsTaken();
                foreach (IProjectSourceNode child in node.ChildNodes.OfType<IProjectSourceNode>())
                {
                    Take(node.ObjectGuid, child);
                }
            }
            foreach (IProjectSourceNode root in source?.RootNodes ?? Enumerable.Empty<IProjectSourceNode>())
            {
                Take(Guid.Empty, root);
            }
            project.Structure.Filling = false;
            m_projects.Add(project);
            if (!project.ReadOnly)
            {
                project.Save();
            }
            return project;
        }

        public void SetPrimaryProject(IProject project)
        {
            int oldHandle = PrimaryProject?.Handle ?? -1;
            var args = new PrimaryProjectSwitchedEventArgs(oldHandle, project?.Handle ?? -1);
            m_engine.OnBeforePrimaryProjectSwitched(args);
            PrimaryProject = project;
            m_engine.OnPrimaryProjectSwitched(args);
        }

        /// <summary>Closes a project unless a ProjectClosing handler cancels; true when closed.</summary>
        public bool CloseProject(IProject project)
        {
            var args = new ProjectClosingEventArgs(project.Handle);
            ProjectClosing?.Invoke(this, args);
            if (args.Cancelled)
            {
                HostRuntime.Log.WriteLine($"Closing {project.Name} cancelled: {args.CancelReason.Message}");
                return false;
            }
            if (PrimaryProject == project)
            {
                SetPrimaryProject(null);
            }
            m_projects.Remove((HostProject)project);
            return true;
        }
    }

    /// <summary>Messages go to the host's log; a prompt is answered by PromptHandler, else by its default.</summary>
    public class HostMessageService : IMessageService3
    {
        /// <summary>Answers prompts (message, choice, default, key); null: the default answer is taken.</summary>
        public Func<string, PromptChoice, PromptResult, string, PromptResult> PromptHandler { get; set; }

        public void Error(string stMessage, string stMessageKey) => HostRuntime.Log.WriteLine($"Error [{stMessageKey}]: {stMessage}");

        public void Information(string stMessage, string stMessageKey) => HostRuntime.Log.WriteLine($"Information [{stMessageKey}]: {stMessage}");

        public PromptResult Prompt(string stMessage, PromptChoice choice, PromptResult defaultResult, string stMessageKey)
        {
            PromptResult result = PromptHandler?.Invoke(stMessage, choice, defaultResult, stMessageKey) ?? defaultResult;
            HostRuntime.Log.WriteLine($"Prompt [{stMessageKey}] ({choice}): {stMessage} → {result}");
            return result;
        }
    }

    /// <summary>Temporary folders below the system's temporary folder, one per key.</summary>
    public class HostTemporaryFileService : ITemporaryFileService
    {
        public string GetTempFolder(string stKey)
        {
            string folder = Path.Combine(Path.GetTempPath(), "ElreViaHost", stKey);
            Directory.CreateDirectory(folder);
            return folder;
        }
    }

    /// <summary>The stand-in engine.</summary>
    [TypeGuid("{6B0E43E1-4F0B-4A5E-9C38-0A1E5C2B7E01}")]
    public class HostEngine : IEngine10
    {
        public HostEngine()
        {
            HostProjects = new HostProjects(this);
        }

        public HostProjects HostProjects { get; }

        public IProjects Projects => HostProjects;

        public HostMessageService HostMessageService { get; } = new HostMessageService();

        public IMessageService MessageService => HostMessageService;

        public ITemporaryFileService TemporaryFileService { get; } = new HostTemporaryFileService();

        public event EventHandler<PrimaryProjectSwitchedEventArgs> BeforePrimaryProjectSwitched;

        public event EventHandler<PrimaryProjectSwitchedEventArgs> PrimaryProjectSwitched;

        internal void OnBeforePrimaryProjectSwitched(PrimaryProjectSwitchedEventArgs args) => BeforePrimaryProjectSwitched?.Invoke(this, args);

        internal void OnPrimaryProjectSwitched(PrimaryProjectSwitchedEventArgs args) => PrimaryProjectSwitched?.Invoke(this, args);

        /// <summary>Progress is written to the host's log.</summary>
        public IProgressCallback StartLengthyOperation()
        {
            return new ConsoleProgress(HostRuntime.Log);
        }

        private class ConsoleProgress : IProgressCallback
        {
            private readonly TextWriter m_log;

            public ConsoleProgress(TextWriter log)
            {
                m_log = log;
            }

            public void NextTask(string stTask) => m_log.WriteLine("  … " + stTask);

            public void NextTask(string stTask, int nTotal, string stUnit) => m_log.WriteLine($"  … {stTask} ({nTotal} {stUnit})");

            public void TaskProgress(string stInfo)
            {
            }

            public void Finish()
            {
            }
        }
    }
}
