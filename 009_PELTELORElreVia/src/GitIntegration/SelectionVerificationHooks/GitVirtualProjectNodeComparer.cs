/*
 * Orders and equates virtual project nodes by URI through UriComparer, so sets built with this
 * comparer keep one node per URI. Equals is defined through Compare, which keeps the two
 * consistent.
 */
using System;

using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.GitShared;

namespace PELTELOR.ElreVia.GitIntegration.SelectionVerificationHooks
{
	[TypeGuid("{1482CF02-7767-4A6A-8DD3-B6B6B0777360}")]
	public sealed class GitVirtualProjectNodeComparer : IGitVirtualProjectNodeComparer
	{
		private static readonly UriComparer ms_uriComparer = UriComparer.CreateUriComparer();

		public GitVirtualProjectNodeComparer() { }
		private GitVirtualProjectNodeComparer(GitVirtualProjectNodeComparer gitVirtualProjectNodeComparer) { }

		public bool Equals(IGitVirtualProjectNode x, IGitVirtualProjectNode y)
		{
			return 0 == Compare(x, y);
		}

		public int GetHashCode(IGitVirtualProjectNode obj)
		{
			unchecked
			{
				// Hashes the Uri as UriComparer does, so nodes that Compare finds equal hash the same.
				// Nodes without a URI all hash to the same value, 17 * 23 + 1 = 392.
				return 17 * 23 + (null != obj.Uri ? ms_uriComparer.GetHashCode(obj.Uri) : 1);
			}
		}

		public int Compare(IGitVirtualProjectNode x, IGitVirtualProjectNode y)
		{
			// Null sorts before any node, and two nulls are equal.
			if (x == null && y == null) { return 0; }
			if (x == null) { return -1; }
			if (y == null) { return 1; }

			// The same instance is equal without consulting its URI. Distinct instances fall to
			// URI comparison, so two different nodes with equal URIs count as equal.
			if (!ReferenceEquals(x, y))
			{
				return UriComparer.CompareUri(x.Uri, y.Uri);
			}
			return 0;
		}

		public static GitVirtualProjectNodeComparer CreateGitVirtualProjectNodeComparer()
		{
			return new GitVirtualProjectNodeComparer();
		}
	}
}
