// Stand-in of the host IDE: the main window (the frame): a menu per command category, a menu of the
// view factories, the project navigator, the docked views, the message view and the status bar.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.MessageStorage;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.NavigatorControl;
using PELTELOR.ElreVia.Views;

namespace PELTELOR.ElreVia.Host
{
    /// <summary>
    /// The frame: views open docked by their default position (one tab control each for left,
    /// bottom and document); a view is opened once per factory and key.
    /// </summary>
    public class MainWindow : Form, IFrame
    {
        private readonly HostViewFactoryManager m_viewFactoryManager = new HostViewFactoryManager();
        private readonly Dictionary<string, IView> m_views = new Dictionary<string, IView>();
        private readonly Dictionary<DockingPosition, TabControl> m_docks = new Dictionary<DockingPosition, TabControl>();
        private readonly HostNavigatorControl m_navigator;
        private readonly ListView m_messages = new ListView { View = View.Details, Dock = DockStyle.Fill, FullRowSelect = true };

        /// <summary>Becomes the engine's frame at once: the navigator's decoration asks the frame for its views.</summary>
        public MainWindow(HostProject project)
        {
            HostRuntime.Engine.Frame = this;
            m_navigator = new HostNavigatorControl { Dock = DockStyle.Fill };
            Text = "ElreVia Host" + (project == null ? "" : " – " + project.Name);
            Size = new Size(1200, 800);
            foreach (DockingPosition position in new[] { DockingPosition.Left, DockingPosition.Bottom, DockingPosition.Document })
            {
                var tabs = new TabControl { Dock = DockStyle.Fill };
                tabs.MouseUp += OnTabsMouseUp;
                m_docks[position] = tabs;
            }
            var navigatorPage = new TabPage(m_navigator.Caption);
            navigatorPage.Controls.Add(m_navigator);
            m_docks[DockingPosition.Left].TabPages.Add(navigatorPage);
            m_messages.Columns.Add("Severity", 80);
            m_messages.Columns.Add("Message", 900);
            var messagesPage = new TabPage("Messages");
            messagesPage.Controls.Add(m_messages);
            m_docks[DockingPosition.Bottom].TabPages.Add(messagesPage);

            var right = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };
            right.Panel1.Controls.Add(m_docks[DockingPosition.Document]);
            right.Panel2.Controls.Add(m_docks[DockingPosition.Bottom]);
            var main = new SplitContainer { Dock = DockStyle.Fill };
            Load += (s, e) =>
            {
                main.SplitterDistance = 300;
                right.SplitterDistance = right.Height * 3 / 5;
            };
            main.Panel1.Controls.Add(m_docks[DockingPosition.Left]);
            main.Panel2.Controls.Add(right);
            Controls.Add(main);
            Controls.Add(new HostStatusBar());
            var menu = CreateMenu();
            Controls.Add(menu);
            MainMenuStrip = menu;

            HostMessageStorage storage = HostMessageStorage.Instance;
            foreach (KeyValuePair<IMessageCategory, IMessage> entry in storage.Messages)
            {
                ShowMessage(entry.Value);
            }
            storage.MessageAdded += (s, e) => HostRuntime.Engine.InvokeInPrimaryThread(new Action<IMessage>(ShowMessage), new object[] { e.Value }, false);
        }

        public Form Form => this;

        public IViewFactoryManager ViewFactoryManager => m_viewFactoryManager;

        public event EventHandler<ViewEventArgs> ViewClosed;

        /// <summary>The view that holds the focus, null when none does.</summary>
        public IView ActiveView => GetViews().FirstOrDefault(view => view.Control.ContainsFocus);

        public IView[] GetViews() => m_views.Values.Prepend(m_navigator).ToArray();

        public IView OpenView(Guid viewFactoryGuid, string stSecondaryKey)
        {
            string key = viewFactoryGuid + "/" + stSecondaryKey;
            if (!m_views.TryGetValue(key, out IView view))
            {
                IViewFactory factory = m_viewFactoryManager.GetEditorViewFactory(viewFactoryGuid)
                    ?? throw new ArgumentException($"No view factory {viewFactoryGuid} is registered.");
                view = factory.Create();
                (view as INotifyOnVisibilityChanged)?.EnableVisibilityChangeNotification();
                view.Control.Dock = DockStyle.Fill;
                var page = new TabPage(view.Caption) { Tag = view };
                page.Controls.Add(view.Control);
                m_docks[view.DefaultDockingPosition].TabPages.Add(page);
                m_views[key] = view;
            }
            TabPage viewPage = PageOf(view);
            ((TabControl)viewPage.Parent).SelectedTab = viewPage;
            (view as INotifyOnVisibilityChanged)?.OnVisibilityChanged(true);
            return view;
        }

