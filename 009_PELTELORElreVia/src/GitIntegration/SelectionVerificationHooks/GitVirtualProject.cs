/*
 * Holds a tree of virtual project nodes under one root and answers lookups over it. Each URI query
 * first flattens the tree depth-first into a SortedSet ordered by GitVirtualProjectNodeComparer,
 * so nodes whose URIs compare equal appear once. It then filters that set on each node's current
 * or previous Git node URI. Lookup by object GUID instead walks the tree directly and stops at the
 * first match. Missing results come back as NullGitVirtualProjectNode.Null, not null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.GitShared;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.GitIntegration.SelectionVerificationHooks
{
	public class GitVirtualProject : IGitVirtualProject
	{

		/// <summary>
		/// Starts as the shared null node, and the private constructors leave it that way.
		/// </summary>
		public IGitVirtualProjectNode RootNode { get; private set; } = NullGitVirtualProjectNode.Null;

		private GitVirtualProject() { }

		private GitVirtualProject(GitVirtualProject gitVirtualProject) { }

		public GitVirtualProject(GitVirtualProjectRootNode rootNode)
		{
			RootNode = rootNode;
		}

		/// <summary>
		/// Rebuilt on every read, so it reflects the tree's current children, and it includes the
		/// root node itself.
		/// </summary>
		public IList<IGitVirtualProjectNode> GitVirtualProjectNodeList
		{
			get
			{
				ISet<IGitVirtualProjectNode> gitVirtualProjectNodes = new SortedSet<IGitVirtualProjectNode>(
					GitVirtualProjectNodeComparer.CreateGitVirtualProjectNodeComparer()
				);
				if (null != RootNode)
				{
					GetGitVirtualProjectNodes(RootNode, gitVirtualProjectNodes);
				}
				return new LList<IGitVirtualProjectNode>(gitVirtualProjectNodes);
			}
		}

		public IGitVirtualProjectNode FindGitVirtualProjectNode(Guid objectGuid)
		{
			IGitVirtualProjectNode gitVirtualProjectNode;
			if (!TryGetGitVirtualProjectNode(objectGuid, RootNode, out gitVirtualProjectNode))
			{
				return NullGitVirtualProjectNode.Null;
			}
			return gitVirtualProjectNode;
		}
		/// <summary>
		/// The returned sequence is filtered lazily over a set built at call time. A node matches
		/// when either its current or its previous Git node URI compares equal to uri.
		/// </summary>
		public IEnumerable<IGitVirtualProjectNode> FindGitVirtualProjectNodes(Uri uri)
		{
			ISet<IGitVirtualProjectNode> gitVirtualProjectNodes = new SortedSet<IGitVirtualProjectNode>(
				GitVirtualProjectNodeComparer.CreateGitVirtualProjectNodeComparer()
			);
			GetGitVirtualProjectNodes(RootNode, gitVirtualProjectNodes);
			return gitVirtualProjectNodes.Where((n) =>
			{
				return
					0 == UriComparer.CompareUri(n.CurrentGitNode.Uri, uri) ||
					0 == UriComparer.CompareUri(n.PreviousGitNode.Uri, uri);
			});
		}
		/// <summary>
		/// Matches are appended per URI in input order, so a node that matches two of the given
		/// URIs appears twice in the list.
		/// </summary>
		public IList<IGitVirtualProjectNode> FindGitVirtualProjectNodes(IEnumerable<Uri> uris)
		{
			LList<IGitVirtualProjectNode> gitVirtualProjectNodeList = new LList<IGitVirtualProjectNode>();
			ISet<IGitVirtualProjectNode> gitVirtualProjectNodes = new SortedSet<IGitVirtualProjectNode>(
				GitVirtualProjectNodeComparer.CreateGitVirtualProjectNodeComparer()
			);
			GetGitVirtualProjectNodes(RootNode, gitVirtualProjectNodes);
			foreach (Uri uri in uris)
			{
				IEnumerable<IGitVirtualProjectNode> result = gitVirtualProjectNodes.Where((n) =>
				{
					return
						0 == UriComparer.CompareUri(n.CurrentGitNode.Uri, uri) ||
						0 == UriComparer.CompareUri(n.PreviousGitNode.Uri, uri);
				});
				gitVirtualProjectNodeList.AddRange(result);
			}
			return gitVirtualProjectNodeList;
		}

		private static void GetGitVirtualProjectNodes(IGitVirtualProjectNode gitVirtualProjectNode, ISet<IGitVirtualProjectNode> gitVirtualProjectNodes)
		{
			gitVirtualProjectNodes.Add(gitVirtualProjectNode);
			foreach (IGitVirtualProjectNode cn in gitVirtualProjectNode.ChildNodes)
			{
				GetGitVirtualProjectNodes(cn, gitVirtualProjectNodes);
			}
		}

		/// <summary>
		/// Pre-order search: each parent is checked before its children, and the first subtree that
		/// finds the GUID ends the walk. On failure the out value is the null node.
		/// </summary>
		private static bool TryGetGitVirtualProjectNode(Guid objectGuid, IGitVirtualProjectNode parentNode, out IGitVirtualProjectNode gitVirtualProjectNode)
		{
			if (null == parentNode)
			{
				gitVirtualProjectNode = NullGitVirtualProjectNode.Null;
				return false;
			}

			if (parentNode.ObjectGuid.Equals(objectGuid))
			{
				gitVirtualProjectNode = parentNode;
				return true;
			}

			foreach (IGitVirtualProjectNode cn in parentNode.ChildNodes)
			{
				if (TryGetGitVirtualProjectNode(objectGuid, cn, out gitVirtualProjectNode))
				{
					return true;
				}
			}

			gitVirtualProjectNode = NullGitVirtualProjectNode.Null;
			return false;
		}
	}
}
