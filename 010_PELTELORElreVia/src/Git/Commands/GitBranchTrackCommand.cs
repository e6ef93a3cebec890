/*
 * Makes a local branch track a remote branch. CreateBatchArgumentDictionary seeds the dialog with
 * the preselected branch and its tracked branch's canonical name. It runs
 * GitBranchTrackParameters, with local branches chosen by AcceptsBranch and remote branches, and
 * returns the arguments or null on cancel. ExecuteBatch passes both names to GitBranchTrack, posts
 * a message quoting them and marks the project dirty. Unlike the set-upstream command, the target
 * is a full remote branch name rather than a remote name.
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
  [TypeGuid("{092EA50B-EDDA-4085-9BDC-42C96BEE28AD}")]
  public class GitBranchTrackCommand : AbstractGitBranchCommand
  {
    #region ... RequestTypeGuid ...

    public static Guid TypeGuid
    {
      get { return ((TypeGuidAttribute)typeof(GitBranchTrackCommand).GetCustomAttributes(typeof(TypeGuidAttribute), false)[0]).Guid; }
    }

    #endregion ... IRequestTypeGuidStaticProvider ...

    #region ... ID/BatchCommand ...

    private static readonly string[] BATCH_COMMAND = { "Git", "Branch", "Track" };
    /// <summary>
    /// This key carries the remote branch's canonical name, taken from the dialog's TrackedBranch.
    /// </summary>
    public const string TRACKED_BRANCH_NAME_KEY = "TrackedBranchName";

    #endregion ... ID/BatchCommand ...

    #region ... Implicit Constructors / Covariance ...

    public GitBranchTrackCommand()
     : base()
    {
    }

    #endregion ... Implicit Constructors / Covariance ...

    #region ... ICommand

    public override string Name
    {
      get { return Strings.Commands_Git_Branch_Track; }
    }

    public override Icon SmallIcon
    {
      get { return Resources.Git_Track; }
    }

    public override string[] BatchCommand
    {
      get { return BATCH_COMMAND; }
    }

    public override bool Enabled
    {
      get
      {
        // The BranchTrack interlock is asked again on each read. The branch filter in
        // InitializeParameters therefore triggers one check per candidate branch.
        return APEnvironment.InterlockDecisionsService.CheckWithUpdate(InterlockAction.BranchTrack, false);
      }
    }

    public override void ExecuteBatch(ArgumentsDictionary argumentsDictionary)
    {
      if (argumentsDictionary == null)
        return;

      var projectHandle = GitBranchTrackCommand.TryGetProjectHandle(argumentsDictionary);

      string branchName;
      if (!argumentsDictionary.TryGetValue<string>(GitBranchTrackCommand.BRANCH_NAME_KEY, out branchName))
      {
        // A missing branch name becomes null and is still passed to GitBranchTrack.
        branchName = default(string);
      }

      string trackedBranchName;
      if (!argumentsDictionary.TryGetValue<string>(GitBranchTrackCommand.TRACKED_BRANCH_NAME_KEY, out trackedBranchName))
      {
        // A missing tracked name becomes null and is still passed on as well.
        trackedBranchName = default(string);
      }

      // The Git call runs before the message, so a throwing call leaves no message and no dirty
      // flag.
      APEnvironment.GitIntegration.GitBranchTrack(projectHandle, branchName, trackedBranchName);
      // Both names are single-quoted, and null shows as nothing. For example, a null branch with
      // tracked name "x" gives "git branch track '' 'x'".
      APEnvironment.MessageStorage.AddMessage(PELTELOR.ElreVia.Git.Messages.GitMessageCategory.Instance, PELTELOR.ElreVia.Git.Messages.GitMessage.CreateGitMessage(projectHandle, "git branch track '" + branchName + "' '" + trackedBranchName + "'"));

      SetProjectDirty(projectHandle);
    }

    public override bool AcceptsBranch(GitBranchInfo branchInfo)
    {
      // This predicate also filters the dialog's local list, so it must tolerate null and must
      // reject remote branches.
      return (branchInfo != null) && !branchInfo.IsRemote && Enabled;
    }

    #endregion ... ICommand

    #region ... IBatchCommand ...

    public override ArgumentsDictionary CreateBatchArgumentDictionary(bool bInvokedByContextMenu, GitBranchInfo preselectedBranch)
    {
      // Remains null unless the dialog returns OK.
      ArgumentsDictionary argumentsDictionary = default(ArgumentsDictionary);

      int primaryProjectHandle = ValidatePrimaryProject();

      string sBranchName = (preselectedBranch != null) ? preselectedBranch.CanonicalName : default(string);
      // The remote-branch side of the dialog is preselected with the branch this local branch
      // already tracks.
      string sTrackedBranchName = (preselectedBranch != null) ? preselectedBranch.TrackedBranchCanonicalName : default(string);

      if (GetParametersFromDialog(primaryProjectHandle, ref sBranchName, ref sTrackedBranchName))
      {
        // The same inherited project-handle key as the other branch commands, here with both names
        // as chosen in the dialog.
        argumentsDictionary = new ArgumentsDictionary()
        {
          { GitBranchCommand.PRIMARY_PROJECT_HANDLE_KEY, Convert.ToString(primaryProjectHandle) },
          { GitBranchTrackCommand.BRANCH_NAME_KEY, sBranchName },
          { GitBranchTrackCommand.TRACKED_BRANCH_NAME_KEY, sTrackedBranchName }
        };
      }

      return argumentsDictionary;
    }

    #endregion ... IBatchCommand ...

    #region ... Helper Methods ...

    protected bool GetParametersFromDialog(int nProjectHandle, ref string sLocalBranchName, ref string sTrackedBranchName)
    {
      bool bResult = false;

      using (GitBranchTrackParameters dialog = new GitBranchTrackParameters())
      {
        // The validation result is discarded, so the dialog always opens.
        InitializeParameters(nProjectHandle, sLocalBranchName, sTrackedBranchName, dialog);
        if (dialog.ShowDialog(APEnvironment.FrameForm) == DialogResult.OK)
        {
          GitBranchInfo branchInfo = dialog.Branch;
          sLocalBranchName = (branchInfo != null) ? branchInfo.CanonicalName : default(string);

          sTrackedBranchName = dialog.TrackedBranch.CanonicalName;
          bResult = true;
        }
      }

      return bResult;
    }

    protected bool InitializeParameters(int nProjectHandle, string sBranchName, string sTrackedBranchName, GitBranchTrackParameters dialog)
    {
      // AcceptsBranch as the filter keeps only non-null local branches. Because it also reads
      // Enabled, the list comes out empty while the command is disabled.
      List<GitBranchInfo> gitBranchInfoList = AbstractGitCommand.GetBranches(nProjectHandle, this.AcceptsBranch);
      // The second list holds only remote branches, the candidates a local branch can track.
      List<GitBranchInfo> remoteBranchInfoList = AbstractGitCommand.GetBranches(nProjectHandle, branchInfo => { return branchInfo.IsRemote; });
      dialog.SetSelectableGitBranchesList(gitBranchInfoList);
      dialog.SetRemoteBranchInfoList(remoteBranchInfoList);
      dialog.PreselectGitBranch(sBranchName);
      dialog.PreselectRemoteBranch(sTrackedBranchName);

      // Reports whether the preselection is already valid. GetParametersFromDialog does not use
      // this value.
      return dialog.ValidateParameters();
    }

    #endregion ... Helper Methods ...
  }
}
