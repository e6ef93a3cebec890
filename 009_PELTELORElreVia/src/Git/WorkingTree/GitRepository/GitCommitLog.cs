/*
 * Keeps an in-memory list of wrapped commits and, through static methods, builds the
 * branch-labelled history graph of a repository. CreateGitCommitHistory starts at the tip of HEAD
 * and calls AddParentsToDictRecursive, which walks parents depth first and gives each reachable
 * commit exactly one canonical branch name. A first parent keeps its child's name, while other
 * parents get a name chosen by HandleOtherParents. A shared evaluatedBranches list records the
 * branches already fully labelled and steers later choices. BuildGitCommitGraph then turns the
 * commit-to-branch dictionary into linked nodes carrying branch-tip labels and tag names, and the
 * graph is ordered.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Utilities;
using LibGit2Sharp;

using GitBranchCollection = PELTELOR.ElreVia.Git.WorkingTree.GitRepository.GitBranchCollection;

namespace PELTELOR.ElreVia.Git.WorkingTree.GitRepository
{
    /// <summary>
    /// The instance side keeps commits in the order they were added; enumeration and indexing read
    /// that list directly.
    /// </summary>
    public class GitCommitLog : IGitCommitLog
    {
        #region private fields
        private readonly IList<IGitCommit> m_gitCommitList = new List<IGitCommit>();
        #endregion private fields

        #region public methods


        public IEnumerator<IGitCommit> GetEnumerator()
        {
            return m_gitCommitList.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public IGitCommit this[int nIndex]
        {
            get 
            {
                // An index equal to or beyond Count, for example 3 on a three-commit log, is
                // reported as an ArgumentException naming that index.
                if (m_gitCommitList.Count <= nIndex)
                {
                    throw new ArgumentException(string.Format("nIndex: '{0}' is invalid.", (nIndex)));
                }

                return m_gitCommitList[nIndex];
            }
        }

        public void Add(LibGit2Sharp.Commit commit, Guid objectGuid)
        {
            // CreateGitCommit throws on a null commit, so nothing is added in that case.
            GitCommit gitCommit = GitCommit.CreateGitCommit(commit, objectGuid);
            m_gitCommitList.Add(gitCommit);
        }

        public void Add(LibGit2Sharp.Commit commit)
        {
            Add(commit, Guid.Empty);
        }

        #endregion public methods

        #region constructors
        public GitCommitLog()
        {

        }

        private GitCommitLog(GitCommitLog gitCommitLog)
        {

        }
        #endregion constructors
        #region static methods

        public static GitHistoryGraph CreateGitCommitHistory(Repository repository, int projectHandle)
        {
            //Get HEAD as starting branch
            Branch masterBranch = repository.Head;
            // An unborn or missing HEAD yields an empty graph for the project instead of a walk.
            if(masterBranch?.Tip == null)
            {
                return new GitHistoryGraph(projectHandle);
            }
            var evaluatedBranches = new List<string>();
            var commits = new Dictionary<Commit, string>();
            // Seeds the walk with HEAD's tip under HEAD's own branch name, so the checked-out
            // branch labels its whole first-parent line.
            AddParentsToDictRecursive(repository, ref commits, masterBranch.Tip, masterBranch.CanonicalName, evaluatedBranches);
            GitHistoryGraph commitHistory = BuildGitCommitGraph(repository, commits, projectHandle);
            commitHistory.OrderBy();
            return commitHistory;
        }
        public static GitHistoryGraph BuildGitCommitGraph(Repository repo, Dictionary<Commit, string> commits, int projectHandle)
        {
            Dictionary<string, LList<Tag>> tagsDict = BuildTagsDictionary(repo);
            GitHistoryGraph graph = new GitHistoryGraph(projectHandle);

            // Every parent of a key must itself be a key, since commits[parent] is read directly.
            // The dictionary built by AddParentsToDictRecursive meets this because it follows all
            // parents.
            foreach (Commit commit in commits.Keys)
            {
                GitHistoryCommit gitHistCommit = new GitHistoryCommit(commit, commits[commit], projectHandle);
                IGitHistoryGraphNode gitHistGraphNode = new GitHistoryGraphNode(gitHistCommit);
                // Reuses the node already in the graph for this commit, so parent links attach to
                // the stored instance and not to a throwaway copy.
                if (graph.Contains(gitHistGraphNode))
                {
                    gitHistGraphNode = graph.GetNode(gitHistCommit);
                }

                foreach (Commit parent in commit.Parents)
                {
                    GitHistoryCommit parentGitHistCommit = new GitHistoryCommit(parent, commits[parent], projectHandle);
                    IGitHistoryGraphNode parentGitHistGraphNode = new GitHistoryGraphNode(parentGitHistCommit);
                    // Labels and tags are attached only when a node first enters the graph, so a
                    // parent reached from several children is decorated once.
                    if (!graph.Contains(parentGitHistGraphNode))
                    {
                        AddBranchTipLabels(repo, parent, parentGitHistGraphNode);
                        AddTags(tagsDict, parent, parentGitHistGraphNode);
                        graph.Add(parentGitHistGraphNode);
                    }
                    else
                    {
                        parentGitHistGraphNode = graph.GetNode(parentGitHistCommit);
                    }
                    gitHistGraphNode.AddParent(parentGitHistGraphNode);
                }
                // A commit that no child has added as a parent yet is decorated and stored here,
                // after its parent links are set.
                if (!graph.Contains(gitHistGraphNode))
                {
                    AddBranchTipLabels(repo, commit, gitHistGraphNode);
                    AddTags(tagsDict, commit, gitHistGraphNode);
                    graph.Add(gitHistGraphNode);
                }
            }
            return graph;
        }

        private static void AddTags(Dictionary<string, LList<Tag>> tagDict, Commit commit, IGitHistoryGraphNode node)
        {
            if (tagDict.ContainsKey(commit.Sha))
            {
                node.Commit.Tags = tagDict[commit.Sha].Select(tag => tag.FriendlyName).ToList();
            }
        }

        private static Dictionary<string, LList<Tag>> BuildTagsDictionary(Repository repo)
        {
            var shaTagNameDictionary = new Dictionary<string, LList<Tag>>();
            // Groups every tag by the SHA of its target so AddTags can look tags up by commit SHA.
            // Several tags on one target share one list.
            foreach (var tag in repo.Tags)
            {
                if (shaTagNameDictionary.ContainsKey(tag.Target.Sha))
                {
                    shaTagNameDictionary[tag.Target.Sha].Add(tag);
                }
                else
                {
                    shaTagNameDictionary.Add(tag.Target.Sha, new LList<Tag> { tag });
                }
            }
            return shaTagNameDictionary;
        }

        private static void AddBranchTipLabels(Repository repo, Commit commit, IGitHistoryGraphNode node)
        {
            var branches = BranchesContainingCommit(repo, commit);
            if (branches.Any())
            {
                // Only branches whose tip is exactly this commit become labels, split into local
                // and remote. A label list is set only when it is non-empty.
                var tips = branches.Where(b => !repo.Branches[b].IsRemote && repo.Branches[b].Tip == commit);
                if (tips.Any())
                {
                    node.Commit.BranchTipLabels = tips.ToList();
                }
                var remoteTips = branches.Where(b => repo.Branches[b].IsRemote && repo.Branches[b].Tip == commit);
                if (remoteTips.Any())
                {
                    node.Commit.RemoteBranchTipLabels = remoteTips.ToList();
                }
            }
        }

        public static void AddParentsToDictRecursive(Repository repo, ref Dictionary<Commit, string> commits, LibGit2Sharp.Commit commit, string canonicalBranchName, List<string> evaluatedBranches)
        {
            // Add throws on a commit already present. Callers check ContainsKey before recursing,
            // and the first call starts from an empty dictionary.
            commits.Add(commit, canonicalBranchName);
            //Only derive one branch label to remain "true" to the master branch
            if (commit.Parents.Any())
            {
                // first is cleared after the first parent even if that parent was already
                // labelled, so every later parent is handled as a merged-in side line.
                bool first = true;
                foreach (Commit parent in commit.Parents)
                {
                    if (!commits.ContainsKey(parent))
                    {
                        if (first)
                        {
                            HandleFirstParent(repo, ref commits, canonicalBranchName, evaluatedBranches, parent);
                        }
                        else
                        {
                            HandleOtherParents(repo, ref commits, evaluatedBranches, parent);
                        }
                    }
                    first = false;
                }
            }
        }

        private static void HandleOtherParents(Repository repo, ref Dictionary<Commit, string> commits, List<string> evaluatedBranches, Commit parent)
        {
            // Example: if only refs/heads/feature contains the parent, that name is used at once
            // and the rules below are skipped.
            List<string> currentBranches = BranchesContainingCommit(repo, parent);
            List<string> splitBranchNames = currentBranches.ToList();
            if(splitBranchNames.Count == 1)
            {
                AddParentsToDictRecursive(repo, ref commits, parent, splitBranchNames[0], evaluatedBranches);
                return;
            }
            // Branches already fully labelled are dropped, so a side line takes the name of a
            // branch not yet used.
            foreach (var canonicalBranchName in evaluatedBranches)
            {
                splitBranchNames.Remove(canonicalBranchName);
            }
            //Other Branches not yet evaluated
            var possibleBranches = splitBranchNames.Where(b => repo.Branches[b].Tip == parent);
            // These queries are lazy and read splitBranchNames after the removals above. Example:
            // with refs/heads/feature and refs/remotes/origin/feature left, both having this
            // parent as tip, the local refs/heads/feature is picked.
            var localBranches = possibleBranches.Where(b => !repo.Branches[b].IsRemote);
            var remoteBranches = possibleBranches.Where(b => repo.Branches[b].IsRemote);
            if (splitBranchNames.Count == 1)
            {
                AddParentsToDictRecursive(repo, ref commits, parent, splitBranchNames[0], evaluatedBranches);
            }
            else if (localBranches.Any())
            {
                AddParentsToDictRecursive(repo, ref commits, parent, localBranches.FirstOrDefault(), evaluatedBranches);
            }
            else if (remoteBranches.Any())
            {
                AddParentsToDictRecursive(repo, ref commits, parent, remoteBranches.FirstOrDefault(), evaluatedBranches);
            }
            else if (splitBranchNames.Any())
            {
                // When no remaining branch has this parent as its tip, the oldest remaining branch
                // gets the line.
                AddParentsToDictRecursive(repo, ref commits, parent, DetermineOldestBranch(repo, splitBranchNames), evaluatedBranches);
            }
            else
            {
                // When every containing branch is already evaluated, the most recently evaluated
                // one that also contains the parent is reused, because evaluatedBranches keeps
                // insertion order.
                List<string> intersectBranches = evaluatedBranches.AsQueryable().Intersect(currentBranches).ToList();
                AddParentsToDictRecursive(repo, ref commits, parent, intersectBranches[intersectBranches.Count - 1], evaluatedBranches);
            }
        }

        private static void HandleFirstParent(Repository repo, ref Dictionary<Commit, string> commits, string canonicalBranchName, List<string> evaluatedBranches, Commit parent)
        {
            // Recursing first labels the whole first-parent chain under the same name before
            // deciding whether this branch is finished.
            AddParentsToDictRecursive(repo, ref commits, parent, canonicalBranchName, evaluatedBranches);
            var cf = new CommitFilter { IncludeReachableFrom = repo.Head };
            // A lambda cannot capture a ref parameter, so the dictionary reference is copied into
            // a local for the query below.
            var copyOfCommits = commits;
            // Lazy query for commits reachable from HEAD that belong to this branch and are still
            // unlabelled. It runs only through Any() below, and each test calls
            // BranchesContainingCommit, which walks every branch's history.
            var remainingBranchCommits = repo.Commits.QueryBy(cf)
                .Where(c => BranchesContainingCommit(repo, c).Where(b => !evaluatedBranches.Contains(b)).Contains(canonicalBranchName)
                    && !copyOfCommits.ContainsKey(c));
            if (!evaluatedBranches.Contains(canonicalBranchName))
            {
                // The branch counts as evaluated once none of its commits are left unlabelled, or
                // straight away when it is HEAD's branch.
                if (!remainingBranchCommits.Any() || canonicalBranchName == repo.Head.CanonicalName)
                {
                    evaluatedBranches.Add(canonicalBranchName);
                }
            }
        }


        /// <summary>
        /// Checks each branch's full history for the commit, so cost grows with the number of
        /// branches times the history length. A null commit gives an empty list, and a null
        /// repository throws.
        /// </summary>
        public static List<string> BranchesContainingCommit(Repository repo, Commit commit)
        {
            if (repo == null)
            {
                throw new ArgumentNullException("repo", "Given Repository is null");
            }
            List<string> branchesContainingCommit = new List<string>();
            if (null == commit)
                return branchesContainingCommit;
            foreach (Branch branch in repo.Branches)
            {
                if (branch.Commits.Contains(commit))
                {
                    branchesContainingCommit.Add(branch.CanonicalName);
                }
            }
            return branchesContainingCommit;
        }

        public static string DetermineOldestBranch(Repository repo, List<string> branches)
        {
            // The removal also changes the caller's list.
            branches.Remove("refs/heads/master"); //we dont want to count master in this logic, because this is the correct branch, if we are consolidating parent-tree
            if (branches.Count == 1)
            {
                return branches[0];
            }
            DateTimeOffset oldest = DateTimeOffset.MaxValue;
            string canonOldestBranch = null;
            foreach (var branch in branches)
            {
                // Each branch is dated by the author date of the commit its reflog's last entry
                // points to. The earliest date wins, and branches whose commit is not found are
                // skipped.
                ReflogCollection refLog = repo.Refs.Log(branch);
                Signature date = repo.Commits.Where(c => c.Id == refLog.Last().To).FirstOrDefault()?.Author;
                if (null != date)
                {
                    DateTimeOffset when = date.When;
                    if (oldest > when)
                    {
                        oldest = when;
                        canonOldestBranch = branch;
                    }
                }
            }
            // Falls back to the first name when no branch could be dated.
            return canonOldestBranch ?? branches[0];
        }
        #endregion static methods
    }
}
