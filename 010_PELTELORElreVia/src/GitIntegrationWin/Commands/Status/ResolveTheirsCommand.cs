/*
 * Resolves a conflict by taking the incoming ("theirs") version. The command is offered whenever
 * HasConflict reports a conflict for the entry's file. In batch, the first supplied node is
 * resolved through GitIntegration while a lengthy-operation indicator is shown.
 */
using System;
using System.Linq;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Git;
using PELTELOR.ElreVia.Git.Commands;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.Infos;
using PELTELOR.ElreVia.GitIntegrationWin.Properties;

namespace PELTELOR.ElreVia.GitIntegrationWin.Commands.Status
{
	[TypeGuid("5C05551F-2A37-45F3-BFBB-200DFDFFCD16")]
	public class ResolveTheirsCommand : AbstractResolveConflictCommand
	{
		public static Guid TypeGuid => ((TypeGuidAttribute) typeof(ResolveTheirsCommand).GetCustomAttributes(typeof(TypeGuidAttribute), false)[0]).Guid;

		public override string Name => Strings.Commands_Resolve_Theirs_Name;

		public override string Description => Strings.Commands_Resolve_Theirs_Description;

		public override string[] BatchCommand => BATCH_COMMAND;

		public override bool AcceptsObjectStatusInfo(GitObjectStatusInfo statusInfo)
		{
			if (statusInfo == null) return false;

			// The binary and text flags are ignored here, so this command is offered for more
			// conflicts than the manual one.
			return APEnvironment.GitIntegration.HasConflict(statusInfo.GitStatusEntry.GitNode.ProjectHandle, statusInfo.GitStatusEntry.ObjectFilePath, out bool bConflictIsElreviaBinary, out bool bConflictIsElreviaText);
		}

		public override void ExecuteBatch(ArgumentsDictionary argumentsDictionary)
		{
			if (argumentsDictionary == null) return;

			var nProjectHandle    = TryGetProjectHandle(argumentsDictionary);
			var toBeResolvedNodes = argumentsDictionary.GitNodes;
			// An empty node list is rejected. Only the first node is resolved, even if more are
			// given.
			if (!toBeResolvedNodes.Any())
				throw new ArgumentException("No preselected GitNode was supplied");

			var gitNode = toBeResolvedNodes.First();
			ResolveTheirs(nProjectHandle, gitNode);
		}

		public void ResolveTheirs(int nProjectHandle, IGitNode nodeToResolve)
		{
			// StartLengthyOperation may return null, which is why the Finish call uses the
			// null-conditional operator.
			var progress = APEnvironment.Engine.StartLengthyOperation();
			try
			{
				APEnvironment.GitIntegration.ResolveConflictUsingTheirs(nProjectHandle, nodeToResolve);
			}
			finally
			{
				// Finishing in the finally block ends the progress indicator even if
				// ResolveConflictUsingTheirs throws.
				progress?.Finish();
			}
		}

		private static readonly string[] BATCH_COMMAND = { "Git", "Resolve", "Theirs" };
	}
}
