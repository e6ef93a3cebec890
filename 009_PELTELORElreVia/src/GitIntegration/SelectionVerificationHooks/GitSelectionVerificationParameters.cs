/*
 * Carries the input to a selection verification: the virtual project, the requested nodes, and the
 * action and operation to check. Instances are built only through the static factories and are not
 * changed afterwards, because every setter is private. ValidateGitSelectionVerificationParameters
 * is the check that the hook service and the internal-files hook run first on their input.
 */
using PELTELOR.ElreVia.Git.GitIntegration;
using System;
using System.Collections.Generic;

namespace PELTELOR.ElreVia.GitIntegration.SelectionVerificationHooks
{
	public class GitSelectionVerificationParameters : IGitSelectionVerificationParameters
	{
		/// <summary>
		/// Undefined (-1) until set, so an instance built without an operation fails validation
		/// with InvalidOperation.
		/// </summary>
		public GitSelectionVerificationOperation VerificationOperation
		{
			get;
			private set;
		} = GitSelectionVerificationOperation.Undefined;
		

		/// <summary>
		/// Stays Undefined unless set, which validation rejects with InvalidAction.
		/// </summary>
		public GitSelectionVerificationAction VerificationAction
		{
			get;
			private set;
		} = GitSelectionVerificationAction.Undefined;
		

		/// <summary>
		/// The empty default is replaced by whatever list a factory passes in; that list is stored
		/// as given, not copied.
		/// </summary>
		public IList<IGitVirtualProjectNode> Request
		{
			get;
			private set;
		} = new List<IGitVirtualProjectNode>();
		

		private GitSelectionVerificationParameters()
		{
			
		}

		private GitSelectionVerificationParameters(GitSelectionVerificationParameters gitSelectionVerificationParameters) :
				this()
		{
			
		}

		private GitSelectionVerificationParameters(
				IGitVirtualProject gitVirtualProject,
				IList<IGitVirtualProjectNode> request,
				GitSelectionVerificationAction verificationAction,
				GitSelectionVerificationOperation verificationOperation
			) :
				this()
		{
			GitVirtualProject = gitVirtualProject;
			Request = request;
			VerificationAction = verificationAction;
			VerificationOperation = verificationOperation;
		}

		public IGitVirtualProject GitVirtualProject
		{
			get;
			private set;
		}

		public static GitSelectionVerificationParameters CreateGitSelectionVerificationParameters(
				IGitVirtualProject gitVirtualProject,
				IList<IGitVirtualProjectNode> request,
				GitSelectionVerificationAction verificationAction,
				GitSelectionVerificationOperation verificationOperation
			)
		{
			return new GitSelectionVerificationParameters(
					gitVirtualProject,
					request,
					verificationAction,
					verificationOperation
				);
		}

		/// <summary>
		/// Gives the new instance an empty request list of its own.
		/// </summary>
		public static GitSelectionVerificationParameters CreateGitSelectionVerificationParameters(
				IGitVirtualProject gitVirtualProject,
				GitSelectionVerificationAction verificationAction,
				GitSelectionVerificationOperation verificationOperation
			)
		{
			return CreateGitSelectionVerificationParameters(
					gitVirtualProject,
					new List<IGitVirtualProjectNode>(),
					verificationAction,
					verificationOperation
				);
		}

		/// <summary>
		/// The copy holds the same Request list object as its source, so a change made through one
		/// shows in the other.
		/// </summary>
		public static GitSelectionVerificationParameters CreateGitSelectionVerificationParameters(
				IGitSelectionVerificationParameters gitSelectionVerificationParameters
			)
		{
			return CreateGitSelectionVerificationParameters(
					gitSelectionVerificationParameters.GitVirtualProject,
					gitSelectionVerificationParameters.Request,
					gitSelectionVerificationParameters.VerificationAction,
					gitSelectionVerificationParameters.VerificationOperation
				);
		}

		public static GitSelectionVerificationErrorCause ValidateGitSelectionVerificationParameters(
				IGitSelectionVerificationParameters gitSelectionVerificationParameters
			)
		{
			// A null argument raises an exception instead of returning an error cause.
			if (gitSelectionVerificationParameters == null)
			{
				throw new ArgumentNullException(nameof(gitSelectionVerificationParameters));
			}

			// The operation is checked first, so input with both a bad operation and a bad action
			// reports InvalidOperation.
			switch (gitSelectionVerificationParameters.VerificationOperation)
			{
				case GitSelectionVerificationOperation.StageGitVirtualProjectNodes:
				case GitSelectionVerificationOperation.UnstageGitVirtualProjectNodes:
					break;

				default:
					return GitSelectionVerificationErrorCause.InvalidOperation;
			}

			// None is accepted here along with Commit and Restore; Undefined and any other value
			// give InvalidAction.
			switch (gitSelectionVerificationParameters.VerificationAction)
			{
				case GitSelectionVerificationAction.None:
				case GitSelectionVerificationAction.Commit:
				case GitSelectionVerificationAction.Restore:
					break;

				default:
					return GitSelectionVerificationErrorCause.InvalidAction;
			}

			return GitSelectionVerificationErrorCause.NoError;
		}
	}
}
