using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Git.Messages;

namespace PELTELOR.ElreVia.GitIntegrationWin.Messages
{
	/// <summary>
	/// Log message of a clone: which URL was cloned into which new project.
	/// </summary>
	[TypeGuid("{8F4A2C6E-1B3D-4E59-9A07-C5D8E2F1B346}")]
	public class GitCloneMessage : AbstractGitMessage
	{
		private GitCloneMessage(string sText)
		{
			Text = sText;
			Severity = Severity.Information;
		}

		public static GitCloneMessage CreateGitCloneMessage(string sProjectLocation, string sProjectName, string sSourceUrl)
		{
			return new GitCloneMessage($"Cloned '{sSourceUrl}' into the project '{sProjectName}' in '{sProjectLocation}'");
		}
	}
}
