/*
 * Information message reporting that a project was removed from Git. Its text is fixed, and only
 * the project handle varies between instances. Instances come from the static factory because
 * every constructor is private.
 */
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.GitIntegrationWin.Properties;

namespace PELTELOR.ElreVia.Git.Messages
{
	[TypeGuid("{1957AA1A-7963-4F18-8995-FB9128F4141F}")]
	public class GitDeinitMessage : AbstractGitMessage
	{
		#region Fields

		/// <summary>
		/// Keeps -1 unless the handle constructor sets it, which matches the base default handle.
		/// </summary>
		private readonly int m_nProjectHandle = -1;

		#endregion

		#region Properties

		public override int ProjectHandle => m_nProjectHandle;

		public override string Text => "Removed this project from Git.";

		public override Severity Severity => Severity.Information;

		#endregion

		#region Constructors

		private GitDeinitMessage()
		{
		}

		private GitDeinitMessage(GitDeinitMessage gitMessage)
		{
		}

		private GitDeinitMessage(int nProjectHandle)
		{
			m_nProjectHandle = nProjectHandle;
		}

		#endregion

		#region Methods

		public static GitDeinitMessage CreateGitDeinitMessage(int nProjectHandle)
		{
			return new GitDeinitMessage(nProjectHandle);
		}

		#endregion
	}
}
