/*
 * Collects the inputs of a clone in a dialog built from the base class's rows, and keeps OK
 * disabled while any input fails validation. Each edit of the three text boxes reruns
 * ValidateParameters, and so does the end of the constructor. ValidateParameters writes the first
 * problem into the red label and returns whether there is none. The browse buttons only fill text
 * boxes, so their results pass the same check through TextChanged. Callers read the result through
 * the properties, which split the project file path into folder and file name.
 */
using System.IO;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Git.Services;
using PELTELOR.ElreVia.GitIntegrationWin.Properties;
using ValidationResult = PELTELOR.ElreVia.Git.Services.FileSystemService.ValidationResult;

namespace PELTELOR.ElreVia.Git.UI
{
    /// <summary>
    /// Dialog of the clone: the source (URL or folder), the new project file and the empty folder
    /// the repository is cloned into.
    /// </summary>
    [AssociatedOnlineHelpTopic("elrevia_git.chm::/_git_cmd_git_clone.htm")]
    public class GitCloneParameters : ParametersDialog
    {
        private readonly TextBox m_sourceUrlTextBox;
        private readonly TextBox m_projectFileTextBox;
        private readonly TextBox m_storagePathTextBox;
        private readonly Label m_errorLabel;

        public GitCloneParameters()
        {
            Text = Strings.Commands_Git_Clone_Name;
            m_sourceUrlTextBox = AddRow("Source URL or folder:", new TextBox());
            m_projectFileTextBox = AddRow("Project file:", new TextBox());
            AddRow(null, new Button { Text = "Browse project file...", AutoSize = true }).Click += (sender, e) => BrowseProjectFile();
            m_storagePathTextBox = AddRow("Repository folder:", new TextBox());
            AddRow(null, new Button { Text = "Browse repository folder...", AutoSize = true }).Click += (sender, e) => BrowseProjectStorage();
            // Empty text in this label means the inputs are valid; ValidateParameters rewrites it
            // on every check.
            m_errorLabel = AddRow(null, new Label { AutoSize = true, ForeColor = System.Drawing.Color.Red });
            foreach (TextBox textBox in new[] { m_sourceUrlTextBox, m_projectFileTextBox, m_storagePathTextBox })
            {
                textBox.TextChanged += (sender, e) => EnableOkButton(ValidateParameters());
            }
            // Needed because no TextChanged fires before the first edit. With all boxes empty the
            // source check fails first, so OK starts disabled and the label asks for the source.
            EnableOkButton(ValidateParameters());
        }

        /// <summary>The folder of the new project file.</summary>
        public string ProjectLocation => Path.GetDirectoryName(m_projectFileTextBox.Text);

        /// <summary>The file name of the new project.</summary>
        public string ProjectName => Path.GetFileName(m_projectFileTextBox.Text);

        public string GitProjectStoragePath => m_storagePathTextBox.Text;

        public string SourceUrl => m_sourceUrlTextBox.Text;

        private bool ValidateParameters()
        {
            // The storage path is checked on every call, even when an earlier check already
            // supplies the error; its result is used only when the source and project file pass.
            ValidationResult storagePathResult = FileSystemService.IsValidEmptyGitProjectStoragePath(GitProjectStoragePath);
            // The checks run in a fixed order and only the first failure is shown. A source that
            // is not a valid remote URL still passes when it names an existing folder, e.g. a
            // local repository directory.
            string sError = string.IsNullOrWhiteSpace(SourceUrl) ? "The source is missing."
                : !UtilsService.IsValidRemoteUrl(SourceUrl) && !Directory.Exists(SourceUrl) ? string.Format(Strings.Error_InvalidURL_Message, SourceUrl)
                : !FileSystemService.IsValidPath(m_projectFileTextBox.Text) || !Path.IsPathRooted(m_projectFileTextBox.Text) ? "The project file is missing."
                : storagePathResult != ValidationResult.OK ? UiRepresentation.GetLocalizedText(storagePathResult)
                : string.Empty;
            m_errorLabel.Text = sError;
            // Valid exactly when no branch above chose an error text.
            return sError.Length == 0;
        }

        private void BrowseProjectFile()
        {
            // FileName is preset with the current text so the dialog opens at it; on Cancel the
            // text box keeps its old value.
            using (var dialog = new SaveFileDialog { Title = Strings.Commands_Git_Clone_BrowseProjectFile, Filter = "Project (*.project)|*.project", FileName = m_projectFileTextBox.Text })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    // Setting Text raises TextChanged, which revalidates and updates the OK
                    // button.
                    m_projectFileTextBox.Text = dialog.FileName;
                }
            }
        }

        private void BrowseProjectStorage()
        {
            // Starts at the current storage path; the chosen folder goes back through TextChanged
            // and is validated like typed text.
            using (var dialog = new FolderBrowserDialog { Description = Strings.Commands_Git_Clone_BrowseProjectStorage, SelectedPath = GitProjectStoragePath, ShowNewFolderButton = true })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    m_storagePathTextBox.Text = dialog.SelectedPath;
                }
            }
        }
    }
}
