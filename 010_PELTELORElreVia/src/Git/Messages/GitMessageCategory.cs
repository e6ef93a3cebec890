using PELTELOR.ElreVia.Core.MessageStorage;
using PELTELOR.ElreVia.GitIntegrationWin.Properties;

namespace PELTELOR.ElreVia.Git.Messages
{
	/// <summary>
	/// The category of the message view that holds the Git messages.
	/// </summary>
	public class GitMessageCategory : IMessageCategory
	{
		public static GitMessageCategory Instance { get; } = new GitMessageCategory();

		private GitMessageCategory()
		{
		}

		public string Text => Strings.Commands_Category_Name;
	}
}
