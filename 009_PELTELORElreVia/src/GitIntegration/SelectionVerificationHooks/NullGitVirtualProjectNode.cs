/*
 * Shared placeholder returned instead of null. It uses status Root but reports IsNull, so tell it
 * apart by IsNull, not by status.
 */
using PELTELOR.ElreVia.Git.GitIntegration;

namespace PELTELOR.ElreVia.GitIntegration.SelectionVerificationHooks
{
	public class NullGitVirtualProjectNode : AbstractGitVirtualProjectNode
	{
		public NullGitVirtualProjectNode()
			: base(GitVirtualProjectNodeStatus.Root)
		{ }

		public static readonly IGitVirtualProjectNode Null = new NullGitVirtualProjectNode();

		public override bool IsNull { get { return true; } }
	}
}
