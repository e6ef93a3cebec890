/*
 * Maps the LibGit2Sharp value for the repository's in-progress operation onto this integration's
 * own CurrentGitOperation enum, one case per member.
 */
using LibGit2Sharp;
using PELTELOR.ElreVia.Git.GitIntegration;

namespace PELTELOR.ElreVia.Git.WorkingTree.GitRepository
{
  static class CurrentGitOperationTranslator
  {
    internal static CurrentGitOperation Translate(CurrentOperation operation)
    {
      switch (operation)
      {
        case CurrentOperation.None: return CurrentGitOperation.None;
        case CurrentOperation.Merge: return CurrentGitOperation.Merge;
        case CurrentOperation.Revert: return CurrentGitOperation.Revert;
        case CurrentOperation.CherryPick: return CurrentGitOperation.Cherrypick;
        case CurrentOperation.Bisect: return CurrentGitOperation.Bisect;
        case CurrentOperation.Rebase: return CurrentGitOperation.Rebase;
        case CurrentOperation.RebaseInteractive: return CurrentGitOperation.RebaseInteractive;
        case CurrentOperation.RebaseMerge: return CurrentGitOperation.RebaseMerge;
        case CurrentOperation.ApplyMailbox: return CurrentGitOperation.ApplyMailbox;
        case CurrentOperation.ApplyMailboxOrRebase: return CurrentGitOperation.ApplyMailboxOrRebase;
        case CurrentOperation.RevertSequence: return CurrentGitOperation.RevertSequence;
        case CurrentOperation.CherryPickSequence: return CurrentGitOperation.CherrypickSequence;
        // A value with no case is passed to GitException.ThrowException with GitErrorCode.Unknown.
        // The None return after that call gives the method a value on every path.
        default: GitException.ThrowException($"mergeStatus: '{operation}' is ivalid.", null, GitErrorCode.Unknown); return CurrentGitOperation.None;
      }
    }
  }
}
