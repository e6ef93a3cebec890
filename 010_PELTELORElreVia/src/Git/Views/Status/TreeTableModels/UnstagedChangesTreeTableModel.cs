using PELTELOR.ElreVia.Git.Infos;

namespace PELTELOR.ElreVia.Git.Views.Status.TreeTableModels
{
    /// <summary>The changes in the working tree that are not in the index, with their working tree status.</summary>
    public class UnstagedChangesTreeTableModel : AbstractChangesTreeTableModel
    {
        public UnstagedChangesTreeTableModel() : base(ColumnType.WorkingTreeStatusIcons, false)
        {
        }

        protected override AbstractChangesTreeTableNode CreateTreeTableNode(GitObjectStatusInfo gitObjectStatusInfo)
        {
            return UnstagedChangesTreeTableNode.CreateTreeTableNode(gitObjectStatusInfo, this);
        }
    }
}