        public void CloseView(IView view)
        {
            string key = m_views.FirstOrDefault(entry => entry.Value == view).Key;
            if (key == null)
            {
                return;
            }
            m_views.Remove(key);
            (view as INotifyOnVisibilityChanged)?.OnVisibilityChanged(false);
            TabPage page = PageOf(view);
            page.Parent.Controls.Remove(page);
            page.Dispose();
            ViewClosed?.Invoke(this, new ViewEventArgs(view));
        }

        public void UpdateCaption(IView view)
        {
            TabPage page = PageOf(view);
            if (page != null)
            {
                page.Text = view.Caption;
            }
        }

        /// <summary>The commands offered in context menus, run as from a context menu.</summary>
        public void DisplayContextMenu(Guid contextMenuGuid, object context, object selection, Control control, Point position)
        {
            var menu = new ContextMenuStrip();
            foreach (ICommand command in HostRuntime.Engine.CommandManager.Commands.Where(c => c.IsVisible(true)))
            {
                ToolStripItem item = menu.Items.Add(command.Name, command.SmallIcon?.ToBitmap(), (s, e) => command.Execute(true));
                item.Enabled = command.Enabled;
            }
            menu.Show(control, position);
        }

        private static TabPage PageOf(IView view) => (TabPage)view.Control.Parent;

        private MenuStrip CreateMenu()
        {
            var menu = new MenuStrip();
            var file = new ToolStripMenuItem("File");
            file.DropDownItems.Add("Save", null, (s, e) => HostRuntime.Engine.Projects.PrimaryProject?.Save());
            file.DropDownItems.Add("Exit", null, (s, e) => Close());
            menu.Items.Add(file);
            foreach (IGrouping<Guid, ICommand> category in HostRuntime.Engine.CommandManager.Commands.GroupBy(c => c.Category))
            {
                var categoryItem = new ToolStripMenuItem(ComponentModel.Singleton.GetSharedInstance<ICommandCategory>(category.Key)?.Text ?? category.Key.ToString());
                foreach (ICommand command in category.OrderBy(c => c.Name))
                {
                    var item = new ToolStripMenuItem(command.Name, command.SmallIcon?.ToBitmap(), (s, e) => command.Execute(false)) { ToolTipText = command.Description, Tag = command };
                    categoryItem.DropDownItems.Add(item);
                }
                // Enabled and visible as the commands say when the menu opens.
                categoryItem.DropDownOpening += (s, e) =>
                {
                    foreach (ToolStripMenuItem item in categoryItem.DropDownItems)
                    {
                        var command = (ICommand)item.Tag;
                        item.Visible = command.IsVisible(false);
                        item.Enabled = command.Enabled;
                    }
                };
                menu.Items.Add(categoryItem);
            }
            var views = new ToolStripMenuItem("Views");
            foreach (Guid factoryGuid in m_viewFactoryManager.ViewFactoryGuids)
            {
                views.DropDownItems.Add(m_viewFactoryManager.GetEditorViewFactory(factoryGuid).Name, null, (s, e) => OpenView(factoryGuid, string.Empty));
            }
            menu.Items.Add(views);
            return menu;
        }

        private void ShowMessage(IMessage message)
        {
            var item = new ListViewItem(new[] { message.Severity.ToString(), HostMessageStorage.Format(message) });
            if (message.Severity == Severity.Error)
            {
                item.ForeColor = Color.Red;
            }
            m_messages.Items.Add(item).EnsureVisible();
        }

        /// <summary>A right click on a view's tab offers to close it.</summary>
        private void OnTabsMouseUp(object sender, MouseEventArgs e)
        {
            var tabs = (TabControl)sender;
            TabPage page = Enumerable.Range(0, tabs.TabCount).Where(i => tabs.GetTabRect(i).Contains(e.Location)).Select(i => tabs.TabPages[i]).FirstOrDefault();
            if (e.Button == MouseButtons.Right && page?.Tag is IView view)
            {
                var menu = new ContextMenuStrip();
                menu.Items.Add("Close", null, (s, a) => CloseView(view));
                menu.Show(tabs, e.Location);
            }
        }
    }
}
