/*
 * Row type for unstaged changes that adds nothing to the base row except a factory.
 */
using PELTELOR.ElreVia.Git.Commands;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.Infos;
using PELTELOR.ElreVia.Git.Services;
using System;

namespace PELTELOR.ElreVia.Git.Views.Status.TreeTableModels
{
    public class UnstagedChangesTreeTableNode : AbstractChangesTreeTableNode
    {
        protected UnstagedChangesTreeTableNode(GitObjectStatusInfo gitObjectStatusInfo, AbstractChangesTreeTableModel model)
            : base(gitObjectStatusInfo, model)
        {
        }

        public static UnstagedChangesTreeTableNode CreateTreeTableNode(GitObjectStatusInfo gitObjectStatusInfo, AbstractChangesTreeTableModel model)
        {
            // Because null is rejected here, rows built by this factory always have status info,
            // so the base GetValue never falls back to its empty-string branch.
            if (gitObjectStatusInfo == null)
                throw new ArgumentNullException(nameof(gitObjectStatusInfo));

            return new UnstagedChangesTreeTableNode(gitObjectStatusInfo, model);
        }
    }
}
