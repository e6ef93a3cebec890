/*
 * A virtual project node built from one Git status entry. It keeps that entry so that its URI can
 * come from the entry's Git node when the base class has none.
 */
using System;

using PELTELOR.ElreVia.Git.GitIntegration;

namespace PELTELOR.ElreVia.GitIntegration.SelectionVerificationHooks
{
	public class GitVirtualProjectNode : AbstractGitVirtualProjectNode
	{
		public GitVirtualProjectNode(GitVirtualProjectNodeStatus gitVirtualProjectNodeStatus)
			: base(gitVirtualProjectNodeStatus)
		{
			GitStatusEntry = null;
		}
		public GitVirtualProjectNode(GitVirtualProjectNodeStatus gitVirtualProjectNodeStatus, IGitStatusEntry gitStatusEntry)
			: this(gitVirtualProjectNodeStatus)
		{
			GitStatusEntry = gitStatusEntry;
		}

		public IGitStatusEntry GitStatusEntry { get; private set; }
		public override Uri Uri { get { return base.Uri ?? GitStatusEntry?.GitNode?.Uri; } }
	}
}
