/*
 * Message describing a Git remote as its name and URL for a given project. Every constructor is
 * private, so instances come only from the static factory. The factory builds the text once and
 * stores it with the handle in readonly fields, which replace the base class's settable
 * properties.
 */
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.GitIntegrationWin.Properties;
using PELTELOR.ElreVia.Git.Infos;

using GitRemote = PELTELOR.ElreVia.Git.Infos.GitRemoteInfo;
using GitBranch = PELTELOR.ElreVia.Git.Infos.GitBranchInfo;

namespace PELTELOR.ElreVia.Git.Messages
{
	[TypeGuid("{9CA9A996-AB95-46A6-8CF2-DBDC8CAC8BE2}")]
	public class GitRemoteMessage : AbstractGitMessage
	{
		#region Fields

		private readonly int m_nProjectHandle = -1;
		private readonly string m_sText = string.Empty;

		#endregion

		#region Properties

		public override int ProjectHandle => m_nProjectHandle;

		public override string Text => m_sText;

		#endregion

		#region Constructors

		private GitRemoteMessage()
		{
		}

		private GitRemoteMessage(GitRemoteMessage gitRemoteMessage)
			: this()
		{
		}

		private GitRemoteMessage(int nProjectHandle, string sText)
			: this()
		{
			m_nProjectHandle = nProjectHandle;
			m_sText = sText;
		}

		#endregion

		#region Methods

		public static GitRemoteMessage CreateGitRemoteMessage(int nProjectHandle, GitRemote gitRemoteInfo)
		{
			// A remote named "origin" gives "origin: " followed by its URL. A null remote info
			// gives empty text.
			string sText = gitRemoteInfo == null ? string.Empty : $"{gitRemoteInfo.Name}: {gitRemoteInfo.Url}";
			return new GitRemoteMessage(nProjectHandle, sText);
		}

		#endregion
	}
}
