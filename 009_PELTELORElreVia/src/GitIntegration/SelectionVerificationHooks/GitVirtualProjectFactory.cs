/*
 * Builds a virtual project tree from Git status entries for a stage or unstage check. Entries pass
 * two filters, the operation's state test and selectability, and each remaining entry becomes a
 * node keyed by its URI. Nodes for ElreVia objects and internal files are regrouped by object
 * GUID, and two nodes that share a GUID are merged. All other nodes hang directly under the root.
 * A final pass links each GUID-keyed node under its parent's node when that parent is also
 * present, and under the root otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.GitNode;
using PELTELOR.ElreVia.Git.Services;
using PELTELOR.ElreVia.Git.WorkingTree;
using PELTELOR.ElreVia.GitShared;
using PELTELOR.ElreVia.Utilities;

using LibGit2Sharp;

namespace PELTELOR.ElreVia.GitIntegration.SelectionVerificationHooks
{
	public static class GitVirtualProjectFactory
	{
		/// <summary>
		/// Matches the signatures of GitStatusEntryExtension.HasWorkingTreeState and HasIndexState,
		/// so either can be passed in as the filter.
		/// </summary>
		private delegate bool HasState(GitObjectStatus gitObjectStatus);

		/// <summary>
		/// Staging filters on working tree state and unstaging on index state; any other operation
		/// throws.
		/// </summary>
		public static IGitVirtualProject CreateGitVirtualProject(IEnumerable<IGitStatusEntry> gitRepositoryStatus, Repository repository, int projectHandle, GitSelectionVerificationOperation verificationOperation)
		{
			switch (verificationOperation)
			{
				case GitSelectionVerificationOperation.StageGitVirtualProjectNodes: return CreateGitVirtualProject(gitRepositoryStatus, repository, projectHandle, GitStatusEntryExtension.HasWorkingTreeState);
				case GitSelectionVerificationOperation.UnstageGitVirtualProjectNodes: return CreateGitVirtualProject(gitRepositoryStatus, repository, projectHandle, GitStatusEntryExtension.HasIndexState);
			}
			throw new ArgumentException(string.Format("'{0}': '{1}' is invalid.", nameof(verificationOperation), verificationOperation));
		}

		/// <summary>
		/// Takes the status, the LibGit2Sharp repository and the project handle from the working
		/// tree, then defers to the overload above.
		/// </summary>
		public static IGitVirtualProject CreateGitVirtualProject(WorkingTree workingTree, GitSelectionVerificationOperation verificationOperation)
		{
			return CreateGitVirtualProject(workingTree.GitStatus(), workingTree.GitRepository.Repository, workingTree.ProjectHandle, verificationOperation);
		}

		/// <summary>
		/// An entry is selectable when its Git status, translated to a virtual node status, is one
		/// that AbstractGitVirtualProjectNode accepts for selection.
		/// </summary>
		private static bool IsSelectable(GitObjectStatus gitObjectStatus)
		{
			return AbstractGitVirtualProjectNode.IsSelectableGitVirtualProjectNodeStatus(AbstractGitVirtualProjectNode.TranslateGitObjectStatusToGitVirtualProjectNodeStatus(gitObjectStatus));
		}
		private static LDictionary<Uri, GitVirtualProjectNode> CreateNodeUriDictionary(IEnumerable<IGitStatusEntry> gitRepositoryStatus, Repository repository, int projectHandle, HasState hasState)
		{
			// The state filter runs before the selectability filter. Both are lazy and are
			// evaluated only as the dictionary is filled.
			return CreateNodeUriDictionary(gitRepositoryStatus
				.Where((statusEntry) => { return hasState(statusEntry.GitObjectStatus); })
				.Where((statusEntry) => { return IsSelectable(statusEntry.GitObjectStatus); })
				, repository, projectHandle);
		}
		private static LDictionary<Uri, GitVirtualProjectNode> CreateNodeUriDictionary(IEnumerable<IGitStatusEntry> gitStatusEntries, Repository repository, int projectHandle)
		{
			LDictionary<Uri, GitVirtualProjectNode> gitVirtualProjectNodeUriDictionary = new LDictionary<Uri, GitVirtualProjectNode>();

			foreach (IGitStatusEntry gitStatusEntry in gitStatusEntries)
			{
				GitVirtualProjectNode gitVirtualProjectNode = GitVirtualProjectNodeFactory.CreateGitVirtualProjectNode(repository, projectHandle, gitStatusEntry);
				gitVirtualProjectNodeUriDictionary.Add(gitStatusEntry.GitNode.Uri, gitVirtualProjectNode);
			}
			return gitVirtualProjectNodeUriDictionary;
		}
		private static LDictionary<Guid, GitVirtualProjectNode> CreateNodeGuidDictionary(GitVirtualProjectRootNode root, LDictionary<Uri, GitVirtualProjectNode> gitVirtualProjectNodeUriDictionary)
		{
			LDictionary<Guid, GitVirtualProjectNode> gitVirtualProjectNodeGuidDictionary = new LDictionary<Guid, GitVirtualProjectNode>();

			foreach (GitVirtualProjectNode gitVirtualProjectNode in gitVirtualProjectNodeUriDictionary.Values)
			{
				// Only ElreVia objects and internal files take part in GUID grouping and the later
				// hierarchy pass. Other files become leaves directly under the root.
				if (gitVirtualProjectNode.IsElreviaObject || gitVirtualProjectNode.IsInternalFile)
				{
					if (gitVirtualProjectNodeGuidDictionary.ContainsKey(gitVirtualProjectNode.ObjectGuid))
					{
						// A second node with the same GUID is combined with the stored one, and
						// the merged node replaces it. MergeGitNode throws if both nodes have a
						// current Git node, or if both have a previous one.
						GitVirtualProjectNode mergedGitVirtualProjectNode = GitVirtualProjectNodeFactory.MergeGitVirtualProjectNode(gitVirtualProjectNode, gitVirtualProjectNodeGuidDictionary[gitVirtualProjectNode.ObjectGuid]);
						gitVirtualProjectNodeGuidDictionary[gitVirtualProjectNode.ObjectGuid] = mergedGitVirtualProjectNode;
					}
					else
					{
						gitVirtualProjectNodeGuidDictionary[gitVirtualProjectNode.ObjectGuid] = gitVirtualProjectNode;
					}
				}
				else
				{
					gitVirtualProjectNode.ParentNode = root;
					root.AddChildNode(gitVirtualProjectNode);
				}
			}
			return gitVirtualProjectNodeGuidDictionary;
		}

		private static IGitVirtualProject CreateGitVirtualProject(IEnumerable<IGitStatusEntry> gitRepositoryStatus, Repository repository, int projectHandle, HasState hasState)
		{
			GitVirtualProjectRootNode rootNode = new GitVirtualProjectRootNode();
			IGitVirtualProject gitVirtualProject = new GitVirtualProject(rootNode);
			LDictionary<Uri, GitVirtualProjectNode> gitVirtualProjectNodeUriDictionary = CreateNodeUriDictionary(gitRepositoryStatus, repository, projectHandle, hasState);
			// The GUID dictionary must be complete, merges included, before AddHierarchy runs.
			// This way each parent lookup sees every candidate, and children attach to the merged
			// node rather than to one it replaced.
			LDictionary<Guid, GitVirtualProjectNode> gitVirtualProjectNodeGuidDictionary = CreateNodeGuidDictionary(rootNode, gitVirtualProjectNodeUriDictionary);
			AddHierarchy(rootNode, gitVirtualProjectNodeGuidDictionary);
			return gitVirtualProject;
		}
		private static void AddHierarchy(GitVirtualProjectRootNode root, LDictionary<Guid, GitVirtualProjectNode> nodeGuidDictionary)
		{
			foreach (GitVirtualProjectNode gitVirtualProjectNode in nodeGuidDictionary.Values)
			{
				Guid parentObjectGuid = GetParentObjectGuid(gitVirtualProjectNode);
				// An empty GUID means no parent was found. A parent GUID missing from the
				// dictionary means that parent produced no node here. In both cases the node goes
				// under the root.
				if (!parentObjectGuid.Equals(Guid.Empty) && nodeGuidDictionary.ContainsKey(parentObjectGuid))
				{
					gitVirtualProjectNode.ParentNode = nodeGuidDictionary[parentObjectGuid];
					nodeGuidDictionary[parentObjectGuid].AddChildNode(gitVirtualProjectNode);
				}
				else
				{
					gitVirtualProjectNode.ParentNode = root;
					root.AddChildNode(gitVirtualProjectNode);
				}
			}
		}

		private static Guid GetParentObjectGuid(IGitVirtualProjectNode gitVirtualProjectNode)
		{
			// Falls back to the previous Git node when the current one is missing or null, as for
			// a deleted item, whose current node is NullGitNode.
			IGitNode gitNode = gitVirtualProjectNode?.CurrentGitNode;
			if (null == gitNode || gitNode.IsNull)
			{
				gitNode = gitVirtualProjectNode?.PreviousGitNode;
			}
			return GetParentObjectGuid(gitNode);
		}
		private static Guid GetParentObjectGuid(IGitNode gitNode)
		{
			Guid parentObjectGuid = Guid.Empty;
			// Only non-stub ElreVia objects yield a parent. A GitNodeSyncImpl reads it from its
			// PSNode's parent, and any other node asks NodeService using its MetaObject;
			// everything else returns Guid.Empty.
			if (null != gitNode && gitNode.IsElreviaObject && !gitNode.IsElreviaObjectStub)
			{
				if (gitNode is GitNodeSyncImpl)
				{
					var parentPSNode = (gitNode as GitNodeSyncImpl).PSNode.ParentNode;
					parentObjectGuid = null != parentPSNode ? parentPSNode.ObjectGuid : Guid.Empty;
				}
				else
				{
					parentObjectGuid = NodeService.GetParentObjectGuid(gitNode.MetaObject);
				}
			}
			return parentObjectGuid;
		}
	}
}
