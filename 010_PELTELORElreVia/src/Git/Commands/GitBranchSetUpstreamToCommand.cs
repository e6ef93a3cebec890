/*
 * Sets the upstream of a local branch to a remote. CreateBatchArgumentDictionary seeds the branch
 * with the preselected branch's canonical name and the remote with that branch's tracked remote
 * name. It runs the GitBranchSetUpstreamToParameters dialog, which InitializeParameters fills with
 * the project's remotes and non-remote branches, and returns the arguments or null on cancel.
 * ExecuteBatch passes both names to GitBranchSetUpstreamTo, posts a message quoting them and marks
 * the project dirty.
 */
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.GitIntegration.Interlock;
using PELTELOR.ElreVia.Git.Infos;
using PELTELOR.ElreVia.Git.UI;
using PELTELOR.ElreVia.GitIntegrationWin.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Git.Commands
{
  [TypeGuid("{7BFC28EF-48DD-49FD-840F-389E6B41EA2D}")]
  public class GitBranchSetUpstreamToCommand : AbstractGitBranchCommand
  {
    #region ... RequestTypeGuid ...

    public static Guid TypeGuid
    {
      get { return ((TypeGuidAttribute)typeof(GitBranchSetUpstreamToCommand).GetCustomAttributes(typeof(TypeGuidAttribute), false)[0]).Guid; }
    }

    #endregion ... IRequestTypeGuidStaticProvider ...

    #region ... ID/BatchCommand ...

    private static readonly string[] BATCH_COMMAND = { "Git", "Branch", "SetUpstreamTo" };

    #endregion ... ID/BatchCommand ...

    #region ... Implicit Constructors / Covariance ...

    public GitBranchSetUpstreamToCommand()
     : base()
    {
    }

    #endregion ... Implicit Constructors / Covariance ...

    #region ... ICommand

    public override string Name
    {
      get { return Strings.Commands_Git_Branch_SetUpstreamTo; }
    }

    public override Icon SmallIcon
    {
      get { return Resources.Git_SetUpstream; }
    }

    public override string[] BatchCommand
    {
      get { return BATCH_COMMAND; }
    }

    public override bool Enabled
    {
      get
      {
        // The BranchSetUpstreamTo interlock is asked again on each read, including every
        // AcceptsBranch call.
        return APEnvironment.InterlockDecisionsService.CheckWithUpdate(InterlockAction.BranchSetUpstreamTo, false);
      }
    }

    public override void ExecuteBatch(ArgumentsDictionary argumentsDictionary)
    {
      if (argumentsDictionary == null)
        return;

      var projectHandle = GitBranchSetUpstreamToCommand.TryGetProjectHandle(argumentsDictionary);

      string remoteName;
      if (!argumentsDictionary.TryGetValue<string>(GitBranchSetUpstreamToCommand.REMOTE_NAME_KEY, out remoteName))
      {
        // A missing remote name becomes null and is still passed to GitBranchSetUpstreamTo.
        remoteName = default(string);
      }

      string branchName;
      if (!argumentsDictionary.TryGetValue<string>(GitBranchSetUpstreamToCommand.BRANCH_NAME_KEY, out branchName))
      {
        // A missing branch name becomes null and is still passed on as well.
        branchName = default(string);
      }

      // The Git call comes first, so a throwing call leaves no message and no dirty flag.
      APEnvironment.GitIntegration.GitBranchSetUpstreamTo(projectHandle, remoteName, branchName);
      // Both names are wrapped in single quotes, and a null name shows as nothing. For example,
      // remote "origin" with a null branch gives "git branch setUpstreamTo 'origin' ''".
      APEnvironment.MessageStorage.AddMessage(PELTELOR.ElreVia.Git.Messages.GitMessageCategory.Instance, PELTELOR.ElreVia.Git.Messages.GitMessage.CreateGitMessage(projectHandle, "git branch setUpstreamTo '" + remoteName + "' '" + branchName + "'"));

      SetProjectDirty(projectHandle);
    }

    public override bool AcceptsBranch(GitBranchInfo branchInfo)
    {
      // Only non-null, non-remote branches are accepted, and the interlock is asked only after
      // those checks pass.
      return (branchInfo != null) && !branchInfo.IsRemote && Enabled;
    }

    #endregion ... ICommand

    #region ... IBatchCommand ...

    public override ArgumentsDictionary CreateBatchArgumentDictionary(bool bInvokedByContextMenu, GitBranchInfo preselectedBranch)
    {
      // The value stays null unless the dialog returns OK. That null is the cancel signal for the
      // caller.
      ArgumentsDictionary argumentsDictionary = default(ArgumentsDictionary);

      int primaryProjectHandle = ValidatePrimaryProject();

      string sBranchName = (preselectedBranch != null) ? preselectedBranch.CanonicalName : default(string);
      // The remote is preselected from the remote that the chosen branch already tracks, if any.
      string sRemoteName = (preselectedBranch != null) ? preselectedBranch.TrackedBranchRemoteName : default(string);

      if (GetParametersFromDialog(primaryProjectHandle, ref sRemoteName, ref sBranchName))
      {
        // The key is the project-handle constant that all these commands inherit. Both names may
        // be null here when the dialog had no selection.
        argumentsDictionary = new ArgumentsDictionary()
        {
          { GitBranchCommand.PRIMARY_PROJECT_HANDLE_KEY, Convert.ToString(primaryProjectHandle) },
          { GitBranchSetUpstreamToCommand.REMOTE_NAME_KEY, sRemoteName },
          { GitBranchSetUpstreamToCommand.BRANCH_NAME_KEY, sBranchName }
        };
      }

      return argumentsDictionary;
    }

    #endregion ... IBatchCommand ...

    #region ... Helper Methods ...

    /// <summary>
    /// Static, so it uses the static InitializeParameters overload below rather than an instance
    /// helper.
    /// </summary>
    protected static bool GetParametersFromDialog(int nProjectHandle, ref string sRemoteName, ref string sLocalBranchName)
    {
      bool bResult = false;

      using (GitBranchSetUpstreamToParameters dialog = new GitBranchSetUpstreamToParameters())
      {
        // The dialog is shown whatever InitializeParameters returns, since its validation result
        // is discarded here.
        InitializeParameters(nProjectHandle, sLocalBranchName, sRemoteName, dialog);
        if (dialog.ShowDialog(APEnvironment.FrameForm) == DialogResult.OK)
        {
          GitBranchInfo branchInfo = dialog.Branch;
          sLocalBranchName = (branchInfo != null) ? branchInfo.CanonicalName : default(string);

          GitRemoteInfo remoteInfo = dialog.Remote;
          // The remote's Name, not a branch name, becomes the remote argument. No selection gives
          // null.
          sRemoteName = (remoteInfo != null) ? remoteInfo.Name : default(string);
          bResult = true;
        }
      }

      return bResult;
    }

    protected static bool InitializeParameters(int nProjectHandle, string sBranchName, string sRemoteName, GitBranchSetUpstreamToParameters dialog)
    {
      // Both remote and branch lists are fetched fresh from the project each time the dialog
      // opens.
      IGitRemoteCollection gitRemotes = APEnvironment.GitIntegration.GitRemotes(nProjectHandle);
      List<GitRemoteInfo> gitRemoteInfoList = new List<GitRemoteInfo>(GitRemoteInfoCollection.CreateGitRemoteInfoCollection(nProjectHandle, gitRemotes));
      // Only non-remote branches are offered for selection, in line with AcceptsBranch refusing
      // remote ones.
      List<GitBranchInfo> gitBranchInfoList = GetNonRemoteBranches(nProjectHandle);
      dialog.SetSelectableGitBranchesList(gitBranchInfoList);
      dialog.SetGitRemoteInfoList(gitRemoteInfoList);
      dialog.PreselectGitBranch(sBranchName);
      dialog.PreselectGitRemote(sRemoteName);

      // Reports whether the preselection already forms valid input. GetParametersFromDialog
      // ignores this value.
      return dialog.ValidateParameters();
    }

    #endregion ... Helper Methods ...
  }
}
