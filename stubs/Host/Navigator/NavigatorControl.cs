// Stand-in of the host IDE: the project navigator and its extension points (PELTELOR.ElreVia.NavigatorControl).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.Host;

namespace PELTELOR.ElreVia.NavigatorControl
{
    /// <summary>A view showing the objects of a project as a tree.</summary>
    public interface INavigatorControl
    {
        /// <summary>Draws the nodes of these objects anew (Guid.Empty: the project node).</summary>
        void UpdateNodes(Guid[] objectGuids);
    }

    /// <summary>Lets a plug-in change how an object's node is drawn: text, colours, font, decorating icons.</summary>
    public delegate void NavigatorRenderingCallback(INavigatorControl control, IMetaObjectStub metaObject, object data, ref string stText, ref Color foreColor, ref Color backColor, ref FontStyle fontStyle, ref Icon[] decoratingIcons);

    /// <summary>The same for the project's own node.</summary>
    public delegate void NavigatorProjectRenderingCallback(INavigatorControl control, int nProjectHandle, ref string stText, ref Color foreColor, ref Color backColor, ref FontStyle fontStyle, ref Icon[] decoratingIcons);

    public delegate Icon NavigatorIconCallback(INavigatorControl control, IMetaObjectStub metaObject);

    public delegate bool NavigatorControlFilterCallback(INavigatorControl control, IMetaObjectStub metaObject);

    public delegate void NavigatorActionButtonCallback(INavigatorControl control, IMetaObjectStub metaObject);

    /// <summary>A plug-in's additions to every navigator, registered by its TypeGuid; each callback may be null.</summary>
    public interface INavigatorControlExtension4
    {
        NavigatorRenderingCallback GetAdditionalRenderingCallback(INavigatorControl control);

        NavigatorIconCallback GetAdditionalIconCallback(INavigatorControl control);

        NavigatorControlFilterCallback GetAdditionalFilterCallback(INavigatorControl control);

        NavigatorActionButtonCallback GetAdditionalActionButtonCallback(INavigatorControl control);

        NavigatorProjectRenderingCallback GetProjectRenderingCallback(INavigatorControl control);
    }

    /// <summary>
    /// The project navigator of the main window: the primary project's objects as a tree, each node
    /// drawn through the rendering callbacks of the registered extensions (their decorating icons
    /// stand side by side before the name). Follows the primary project and its changes.
    /// </summary>
    public class HostNavigatorControl : UserControl, IView, INavigatorControl
    {
        private const int ICON_SIZE = 16;
        private const int MAX_ICONS = 3;
        private readonly TreeView m_tree = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
        private readonly ImageList m_images = new ImageList { ImageSize = new Size(ICON_SIZE * MAX_ICONS, ICON_SIZE), ColorDepth = ColorDepth.Depth32Bit };
        private readonly List<NavigatorRenderingCallback> m_renderingCallbacks = new List<NavigatorRenderingCallback>();
        private readonly List<NavigatorProjectRenderingCallback> m_projectCallbacks = new List<NavigatorProjectRenderingCallback>();
        private readonly IObjectManager20 m_objectManager = new HostObjectManager();
        private IProjectStructure8 m_structure;

        public HostNavigatorControl()
        {
            m_images.Images.Add(string.Empty, new Bitmap(ICON_SIZE * MAX_ICONS, ICON_SIZE));
            m_tree.ImageList = m_images;
            m_tree.AfterSelect += OnAfterSelect;
            Controls.Add(m_tree);
            // Only the rendering and project-rendering callbacks are collected, once, when the
            // control is built. The icon, filter and action-button callbacks of the extensions are
            // never asked for in this stub, so they have no effect on its tree.
            foreach (INavigatorControlExtension4 extension in ComponentModel.Singleton.GetSharedInstances<INavigatorControlExtension4>())
            {
                NavigatorRenderingCallback rendering = extension.GetAdditionalRenderingCallback(this);
                NavigatorProjectRenderingCallback projectRendering = extension.GetProjectRenderingCallback(this);
                if (rendering != null)
                {
                    m_renderingCallbacks.Add(rendering);
                }
                if (projectRendering != null)
                {
                    m_projectCallbacks.Add(projectRendering);
                }
            }
            HostRuntime.Engine.PrimaryProjectSwitched += (s, e) => BuildTree();
            BuildTree();
        }

        /// <summary>The node of each object (by GUID; Guid.Empty: the project).</summary>
        public IEnumerable<TreeNode> Nodes => AllNodes(m_tree.Nodes);

        private static IEnumerable<TreeNode> AllNodes(TreeNodeCollection nodes) => nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(AllNodes(n.Nodes)));

        private void BuildTree()
        {
            if (m_structure != null)
            {
                m_structure.TransactionCompleted -= OnTransactionCompleted;
            }
            m_tree.BeginUpdate();
            m_tree.Nodes.Clear();
            IProject project = HostRuntime.Engine.Projects.PrimaryProject;
            m_structure = project == null ? null : m_objectManager.GetProjectStructure(project.Handle);
            if (m_structure != null)
            {
                m_structure.TransactionCompleted += OnTransactionCompleted;
                var root = new TreeNode(project.Name) { Tag = Guid.Empty };
                AddNodes(root.Nodes, m_structure.RootNodes);
                m_tree.Nodes.Add(root);
                root.ExpandAll();
                foreach (TreeNode node in Nodes)
                {
                    Render(node);
                }
            }
            m_tree.EndUpdate();
        }

