namespace PELTELOR.ElreVia.GitIntegrationWin.UI
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using PELTELOR.ElreVia.Core.OnlineHelp;
    using PELTELOR.ElreVia.Git;
    using PELTELOR.ElreVia.Git.Services;
    using PELTELOR.ElreVia.GitIntegrationWin.Properties;
    using ValidationResult = Git.Services.FileSystemService.ValidationResult;

    /// <summary>
    /// Dialog for initialize new repository.
    /// </summary>
    [AssociatedOnlineHelpTopic("elrevia_git.chm::/_git_cmd_git_init.htm")]
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public class GitInitParameters : Form
    {
        /// <summary>
        /// Padding for the error provider.
        /// Error provider default padding is derived from the adornment size in the theme.
        /// The theme for windows form cannot be selected, so the padding is set manually. 
        /// </summary>
        private const int ERROR_PROVIDER_PADDING = -20;

        private IContainer components;
        private Button m_okButton;
        private Button m_cancelButton;
        private FolderBrowserDialog m_folderBrowserDialog;
        private TextBox m_gitProjectStoragePathTextBox;
        private Label m_gitProjectStoragePathLabel;
        private Button m_openFolderBrowserDialog;
        private ErrorProvider m_errorProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="GitInitParameters"/> class.
        /// </summary>
        public GitInitParameters()
        {
            // Must run first: the error provider and the text box configured below are created
            // inside InitializeComponent.
            this.InitializeComponent();

            this.m_errorProvider.SetIconAlignment(this.m_gitProjectStoragePathTextBox, ErrorIconAlignment.MiddleRight);
            // A negative padding of -20 pixels draws the icon over the right edge of the text box
            // instead of beside it.
            this.m_errorProvider.SetIconPadding(this.m_gitProjectStoragePathTextBox, ERROR_PROVIDER_PADDING);
            this.m_errorProvider.BlinkRate = 250;
            this.m_errorProvider.BlinkStyle = ErrorBlinkStyle.AlwaysBlink;

            // TextChanged has not fired yet, so the starting text is checked here to set the error
            // icon and the OK button state before the dialog is shown.
            this.m_okButton.Enabled = this.ValidateGitStoragePath();
        }

        /// <summary>
        /// Gets the git project storage path.
        /// </summary>
        /// <value>
        /// The git project storage path.
        /// </value>
        public string GitProjectStoragePath
        {
            get { return this.m_gitProjectStoragePathTextBox.Text; }
        }

        /// <summary>
        /// Checks if the target location is available and shows folder browser dialog.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void OnBrowseFolderClick(object sender, EventArgs e)
        {
            // open dialog to the currently selected directory
            if (FileSystemService.IsValidGitProjectStoragePath(this.m_gitProjectStoragePathTextBox.Text) == ValidationResult.OK)
            {
                // The browser starts in the typed folder only when it passes the general path
                // check. Otherwise it opens at its own previous or default selection.
                this.m_folderBrowserDialog.SelectedPath = this.m_gitProjectStoragePathTextBox.Text;
            }

            if (this.m_folderBrowserDialog.ShowDialog(this) == DialogResult.OK)
            {
                // Setting Text raises TextChanged, so a browsed folder is revalidated and updates
                // the OK button like typed input.
                this.m_gitProjectStoragePathTextBox.Text = this.m_folderBrowserDialog.SelectedPath;
            }
        }

        /// <summary>
        /// Called when text in the git project storage path text box changed.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void OnGitProjectStoragePathTextChanged(object sender, EventArgs e)
        {
            this.m_okButton.Enabled = this.ValidateGitStoragePath();
        }

        /// <summary>
        /// Validates the user input and reports errors if any are found.
        /// </summary>
        /// <returns>
        /// <c>true</c> if the user input is valid.
        /// </returns>
        private bool ValidateGitStoragePath()
        {
            // Init requires the stricter empty-folder check, while the browse button only uses the
            // general path check.
            ValidationResult result = FileSystemService.IsValidEmptyGitProjectStoragePath(this.m_gitProjectStoragePathTextBox.Text);
            if (result == ValidationResult.OK)
            {
                // An empty message removes the error icon from the text box.
                this.m_errorProvider.SetError(this.m_gitProjectStoragePathTextBox, string.Empty);
                return true;
            }

            var errorMsg = UiRepresentation.GetLocalizedText(result);
            this.m_errorProvider.SetError(this.m_gitProjectStoragePathTextBox, errorMsg);
            return false;
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GitInitParameters));
            this.m_okButton = new System.Windows.Forms.Button();
            this.m_cancelButton = new System.Windows.Forms.Button();
            this.m_folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.m_gitProjectStoragePathTextBox = new System.Windows.Forms.TextBox();
            this.m_gitProjectStoragePathLabel = new System.Windows.Forms.Label();
            this.m_openFolderBrowserDialog = new System.Windows.Forms.Button();
            this.m_errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // m_okButton
            // 
            resources.ApplyResources(this.m_okButton, "m_okButton");
            this.m_okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_okButton.Name = "m_okButton";
            this.m_okButton.UseVisualStyleBackColor = true;
            // 
            // m_cancelButton
            // 
            resources.ApplyResources(this.m_cancelButton, "m_cancelButton");
            this.m_cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_cancelButton.Name = "m_cancelButton";
            this.m_cancelButton.UseVisualStyleBackColor = true;
            // 
            // m_gitProjectStoragePathTextBox
            // 
            resources.ApplyResources(this.m_gitProjectStoragePathTextBox, "m_gitProjectStoragePathTextBox");
            this.m_gitProjectStoragePathTextBox.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.m_gitProjectStoragePathTextBox.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.FileSystemDirectories;
            this.m_gitProjectStoragePathTextBox.Name = "m_gitProjectStoragePathTextBox";
            this.m_gitProjectStoragePathTextBox.TextChanged += new System.EventHandler(this.OnGitProjectStoragePathTextChanged);
            // 
            // m_gitProjectStoragePathLabel
            // 
            resources.ApplyResources(this.m_gitProjectStoragePathLabel, "m_gitProjectStoragePathLabel");
            this.m_gitProjectStoragePathLabel.Name = "m_gitProjectStoragePathLabel";
            // 
            // m_openFolderBrowserDialog
            // 
            resources.ApplyResources(this.m_openFolderBrowserDialog, "m_openFolderBrowserDialog");
            this.m_openFolderBrowserDialog.Name = "m_openFolderBrowserDialog";
            this.m_openFolderBrowserDialog.UseVisualStyleBackColor = true;
            this.m_openFolderBrowserDialog.Click += new System.EventHandler(this.OnBrowseFolderClick);
            // 
            // m_errorProvider
            // 
            this.m_errorProvider.ContainerControl = this;
            // 
            // GitInitParameters
            // 
            this.AcceptButton = this.m_okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_cancelButton;
            this.Controls.Add(this.m_openFolderBrowserDialog);
            this.Controls.Add(this.m_gitProjectStoragePathLabel);
            this.Controls.Add(this.m_gitProjectStoragePathTextBox);
            this.Controls.Add(this.m_cancelButton);
            this.Controls.Add(this.m_okButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "GitInitParameters";
            ((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
