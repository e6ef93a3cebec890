/*
 * Wraps a LibGit2Sharp commit together with a branch name and a project handle for history views.
 * It exposes author, committer, message and SHA, plus label lists that callers fill in.
 * GetTreeEntryChangesList diffs the commit's tree against each parent's tree, or against an empty
 * tree when the commit has no parents. Each changed entry is turned by CreateGitTreeEntryChange
 * into a GitTreeEntryChanges built from git nodes. Equality uses SHA, branch and project handle,
 * so the same commit reached on two branches gives two unequal objects.
 */
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.GitNode;
using PELTELOR.ElreVia.Git.Services;
using LibGit2Sharp;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PELTELOR.ElreVia.Git.WorkingTree.GitRepository
{
    public sealed class GitHistoryCommit : IGitHistoryCommit
    {
        /// <summary>
        /// The wrapped commit, which the constructor rejects when null; it also supplies the
        /// repository used for the diffs below.
        /// </summary>
        private readonly Commit _gitCommit;
        private readonly string _branchName = "";
        /// <summary>
        /// Project handle passed to every git node this commit creates; the constructor requires it
        /// to be zero or more.
        /// </summary>
        private readonly int _projectHandle = -1;

        public string AuthorName
        {
            get
            {
                if (null != _gitCommit)
                {
                    return _gitCommit.Author.Name;
                }

                return string.Empty;
            }
        }

        public string AuthorMail
        {
            get
            {
                if (null != _gitCommit)
                {
                    return _gitCommit.Author.Email;
                }

                return string.Empty;
            }
        }

        public DateTimeOffset AuthoredDate => _gitCommit.Author.When;

        public string CommitterName
        {
            get
            {
                if (null != _gitCommit)
                {
                    return _gitCommit.Committer.Name;
                }

                return string.Empty;
            }
        }

        public string CommitterMail
        {
            get
            {
                if (null != _gitCommit)
                {
                    return _gitCommit.Committer.Email;
                }

                return string.Empty;
            }
        }


        public DateTimeOffset CommittedDate => _gitCommit.Committer.When;

        public string ShortMessage
        {
            get
            {
                if (null == _gitCommit)
                {
                    return string.Empty;
                }
                string msg = _gitCommit.Message;
                // The first line ends at the first line feed, without a preceding carriage return.
                // For example, "Fix\r\nDetails" or "Fix\nDetails" gives
                // "Fix". With no line break the whole message is returned.
                int idx = msg.IndexOf('\n');
                if (idx != -1)
                {
                    return msg.Substring(0, idx).TrimEnd('\r');
                }

                return msg;
            }
        }

        public string Message
        {
            get
            {
                if (null != _gitCommit)
                {
                    return _gitCommit.Message;
                }

                return string.Empty;
            }
        }

        public string Branch
        {
            get
            {
                if (null != _branchName)
                {
                    return _branchName;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// These label lists start empty and are assigned or filled by callers; nothing in this
        /// class reads them.
        /// </summary>
        public List<string> BranchTipLabels { get; set; } = new List<string>();
        public List<string> RemoteBranchTipLabels { get; set; } = new List<string>();
        public List<string> Tags { get; set; } = new List<string>();


        public string Sha => null != _gitCommit ? _gitCommit.Sha : string.Empty;

       
        /// <summary>
        /// Throws ArgumentNullException when the commit is null or the branch is null or empty, and
        /// ArgumentException when the handle is negative, e.g. -1.
        /// </summary>
        public GitHistoryCommit(Commit commit, string branch, int nProjectHandle)
        {
            if (null == commit || string.IsNullOrEmpty(branch))
            {
                throw new ArgumentNullException($"Either Parameter {nameof(branch)} or {nameof(commit)} were null");
            }

            if (nProjectHandle < 0)
            {
                throw new ArgumentException($"{nameof(nProjectHandle)}" + $"= {nProjectHandle} was not valid");
            }

            _gitCommit = commit;
            _branchName = branch;
            _projectHandle = nProjectHandle;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as GitHistoryCommit);
        }

        /// <summary>
        /// Two wrappers match only when SHA, branch name and project handle all agree, so one SHA
        /// seen on "main" and on "dev" compares unequal.
        /// </summary>
        public bool Equals(GitHistoryCommit other)
        {
            return other != null &&
                   Sha == other.Sha &&
                   _branchName == other._branchName && _projectHandle == other._projectHandle;
        }

        /// <summary>
        /// Hashes SHA and branch only; objects equal under Equals share both, so the hash stays
        /// consistent. unchecked lets the 17/23 combination wrap on overflow instead of throwing.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int hash = 17;
                hash = hash * 23 + Sha.GetHashCode();
                hash = hash * 23 + _branchName.GetHashCode();
                return hash;
            }
        }

        /// <summary>
        /// Builds a new list on each call with one entry per changed path per parent, so a merge
        /// with two parents can list the same path twice, once against each parent.
        /// </summary>
        public IList<IGitTreeEntryChanges> GetTreeEntryChangesList()
        {
            IList<IGitTreeEntryChanges> gitTreeEntryChangesList = new List<IGitTreeEntryChanges>();
            if (null != _gitCommit)
            {
                IRepository repo = ((IBelongToARepository)_gitCommit).Repository;

                if (_gitCommit.Parents.Any())
                {
                    DiffRelativeToParent(gitTreeEntryChangesList, repo);
                }
                else
                {
                    // A root commit is compared with a null old tree, which LibGit2Sharp treats as
                    // empty, so its files show as added and no parent is passed on.
                    foreach (TreeEntryChanges change in repo.Diff.Compare<TreeChanges>(null, _gitCommit.Tree))
                    {
                        gitTreeEntryChangesList.Add(CreateGitTreeEntryChange(_gitCommit, null, change));
                    }
                }
            }

            return gitTreeEntryChangesList;
        }

        private void DiffRelativeToParent(IList<IGitTreeEntryChanges> treeEntryChangesList, IRepository repository)
        {
            foreach (Commit parent in _gitCommit.Parents)
            {
                foreach (TreeEntryChanges change in repository.Diff.Compare<TreeChanges>(parent.Tree, _gitCommit.Tree))
                {
                    treeEntryChangesList.Add(CreateGitTreeEntryChange(_gitCommit, parent, change));
                }
            }
        }

        /// <summary>
        /// Picks the tree that still holds the path: a deleted path exists only in the parent's
        /// tree, and any other status is looked up in the commit's own tree.
        /// </summary>
        private GitTreeEntryChanges CreateGitTreeEntryChange(Commit commit, Commit parent, TreeEntryChanges change)
        {
            GitTreeEntryChanges entryChanges;
            IBelongToARepository source = null;
            Tree sourceTree = null; //-V3080 too many usages in ternary operator could be confusing
            if (change.Status == ChangeKind.Deleted)
            {
                sourceTree = parent.Tree;
                source = parent;
            }
            else
            {
                sourceTree = commit.Tree;
                source = commit;
            }
            // The parent SHA records which side the change was diffed against; it is empty for a
            // root commit.
            string trimmedSha = parent?.Sha ?? string.Empty;

            TreeEntry targetTreeEntry = sourceTree[change.Path];
            var repository = source.Repository as LibGit2Sharp.Repository;

            // Only files get node objects; other target kinds, such as subtrees or submodule
            // links, produce a change with both nodes null.
            if (targetTreeEntry.TargetType == TreeEntryTargetType.Blob)
            {
                IGitNode modifiedTreeEntry = NullGitNode.Null;
                IGitNode oldTreeEntry = NullGitNode.Null;
                // Nodes default to NullGitNode.Null, so a missing side (the new side of a deletion
                // or the old side of an addition) is never null.
                if (change.Exists)
                {
                    modifiedTreeEntry = GitNodeFactory.CreateGitNode(_projectHandle, targetTreeEntry, commit.Sha);
                }

                if (change.OldExists)
                {
                    // The old version is loaded by its object id from the repository rather than
                    // from a tree, so a renamed file is read under its old path.
                    oldTreeEntry = GitNodeFactory.CreateGitNodeByObjectId(change.OldOid, repository,
                        _projectHandle, FileSystemService.CreateFileUri(change.OldPath), false);
                }

                entryChanges = GitTreeEntryChanges.CreateGitTreeEntryChanges(change, trimmedSha, modifiedTreeEntry, oldTreeEntry);
            }
            else
            {
                entryChanges = GitTreeEntryChanges.CreateGitTreeEntryChanges(change, trimmedSha, null, null);
            }

            return entryChanges;
        }
    }
}
