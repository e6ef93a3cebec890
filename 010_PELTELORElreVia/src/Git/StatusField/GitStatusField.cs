/*
 * Status-bar field that shows the current Git branch of the primary project. Its text, color,
 * tooltip and width change when conflicts exist or a Git operation is under way. Reading Visible
 * drives the field's lifecycle: SetUp runs when the primary project has a Git working tree, and
 * TearDown runs otherwise. SetUp caches the branch and subscribes to head-change events that
 * refresh the cache. TearDown disposes the subscription and resets the cache to "unknown".
 * Conflict and operation state is queried on every read, but the branch name always comes from the
 * cache.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Reactive.Disposables;

using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.Git.Commands;
using PELTELOR.ElreVia.Git.GitIntegration.Events;
using PELTELOR.ElreVia.Git.Infos;
using PELTELOR.ElreVia.Git.Messages;
using static PELTELOR.ElreVia.Git.UiRepresentation;
using PELTELOR.ElreVia.GitIntegrationWin.Properties;
using PELTELOR.ElreVia.Utilities;
using PELTELOR.ElreVia.Views;
using PELTELOR.ElreVia.Git.GitIntegration;

namespace PELTELOR.ElreVia.Git.StatusField
{
	[ExcludeFromCodeCoverage]
	[TypeGuid("{801C9046-1607-4A11-88F3-5EC7F33B017D}")]
	public class GitStatusField : ITextStatusField, IStatusField, IHasToolTip
	{
		/// <summary>
		/// Used when there are no conflicts and no Git operation; otherwise the field widens to
		/// 170.
		/// </summary>
		public const int GIT_STATUS_FIELD_WIDTH = 100;
		public const int GIT_STATUS_FIELD_EXTENDED_WIDTH = 170;

		#region Fields

		private IDisposable m_subscriptions;

		/// <summary>
		/// Guard that makes repeated SetUp or TearDown calls do nothing, so Visible can be read
		/// often without resubscribing.
		/// </summary>
		private bool m_bIsSetUp;
		/// <summary>
		/// Starts as "unknown", so Text and ToolTipText still format a name before SetUp has run.
		/// </summary>
		private GitBranchCache m_gitBranchCache = GitBranchCache.UNKNOWN_BRANCH;

		#endregion

		#region Constructors

		public GitStatusField()
		{
		}

		#endregion

		#region Properties

		#region ITextStatusField

		public string Text
		{
			get
			{
				bool hasConflicts = APEnvironment.GitIntegration.HasConflicts(GetPrimaryProjectHandle());
				CurrentGitOperation currentGitOperation = APEnvironment.GitIntegration.GetCurrentGitOperation(GetPrimaryProjectHandle());
				string sFormat = Strings.GitStatusField_Text;
				// Conflicts are checked first, so during a conflicted merge the conflicted format
				// wins over the merging format.
				if (hasConflicts)
				{
					sFormat = Strings.GitStatusField_Text_Conflicted;
				}
				else if (currentGitOperation == CurrentGitOperation.Merge)
				{
					sFormat = Strings.GitStatusField_Text_Merging;
				}
				// The cached friendly name is the only format argument.
				return string.Format(sFormat, m_gitBranchCache.FriendlyName);
			}
		}

		public Color ForeColor
		{
			get
			{
				bool hasConflicts = APEnvironment.GitIntegration.HasConflicts(GetPrimaryProjectHandle());
				CurrentGitOperation currentGitOperation = APEnvironment.GitIntegration.GetCurrentGitOperation(GetPrimaryProjectHandle());
				if (hasConflicts)
				{
					return OperationColor.CONFLICTS;
				}
				else if (currentGitOperation == CurrentGitOperation.Merge)
				{
					return OperationColor.MERGING;
				}
				return SystemColors.ControlText;
			}
		}

		public Color BackColor => SystemColors.Control;

		#endregion

		#region IStatusField

		public int Width
		{
			get {
				bool hasConflicts = APEnvironment.GitIntegration.HasConflicts(GetPrimaryProjectHandle());
				CurrentGitOperation currentGitOperation = APEnvironment.GitIntegration.GetCurrentGitOperation(GetPrimaryProjectHandle());
				// Any operation other than None widens the field, not only Merge. A non-merge
				// operation without conflicts gives width 170 but keeps the normal text format.
				if (!hasConflicts && currentGitOperation == CurrentGitOperation.None)
				{
					return GIT_STATUS_FIELD_WIDTH;
				}
				else
				{
					return GIT_STATUS_FIELD_EXTENDED_WIDTH;
				}
			}
		}

		public bool Visible => GetIsVisible();

		public ICommand DoubleClickCommand => APEnvironment.CommandManager.GetCommand(GitBranchCommand.TypeGuid);

		#endregion

		#region IHasToolTip

		public string ToolTipText
		{
			get
			{
				bool hasConflicts = APEnvironment.GitIntegration.HasConflicts(GetPrimaryProjectHandle());
				CurrentGitOperation currentGitOperation = APEnvironment.GitIntegration.GetCurrentGitOperation(GetPrimaryProjectHandle());
				string sFormat = Strings.GitStatusField_TTT;
				if (hasConflicts)
				{
					sFormat = Strings.GitStatusField_TTT_Conflicted;
				}
				else if (currentGitOperation == CurrentGitOperation.Merge)
				{
					sFormat = Strings.GitStatusField_TTT_Merging;
				}
				return string.Format(sFormat, m_gitBranchCache.FriendlyName);
			}
		}

		#endregion

		#endregion

		#region Methods

		#region IStatusField

		public void SetUp()
		{
			if (!m_bIsSetUp)
			{
				m_gitBranchCache = GitBranchCache.GetCurrentBranch();
				// A head change re-reads the branch of the project that raised the event. An error
				// re-reads the primary project's branch, and completion resets the cache to
				// unknown.
				m_subscriptions = new CompositeDisposable
					{
						APEnvironment.GitIntegration.Publisher.WhenGitHeadChanged.Subscribe(
							(project) => { m_gitBranchCache = GitBranchCache.GetCurrentBranch(project.ProjectHandle); },
							(exception) => { m_gitBranchCache = GitBranchCache.GetCurrentBranch(); },
							() => { m_gitBranchCache = GitBranchCache.UNKNOWN_BRANCH; })
					};
				// Set after subscribing, so a later TearDown has a subscription to dispose.
				m_bIsSetUp = true;
			}
		}

		public void TearDown()
		{
			if (m_bIsSetUp)
			{
				// Clearing the flag afterwards lets a later SetUp subscribe again. Resetting the
				// cache stops a stale branch name from showing.
				m_subscriptions.Dispose();
				m_subscriptions = null;
				m_bIsSetUp = false;
				m_gitBranchCache = GitBranchCache.UNKNOWN_BRANCH;
			}
		}

		/// <summary>
		/// Has side effects: each call sets up or tears down the field according to the result.
		/// </summary>
		public bool GetIsVisible()
		{
			int primaryProjectHandle = GetPrimaryProjectHandle();
			// A negative handle (no primary project) short-circuits, so HasGitWorkingTree is never
			// called with -1.
			bool isVisible = primaryProjectHandle >= 0 && APEnvironment.GitIntegration.HasGitWorkingTree(primaryProjectHandle);
			if(isVisible)
			{
				SetUp();
			}
			else
			{
				TearDown();
			}
			return isVisible;
		}

		public static int GetPrimaryProjectHandle()
		{
			var project = APEnvironment.Engine.Projects.PrimaryProject;
			if (project == null)
			{
				// -1 marks "no primary project" and matches the messages' default project handle.
				return -1;
			}
			return project.Handle;
		}

		#endregion

		#endregion

		/// <summary>
		/// Immutable snapshot of a branch's canonical and friendly names, replaced as a whole
		/// whenever the branch changes.
		/// </summary>
		private class GitBranchCache
		{
			public static readonly GitBranchCache UNKNOWN_BRANCH = new GitBranchCache(UNKNOWN_BRANCH_NAME, UNKNOWN_BRANCH_NAME);
			/// <summary>
			/// Declared after UNKNOWN_BRANCH, but as a const it is substituted at compile time, so
			/// the static instance still gets "unknown".
			/// </summary>
			private const string UNKNOWN_BRANCH_NAME = "unknown";

			public string CanonicalName { get; private set; }
			public string FriendlyName { get; private set; }

			private GitBranchCache(string sCanonicalName, string sFriendlyName)
			{
				CanonicalName = sCanonicalName;
				FriendlyName = sFriendlyName;
			}

			public static GitBranchCache GetCurrentBranch(int nProjectHandle)
			{
				// Returns UNKNOWN_BRANCH when the handle is negative, when the project has no
				// working tree, or when GitHead returns null.
				var gitBranch = nProjectHandle >= 0 && APEnvironment.GitIntegration.HasGitWorkingTree(nProjectHandle) ? APEnvironment.GitIntegration.GitHead(nProjectHandle) : null;
				if (gitBranch != null)
				{
					return new GitBranchCache(gitBranch.CanonicalName, gitBranch.FriendlyName);
				}
				return UNKNOWN_BRANCH;
			}

			public static GitBranchCache GetCurrentBranch()
			{
				return GetCurrentBranch(GetPrimaryProjectHandle());
			}
		}

	}
}