        private static void AddNodes(TreeNodeCollection target, IEnumerable<IPSNode> nodes)
        {
            foreach (IPSNode node in nodes)
            {
                var treeNode = new TreeNode(node.GetName(false)) { Tag = node.ObjectGuid };
                AddNodes(treeNode.Nodes, node.GetNodes());
                target.Add(treeNode);
            }
        }

        private void OnTransactionCompleted(object sender, PSTransactionCompletedEventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(BuildTree));
            }
            else
            {
                BuildTree();
            }
        }

        /// <summary>The selected object becomes the project's selection (none for the project node).</summary>
        private void OnAfterSelect(object sender, TreeViewEventArgs e)
        {
            HostProject project = HostRuntime.Engine.HostProjects.GetHostProject(HostRuntime.Engine.Projects.PrimaryProject?.Handle ?? -1);
            if (project != null)
            {
                var objectGuid = (Guid)e.Node.Tag;
                project.SelectedSVNodes = objectGuid == Guid.Empty
                    ? new ISVNode[0]
                    : new ISVNode[] { new SelectedNode(objectGuid, m_objectManager.GetMetaObjectStub(project.Handle, objectGuid).ObjectType) };
            }
        }

        private class SelectedNode : ISVNode
        {
            public SelectedNode(Guid objectGuid, Type objectType)
            {
                ObjectGuid = objectGuid;
                ObjectType = objectType;
            }

            public Guid ObjectGuid { get; }

            public Type ObjectType { get; }
        }

        public void UpdateNodes(Guid[] objectGuids)
        {
            var guids = new HashSet<Guid>(objectGuids);
            foreach (TreeNode node in Nodes.Where(n => guids.Contains((Guid)n.Tag)))
            {
                Render(node);
            }
        }

        /// <summary>Asks the callbacks for the node's text, colours, font and decorating icons.</summary>
        private void Render(TreeNode node)
        {
            IProject project = HostRuntime.Engine.Projects.PrimaryProject;
            var objectGuid = (Guid)node.Tag;
            IMetaObjectStub metaObject = objectGuid == Guid.Empty ? null : m_objectManager.GetMetaObjectStub(project.Handle, objectGuid);
            string text = metaObject == null ? project.Name : metaObject.Name;
            Color foreColor = m_tree.ForeColor;
            Color backColor = m_tree.BackColor;
            FontStyle fontStyle = FontStyle.Regular;
            Icon[] icons = null;
            try
            {
                if (metaObject == null)
                {
                    foreach (NavigatorProjectRenderingCallback callback in m_projectCallbacks)
                    {
                        callback(this, project.Handle, ref text, ref foreColor, ref backColor, ref fontStyle, ref icons);
                    }
                }
                else
                {
                    foreach (NavigatorRenderingCallback callback in m_renderingCallbacks)
                    {
                        // The data argument is always null in this stub. A callback that throws is
                        // only logged, and it skips the remaining callbacks for this node, which
                        // keeps whatever the earlier callbacks set.
                        callback(this, metaObject, null, ref text, ref foreColor, ref backColor, ref fontStyle, ref icons);
                    }
                }
            }
            catch (Exception ex)
            {
                HostRuntime.Log.WriteLine($"Navigator decoration of {text}: {ex.Message}");
            }
            node.Text = text;
            node.ForeColor = foreColor;
            node.BackColor = backColor;
            node.NodeFont = fontStyle == FontStyle.Regular ? null : new Font(m_tree.Font, fontStyle);
            node.ImageKey = node.SelectedImageKey = GetImageKey(icons);
        }

        /// <summary>One image per combination of icons: the icons side by side.</summary>
        private string GetImageKey(Icon[] icons)
        {
            if (icons == null || icons.Length == 0)
            {
                return string.Empty;
            }
            string key = string.Join(",", icons.Take(MAX_ICONS).Select(RuntimeHelpers.GetHashCode));
            if (!m_images.Images.ContainsKey(key))
            {
                var image = new Bitmap(ICON_SIZE * MAX_ICONS, ICON_SIZE);
                using (Graphics g = Graphics.FromImage(image))
                {
                    for (int i = 0; i < Math.Min(icons.Length, MAX_ICONS); i++)
                    {
                        g.DrawIcon(icons[i], new Rectangle(i * ICON_SIZE, 0, ICON_SIZE, ICON_SIZE));
                    }
                }
                m_images.Images.Add(key, image);
            }
            return key;
        }

        #region IView
        public Control Control => this;

        public Control[] Panes => new Control[] { this };

        public string Caption => "Project";

        public string Description => Caption;

        public Icon SmallIcon => null;

        public Icon LargeIcon => null;

        public DockingPosition DefaultDockingPosition => DockingPosition.Left;

        public DockingPosition PossibleDockingPositions => DockingPosition.Left;
        #endregion
    }
}
