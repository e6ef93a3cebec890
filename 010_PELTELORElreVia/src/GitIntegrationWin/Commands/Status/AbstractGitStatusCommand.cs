using System.Linq;
using PELTELOR.ElreVia.Git;
using PELTELOR.ElreVia.Git.Commands;

namespace PELTELOR.ElreVia.GitIntegrationWin.Commands.Status
{
	/// <summary>
	/// Base of the commands on changed objects (add, reset, rollback): from a menu they work on the
	/// objects selected in the project tree.
	/// </summary>
	public abstract class AbstractGitStatusCommand : AbstractGitCommand
	{
		public override ArgumentsDictionary CreateBatchArgumentDictionary(bool bInvokedByContextMenu)
		{
			var argumentsDictionary = base.CreateBatchArgumentDictionary(bInvokedByContextMenu);
			int nProjectHandle = TryGetProjectHandle(argumentsDictionary);
			argumentsDictionary.GitNodes = GetPrimaryProject().SelectedSVNodes
				.Select(node => APEnvironment.GitIntegration.GetGitNode(nProjectHandle, node.ObjectGuid))
				.ToList();
			return argumentsDictionary;
		}
	}
}
