/*
 * Copies a Git branch in two phases. CreateBatchArgumentDictionary validates the primary project
 * and runs the GitBranchCopyParameters dialog, seeded with any preselected branch. It turns the
 * choices into strings in an ArgumentsDictionary, or returns null on cancel. ExecuteBatch reads
 * those strings back and calls GitBranchCopy, then checks out the copy if that was asked for. It
 * posts a header message and a branch message and marks the project dirty, all inside a lengthy
 * operation that is finished in a finally block. AcceptsBranch admits only non-remote branches,
 * and only while the command is enabled.
 */
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.GitIntegration.Interlock;
using PELTELOR.ElreVia.Git.Infos;
using PELTELOR.ElreVia.Git.UI;
using PELTELOR.ElreVia.GitIntegrationWin.Properties;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Git.Commands
{
  [TypeGuid("{485023E3-69B1-491E-9295-679EDC729505}")]
  public class GitBranchCopyCommand : AbstractGitBranchCommand
  {
    #region ... RequestTypeGuid ...

    public static Guid TypeGuid
    {
      get { return ((TypeGuidAttribute)typeof(GitBranchCopyCommand).GetCustomAttributes(typeof(TypeGuidAttribute), false)[0]).Guid; }
    }

    #endregion ... IRequestTypeGuidStaticProvider ...

    #region ... ID/BatchCommand ...

    private static readonly string[] BATCH_COMMAND = { "Git", "Branch", "Copy" };
    /// <summary>
    /// This key is left out of the dictionary when the chosen old name is null or empty.
    /// ExecuteBatch then passes null as the old name.
    /// </summary>
    public const string OLD_BRANCH_NAME_KEY = "OldBranchName";
    /// <summary>
    /// This key is left out when the new name is null or empty. ExecuteBatch then substitutes
    /// string.Empty rather than null.
    /// </summary>
    public const string NEW_BRANCH_NAME_KEY = "NewBranchName";
    /// <summary>
    /// The value is written by Convert.ToString(bool), so it is "True" or "False", and
    /// Convert.ToBoolean reads it back.
    /// </summary>
    public const string CHECKOUT_BRANCH_KEY = "CheckoutBranch";

    #endregion ... ID/BatchCommand ...

    #region ... Implicit Constructors / Covariance ...

    public GitBranchCopyCommand()
     : base()
    {
    }

    #endregion ... Implicit Constructors / Covariance ...

    #region ... ICommand

    public override string Name
    {
      get { return Strings.Commands_Git_Branch_Copy; }
    }

    public override Icon SmallIcon
    {
      get { return Resources.Ico_CreateBranch; }
    }

    public override string[] BatchCommand
    {
      get { return BATCH_COMMAND; }
    }

    public override bool Enabled
    {
      get
      {
        // The BranchCopy interlock is asked again on every read. AcceptsBranch depends on this
        // result as well.
        return APEnvironment.InterlockDecisionsService.CheckWithUpdate(InterlockAction.BranchCopy, false);
      }
    }

    public override void ExecuteBatch(ArgumentsDictionary argumentsDictionary)
    {
      if (argumentsDictionary == null)
        return;

      // The operation starts before any argument is read, so the finally block ends it even if
      // parsing, the copy or the checkout throws. The callback may be null, which is why it is
      // checked before Finish.
      IProgressCallback progressCallback = APEnvironment.Engine.StartLengthyOperation();
      try
      {
        var projectHandle = GitBranchCopyCommand.TryGetProjectHandle(argumentsDictionary);

        string oldBranchName;
        if (!argumentsDictionary.TryGetValue<string>(GitBranchCopyCommand.OLD_BRANCH_NAME_KEY, out oldBranchName))
        {
          // A missing old name becomes null and is handed to GitBranchCopy unchanged.
          oldBranchName = default(string);
        }

        string newBranchName;
        if (!argumentsDictionary.TryGetValue<string>(GitBranchCopyCommand.NEW_BRANCH_NAME_KEY, out newBranchName))
        {
          // A missing new name becomes an empty string, unlike the old name, which becomes null.
          newBranchName = string.Empty;
        }

        bool bForce = false;
        string stringValue;
        if (argumentsDictionary.TryGetValue<string>(GitBranchCopyCommand.FORCE_KEY, out stringValue))
        {
          // Convert.ToBoolean accepts "True" or "False" in any case and throws FormatException on
          // other text. For example, "true" gives true and "yes" throws.
          bForce = Convert.ToBoolean(stringValue);
        }

        bool bCheckoutBranch = false;
        string doCheckout;
        if (argumentsDictionary.TryGetValue<string>(GitBranchCopyCommand.CHECKOUT_BRANCH_KEY, out doCheckout))
        {
          bCheckoutBranch = Convert.ToBoolean(doCheckout);
        }

        // The returned branch is reused twice: its CanonicalName is the checkout target, and it is
        // the source of the logged GitBranchInfo.
        var copiedBranch =  APEnvironment.GitIntegration.GitBranchCopy(projectHandle, oldBranchName, newBranchName, bForce);

        if (bCheckoutBranch) {
          // The checkout runs before any message is posted. If it throws, the copy already exists,
          // but no messages are posted and the project is not marked dirty.
          APEnvironment.GitIntegration.GitCheckoutBranch(projectHandle, copiedBranch.CanonicalName, false, progressCallback);
        }

        var gitBranchInfo = GitBranchInfo.CreateGitBranchInfo(copiedBranch);
        // The header message goes in before the branch message, the same order
        // GitBranchCommand.ShowMessages uses.
        APEnvironment.MessageStorage.AddMessage(PELTELOR.ElreVia.Git.Messages.GitMessageCategory.Instance, PELTELOR.ElreVia.Git.Messages.GitMessage.CreateGitMessage(projectHandle, "git branch copy"));
        APEnvironment.MessageStorage.AddMessage(PELTELOR.ElreVia.Git.Messages.GitMessageCategory.Instance, PELTELOR.ElreVia.Git.Messages.GitBranchMessage.CreateGitBranchMessage(projectHandle, gitBranchInfo));

        // Reached only when the copy, the optional checkout and both messages succeeded.
        SetProjectDirty(projectHandle);
      }
      finally
      {
        if (progressCallback != null)
          progressCallback.Finish();
      }
    }

    public override bool AcceptsBranch(GitBranchInfo branchInfo)
    {
      // A null or remote branch is rejected before Enabled is read, so the interlock is asked only
      // for local branches.
      return (branchInfo != null) && !branchInfo.IsRemote && Enabled;
    }

    #endregion ... ICommand

    #region ... IBatchCommand ...

    public override ArgumentsDictionary CreateBatchArgumentDictionary(bool bInvokedByContextMenu, GitBranchInfo preselectedBranch)
    {
      int primaryProjectHandle = ValidatePrimaryProject();

      // A preselected branch seeds the dialog's source branch with its canonical name. Without
      // one, the dialog starts with no source branch.
      string oldBranchName = preselectedBranch != null ? preselectedBranch.CanonicalName : default(string);
      string newBranchName = default(string);
      bool bForce = false;
      bool bCheckoutBranch = false;
      // False from the dialog means the user cancelled, and the method falls through to return
      // null.
      if (GetParametersFromDialog(primaryProjectHandle, ref oldBranchName, ref newBranchName, ref bForce, ref bCheckoutBranch))
      {
        ArgumentsDictionary argumentDictionary = new ArgumentsDictionary();
        // The handle is stored as decimal text. For example, 3 is stored as "3".
        argumentDictionary.Add(GitBranchCopyCommand.PRIMARY_PROJECT_HANDLE_KEY, Convert.ToString(primaryProjectHandle));
        if (!String.IsNullOrEmpty(oldBranchName))
        {
          argumentDictionary.Add(GitBranchCopyCommand.OLD_BRANCH_NAME_KEY, oldBranchName);
        }
        if (!String.IsNullOrEmpty(newBranchName))
        {
          argumentDictionary.Add(GitBranchCopyCommand.NEW_BRANCH_NAME_KEY, newBranchName);
        }
        // Both flags are always written, even when false, so ExecuteBatch never needs its false
        // defaults for a dictionary built here.
        argumentDictionary.Add(GitBranchCopyCommand.FORCE_KEY, Convert.ToString(bForce));
        argumentDictionary.Add(GitBranchCopyCommand.CHECKOUT_BRANCH_KEY, Convert.ToString(bCheckoutBranch));

        return argumentDictionary;
      }

      // Null tells the caller that nothing should be executed.
      return default(ArgumentsDictionary);
    }

    #endregion ... IBatchCommand ...

    #region ... Helper Methods ...

    protected bool GetParametersFromDialog(int nProjectHandle, ref string sOldBranchName, ref string sNewBranchName, ref bool bForce, ref bool bCheckoutBranch)
    {
      bool bResult = false;

      using (GitBranchCopyParameters dialog = new GitBranchCopyParameters())
      {
        // The dialog is shown after initialization in every case. Unlike the delete command, no
        // initialization result can skip it.
        InitializeParameters(nProjectHandle, sOldBranchName, dialog);
        if (dialog.ShowDialog(APEnvironment.FrameForm) == DialogResult.OK)
        {
          GitBranchInfo branchInfo = dialog.OldBranch;
          // With no source branch picked, the old name becomes null and is later left out of the
          // arguments.
          sOldBranchName = (branchInfo != null) ? branchInfo.CanonicalName : default(string);

          // The ref values are overwritten only on OK. On cancel the caller's values stay as they
          // were but are not used.
          sNewBranchName = dialog.NewBranchName;
          bForce = dialog.Force;
          bCheckoutBranch = dialog.CheckoutBranch;
          bResult = true;
        }
      }

      return bResult;
    }

    #endregion ... Helper Methods ...
  }
}
