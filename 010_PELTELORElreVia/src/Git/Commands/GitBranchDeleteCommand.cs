/*
 * Deletes a local Git branch after a yes/no confirmation. CreateBatchArgumentDictionary takes the
 * branch name and force flag either straight from the preselection, when initialization already
 * accepts it, or from the GitBranchDeleteParameters dialog. It then prompts, with No as the
 * default, and builds the arguments only on Yes. ExecuteBatch reads the name and force flag, calls
 * GitBranchDelete, posts a message naming the branch and marks the project dirty. Force defaults
 * to true on both sides. AcceptsBranch rules out the current head and remote branches.
 */
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Git.GitIntegration.Interlock;
using PELTELOR.ElreVia.Git.Infos;
using PELTELOR.ElreVia.Git.UI;
using PELTELOR.ElreVia.GitIntegrationWin.Properties;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Git.Commands
{
  [TypeGuid("{170C32B8-BE37-433E-B0C4-EB424FDF2DAD}")]
  public class GitBranchDeleteCommand : AbstractGitBranchCommand
  {
    #region ... RequestTypeGuid ...

    public static Guid TypeGuid
    {
      get { return ((TypeGuidAttribute)typeof(GitBranchDeleteCommand).GetCustomAttributes(typeof(TypeGuidAttribute), false)[0]).Guid; }
    }

    #endregion ... IRequestTypeGuidStaticProvider ...

    #region ... ID/BatchCommand ...

    private static readonly string[] BATCH_COMMAND = { "Git", "Branch", "Delete" };

    #endregion ... ID/BatchCommand ...

    #region ... Implicit Constructors / Covariance ...

    public GitBranchDeleteCommand()
     : base()
    {
    }

    #endregion ... Implicit Constructors / Covariance ...

    #region ... ICommand

    public override string Name
    {
      get { return Strings.Commands_Git_Branch_Delete; }
    }

    public override Icon SmallIcon
    {
      get { return Resources.Ico_DeleteBranch; }
    }

    public override string[] BatchCommand
    {
      get { return BATCH_COMMAND; }
    }

    public override bool Enabled
    {
      get
      {
        // The BranchDelete interlock is asked again on every read, including each AcceptsBranch
        // call.
        return APEnvironment.InterlockDecisionsService.CheckWithUpdate(InterlockAction.BranchDelete, false);
      }
    }

    public override void ExecuteBatch(ArgumentsDictionary argumentsDictionary)
    {
      // With no arguments, nothing is deleted and no message is posted.
      if (argumentsDictionary == null)
        return;

      var projectHandle = GitBranchDeleteCommand.TryGetProjectHandle(argumentsDictionary);

      string branchName;
      if (!argumentsDictionary.TryGetValue<string>(GitBranchDeleteCommand.BRANCH_NAME_KEY, out branchName))
      {
        // A missing name becomes null and still reaches GitBranchDelete.
        branchName = default(string);
      }

      // Force is on unless the arguments explicitly say otherwise, matching the default used in
      // CreateBatchArgumentDictionary.
      bool bForce = true;
      string forceString;
      if (argumentsDictionary.TryGetValue<string>(GitBranchDeleteCommand.FORCE_KEY, out forceString))
      {
        // The text must be "True" or "False" in any case, or Convert.ToBoolean throws
        // FormatException.
        bForce = Convert.ToBoolean(forceString);
      }

      // The delete runs before the message is posted, so a throwing delete leaves no message and
      // no dirty flag.
      APEnvironment.GitIntegration.GitBranchDelete(projectHandle, branchName, bForce);
      // String concatenation treats a null name as empty, so the message ends in a trailing space.
      APEnvironment.MessageStorage.AddMessage(PELTELOR.ElreVia.Git.Messages.GitMessageCategory.Instance, PELTELOR.ElreVia.Git.Messages.GitMessage.CreateGitMessage(projectHandle, "git branch delete " + branchName));

      SetProjectDirty(projectHandle);
    }

    public override bool AcceptsBranch(GitBranchInfo branchInfo)
    {
      // The branch checked out as the repository head and remote branches are both refused. The
      // interlock is asked only when those checks pass.
      return (branchInfo != null) && !branchInfo.IsCurrentRepositoryHead && !branchInfo.IsRemote && Enabled;
    }

    #endregion ... ICommand

    #region ... IBatchCommand ...

    public override ArgumentsDictionary CreateBatchArgumentDictionary(bool bInvokedByContextMenu, GitBranchInfo preselectedBranch)
    {
      int primaryProjectHandle = ValidatePrimaryProject();

      string sBranchName = (preselectedBranch != null) ? preselectedBranch.CanonicalName : default(string);
      // True stays in effect when the dialog is skipped because initialization accepted the
      // preselection.
      bool bForce = true;

      if (GetParametersFromDialog(primaryProjectHandle, ref sBranchName, ref bForce))
      {
        // Only null is rejected. This happens when the dialog returns OK with no branch selected.
        // An empty string passes through.
        if (sBranchName == null)
          throw new InvalidOperationException("No branch name");

        var promptString = string.Format(PELTELOR.ElreVia.GitIntegrationWin.Properties.Strings.Commands_Git_Branch_Delete_Prompt, sBranchName);
        // Any answer other than Yes, including the default No, falls through to return null.
        PromptResult promptResult = APEnvironment.MessageService.Prompt(promptString, PromptChoice.YesNo,
                                                                        PromptResult.No, "BranchDeletePrompt");
        if (promptResult == PromptResult.Yes)
        {
          ArgumentsDictionary argumentDictionary = new ArgumentsDictionary()
          {
            { GitBranchDeleteCommand.PRIMARY_PROJECT_HANDLE_KEY, Convert.ToString(primaryProjectHandle) },
            { GitBranchDeleteCommand.BRANCH_NAME_KEY, sBranchName },
            { GitBranchDeleteCommand.FORCE_KEY, Convert.ToString(bForce) }
          };

          return argumentDictionary;
        }
      }

      return default(ArgumentsDictionary);
    }

    #endregion ... IBatchCommand ...

    #region ... Helper Methods ...

    protected bool GetParametersFromDialog(int nProjectHandle, ref string sBranchName, ref bool bForce)
    {
      bool bResult = false;

      using (GitBranchDeleteParameters dialog = new GitBranchDeleteParameters())
      {
        // If initialization already validates, bResult is true and the dialog is skipped. The ref
        // values then keep their incoming values, which are the preselected name and force true.
        bResult = InitializeParameters(nProjectHandle, sBranchName, dialog);
        // Because && short-circuits, ShowDialog runs only when initialization did not validate.
        if (!bResult && DialogResult.OK == dialog.ShowDialog(APEnvironment.FrameForm))
        {
          GitBranchInfo branchInfo = dialog.Branch;
          sBranchName = (branchInfo != null) ? branchInfo.CanonicalName : default(string);
          bForce = dialog.Force;
          bResult = true;
        }
      }

      return bResult;
    }

    #endregion ... Helper Methods ...
  }
}
