using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Git.GitIntegration;

namespace PELTELOR.ElreVia.Git.Messages
{
	/// <summary>
	/// Log message of one commit, in one line: SHA, author, date and the short message.
	/// </summary>
	[TypeGuid("{2B7D9E41-5C08-4F63-A1B4-8E6F0C3D2A97}")]
	public class GitLogMessage : AbstractGitMessage
	{
		private GitLogMessage(int nProjectHandle, string sText)
		{
			ProjectHandle = nProjectHandle;
			Text = sText;
		}

		/// <summary>A null commit gives an empty message text.</summary>
		public static GitLogMessage CreateGitLogMessage(int nProjectHandle, IGitCommit gitCommit)
		{
			string sText = gitCommit == null ? string.Empty : $"{gitCommit.ShaString} {gitCommit.AuthorString} {gitCommit.DateString} {gitCommit.MessageShortString}";
			return new GitLogMessage(nProjectHandle, sText);
		}
	}
}
