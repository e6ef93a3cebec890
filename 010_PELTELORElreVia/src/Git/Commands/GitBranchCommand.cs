/*
 * Lists a project's Git branches as messages and then opens the branch view. ExecuteBatch reads
 * the project handle from the batch arguments and starts GitBranchAsync without awaiting it, so
 * ExecuteBatch returns before the listing is done. GitBranchAsync fetches the branches on a worker
 * task and wraps them in a GitBranchInfoCollection. Back on the awaiting context, it posts the
 * messages through ShowMessages and then calls ShowBranchView. Any exception on this path goes to
 * HandleAsyncException instead of reaching the caller.
 */
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Git.GitIntegration.Interlock;
using PELTELOR.ElreVia.Git.Infos;
using PELTELOR.ElreVia.Git.Messages;
using PELTELOR.ElreVia.Git.Views.Branch;
using PELTELOR.ElreVia.GitIntegrationWin.Properties;
using System;
using System.Drawing;
using System.Threading.Tasks;

namespace PELTELOR.ElreVia.Git.Commands
{
  [AssociatedOnlineHelpTopic("elrevia_git.chm::/_git_cmd_branches.htm")]
  [TypeGuid("{9DC01FDA-AAFC-458E-95E0-B4C5E6ABB439}")]
  public class GitBranchCommand : AbstractGitBranchCommand
  {
    #region ... RequestTypeGuid ...

    public static Guid TypeGuid
    {
      // The GUID is read by reflection on every access from this class's own TypeGuid attribute,
      // without looking at inherited ones. Index 0 is always present because the attribute sits on
      // this class.
      get { return ((TypeGuidAttribute)typeof(GitBranchCommand).GetCustomAttributes(typeof(TypeGuidAttribute), false)[0]).Guid; }
    }

    #endregion ... IRequestTypeGuidStaticProvider ...

    #region ... ID/BatchCommand ...

    /// <summary>
    /// The path segments under which this command is addressed in batch form.
    /// </summary>
    private static readonly string[] BATCH_COMMAND = { "Git", "Branch" };

    #endregion ... ID/BatchCommand ...

    #region ... Implicit Constructors / Covariance ...

    public GitBranchCommand()
     : base()
    {
    }

    #endregion ... Implicit Constructors / Covariance ...

    #region ... ICommand

    public override string Name
    {
      get { return Strings.Commands_Git_Branch_Name; }
    }

    public override string[] BatchCommand
    {
      get { return BATCH_COMMAND; }
    }

    public override bool Enabled
    {
      get
      {
        // The Branch interlock decides availability, and it is asked again on each read of this
        // property.
        return APEnvironment.InterlockDecisionsService.CheckWithUpdate(InterlockAction.Branch, false);
      }
    }

    public override bool IsVisible(bool bContextMenu)
    {
      // The command is offered only outside context menus: true gives false, false gives true.
      return !bContextMenu;
    }

    public override Icon SmallIcon
    {
      get { return Resources.Ico_CreateBranch; }
    }

    public override void ExecuteBatch(ArgumentsDictionary argumentsDictionary)
    {
      // With no arguments at all there is no project to work on, so nothing happens.
      if (argumentsDictionary == null)
        return;

      int projectHandle = TryGetProjectHandle(argumentsDictionary);

      // The returned task is not awaited, so this method does not wait for the listing. Errors are
      // handled inside GitBranchAsync rather than here.
      GitBranchAsync(projectHandle);
    }

    public static void ShowBranchView()
    {
      // The second argument comes from this command's TypeGuid hash code written as a string, so
      // every call passes the same value.
      object view = APEnvironment.Engine.Frame.OpenView(BranchViewFactory.TypeGuid, GitBranchCommand.TypeGuid.GetHashCode().ToString());
      // The as cast yields null when the opened object is not a BranchView. In that case the
      // caption update is skipped.
      BranchView branchView = (view as BranchView);
      if (branchView != null)
      {
        APEnvironment.Engine.Frame.UpdateCaption(branchView);
      }
    }

    public static void ShowMessages(int nProjectHandle, GitBranchInfoCollection gitBranchInfoCollection)
    {
      // One header message is posted first, then one message per branch in the collection's order.
      // An empty collection leaves only the header.
      APEnvironment.MessageStorage.AddMessage(GitMessageCategory.Instance, GitMessage.CreateGitMessage(nProjectHandle, "Git Branch"));
      foreach (var branchInfo in gitBranchInfoCollection)
      {
        APEnvironment.MessageStorage.AddMessage(GitMessageCategory.Instance, GitBranchMessage.CreateGitBranchMessage(nProjectHandle, branchInfo));
      }
    }

    public async Task GitBranchAsync(int nProjectHandle)
    {
      try
      {
        // Task.Run keeps the Git call and the collection building off the calling thread. The
        // message and view steps below run only after both have finished.
        GitBranchInfoCollection gitBranchInfoCollection = await Task.Run(() =>
        { return GitBranchInfoCollection.CreateGitBranchInfoCollection(APEnvironment.GitIntegration.GitBranch(nProjectHandle)); });

        ShowMessages(nProjectHandle, gitBranchInfoCollection);
        ShowBranchView();
      }
      catch (Exception e)
      {
        // This catches failures from fetching, messaging and opening the view. The task then
        // completes normally, so anyone awaiting it sees no exception.
        HandleAsyncException(e, "Git Branch Failed!");

        return;
      }
    }

    #endregion ... ICommand
  }
}
