/*
 * Builds the staged list: the base gets the index-status icon column and index colouring, and each
 * status entry becomes a StagedChangesTreeTableNode tied to this model.
 */
using PELTELOR.ElreVia.Git.Infos;

namespace PELTELOR.ElreVia.Git.Views.Status.TreeTableModels
{
    /// <summary>The changes in the index, with their index status.</summary>
    public class StagedChangesTreeTableModel : AbstractChangesTreeTableModel
    {
        public StagedChangesTreeTableModel() : base(ColumnType.IndexStatusIcons, true)
        {
        }

        protected override AbstractChangesTreeTableNode CreateTreeTableNode(GitObjectStatusInfo gitObjectStatusInfo)
        {
            // The factory rejects a null status info before the row is created.
            return StagedChangesTreeTableNode.CreateTreeTableNode(gitObjectStatusInfo, this);
        }
    }
}
