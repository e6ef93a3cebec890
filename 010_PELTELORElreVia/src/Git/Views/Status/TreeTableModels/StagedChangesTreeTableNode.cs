/*
 * Rows of the staged list are built only through a factory that checks the status info. All row
 * behaviour comes from AbstractChangesTreeTableNode.
 */
using System;
using PELTELOR.ElreVia.Git.Infos;

namespace PELTELOR.ElreVia.Git.Views.Status.TreeTableModels
{
    /// <summary>
    /// Row in the staged-changes list; the behaviour comes entirely from the base class.
    /// </summary>
    public class StagedChangesTreeTableNode : AbstractChangesTreeTableNode
    {
        protected StagedChangesTreeTableNode(GitObjectStatusInfo gitObjectStatusInfo, AbstractChangesTreeTableModel model)
            : base(gitObjectStatusInfo, model)
        {
        }

        public static StagedChangesTreeTableNode CreateTreeTableNode(GitObjectStatusInfo gitObjectStatusInfo, AbstractChangesTreeTableModel model)
        {
            // A null status info throws here, so the list never holds a row without one. The model
            // argument is not checked.
            if (gitObjectStatusInfo == null)
                throw new ArgumentNullException(nameof(gitObjectStatusInfo));

            return new StagedChangesTreeTableNode(gitObjectStatusInfo, model);
        }
    }
}
