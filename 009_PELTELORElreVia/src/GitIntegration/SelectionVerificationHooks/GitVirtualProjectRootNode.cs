/*
 * Top node of a virtual project tree, marked by status Root and an IsRoot override that returns
 * true.
 */
using PELTELOR.ElreVia.Git.GitIntegration;

namespace PELTELOR.ElreVia.GitIntegration.SelectionVerificationHooks
{
	public class GitVirtualProjectRootNode : AbstractGitVirtualProjectNode
	{
		public GitVirtualProjectRootNode()
			: base(GitVirtualProjectNodeStatus.Root)
		{
		}

		public override bool IsRoot { get { return true; } }
	}
}
