/*
 * Information message reporting that Git was initialized for a project, including the working-tree
 * path. It holds only the working tree and reads that tree's handle and path each time a property
 * is accessed. A null tree therefore still works, giving handle -1 and an empty path.
 */
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.GitIntegrationWin.Properties;

namespace PELTELOR.ElreVia.Git.Messages
{	
	[TypeGuid("{3E242EEC-E39F-4E9F-8DB6-B22CF39345C3}")]
	public class GitInitMessage : AbstractGitMessage
	{
		#region Fields

		private readonly GitIntegration.IWorkingTree m_workingTree;

		#endregion

		#region Properties

		/// <summary>
		/// A null tree yields an empty path, so the text reads "Initialized Git for this project in
		/// ''".
		/// </summary>
		private string Path => m_workingTree == null ? string.Empty : m_workingTree.FullPath;

		/// <summary>
		/// Falls back to DEFAULT_PROJECT_HANDLE (-1) when no working tree was supplied.
		/// </summary>
		public override int ProjectHandle => m_workingTree == null ? DEFAULT_PROJECT_HANDLE : m_workingTree.ProjectHandle;

		public override string Text => "Initialized Git for this project in '" + Path + "'";

		public override Severity Severity => Severity.Information;

		#endregion

		#region Constructors

		private GitInitMessage()
		{
		}

		private GitInitMessage(GitInitMessage gitMessage)
		{
		}

		private GitInitMessage(GitIntegration.IWorkingTree workingTree)
		{
			m_workingTree = workingTree;
		}

		#endregion

		#region Methods

		public static GitInitMessage CreateGitInitMessage(GitIntegration.IWorkingTree workingTree)
		{
			return new GitInitMessage(workingTree);
		}

		#endregion
	}
}
