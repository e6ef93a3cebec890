/*
 * Runs every registered selection verification hook over a selection and repeats until the request
 * stops growing, then reports only what the hooks added. Hooks live in a dictionary keyed by their
 * type Guid, which RegisterGitSelectionVerificationHooks clears and refills. Verify copies the
 * caller's parameters, calls VerifyAllHooks, folds each verified result's additions into a new
 * request through MergeResult, and loops; the first hook that fails ends a round, and its cause
 * and message become the result. CreateGitSelectionVerificationParameters builds the input for
 * Verify from repository status and URIs.
 */
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Git;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.WorkingTree;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PELTELOR.ElreVia.GitIntegration.SelectionVerificationHooks
{
	[TypeGuid("{1EFCE416-BBA5-4BF1-B967-A1CEF1AF544D}")]
	public class GitSelectionVerificationHookService : IGitSelectionVerificationHookService, IGitSelectionVerificationHook
	{
		public static readonly Guid StaticTypeGuid = ((TypeGuidAttribute)Attribute.GetCustomAttribute(typeof(GitSelectionVerificationHookService), typeof(TypeGuidAttribute))).Guid;

		/// <summary>
		/// Keyed by each hook's TypeGuid, so two hooks with the same Guid cannot both be
		/// registered.
		/// </summary>
		private readonly Dictionary<Guid, IGitSelectionVerificationHook> m_gitSelectionVerificationHooks =
			new Dictionary<Guid, IGitSelectionVerificationHook>();

		#region Construction
		public GitSelectionVerificationHookService()
		{
			
		}
		#endregion

		#region Interface Implementations
		#region IGitSelectionVerificationHook
		public Guid TypeGuid
		{
			get
			{
				return StaticTypeGuid;
			}
		}

		public IGitSelectionVerificationResult Verify(IGitSelectionVerificationParameters gitSelectionVerificationParameters)
		{
			try
			{
				GitSelectionVerificationErrorCause errorCause = GitSelectionVerificationParameters.ValidateGitSelectionVerificationParameters(gitSelectionVerificationParameters);

				if (errorCause != GitSelectionVerificationErrorCause.NoError)
				{
					return GitSelectionVerificationResult.CreateGitSelectionVerificationResult(
							errorCause,
							GetType().Name + " failed."
						);
				}

				// The copy shares the caller's Request list, but MergeResult always builds a new
				// list, so the loop itself leaves the caller's list as it was.
				GitSelectionVerificationParameters currentGitSelectionVerificationParameter =
						GitSelectionVerificationParameters.CreateGitSelectionVerificationParameters(gitSelectionVerificationParameters);

				GitSelectionVerificationResult result;

				// Example: the request holds file A and one hook adds the ignore file G. Round one
				// returns G and the request becomes {A, G}; in round two that hook finds G already
				// requested and adds nothing, so the loop stops once the result reports no request
				// changes.
				do
				{
					result = VerifyAllHooks(currentGitSelectionVerificationParameter);

					if (result.IsVerified)
					{
						currentGitSelectionVerificationParameter = MergeResult(currentGitSelectionVerificationParameter, result);
					}

				} while (result.IsVerified && result.HasRequestChanges);

				if (result.IsVerified)
				{
					SortedSet<IGitVirtualProjectNode> resultGitVirtualProjectNodeSet =
						new SortedSet<IGitVirtualProjectNode>(
								currentGitSelectionVerificationParameter.Request,
								GitVirtualProjectNodeComparer.CreateGitVirtualProjectNodeComparer()
							);

					// Removing the caller's original nodes leaves only what the hooks added; in
					// the example above, the result is {G}.
					resultGitVirtualProjectNodeSet.ExceptWith(gitSelectionVerificationParameters.Request);

					SortedSet<IGitVirtualProjectNode> clientGitVirtualProjectNodeSet =
						new SortedSet<IGitVirtualProjectNode>(GitVirtualProjectNodeComparer.CreateGitVirtualProjectNodeComparer());

					foreach (IGitVirtualProjectNode gitVirtualProjectNode in gitSelectionVerificationParameters.Request)
					{
						if (!currentGitSelectionVerificationParameter.Request.Contains(gitVirtualProjectNode))
						{
							clientGitVirtualProjectNodeSet.Add(gitVirtualProjectNode);
						}
					}

					return GitSelectionVerificationResult.CreateGitSelectionVerificationResult(new List<IGitVirtualProjectNode>(resultGitVirtualProjectNodeSet));
				}
				else
				{
					return GitSelectionVerificationResult.CreateGitSelectionVerificationResult(
							result.ErrorCause,
							result.ErrorMessage
						);
				}
			}
			catch (Exception ex)
			{
				// After WrapException has seen the exception, the bare throw rethrows the original
				// with its stack trace intact.
				GitException.WrapException(ex);
				throw;
			}
		}
		#endregion

		#region IGitSelectionVerificationHookService
		public IGitSelectionVerificationParameters CreateGitSelectionVerificationParameters(
				int projectHandle,
				IEnumerable<IGitStatusEntry> gitRepositoryStatus,
				IEnumerable<Uri> uris,
				GitSelectionVerificationAction verificationAction,
				GitSelectionVerificationOperation verificationOperation
			)
		{
			try
			{
				IGitVirtualProject gitVirtualProject;

				// Only staging and unstaging can build a virtual project; any other operation
				// raises ArgumentException, which the catch below passes to WrapException and
				// rethrows.
				switch (verificationOperation)
				{
					case GitSelectionVerificationOperation.StageGitVirtualProjectNodes:
					case GitSelectionVerificationOperation.UnstageGitVirtualProjectNodes:

						// The project handle selects the working tree whose repository and handle
						// the factory uses.
						PELTELOR.ElreVia.Git.WorkingTree.WorkingTree workingTree = WorkingTreeService.Singleton[projectHandle];

						gitVirtualProject = GitVirtualProjectFactory.CreateGitVirtualProject(
								gitRepositoryStatus,
								workingTree.GitRepository.Repository,
								workingTree.ProjectHandle,
								verificationOperation
							);
						break;

					default:
						throw new ArgumentException(string.Format("'{0}': '{1}' is invalid.", nameof(verificationOperation), verificationOperation));
				}

				IList<IGitVirtualProjectNode> request = gitVirtualProject.FindGitVirtualProjectNodes(uris);

				return GitSelectionVerificationParameters.CreateGitSelectionVerificationParameters(
						gitVirtualProject,
						request,
						verificationAction,
						verificationOperation
					);
			}
			catch (Exception ex)
			{
				GitException.WrapException(ex);
				throw;
			}
		}

		public void RegisterGitSelectionVerificationHooks()
		{
			try
			{
				// Clearing first lets this method run again without Dictionary.Add throwing on
				// Guids that are already registered.
				ClearRegisteredGitSelectionVerificationHooks();

				foreach (IGitSelectionVerificationHook gitSelectionVerificationHook in APEnvironment.GitSelectionVerificationHooks)
				{
					RegisterSelectionVerificationHook(gitSelectionVerificationHook);
				}
			}
			catch (Exception ex)
			{
				GitException.WrapException(ex);
				throw;
			}
		}

		public void RegisterSelectionVerificationHook(IGitSelectionVerificationHook gitSelectionVerificationHook)
		{
			// The service is itself a hook, and registering it would make VerifyAllHooks call
			// Verify, which calls VerifyAllHooks again without end, so its own Guid is skipped. A
			// different hook whose Guid is already present makes Dictionary.Add throw.
			if (!TypeGuid.Equals(gitSelectionVerificationHook.TypeGuid))
			{
				m_gitSelectionVerificationHooks.Add(gitSelectionVerificationHook.TypeGuid, gitSelectionVerificationHook);
			}
		}

		public bool ContainsRegisteredGitSelectionVerificationHook(Guid typeGuid)
		{
			return m_gitSelectionVerificationHooks.ContainsKey(typeGuid);
		}
		#endregion
		#endregion

		private void ClearRegisteredGitSelectionVerificationHooks()
		{
			m_gitSelectionVerificationHooks.Clear();
		}

		private GitSelectionVerificationResult VerifyAllHooks(IGitSelectionVerificationParameters gitSelectionVerificationParameters)
		{
			// Starts from the result built with no arguments; each verified hook result replaces
			// it with one holding the union of all additions so far.
			GitSelectionVerificationResult @resultFinal = GitSelectionVerificationResult.CreateGitSelectionVerificationResult();

			foreach (IGitSelectionVerificationHook gitSelectionVerificationHook in m_gitSelectionVerificationHooks.Values)
			{
				IGitSelectionVerificationResult @resultCurrent = gitSelectionVerificationHook.Verify(gitSelectionVerificationParameters);

				if (resultCurrent.IsVerified)
				{
					@resultFinal = GitSelectionVerificationResult.CreateGitSelectionVerificationResult(
							MergeHookResult(resultCurrent, @resultFinal.AddToRequest)
						);
				}
				else
				{
					 // A failure replaces everything gathered so far, so additions from earlier
					 // hooks in this round are discarded.
					 @resultFinal = GitSelectionVerificationResult.CreateGitSelectionVerificationResult(
							resultCurrent.ErrorCause,
							resultCurrent.ErrorMessage
						);

					// Stop verification.
					break;
				}
			}

			return @resultFinal;
		}

		private static GitSelectionVerificationParameters MergeResult(
				IGitSelectionVerificationParameters gitSelectionVerificationParameters,
				GitSelectionVerificationResult gitSelectionVerificationResult
			)
		{
			// The current request and the additions are merged through the comparer, which drops
			// nodes it ranks as equal; the project, action and operation carry over unchanged.
			SortedSet<IGitVirtualProjectNode> gitVirtualProjectNodeSet = new SortedSet<IGitVirtualProjectNode>(
					gitSelectionVerificationParameters.Request,
					GitVirtualProjectNodeComparer.CreateGitVirtualProjectNodeComparer()
				);

			gitVirtualProjectNodeSet.UnionWith(gitSelectionVerificationResult.AddToRequest);

			IList<IGitVirtualProjectNode> request = new List<IGitVirtualProjectNode>(gitVirtualProjectNodeSet);

			return GitSelectionVerificationParameters.CreateGitSelectionVerificationParameters(
					gitSelectionVerificationParameters.GitVirtualProject,
					request,
					gitSelectionVerificationParameters.VerificationAction,
					gitSelectionVerificationParameters.VerificationOperation
				);
		}

		private static IList<IGitVirtualProjectNode> MergeHookResult(
				IGitSelectionVerificationResult gitSelectionVerificationHookResult,
				IList<IGitVirtualProjectNode> requestedSelection
			)
		{
			// Performs the same union as MergeResult on node lists: earlier additions plus this
			// hook's additions, deduplicated by the comparer.
			ISet<IGitVirtualProjectNode> gitVirtualProjectNodeSet = new SortedSet<IGitVirtualProjectNode>(requestedSelection, GitVirtualProjectNodeComparer.CreateGitVirtualProjectNodeComparer());

			foreach (IGitVirtualProjectNode gitVirtualProjectNode in gitSelectionVerificationHookResult.AddToRequest)
			{
				gitVirtualProjectNodeSet.Add(gitVirtualProjectNode);
			}

			return new List<IGitVirtualProjectNode>(gitVirtualProjectNodeSet);
		}
	}
}
