namespace PELTELOR.ElreVia.GitIntegrationWin.UI
{
    using System;
    using System.Windows.Forms;
    using PELTELOR.ElreVia.Core.OnlineHelp;
    using PELTELOR.ElreVia.Git;
    using PELTELOR.ElreVia.Git.GitIntegration;
    using PELTELOR.ElreVia.Git.Services;
    using PELTELOR.ElreVia.GitIntegrationWin.Properties;
    using ValidationResult = Git.Services.FileSystemService.ValidationResult;

    /// <summary>
    /// Dialog for the git project storage invalid state handling from <see cref="GitIntegration"/>.
    /// </summary>
    [AssociatedOnlineHelpTopic("elrevia_git.chm::/_git_dlg_project_recovery.htm")]
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public class ProjectStorageRecoveryPrompt : Form
    {
        /// <summary>
        /// Padding for the error provider.
        /// Error provider default padding is derived from the adornment size in the theme.
        /// The theme for windows form cannot be selected, so the padding is set manually. 
        /// </summary>
        private const int ERROR_PROVIDER_PADDING = -20;

        private System.ComponentModel.IContainer components;
        private Button _btnOK;
        private Label _lblDescription;
        private GroupBox _grpBxOptions;
        private TextBox _txtBxRepositoryPath;
        private RadioButton _rdBtnExistingRepoPath;
        private RadioButton _rdBtnDeinit;
        private RadioButton _rdBtnCloseProject;
        private Button _btnNewRepositoryPathSelect;
        private ErrorProvider _errorPvdr;
        private FolderBrowserDialog _fbdNewRepositoryPath;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProjectStorageRecoveryPrompt"/> class.
        /// </summary>
        public ProjectStorageRecoveryPrompt()
        {
            this.InitializeComponent();
            // With no control box and no Cancel button, the OK button is the only button that
            // closes this dialog.
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.ControlBox = false;

            // Attached after InitializeComponent, so setting the text in ShowPrompt raises this
            // handler and validates the path before the dialog appears.
            this._txtBxRepositoryPath.TextChanged += this.OnTextChanged;

            this._errorPvdr.SetIconAlignment(this._txtBxRepositoryPath, ErrorIconAlignment.MiddleRight);
            this._errorPvdr.SetIconPadding(this._txtBxRepositoryPath, ERROR_PROVIDER_PADDING);
            this._errorPvdr.BlinkRate = 250;
            this._errorPvdr.BlinkStyle = ErrorBlinkStyle.AlwaysBlink;
            // An empty message starts the dialog with no error icon.
            this._errorPvdr.SetError(this._txtBxRepositoryPath, string.Empty);

            // Checking this raises OnCloseProjectCheckedChanged. That sets
            // SelectedRecoveryStrategy to CancelLoadingProject and disables the path controls. Without it,
            // no option is selected and the strategy keeps its enum default.
            this._rdBtnCloseProject.Checked = true;
        }

        /// <summary>
        /// Gets the selected recovery strategy.
        /// </summary>
        public GitRecoveryStrategy SelectedRecoveryStrategy { get; private set; }

        /// <summary>
        /// Changes the description text according to the <paramref name="oldRepoPath"/>.
        /// </summary>
        /// <param name="oldRepoPath">Old repository path.</param>
        /// <param name="workingTreeAlreadyInUse">
        ///     If <c>true</c>, <paramref name="oldRepoPath"/> is used by another instance
        /// </param>
        public void SetDescriptionText(string oldRepoPath, bool workingTreeAlreadyInUse)
        {
            // The chosen resource text is a format string, and oldRepoPath fills its first
            // placeholder.
            var sourceText = workingTreeAlreadyInUse
                ? Strings.ProjectStorageRecovery_Description_WTAlreadyInUse
                : Strings.ProjectStorageRecovery_Description;
            this._lblDescription.Text = string.Format(sourceText, oldRepoPath);
        }

        /// <summary>
        /// Shows the <see cref="ProjectStorageRecoveryPrompt"/> and returns the user decision for the given <paramref name="oldRepositoryPath"/>.
        /// </summary>
        /// <param name="oldRepositoryPath">Old repository path.</param>
        /// <param name="workingTreeAlreadyInUse">
        ///     If <c>true</c>, <paramref name="oldRepositoryPath"/> is used by another instance
        /// </param>
        /// <returns>
        ///     The <see cref="UserDecisionForRecovery"/> if OK button was pressed, otherwise <c>null</c>.
        /// </returns>
        public static UserDecisionForRecovery ShowPrompt(string oldRepositoryPath, bool workingTreeAlreadyInUse)
        {
            var dialog = new ProjectStorageRecoveryPrompt();

            // Null becomes an empty string so string.Format and the text box receive a string.
            oldRepositoryPath = oldRepositoryPath ?? string.Empty;
            dialog.SetDescriptionText(oldRepositoryPath, workingTreeAlreadyInUse);

            // This assignment raises OnTextChanged, so the error icon (and, for the path option,
            // the OK button) reflect the old path from the start.
            dialog._txtBxRepositoryPath.Text = oldRepositoryPath;

            var dlgResult = dialog.ShowDialog(APEnvironment.FrameForm); // use the main window as parent

            // Any result other than OK is reported as no decision.
            if (dlgResult != DialogResult.OK)
            {
                return null;
            }

            // The text box path is passed for every strategy, not only SelectNewRepositoryPath. For the
            // other strategies it still holds the old path or whatever was typed.
            return new UserDecisionForRecovery(
                dialog.SelectedRecoveryStrategy, 
                dialog._txtBxRepositoryPath.Text);
        }

        /// <summary>
        /// Validates the repository path. Only the new repository path option needs a valid path
        /// for the OK button; the other options can always be confirmed.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void OnTextChanged(object sender, EventArgs e)
        {
            // This uses the general storage-path check, not the empty-folder check used by the
            // init and move dialogs.
            ValidationResult result = FileSystemService.IsValidGitProjectStoragePath(this._txtBxRepositoryPath.Text);
            if (result == ValidationResult.OK)
            {
                this._errorPvdr.SetError(this._txtBxRepositoryPath, string.Empty);
                this._btnOK.Enabled = true;
            }
            else
            {
                var errorMsg = UiRepresentation.GetLocalizedText(result);
                this._errorPvdr.SetError(this._txtBxRepositoryPath, errorMsg);
                this._btnOK.Enabled = this.SelectedRecoveryStrategy != GitRecoveryStrategy.SelectNewRepositoryPath;
            }

        }

        /// <summary>
        /// Sets <see cref="SelectedRecoveryStrategy"/> and disables the new repository text box when close project is selected.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void OnCloseProjectCheckedChanged(object sender, EventArgs e)
        {
            // CheckedChanged fires on both the radio button being unchecked and the one being
            // checked. The guard makes only the newly checked option act.
            if (this._rdBtnCloseProject.Checked)
            {
                this.SelectedRecoveryStrategy = GitRecoveryStrategy.CancelLoadingProject;
                this._btnNewRepositoryPathSelect.Enabled = false;
                this._txtBxRepositoryPath.Enabled = false;
                this._btnOK.Enabled = true;
            }
        }

        /// <summary>
        /// Sets <see cref="SelectedRecoveryStrategy"/> and disables the new repository text box when deinit git is selected.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void OnGitDeinitCheckedChanged(object sender, EventArgs e)
        {
            if (this._rdBtnDeinit.Checked)
            {
                this.SelectedRecoveryStrategy = GitRecoveryStrategy.ContinueLoadingProject;
                this._btnNewRepositoryPathSelect.Enabled = false;
                this._txtBxRepositoryPath.Enabled = false;
                this._btnOK.Enabled = true;
            }
        }

        /// <summary>
        /// Sets <see cref="SelectedRecoveryStrategy"/> and enables the new repository text box when enter new repository path is selected.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void OnNewRepositoryCheckedChanged(object sender, EventArgs e)
        {
            // The radio button field named ExistingRepoPath maps to
            // GitRecoveryStrategy.SelectNewRepositoryPath.
            if (this._rdBtnExistingRepoPath.Checked)
            {
                this.SelectedRecoveryStrategy = GitRecoveryStrategy.SelectNewRepositoryPath;
                this._btnNewRepositoryPathSelect.Enabled = true;
                this._txtBxRepositoryPath.Enabled = true;
                this.OnTextChanged(sender, e);
            }
        }

        /// <summary>
        /// Called when target directory selecting button is clicked.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void OnNewRepositoryPathSelectClick(object sender, EventArgs e)
        {
            // open dialog to the currently selected directory
            if (FileSystemService.IsValidGitProjectStoragePath(this._txtBxRepositoryPath.Text) == ValidationResult.OK)
            {
                // The browser is seeded with the typed path only if it passes the general check.
                this._fbdNewRepositoryPath.SelectedPath = this._txtBxRepositoryPath.Text;
            }

            if (this._fbdNewRepositoryPath.ShowDialog(this) == DialogResult.OK)
            {
                // Setting Text raises OnTextChanged, which revalidates the browsed folder.
                this._txtBxRepositoryPath.Text = this._fbdNewRepositoryPath.SelectedPath;
            }
        }

        #region Component Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">
        /// true if managed resources should be disposed; otherwise, false.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProjectStorageRecoveryPrompt));
            this._btnOK = new System.Windows.Forms.Button();
            this._lblDescription = new System.Windows.Forms.Label();
            this._grpBxOptions = new System.Windows.Forms.GroupBox();
            this._btnNewRepositoryPathSelect = new System.Windows.Forms.Button();
            this._txtBxRepositoryPath = new System.Windows.Forms.TextBox();
            this._rdBtnExistingRepoPath = new System.Windows.Forms.RadioButton();
            this._rdBtnDeinit = new System.Windows.Forms.RadioButton();
            this._rdBtnCloseProject = new System.Windows.Forms.RadioButton();
            this._errorPvdr = new System.Windows.Forms.ErrorProvider(this.components);
            this._fbdNewRepositoryPath = new System.Windows.Forms.FolderBrowserDialog();
            this._grpBxOptions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._errorPvdr)).BeginInit();
            this.SuspendLayout();
            // 
            // _btnOK
            // 
            this._btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this._btnOK, "_btnOK");
            this._btnOK.Name = "_btnOK";
            this._btnOK.UseVisualStyleBackColor = true;
            // 
            // _lblDescription
            // 
            resources.ApplyResources(this._lblDescription, "_lblDescription");
            this._lblDescription.Name = "_lblDescription";
            // 
            // _grpBxOptions
            // 
            this._grpBxOptions.Controls.Add(this._btnNewRepositoryPathSelect);
            this._grpBxOptions.Controls.Add(this._txtBxRepositoryPath);
            this._grpBxOptions.Controls.Add(this._rdBtnExistingRepoPath);
            this._grpBxOptions.Controls.Add(this._rdBtnDeinit);
            this._grpBxOptions.Controls.Add(this._rdBtnCloseProject);
            resources.ApplyResources(this._grpBxOptions, "_grpBxOptions");
            this._grpBxOptions.Name = "_grpBxOptions";
            this._grpBxOptions.TabStop = false;
            // 
            // _btnNewRepositoryPathSelect
            // 
            resources.ApplyResources(this._btnNewRepositoryPathSelect, "_btnNewRepositoryPathSelect");
            this._btnNewRepositoryPathSelect.Name = "_btnNewRepositoryPathSelect";
            this._btnNewRepositoryPathSelect.UseVisualStyleBackColor = true;
            this._btnNewRepositoryPathSelect.Click += new System.EventHandler(this.OnNewRepositoryPathSelectClick);
            // 
            // _txtBxRepositoryPath
            // 
            resources.ApplyResources(this._txtBxRepositoryPath, "_txtBxRepositoryPath");
            this._txtBxRepositoryPath.Name = "_txtBxRepositoryPath";
            // 
            // _rdBtnExistingRepoPath
            // 
            resources.ApplyResources(this._rdBtnExistingRepoPath, "_rdBtnExistingRepoPath");
            this._rdBtnExistingRepoPath.Name = "_rdBtnExistingRepoPath";
            this._rdBtnExistingRepoPath.TabStop = true;
            this._rdBtnExistingRepoPath.UseVisualStyleBackColor = true;
            this._rdBtnExistingRepoPath.CheckedChanged += new System.EventHandler(this.OnNewRepositoryCheckedChanged);
            // 
            // _rdBtnDeinit
            // 
            resources.ApplyResources(this._rdBtnDeinit, "_rdBtnDeinit");
            this._rdBtnDeinit.Name = "_rdBtnDeinit";
            this._rdBtnDeinit.TabStop = true;
            this._rdBtnDeinit.UseVisualStyleBackColor = true;
            this._rdBtnDeinit.CheckedChanged += new System.EventHandler(this.OnGitDeinitCheckedChanged);
            // 
            // _rdBtnCloseProject
            // 
            resources.ApplyResources(this._rdBtnCloseProject, "_rdBtnCloseProject");
            this._rdBtnCloseProject.Name = "_rdBtnCloseProject";
            this._rdBtnCloseProject.TabStop = true;
            this._rdBtnCloseProject.UseVisualStyleBackColor = true;
            this._rdBtnCloseProject.CheckedChanged += new System.EventHandler(this.OnCloseProjectCheckedChanged);
            // 
            // _errorPvdr
            // 
            this._errorPvdr.ContainerControl = this;
            // 
            // ProjectStorageRecoveryPrompt
            // 
            this.AcceptButton = this._btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._grpBxOptions);
            this.Controls.Add(this._lblDescription);
            this.Controls.Add(this._btnOK);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProjectStorageRecoveryPrompt";
            this.ShowInTaskbar = false;
            this._grpBxOptions.ResumeLayout(false);
            this._grpBxOptions.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._errorPvdr)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
