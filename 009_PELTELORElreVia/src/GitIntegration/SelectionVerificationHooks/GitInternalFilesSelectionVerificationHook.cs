/*
 * Checks a selection against the repository's ignore and attributes files, the only nodes this
 * hook looks at, and either pulls them into the request or rejects the selection when they appear
 * in it. Verify validates the parameters, filters the project's nodes to the selectable ones with
 * those two object Guids, and routes by action and operation. Staging for commit and unstaging for
 * restore add the missing files, while unstaging for commit and staging for restore fail if any of
 * them is requested. When neither file is selectable, the result built with no arguments is
 * returned.
 */
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.Services;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace PELTELOR.ElreVia.GitIntegration.SelectionVerificationHooks
{
	[TypeGuid("{13605BF9-A18F-432F-8729-C6F125FA8A53}")]
	public class GitInternalFilesSelectionVerificationHook : IGitSelectionVerificationHook
	{
		/// <summary>
		/// Read from the class's TypeGuid attribute once, when the type initializes, so the Guid
		/// reported by TypeGuid always matches the attribute.
		/// </summary>
		public static readonly Guid StaticTypeGuid = ((TypeGuidAttribute)Attribute.GetCustomAttribute(typeof(GitInternalFilesSelectionVerificationHook), typeof(TypeGuidAttribute))).Guid;

		#region Construction
		public GitInternalFilesSelectionVerificationHook()
		{
			
		}
		#endregion

		#region Interface Implementations
		#region IGitSelectionVerificationHook
		/// <summary>
		/// Returns the type Guid of the Git selection verification hook.
		/// </summary>
		public Guid TypeGuid
		{
			get
			{
				return StaticTypeGuid;
			}
		}

		/// <summary>
		/// Returns the result of the Git selection verification hook by it's parameters.
		/// </summary>
		/// <param name="gitSelectionVerificationParameters">Parameters used to perform Git selection verification hook.</param>
		/// <returns>Result of Git selection verification hook.</returns>
		public IGitSelectionVerificationResult Verify(IGitSelectionVerificationParameters gitSelectionVerificationParameters)
		{
			GitSelectionVerificationErrorCause errorCause = GitSelectionVerificationParameters.ValidateGitSelectionVerificationParameters(gitSelectionVerificationParameters);

			if (errorCause != GitSelectionVerificationErrorCause.NoError)
			{
				return GitSelectionVerificationResult.CreateGitSelectionVerificationResult(
						errorCause,
						GetType().Name + " failed."
					);
			}

			// The query is deferred, so it runs again on each enumeration: once for Any and again
			// inside whichever helper is called.
			IEnumerable<IGitVirtualProjectNode> selectable =
				gitSelectionVerificationParameters.GitVirtualProject.GitVirtualProjectNodeList.
					Where(n => Equals(n.ObjectGuid, GitIgnoreService.GIT_IGNORE_OBJECT_GUID) || Equals(n.ObjectGuid, GitAttributesService.GIT_ATTRIBUTES_OBJECT_GUID)).
						Where(n => n.IsSelectable);

			if (selectable.Any())
			{
				GitVirtualProjectNodeComparer nodeComparer = GitVirtualProjectNodeComparer.CreateGitVirtualProjectNodeComparer();

				// Unhandled actions or operations, including action None, assert in debug builds
				// and fall through to the result built with no arguments at the end.
				switch (gitSelectionVerificationParameters.VerificationAction)
				{
					case GitSelectionVerificationAction.Commit:
						switch (gitSelectionVerificationParameters.VerificationOperation)
						{
							case GitSelectionVerificationOperation.StageGitVirtualProjectNodes:
								return RequestInternalFiles(
										gitSelectionVerificationParameters,
										selectable,
										nodeComparer
									);
							case GitSelectionVerificationOperation.UnstageGitVirtualProjectNodes:
								return CheckConflict(
										gitSelectionVerificationParameters,
										selectable,
										nodeComparer
									);
							default:
								Debug.Assert(false);
								break;
						}
						break;

					case GitSelectionVerificationAction.Restore:
						switch (gitSelectionVerificationParameters.VerificationOperation)
						{
							case GitSelectionVerificationOperation.StageGitVirtualProjectNodes:
								return CheckConflict(
										gitSelectionVerificationParameters,
										selectable,
										nodeComparer
									);
							case GitSelectionVerificationOperation.UnstageGitVirtualProjectNodes:
								return RequestInternalFiles(
										gitSelectionVerificationParameters,
										selectable,
										nodeComparer
									);
							default:
								Debug.Assert(false);
								break;
						}
						break;

					default:
						Debug.Assert(false);
						break;
				}
			}

			return GitSelectionVerificationResult.CreateGitSelectionVerificationResult();
		}
		#endregion
		#endregion

		private static IGitSelectionVerificationResult CheckConflict(
				IGitSelectionVerificationParameters gitSelectionVerificationParameters,
				IEnumerable<IGitVirtualProjectNode> selectable,
				GitVirtualProjectNodeComparer nodeComparer
			)
		{
			foreach (IGitVirtualProjectNode selectableGitVirtualProjectNode in selectable)
			{
				// The match is decided by the comparer, not by reference; the first requested
				// internal file ends the check with the InternalFile cause.
				if (gitSelectionVerificationParameters.Request.Contains(selectableGitVirtualProjectNode, nodeComparer))
				{
					return GitSelectionVerificationResult.CreateGitSelectionVerificationResult(
							GitSelectionVerificationErrorCause.InternalFile,
							$"'{nameof(GitInternalFilesSelectionVerificationHook)}' failed."
						);
				}
			}

			// No conflicts.
			return GitSelectionVerificationResult.CreateGitSelectionVerificationResult();
		}

		private static IGitSelectionVerificationResult RequestInternalFiles(
				IGitSelectionVerificationParameters gitSelectionVerificationParameters,
				IEnumerable<IGitVirtualProjectNode> selectable,
				GitVirtualProjectNodeComparer nodeComparer
			)
		{
			// Example: the selectable nodes are the ignore and attributes files, and the request
			// already holds the ignore file. ExceptWith, using the comparer, leaves only the
			// attributes file, which is returned to be added to the request. If both are already
			// requested, the list is empty.
			SortedSet<IGitVirtualProjectNode> gitVirtualProjectNodeSet = new SortedSet<IGitVirtualProjectNode>(selectable, nodeComparer);

			gitVirtualProjectNodeSet.ExceptWith(gitSelectionVerificationParameters.Request);

			return GitSelectionVerificationResult.CreateGitSelectionVerificationResult(
					new List<IGitVirtualProjectNode>(gitVirtualProjectNodeSet)
				);
		}
	}
}
