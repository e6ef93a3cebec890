/*
 * Supplies the cell values of one changed entry in the history details table. GetValue asks the
 * owning model which ColumnType the column index maps to, so values follow the optional columns as
 * they are shown or hidden. Instances are made through the static factory, because the constructor
 * is private.
 */
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Git.GitIntegration;

namespace PELTELOR.ElreVia.Git.Views.GitHistory
{
    /// <summary>
    /// One changed entry of a commit. A deleted entry is shown by its old object.
    /// </summary>
    public class GitHistoryDetailsTreeTableNode : AbstractGitTreeTableNode
    {
        /// <summary>
        /// Back reference used on every GetValue to map the column index.
        /// </summary>
        private readonly GitHistoryDetailsTreeTableModel m_model;

        private GitHistoryDetailsTreeTableNode(IGitTreeEntryChanges gitTreeEntryChanges, GitHistoryDetailsTreeTableModel model)
        {
            GitTreeEntryChanges = gitTreeEntryChanges;
            m_model = model;
        }

        public IGitTreeEntryChanges GitTreeEntryChanges { get; }

        public override object GetValue(int nColumnIndex)
        {
            // A deleted entry has no new node, so its old one is used; when both are null, the
            // icon lookup gets null and the Path column falls back to the raw path.
            IGitNode gitNode = GitTreeEntryChanges.GitNode ?? GitTreeEntryChanges.OldGitNode;
            switch (m_model.GetColumnType(nColumnIndex))
            {
                case GitHistoryDetailsTreeTableModel.ColumnType.Name:
                    // The name falls back from the new name to the old name, then to the object
                    // type name. For example, Name "" with OldName "Foo" gives "Foo"; both empty
                    // gives ObjectTypeName.
                    string name = string.IsNullOrEmpty(GitTreeEntryChanges.Name) ? GitTreeEntryChanges.OldName : GitTreeEntryChanges.Name;
                    return new IconLabel(UiRepresentation.GetIconForObjectType(gitNode), string.IsNullOrEmpty(name) ? GitTreeEntryChanges.ObjectTypeName : name);
                case GitHistoryDetailsTreeTableModel.ColumnType.Path:
                    // With a known node the Git integration supplies the display path; otherwise
                    // the raw repository path is shown.
                    return gitNode == null ? GitTreeEntryChanges.Path : APEnvironment.GitIntegration.GetDisplayPath(gitNode);
                case GitHistoryDetailsTreeTableModel.ColumnType.PhysicalPath:
                    // Always the raw path, even when the Path column shows a display path.
                    return GitTreeEntryChanges.Path;
                case GitHistoryDetailsTreeTableModel.ColumnType.Status:
                    return GitTreeEntryChanges.StatusString;
                case GitHistoryDetailsTreeTableModel.ColumnType.ParentSha:
                    return GitTreeEntryChanges.ParentSha;
                default:
                    // Also the value for ColumnType.None.
                    return string.Empty;
            }
        }

        public static GitHistoryDetailsTreeTableNode CreateGitHistoryDetailsTreeTableNode(IGitTreeEntryChanges gitTreeEntryChanges, GitHistoryDetailsTreeTableModel model)
        {
            return new GitHistoryDetailsTreeTableNode(gitTreeEntryChanges, model);
        }
    }
}
