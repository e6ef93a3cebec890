/*
 * Carries the outcome of checking a Git selection: an error cause with its message, and a list of
 * virtual project nodes to add to the request. The result counts as verified exactly when the
 * cause is NoError. It reports request changes whenever that list holds any node. The static
 * CreateGitSelectionVerificationResult overloads fill missing arguments with NoError, an empty
 * message and a new empty list, then route to the three-argument constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.GitShared;

namespace PELTELOR.ElreVia.GitIntegration.SelectionVerificationHooks
{
	[TypeGuid("{15A6D02D-21B5-465B-8AD6-D34AFFE27D76}")]
	public class GitSelectionVerificationResult : IGitSelectionVerificationResult
	{
		/// <summary>
		/// Chains to the main constructor, so a default result is verified, has an empty message
		/// and has no nodes to add.
		/// </summary>
		public GitSelectionVerificationResult()
			: this(GitSelectionVerificationErrorCause.NoError, string.Empty, new List<IGitVirtualProjectNode>())
		{ }

		private GitSelectionVerificationResult(GitSelectionVerificationResult gitSelectionVerificationResult)
			: this()
		{ }


		public string ErrorMessage { get; set; } = string.Empty;
		public IList<IGitVirtualProjectNode> AddToRequest { get; set; } = new List<IGitVirtualProjectNode>();

		/// <summary>
		/// Stores the caller's list reference itself, so later changes to requestedSelection show
		/// up in AddToRequest, HasRequestChanges and AddToRequestUris.
		/// </summary>
		public GitSelectionVerificationResult(GitSelectionVerificationErrorCause errorCause, string errorMessage, IList<IGitVirtualProjectNode> requestedSelection)
		{
			ErrorCause = errorCause;
			ErrorMessage = errorMessage;
			AddToRequest = requestedSelection;
		}

		public bool IsVerified { get { return GitSelectionVerificationErrorCause.NoError == ErrorCause; } }

		public GitSelectionVerificationErrorCause ErrorCause { get; set; }

		public bool HasRequestChanges { get { return AddToRequest.Any(); } }

		public IEnumerable<Uri> AddToRequestUris { get { return GetUris(AddToRequest); } }


		/// <summary>
		/// Collects both the current and the previous Git node URI of every node and skips null
		/// ones. The SortedSet with UriComparer drops URIs it finds equal, so a node whose current
		/// and previous URIs match contributes that URI once.
		/// </summary>
		private static IEnumerable<Uri> GetUris(IList<IGitVirtualProjectNode> bar)
		{
			ISet<Uri> uris = new SortedSet<Uri>(UriComparer.CreateUriComparer());
			foreach (IGitVirtualProjectNode e in bar)
			{
				if (null != e.CurrentGitNode.Uri)
				{
					uris.Add(e.CurrentGitNode.Uri);
				}
				if (null != e.PreviousGitNode.Uri)
				{
					uris.Add(e.PreviousGitNode.Uri);
				}
			}
			return uris;
		}

		public static GitSelectionVerificationResult CreateGitSelectionVerificationResult(GitSelectionVerificationErrorCause errorCause, string errorMessage, IList<IGitVirtualProjectNode> requestedSelection)
		{
			return new GitSelectionVerificationResult(errorCause, errorMessage, requestedSelection);
		}

		public static GitSelectionVerificationResult CreateGitSelectionVerificationResult(GitSelectionVerificationErrorCause errorCause, string errorMessage)
		{
			return CreateGitSelectionVerificationResult(errorCause, errorMessage, new List<IGitVirtualProjectNode>());
		}

		public static GitSelectionVerificationResult CreateGitSelectionVerificationResult(IList<IGitVirtualProjectNode> requestedSelection)
		{
			return CreateGitSelectionVerificationResult(GitSelectionVerificationErrorCause.NoError, string.Empty, requestedSelection);
		}

		public static GitSelectionVerificationResult CreateGitSelectionVerificationResult()
		{
			return CreateGitSelectionVerificationResult(GitSelectionVerificationErrorCause.NoError, string.Empty, new List<IGitVirtualProjectNode>());
		}
	}
}
