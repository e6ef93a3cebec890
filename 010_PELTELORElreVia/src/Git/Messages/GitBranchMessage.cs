/*
 * Message whose text is a branch's display name for a given project. Every constructor is private,
 * so instances come only from the static factory. The factory accepts a missing branch info.
 * Handle and text are kept in readonly fields, which replace the base class's settable properties.
 */
using System.ComponentModel;

using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.GitIntegrationWin.Properties;

using PELTELOR.ElreVia.Git.Infos;

namespace PELTELOR.ElreVia.Git.Messages
{
	[TypeGuid("{F3397D5B-00EA-4534-A89B-5683214B1DE7}")]
	public class GitBranchMessage : AbstractGitMessage
	{
		#region Fields

		private readonly int m_nProjectHandle = -1;
		private readonly string m_sText = string.Empty;

		#endregion

		#region Properties

		/// <summary>
		/// Reads the readonly field, so the base property's protected setter has no effect on this
		/// class.
		/// </summary>
		public override int ProjectHandle => m_nProjectHandle;

		public override string Text => m_sText;

		#endregion

		#region Constructors

		private GitBranchMessage()
		{
		}

		private GitBranchMessage(GitBranchMessage gitBranchMessage)
			: this()
		{
		}

		private GitBranchMessage(int nProjectHandle, string sText)
			: this()
		{
			m_nProjectHandle = nProjectHandle;
			m_sText = sText;
		}

		#endregion

		#region Methods

		public static GitBranchMessage CreateGitBranchMessage(int nProjectHandle, GitBranchInfo gitBranchInfo)
		{
			// A null branch info gives empty text instead of throwing, so a message is always
			// created.
			string sText = gitBranchInfo == null ? string.Empty : gitBranchInfo.DisplayName;
			return new GitBranchMessage(nProjectHandle, sText);
		}

		#endregion
	}
}
