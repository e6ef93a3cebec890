// Stand-in of the host IDE: the engine, holding the open projects and the primary one.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Views;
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

    /// <summary>
    /// Messages go to the host's log, and in the main window to message boxes too; a prompt is
    /// answered by PromptHandler (MultipleChoiceHandler), else in the window by the user, else by its default.
    /// </summary>
    public class HostMessageService : IMessageService4
    {
        /// <summary>Answers prompts (message, choice, default, key); null: the default answer is taken.</summary>
        public Func<string, PromptChoice, PromptResult, string, PromptResult> PromptHandler { get; set; }

        /// <summary>Answers multiple-choice prompts (message, choices, default, key) with an index, -1 = dismissed.</summary>
        public Func<string, string[], int, string, int> MultipleChoiceHandler { get; set; }

        private static Form Window => HostRuntime.Engine.Frame?.Form;

        public void Error(string stMessage, string stMessageKey)
        {
            HostRuntime.Log.WriteLine($"Error [{stMessageKey}]: {stMessage}");
            if (Window != null)
            {
                MessageBox.Show(Window, stMessage, stMessageKey, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        public void Information(string stMessage, string stMessageKey)
        {
            HostRuntime.Log.WriteLine($"Information [{stMessageKey}]: {stMessage}");
            if (Window != null)
            {
                MessageBox.Show(Window, stMessage, stMessageKey, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        public PromptResult Prompt(string stMessage, PromptChoice choice, PromptResult defaultResult, string stMessageKey)
        {
            PromptResult result = PromptHandler?.Invoke(stMessage, choice, defaultResult, stMessageKey)
                ?? (Window != null ? AskUser(stMessage, choice, stMessageKey) : defaultResult);
            HostRuntime.Log.WriteLine($"Prompt [{stMessageKey}] ({choice}): {stMessage} → {result}");
            return result;
        }

        public int MultipleChoicePrompt(string stMessage, string[] choices, int nDefaultChoice, bool bCancelable, string stMessageKey)
        {
            int result = MultipleChoiceHandler?.Invoke(stMessage, choices, nDefaultChoice, stMessageKey)
                ?? (Window != null ? AskUser(stMessage, choices, nDefaultChoice, bCancelable, stMessageKey) : nDefaultChoice);
            HostRuntime.Log.WriteLine($"Prompt [{stMessageKey}] ({string.Join("/", choices)}): {stMessage} → {result}");
            return result;
        }

        private static PromptResult AskUser(string stMessage, PromptChoice choice, string stMessageKey)
        {
            var buttons = choice == PromptChoice.OKCancel ? MessageBoxButtons.OKCancel
                : choice == PromptChoice.YesNo ? MessageBoxButtons.YesNo : MessageBoxButtons.YesNoCancel;
            switch (MessageBox.Show(Window, stMessage, stMessageKey, buttons, MessageBoxIcon.Question))
            {
                case DialogResult.OK: return PromptResult.OK;
                case DialogResult.Yes: return PromptResult.Yes;
                case DialogResult.No: return PromptResult.No;
                default: return PromptResult.Cancel;
            }
        }

        /// <summary>A dialog with one button per choice; closing it (when cancelable) gives -1.</summary>
        private static int AskUser(string stMessage, string[] choices, int nDefaultChoice, bool bCancelable, string stMessageKey)
        {
            using (var form = new Form { Text = stMessageKey, FormBorderStyle = FormBorderStyle.FixedDialog, ControlBox = bCancelable, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, StartPosition = FormStartPosition.CenterParent, ShowInTaskbar = false })
            {
                var panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Padding = new Padding(10) };
                panel.Controls.Add(new Label { Text = stMessage, AutoSize = true, MaximumSize = new System.Drawing.Size(400, 0) });
                var buttons = new FlowLayoutPanel { AutoSize = true };
                int result = -1;
                for (int i = 0; i < choices.Length; i++)
                {
                    int index = i;
                    var button = new Button { Text = choices[i], AutoSize = true };
                    button.Click += (s, e) => { result = index; form.Close(); };
                    buttons.Controls.Add(button);
                    if (i == nDefaultChoice)
                    {
                        form.AcceptButton = button;
                    }
                }
                panel.Controls.Add(buttons);
                form.Controls.Add(panel);
                form.ShowDialog(Window);
                return result;
            }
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

        /// <summary>Set by the host program when it opens its main window.</summary>
        public IFrame Frame { get; set; }

        public ICommandManager CommandManager => (ICommandManager)ComponentModel.Singleton.GetSharedInstance(typeof(HostCommandManager));

        public object InvokeInPrimaryThread(Delegate method, object[] args, bool bSynchronous)
        {
            Form window = Frame?.Form;
            if (window == null || !window.InvokeRequired)
            {
                return method.DynamicInvoke(args);
            }
            if (bSynchronous)
            {
                return window.Invoke(method, args);
            }
            window.BeginInvoke(method, args);
            return null;
        }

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
