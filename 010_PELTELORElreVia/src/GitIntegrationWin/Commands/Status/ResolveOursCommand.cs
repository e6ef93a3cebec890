/*
 * Resolves a Git merge conflict on one object by keeping the "ours" side. AcceptsObjectStatusInfo
 * offers the command only for status entries that the integration reports as conflicted.
 * ExecuteBatch takes the project handle and the first supplied Git node from the arguments and
 * passes them to ResolveOurs. ResolveOurs runs the resolution under a lengthy-operation progress
 * callback.
 */
using System;
using System.Linq;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Git;
using static PELTELOR.ElreVia.Git.APEnvironment;
using PELTELOR.ElreVia.Git.Commands;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.Infos;
using PELTELOR.ElreVia.GitIntegrationWin.Properties;

namespace PELTELOR.ElreVia.GitIntegrationWin.Commands.Status
{
    [TypeGuid("A921C014-3DD2-4D9A-A33C-9CDB0651576D")]
    public class ResolveOursCommand : AbstractResolveConflictCommand
    {
        /// <summary>
        /// Guid to register this command
        /// </summary>
        ///
        public static Guid TypeGuid => ((TypeGuidAttribute)typeof(ResolveOursCommand).GetCustomAttributes(typeof(TypeGuidAttribute), inherit: false)[0]).Guid;
        ///
            /// <see cref="ElreVia.CommandService.ICommand.Name"/>
        ///
        public override string Name => Strings.Commands_Resolve_Ours_Name;
        ///
            /// <see cref="ElreVia.CommandService.ICommand.Description"/>
        ///
        public override string Description => Strings.Commands_Resolve_Ours_Description;
        ///
        /// <see cref="AbstractGitCommand.BatchCommand"/>
        ///
        public override string[] BatchCommand => BATCH_COMMAND;
        ///
        /// <see cref="PELTELOR.ElreVia.GitIntegrationWin.Commands.Status.AbstractResolveConflictCommand.AcceptsObjectStatusInfo"/>
        ///
        public override bool AcceptsObjectStatusInfo(GitObjectStatusInfo statusInfo)
        {
            // A null status entry simply makes the command unavailable instead of throwing.
            if (statusInfo == null)
            {
                return false;
            }

            // The two out values of HasConflict are discarded; only its yes/no answer decides
            // whether the command applies to this entry.
            return APEnvironment.GitIntegration.HasConflict(statusInfo.GitStatusEntry.GitNode.ProjectHandle, statusInfo.GitStatusEntry.ObjectFilePath, out _, out _);
        }
        /// <summary>
        /// see <see cref="AbstractGitCommand.ExecuteBatch"/>
        /// </summary>
        ///
        public override void ExecuteBatch(ArgumentsDictionary argumentsDictionary)
        {
            if (argumentsDictionary == null)
            {
                return;
            }

            int projectHandle = TryGetProjectHandle(argumentsDictionary);

            var gitNodes = argumentsDictionary.GitNodes;
            // An empty node list throws; otherwise only the first node is resolved, and any
            // further nodes in the dictionary are ignored.
            if (!gitNodes.Any())
            {
                throw new System.ArgumentException("No preselected GitNode was supplied");
            }

            var node = gitNodes.First();
            ResolveOurs(projectHandle, node);
        }
        ///
            /// <summary>Resolves a conflict keeping the project version of the object</summary>
        ///
        public void ResolveOurs(int nProjectHandle, IGitNode nodeToResolve)
        {
            // Finishing the callback in finally closes the lengthy operation even when the
            // resolution throws; the exception itself is not caught here and reaches the caller.
            var progcall = Engine.StartLengthyOperation();
            try
            {
                APEnvironment.GitIntegration.ResolveConflictUsingOurs(nProjectHandle, nodeToResolve);
            }
            finally
            {
                if (progcall != null)
                {
                    progcall.Finish();
                }
            }
        }

        /// <summary>
        /// The batch command
        /// </summary>
        ///
        private static readonly string[] BATCH_COMMAND = new string[] { "Git", "Resolve", "Ours" };
    }
}
