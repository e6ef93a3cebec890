/*
 * Lets the user resolve a conflict by hand in a modal merge window. The command is offered only
 * for conflicts that HasConflict flags as both binary and text on a node that is an Elrevia
 * object. When it runs in batch, it takes the first supplied node, fetches the "theirs" version of
 * that node, and shows both in MergeViewer.
 */
using System;
using System.Linq;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Git;
using PELTELOR.ElreVia.Git.Commands;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.Infos;
using PELTELOR.ElreVia.GitIntegrationWin.Properties;
using PELTELOR.ElreVia.GitIntegrationWin.UI;

namespace PELTELOR.ElreVia.GitIntegrationWin.Commands.Status
{
	[TypeGuid("5EF90FD0-3C38-46D5-A57E-8EADD383D0E8")]
	public class ResolveManuallyCommand : AbstractResolveConflictCommand
	{
		/// <summary>
		/// Reads the GUID from the TypeGuid attribute on this class, so it always matches the value
		/// declared above.
		/// </summary>
		public static Guid TypeGuid => ((TypeGuidAttribute) typeof(ResolveManuallyCommand).GetCustomAttributes(typeof(TypeGuidAttribute), false)[0]).Guid;

		public override string Name => Strings.Commands_Resolve_Manually_Name;

		public override string Description => Strings.Commands_Resolve_Manually_Description;

		public override string[] BatchCommand => BATCH_COMMAND;

		public override bool AcceptsObjectStatusInfo(GitObjectStatusInfo statusInfo)
		{
			if (statusInfo == null) return false;

			// The result depends only on the two out flags; the return value of HasConflict is not
			// used in the decision.
			APEnvironment.GitIntegration.HasConflict(statusInfo.GitStatusEntry.GitNode.ProjectHandle, statusInfo.GitStatusEntry.ObjectFilePath, out bool bConflictIsElreviaBinary, out bool bConflictIsElreviaText);
			// Offered only when both flags are set and the node is a Elrevia object, since the
			// merge window works on such objects.
			return (bConflictIsElreviaBinary && bConflictIsElreviaText) && statusInfo.GitNode.IsElreviaObject;
		}

		public override void ExecuteBatch(ArgumentsDictionary argumentsDictionary)
		{
			if (argumentsDictionary == null) return;

			var nProjectHandle = TryGetProjectHandle(argumentsDictionary);
			var toBeResolvedNodes = argumentsDictionary.GitNodes;
			// An empty node list raises ArgumentException. If there are several nodes, only the
			// first one is resolved.
			if (!toBeResolvedNodes.Any())
				throw new ArgumentException("No preselected GitNode was supplied");

			var gitNode = toBeResolvedNodes.First();
			ResolveManually(nProjectHandle, gitNode);
		}

		public void ResolveManually(int nProjectHandle, IGitNode gitNode)
		{
		    // The theirs node is looked up with the node's own project handle and local path, not
		    // with nProjectHandle.
		    var mergeTheirsNode = APEnvironment.GitIntegration.GetConflictingTheirsGitNode(gitNode.ProjectHandle, gitNode.Uri.LocalPath);

            // The using block disposes the viewer once the modal dialog closes, whether the user
            // resolved the conflict or cancelled.
            using (MergeViewer mergeViewer = new MergeViewer())
			{
                mergeViewer.Initialize(gitNode, mergeTheirsNode);
			    mergeViewer.ShowDialog(APEnvironment.FrameForm);
			}
        }

		private static readonly string[] BATCH_COMMAND = { "Git", "Resolve", "Manually" };
	}
}
