/*
 * Collects the destination for moving a Git repository. A read-only box shows the source path
 * passed to SetSourcePath, and the user types or browses to a destination. Every change to the
 * destination text is checked with FileSystemService.IsValidEmptyGitProjectStoragePath. The
 * localized error for a failed check appears on the error provider, and OK is enabled only when
 * the result is OK. DestinationPath returns the destination text as it stands, so callers read it
 * after the dialog closes with OK.
 */
namespace PELTELOR.ElreVia.GitIntegrationWin.UI
{
    using System;
    using System.Windows.Forms;
    using PELTELOR.ElreVia.Core.OnlineHelp;
    using PELTELOR.ElreVia.Git;
    using PELTELOR.ElreVia.Git.Services;
    using PELTELOR.ElreVia.GitIntegrationWin.Properties;
    using ValidationResult = Git.Services.FileSystemService.ValidationResult;

    /// <summary>
    /// Dialog to obtain parameters to move a Git repository.
    /// </summary>
    [AssociatedOnlineHelpTopic("elrevia_git.chm::/_git_cmd_move_repository.htm")]
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public class GitMoveRespositoryParameters : Form
    {
        /// <summary>
        /// Padding for the error provider.
        /// </summary>
        private const int ERROR_PROVIDER_PADDING = -20;

        /// <summary>
        /// InitializeComponent creates all these fields, and they stay null until it runs.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private Label _lblDestination;
        private TextBox _txtBxDestination;
        private Button _btnOK;
        private Button _btnOpenDestSelect;
        private Button _btnCancel;
        private ErrorProvider _errorPvdr;
        private FolderBrowserDialog _fbdDestination;
        private TextBox _txtBxSource;
        private Label _lblSource;

        /// <summary>
        /// Initializes a new instance of the <see cref="GitMoveRespositoryParameters"/> class.
        /// </summary>
        public GitMoveRespositoryParameters()
        {
            this.InitializeComponent();
            // Must run after InitializeComponent, because it hooks events and configures controls
            // that only exist once that method has run.
            this.FinalizeInitialization();
        }

        /// <summary>
        /// Gets the target location chosen by the user.
        /// </summary>
        public string DestinationPath
        {
            get { return this._txtBxDestination.Text; }
        }

        /// <summary>
        /// Initializes the target output path to the user chosen directory.
        /// </summary>
        /// <param name="sourcePath">
        ///     Chosen by the user directory.
        /// </param>
        public void SetSourcePath(string sourcePath)
        {
            // Rejects null, empty and whitespace-only paths, so this method never puts a blank
            // path in the source box.
            if (string.IsNullOrWhiteSpace(sourcePath))
            {
                throw new ArgumentException("'sourcePath' cannot be null or whitespace", nameof(sourcePath));
            }

            // The source box is read-only, so this method is the only way its text is set here.
            this._txtBxSource.Text = sourcePath;
        }

        /// <summary>
        /// Finalizes <see cref="Form"/> initialization.
        /// </summary>
        private void FinalizeInitialization()
        {
            this.FormBorderStyle = FormBorderStyle.FixedDialog;

            // The validation handler is attached here, not in InitializeComponent, which gives
            // _txtBxDestination no TextChanged handler.
            this._txtBxDestination.TextChanged += this.TextChanging;
            this._errorPvdr.SetIconAlignment(this._txtBxDestination, ErrorIconAlignment.MiddleRight);
            // The padding constant is -20; a negative padding moves the icon toward the text box
            // rather than away from it.
            this._errorPvdr.SetIconPadding(this._txtBxDestination, ERROR_PROVIDER_PADDING);
            this._errorPvdr.BlinkRate = 250;
            this._errorPvdr.BlinkStyle = ErrorBlinkStyle.AlwaysBlink;
            // The destination text starts empty and TextChanged has not fired yet, so the error
            // and the disabled OK button are set directly instead of by running validation.
            this._errorPvdr.SetError(this._txtBxDestination, Strings.Error_Empty_Destination);
            this._btnOK.Enabled = false;

            this._fbdDestination.ShowNewFolderButton = true;
        }

        /// <summary>
        /// Called when the text of <see cref="_txtBxDestination"/> is changed.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void TextChanging(object sender, EventArgs e)
        {
            // This is a different check from the one the browse handler uses to seed the folder
            // dialog. Only this one decides the error text and whether OK is enabled.
            ValidationResult result = FileSystemService.IsValidEmptyGitProjectStoragePath(this._txtBxDestination.Text);
            if (result == ValidationResult.OK)
            {
                this._errorPvdr.SetError(this._txtBxDestination, string.Empty);
                this._btnOK.Enabled = true;
            }
            else
            {
                var errorMsg = UiRepresentation.GetLocalizedText(result);
                this._errorPvdr.SetError(this._txtBxDestination, errorMsg);
                // A failing path keeps OK disabled, so AcceptButton and Enter cannot close the
                // dialog with an invalid destination.
                this._btnOK.Enabled = false;
            }
        }

        /// <summary>
        /// Called when <see cref="_btnOpenDestSelect"/> is clicked.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void OnButtonOpenDestinationSelectClick(object sender, EventArgs e)
        {
            // open dialog to the currently selected directory
            if (FileSystemService.IsValidGitProjectStoragePath(this._txtBxDestination.Text) == ValidationResult.OK)
            {
                // Seeds the folder dialog only when the current text passes
                // IsValidGitProjectStoragePath; otherwise the dialog keeps its previous
                // SelectedPath.
                this._fbdDestination.SelectedPath = this._txtBxDestination.Text;
            }

            if (this._fbdDestination.ShowDialog(this) == DialogResult.OK)
            {
                // Assigning Text raises TextChanged, so TextChanging revalidates the chosen folder
                // and updates the error and the OK button.
                this._txtBxDestination.Text = this._fbdDestination.SelectedPath;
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
            // components owns the error provider, which was created with it, so disposing the
            // container releases the provider as well.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GitMoveRespositoryParameters));
            this._lblDestination = new System.Windows.Forms.Label();
            this._txtBxDestination = new System.Windows.Forms.TextBox();
            this._btnOK = new System.Windows.Forms.Button();
            this._btnOpenDestSelect = new System.Windows.Forms.Button();
            this._btnCancel = new System.Windows.Forms.Button();
            this._errorPvdr = new System.Windows.Forms.ErrorProvider(this.components);
            this._fbdDestination = new System.Windows.Forms.FolderBrowserDialog();
            this._lblSource = new System.Windows.Forms.Label();
            this._txtBxSource = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this._errorPvdr)).BeginInit();
            this.SuspendLayout();
            // 
            // _lblDestination
            // 
            resources.ApplyResources(this._lblDestination, "_lblDestination");
            this._lblDestination.Name = "_lblDestination";
            // 
            // _txtBxDestination
            // 
            resources.ApplyResources(this._txtBxDestination, "_txtBxDestination");
            this._txtBxDestination.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this._txtBxDestination.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.FileSystemDirectories;
            this._txtBxDestination.Name = "_txtBxDestination";
            // 
            // _btnOK
            // 
            resources.ApplyResources(this._btnOK, "_btnOK");
            this._btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._btnOK.Name = "_btnOK";
            this._btnOK.UseVisualStyleBackColor = true;
            // 
            // _btnOpenDestSelect
            // 
            resources.ApplyResources(this._btnOpenDestSelect, "_btnOpenDestSelect");
            this._btnOpenDestSelect.Name = "_btnOpenDestSelect";
            this._btnOpenDestSelect.UseVisualStyleBackColor = true;
            this._btnOpenDestSelect.Click += new System.EventHandler(this.OnButtonOpenDestinationSelectClick);
            // 
            // _btnCancel
            // 
            resources.ApplyResources(this._btnCancel, "_btnCancel");
            this._btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._btnCancel.Name = "_btnCancel";
            this._btnCancel.UseVisualStyleBackColor = true;
            // 
            // _errorPvdr
            // 
            this._errorPvdr.ContainerControl = this;
            // 
            // _lblSource
            // 
            resources.ApplyResources(this._lblSource, "_lblSource");
            this._lblSource.Name = "_lblSource";
            // 
            // _txtBxSource
            // 
            resources.ApplyResources(this._txtBxSource, "_txtBxSource");
            this._txtBxSource.Name = "_txtBxSource";
            this._txtBxSource.ReadOnly = true;
            // 
            // GitMoveRespositoryParameters
            // 
            this.AcceptButton = this._btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._btnCancel;
            this.Controls.Add(this._txtBxSource);
            this.Controls.Add(this._btnOpenDestSelect);
            this.Controls.Add(this._lblSource);
            this.Controls.Add(this._txtBxDestination);
            this.Controls.Add(this._lblDestination);
            this.Controls.Add(this._btnCancel);
            this.Controls.Add(this._btnOK);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "GitMoveRespositoryParameters";
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            ((System.ComponentModel.ISupportInitialize)(this._errorPvdr)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
