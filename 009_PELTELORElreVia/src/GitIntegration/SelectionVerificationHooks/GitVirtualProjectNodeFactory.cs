/*
 * Creates virtual project nodes from Git status entries and merges two nodes into one. A node's
 * status decides which Git nodes it holds: added items have only a current node, and deleted items
 * only a previous one. Modified items have both, with the previous node read back from the
 * repository's index or HEAD. Merging fills each side of the result from whichever input has a
 * non-null node.
 */
using System;

using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.GitNode;
using PELTELOR.ElreVia.Git.Services;
using PELTELOR.ElreVia.Utilities;

using LibGit2Sharp;

namespace PELTELOR.ElreVia.GitIntegration.SelectionVerificationHooks
{
	public static class GitVirtualProjectNodeFactory
	{
		public static GitVirtualProjectNode CreateGitVirtualProjectNode(Repository repository, int projectHandle, IGitStatusEntry gitStatusEntry)
		{
			// The status entry is kept on the node, which also falls back on it for its URI.
			GitVirtualProjectNode gitVirtualProjectNode = new GitVirtualProjectNode(AbstractGitVirtualProjectNode.TranslateGitObjectStatusToGitVirtualProjectNodeStatus(gitStatusEntry.GitObjectStatus), gitStatusEntry);

			switch (gitVirtualProjectNode.GitVirtualProjectNodeStatus)
			{
				case GitVirtualProjectNodeStatus.Added:
					{
						gitVirtualProjectNode.CurrentGitNode = gitStatusEntry.GitNode;
						gitVirtualProjectNode.PreviousGitNode = NullGitNode.Null;
						break;
					}
				case GitVirtualProjectNodeStatus.Deleted:
					{
						gitVirtualProjectNode.CurrentGitNode = NullGitNode.Null;
						gitVirtualProjectNode.PreviousGitNode = gitStatusEntry.GitNode;
						// A deleted stub ElreVia object is replaced by the version loaded from the
						// repository, so the previous node is not the stub.
						if (gitVirtualProjectNode.PreviousGitNode.IsElreviaObject && gitVirtualProjectNode.PreviousGitNode.IsElreviaObjectStub)
						{
							gitVirtualProjectNode.PreviousGitNode = LoadFromRepository(repository, projectHandle, gitStatusEntry);
						}
						break;
					}
				case GitVirtualProjectNodeStatus.Modified:
					{
						gitVirtualProjectNode.CurrentGitNode = gitStatusEntry.GitNode;
						gitVirtualProjectNode.PreviousGitNode = LoadFromRepository(repository, projectHandle, gitStatusEntry);
						break;
					}
				// Any status other than Added, Deleted or Modified, including Root and Unstaged,
				// is rejected.
				default: throw new InvalidOperationException(string.Format("{0}: '{1}' is invalid.", nameof(GitVirtualProjectNodeStatus), gitVirtualProjectNode.GitVirtualProjectNodeStatus));
			}
			return gitVirtualProjectNode;
		}
		/// <summary>
		/// Staged (index) and deleted items compare against HEAD; modified and added items compare against
		/// the index, falling back to HEAD when the index has no entry. A Null or missing node
		/// yields NullGitNode.
		/// </summary>
		private static IGitNode LoadFromRepository(Repository repository, int projectHandle, IGitStatusEntry gitStatusEntry)
		{
			IGitNode gitNode = NullGitNode.Null;
			IGitNode gitStatusEntryGitNode = gitStatusEntry.GitNode;
			if (null != gitStatusEntryGitNode && !gitStatusEntryGitNode.IsNull)
			{
				string filePath = FileSystemService.GetFilePath(gitStatusEntryGitNode.Uri);
				// Git paths are relative to the working directory and use forward slashes. So a
				// rooted path is first made relative to repository.Info.WorkingDirectory, and
				// either form then gets Unix separators.
				string relativeFilePath = FileSystemService.UnifyPathSeparatorToUnix(LongPath.IsPathRooted(filePath) ? FileSystemService.MakeRelative(filePath, repository.Info.WorkingDirectory) : filePath);

				switch (gitStatusEntry.GitObjectStatus)
				{
					case GitObjectStatus.NewInIndex:
					case GitObjectStatus.ModifiedInIndex:
					case GitObjectStatus.DeletedFromIndex:
					case GitObjectStatus.RenamedInIndex:
					case GitObjectStatus.TypeChangeInIndex:
					case GitObjectStatus.DeletedFromWorkdir:
						{
							gitNode = GitNodeFactory.CreateGitNodeFromHEAD(relativeFilePath, repository, projectHandle, gitStatusEntryGitNode.Uri, throwException: false);
							break;
						}
					case GitObjectStatus.ModifiedInWorkdir:
					case GitObjectStatus.NewInWorkdir:
						{
							gitNode = GitNodeFactory.CreateGitNodeFromIndex(relativeFilePath, repository, projectHandle, gitStatusEntryGitNode.Uri, throwException: false);
							if (gitNode.IsNull)
							{
								gitNode = GitNodeFactory.CreateGitNodeFromHEAD(relativeFilePath, repository, projectHandle, gitStatusEntryGitNode.Uri, throwException: false);
							}
							break;
						}
					default: throw new InvalidOperationException(string.Format("{0}: '{1}' is invalid.", nameof(GitObjectStatus), gitStatusEntry.GitObjectStatus));
				}
			}
			return gitNode;
		}

		/// <summary>
		/// The result has status Unstaged and no status entry. Example: left has current X and
		/// previous Null, right has current Null and previous Y, so the merged node has current X
		/// and previous Y.
		/// </summary>
		public static GitVirtualProjectNode MergeGitVirtualProjectNode(GitVirtualProjectNode left, GitVirtualProjectNode right)
		{
			return
				new GitVirtualProjectNode(GitVirtualProjectNodeStatus.Unstaged)
				{
					CurrentGitNode = MergeGitNode(left.CurrentGitNode, right.CurrentGitNode),
					PreviousGitNode = MergeGitNode(left.PreviousGitNode, right.PreviousGitNode),
				};
		}
		/// <summary>
		/// Succeeds only when at most one side is non-null. Two real nodes cannot be combined and
		/// raise InvalidOperationException.
		/// </summary>
		private static IGitNode MergeGitNode(IGitNode left, IGitNode right)
		{
			if (left.IsNull && right.IsNull) { return NullGitNode.Null; }
			if (left.IsNull) { return right; }
			if (right.IsNull) { return left; }

			throw new InvalidOperationException(string.Format("Invalid Git nodes '{0}' and '{1}'", left, right));
		}
	}
}
