// Stand-in of the host IDE: the engine, holding the open projects and the primary one.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Host
{
    /// <summary>The open projects of the stand-in engine.</summary>
    public class HostProjects : IProjects
    {
        private readonly List<HostProject> m_projects = new List<HostProject>();
        private int m_nextHandle = 1;

        public IProject PrimaryProject { get; private set; }

        public IEnumerable<IProject> All => m_projects;

        /// <summary>Raised after the primary project changed: old handle, new handle (-1 for none).</summary>
        public event Action<int, int> PrimaryProjectSwitched;

        public IProject GetProjectByHandle(int nProjectHandle)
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
            m_projects.Add(project);
            if (primary)
            {
                SetPrimaryProject(project);
            }
            return project;
        }

        public void SetPrimaryProject(IProject project)
        {
            int oldHandle = PrimaryProject?.Handle ?? -1;
            PrimaryProject = project;
            PrimaryProjectSwitched?.Invoke(oldHandle, project?.Handle ?? -1);
        }

        public void CloseProject(IProject project)
        {
            if (PrimaryProject == project)
            {
                SetPrimaryProject(null);
            }
            m_projects.Remove((HostProject)project);
        }
    }

    /// <summary>The stand-in engine.</summary>
    [TypeGuid("{6B0E43E1-4F0B-4A5E-9C38-0A1E5C2B7E01}")]
    public class HostEngine : IEngine10
    {
        public HostProjects HostProjects { get; } = new HostProjects();

        public IProjects Projects => HostProjects;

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
