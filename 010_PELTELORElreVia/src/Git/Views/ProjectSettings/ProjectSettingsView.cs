/*
 * Hosts a read-only text box that shows the primary project's Git storage path, kept current by a
 * model and controller pair built in the constructor. Subscriptions to the Git integration
 * publisher open when the window handle is created and are disposed when it is destroyed. A
 * primary-project switch refreshes the view only while it is visible, and every call of
 * OnVisibilityChanged(true) refreshes it. A pending project switch or Git deinitialization closes
 * the view instead. A refresh calls the controller's RequestModelUpdate, which reloads the model
 * and then calls back OnModelChangedNotification to copy the path into the text box.
 */
namespace PELTELOR.ElreVia.Git.Views.ProjectSettings {
    using PELTELOR.ElreVia.Core;
    using PELTELOR.ElreVia.Core.OnlineHelp;
    using PELTELOR.ElreVia.Core.Views;
    using PELTELOR.ElreVia.Git.GitIntegration.Events;
    using PELTELOR.ElreVia.GitIntegrationWin.Properties;
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.Reactive.Disposables;
    using System.Windows.Forms;

    [ExcludeFromCodeCoverage]
    [AssociatedOnlineHelpTopic("elrevia_git.chm::/_git_view_project_settings.htm")]
    public partial class ProjectSettingsView : UserControl, IView3, IView2, IView, INotifyOnVisibilityChanged {
        /// <summary>
        /// Composite of the publisher subscriptions, null whenever none are open, so
        /// UnsubscribeFromObservables can run repeatedly without harm.
        /// </summary>
        private IDisposable m_subscriptions;
        private readonly ProjectSettingsViewController m_controller;
        private readonly ProjectSettingsViewModel m_model;

        public ProjectSettingsViewController Controller { get { return this.m_controller; } }
        public ProjectSettingsViewModel Model { get { return m_model; } }
        public bool IsVisible { get; private set; }
        /// <summary>
        /// Backs ActivePaneIndex: true stands for pane 0 and false for pane 1.
        /// </summary>
        private bool InterfaceActive { get; set; } = true;

        public ProjectSettingsView() {
            InitializeComponent();
            m_model = new ProjectSettingsViewModel();
            m_controller = new ProjectSettingsViewController(this.Model, this);
        }

        #region Interface Implementations

        #region IView3

        /// <summary>
        /// Maps the pane index onto InterfaceActive; only 0 and 1 are accepted, so setting 2 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public int ActivePaneIndex {
            set {
                var activePaneIndex = value;
                switch (activePaneIndex) {
                    case 0:
                        this.InterfaceActive = true;
                        break;
                    case 1:
                        this.InterfaceActive = false;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(value), value, "The value has to be within a range between 0 and 1");
                }
            }
            get { return InterfaceActive ? 0 : 1; }
        }

        public bool CollapseByDefault {
            get {
                return false;
            }
        }

        #endregion IView3

        #region IView

        public Control Control { get { return this; } }
        public Control[] Panes { get { return new Control[] { this }; } }
        public string Caption { get { return Strings.GitProjectSettings_Caption; } }
        public string Description { get { return Caption; } }
        public Icon SmallIcon { get { return default(Icon); } }
        public Icon LargeIcon { get { return this.SmallIcon; } }
        public DockingPosition DefaultDockingPosition { get { return DockingPosition.Bot; } }
        public DockingPosition PossibleDockingPositions { get { return DockingPosition.Bot; } }

        #endregion IView

        #region IView2

        public bool CanExecuteStandardCommand(Guid commandGuid) {
            return false;
        }

        public void ExecuteStandardCommand(Guid commandGuid) {
        }

        #endregion IView2

        #endregion Interface Implementations

        #region IView
        /// <summary>
        /// The refresh runs before IsVisible is set, and it runs on every call with true, including
        /// one made while the view is already visible.
        /// </summary>
        public void OnVisibilityChanged(bool bVisible) {
            if (bVisible) {
                this.RequestModelUpdate();
            }
            this.IsVisible = bVisible;
        }

        public void EnableVisibilityChangeNotification() {
            // notification always enabled
        }

        private void SubscribeToObservables() {
            // Disposes any earlier subscriptions first, so calling this twice never leaves two
            // sets open.
            this.UnsubscribeFromObservables();

            ProjectSettingsView instance = this;
            CompositeDisposable subscriptions = new CompositeDisposable();

            // Error and completion notifications from each stream are ignored; only value
            // notifications cause any action.
            subscriptions.Add(
                APEnvironment.GitIntegration.Publisher.WhenEnginePrimaryProjectSwitched
                .Subscribe(
                    this.OnDataChanged,
                    exception => {
                    },
                    () => {
                    }));
            subscriptions.Add(
                APEnvironment.GitIntegration.Publisher.BeforePrimaryProjectSwitched
                .Subscribe(
                    project => {
                        this.OnDataInvalidated();
                    },
                    exception => {
                    },
                    () => {
                    }));
            subscriptions.Add(
                APEnvironment.GitIntegration.Publisher.BeforeGitDeinitialized
                .Subscribe(
                    project => {
                        this.OnDataInvalidated();
                    },
                    exception => {
                    },
                    () => {
                    }));

            instance.m_subscriptions = subscriptions;
        }

        private void OnDataInvalidated() {
            try {
                // Closing the view is the whole reaction to invalidation; exceptions from the
                // frame are swallowed so that handling a publisher notification does not fail.
                APEnvironment.Engine.Frame.CloseView(this);
            } catch {
                // Possible null reference exceptions when trying to deinitialize the view or trying to refresh a non existent project
            }
        }

        private void UnsubscribeFromObservables() {
            if (this.m_subscriptions != null) {
                this.m_subscriptions.Dispose();
                this.m_subscriptions = null;
            }
        }
        #endregion

        protected override void OnHandleCreated(EventArgs e) {
            base.OnHandleCreated(e);
            this.SubscribeToObservables();
        }

        /// <summary>
        /// Unsubscribes before the base teardown runs, so publisher events stop arriving first.
        /// </summary>
        protected override void OnHandleDestroyed(EventArgs e) {
            this.UnsubscribeFromObservables();
            base.OnHandleDestroyed(e);
        }

        /// <summary>
        /// The event payload is not used; while the view is hidden the switch is skipped and the
        /// next OnVisibilityChanged(true) refreshes instead.
        /// </summary>
        private void OnDataChanged(IEnginePrimaryProjectSwitched enginePrimaryProjectSwitched) {
            try {
                if (this.IsVisible) {
                    this.RequestModelUpdate();
                }
            }catch {
                // Possible null reference exceptions when trying to deinitialize the view or trying to refresh a non existent project
            }
        }

        public void RequestModelUpdate() {
            this.Controller.RequestModelUpdate();
        }

        public void OnModelChangedNotification() {
            // The controller calls this after it has updated Model, so the text shows the path
            // that was just loaded.
            this.m_projectStoragePathTextBox.Text = Model.GitProjectSettingsModel.GitProjectStoragePath;
        }
        public string ProjectStoragePathTextBoxText { get { return this.m_projectStoragePathTextBox.Text; } }
    }
}
