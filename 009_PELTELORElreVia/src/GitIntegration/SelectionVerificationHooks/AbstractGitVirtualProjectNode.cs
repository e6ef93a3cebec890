/*
 * Represents one node in a tree of Git-tracked project entries, pairing a current and a previous
 * Git node with a status that decides whether the entry can be selected. Most descriptive
 * properties read the current Git node and fall back to the previous one when the current one is
 * the null object. A child is accepted only after its ParentNode already points at this node, and
 * ObjectGuidSet walks the children recursively. Status is fixed at construction through the
 * protected constructor.
 */
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.GitNode;
using System;
using System.Collections.Generic;

namespace PELTELOR.ElreVia.GitIntegration.SelectionVerificationHooks
{
	public abstract class AbstractGitVirtualProjectNode : IGitVirtualProjectNode
	{
		/// <summary>
		/// Defaults to Deleted, a status that IsSelectable rejects; only the protected constructor
		/// assigns it, so a node's status does not change after creation.
		/// </summary>
		public GitVirtualProjectNodeStatus GitVirtualProjectNodeStatus
		{
			get;
			private set;
		} = GitVirtualProjectNodeStatus.Deleted;
		

		public virtual IGitVirtualProjectNode ParentNode
		{
			get;
			set;
		} = NullGitVirtualProjectNode.Null;
		

		/// <summary>
		/// Filled through AddChildNode, which checks the parent link; the setter is private, but
		/// the list it returns can still be changed.
		/// </summary>
		public IList<IGitVirtualProjectNode> ChildNodes
		{
			get;
			private set;
		} = new List<IGitVirtualProjectNode>();
		

		public IGitNode CurrentGitNode
		{
			get;
			set;
		} = PELTELOR.ElreVia.Git.GitNode.NullGitNode.Null;
		

		public IGitNode PreviousGitNode
		{
			get;
			set;
		} = PELTELOR.ElreVia.Git.GitNode.NullGitNode.Null;
		

		private AbstractGitVirtualProjectNode()
		{
			
		}

		private AbstractGitVirtualProjectNode(AbstractGitVirtualProjectNode abstractGitVirtualProjectNode)
		{
			
		}

		protected AbstractGitVirtualProjectNode(GitVirtualProjectNodeStatus gitVirtualProjectNodeStatus)
		{
			GitVirtualProjectNodeStatus = gitVirtualProjectNodeStatus;
		}

		#region Properties
		public virtual bool IsNull
		{
			get
			{
				return false;
			}
		}

		public virtual bool IsRoot
		{
			get
			{
				return false;
			}
		}

		public bool IsInternalFile
		{
			get
			{
				// If the current Git node is the null object, the previous one answers instead;
				// Name, Uri, ObjectGuid and IsElreviaObject use the same fallback.
				return !CurrentGitNode.IsNull ?
					CurrentGitNode.IsInternalFile :
					PreviousGitNode.IsInternalFile;
			}
		}

		public bool IsElreviaObject
		{
			get
			{
				return !CurrentGitNode.IsNull ?
					CurrentGitNode.IsElreviaObject :
					PreviousGitNode.IsElreviaObject;
			}
		}

		public bool IsSelectable
		{
			get
			{
				return IsSelectableGitVirtualProjectNodeStatus(GitVirtualProjectNodeStatus);
			}
		}

		public static bool IsSelectableGitVirtualProjectNodeStatus(GitVirtualProjectNodeStatus gitVirtualProjectNodeStatus)
		{
			switch (gitVirtualProjectNodeStatus)
			{
				case GitVirtualProjectNodeStatus.NotModified:
				case GitVirtualProjectNodeStatus.Added:
				case GitVirtualProjectNodeStatus.Modified:
				case GitVirtualProjectNodeStatus.Missing:
				case GitVirtualProjectNodeStatus.Untracked:
					return true;

				// The default label shares this branch, so any status not listed above is not
				// selectable.
				default:
				case GitVirtualProjectNodeStatus.Conflicted:
				case GitVirtualProjectNodeStatus.Deleted:
				case GitVirtualProjectNodeStatus.Ignored:
				case GitVirtualProjectNodeStatus.Removed:
					return false;
			}
		}

		/// <summary>
		/// Invalid and any unmapped status become Deleted, which
		/// IsSelectableGitVirtualProjectNodeStatus rejects, so such entries can never be selected.
		/// </summary>
		public static GitVirtualProjectNodeStatus TranslateGitObjectStatusToGitVirtualProjectNodeStatus(GitObjectStatus gitObjectStatus)
		{
			// Index and working-directory variants map to the same status: NewInIndex and
			// NewInWorkdir both give Added, which is selectable, while DeletedFromIndex gives
			// Removed, which is not.
			switch (gitObjectStatus)
			{
				case GitObjectStatus.Conflicted:
					return GitVirtualProjectNodeStatus.Conflicted;

				case GitObjectStatus.NewInIndex:
				case GitObjectStatus.NewInWorkdir:
					return GitVirtualProjectNodeStatus.Added;

				case GitObjectStatus.DeletedFromIndex:
				case GitObjectStatus.DeletedFromWorkdir:
					return GitVirtualProjectNodeStatus.Removed;

				case GitObjectStatus.ModifiedInIndex:
				case GitObjectStatus.ModifiedInWorkdir:
					return GitVirtualProjectNodeStatus.Modified;

				case GitObjectStatus.Invalid:
					return GitVirtualProjectNodeStatus.Deleted;

				case GitObjectStatus.Nonexistent:
					return GitVirtualProjectNodeStatus.Missing;

				case GitObjectStatus.Unaltered:
					return GitVirtualProjectNodeStatus.NotModified;

				default:
                    return GitVirtualProjectNodeStatus.Deleted;
			}
		}

		public Guid ObjectGuid
		{
			get
			{
				return !CurrentGitNode.IsNull ?
					CurrentGitNode.ObjectGuid :
					PreviousGitNode.ObjectGuid;
			}
		}

		public ISet<Guid> ObjectGuidSet
		{
			get
			{
				// A new set is built on every read by walking the whole subtree; the set drops
				// duplicates, so a parent and a child that share one object Guid contribute a
				// single entry.
				ISet<Guid> objectGuidSet = new SortedSet<Guid>();

				if (IsElreviaObject)
				{
					objectGuidSet.Add(ObjectGuid);
				}

				foreach (IGitVirtualProjectNode gitVirtualProjectNode in ChildNodes)
				{
					objectGuidSet.UnionWith(gitVirtualProjectNode.ObjectGuidSet);
				}

				return objectGuidSet;
			}
		}

		public virtual Uri Uri
		{
			get
			{
				return !CurrentGitNode.IsNull ?
					CurrentGitNode.Uri :
					PreviousGitNode.Uri;
			}
		}

		public virtual string Name
		{
			get
			{
				return !CurrentGitNode.IsNull ?
					CurrentGitNode.Name :
					PreviousGitNode.Name;
			}
		}
		#endregion

		public void AddChildNode(IGitVirtualProjectNode childNode)
		{
			// A missing child and the null-object child both raise ArgumentNullException.
			if (childNode == null ||
				childNode.IsNull)
			{
				throw new ArgumentNullException(nameof(childNode));
			}

			// Callers must set childNode.ParentNode to this node before adding it; the check is by
			// reference, so an equal but distinct parent object fails.
			if (!ReferenceEquals(this, childNode.ParentNode))
			{
				throw new ArgumentException("'childNode' has an invalid parent.");
			}

			ChildNodes.Add(childNode);
		}
	}
}
