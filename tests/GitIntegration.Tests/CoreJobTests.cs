/*
 * Runs the git jobs of the working-tree service against real repositories on disk: init, binding
 * when a project opens as primary, writing project changes into per-object files, status, add and
 * commit, log and history graph, branches, merge with conflict resolution, and reset and rollback.
 * Each test builds its own project through the GitTestProject helper under a name of its own. It
 * then drives the service through the Trees property or the shared Git integration, checks files,
 * return values or the repository, and closes every project it opened. The tests share the "Host"
 * collection, so xunit never runs them in parallel against the one host runtime.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LibGit2Sharp;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.GitIntegration.Events;
using PELTELOR.ElreVia.Git.ProjectSettings;
using PELTELOR.ElreVia.Git.WorkingTree;
using PELTELOR.ElreVia.Host;
using Xunit;

namespace GitIntegration.Tests
{
    /// <summary>The jobs of the core on real repositories, from the working-tree service down (the licence refuses the interlock above it).</summary>
    [Collection("Host")]
    public partial class CoreJobTests
    {
        /// <summary>
        /// Every job below goes through this one service instance held by the helper, so a test
        /// sees the state the previous call left in the repository.
        /// </summary>
        private static WorkingTreeService Trees => GitTestProject.Trees;

        [Fact]
        public void InitWritesOneFilePerObjectBelowItsFolderAndStoresTheSettings()
        {
            GitTestProject p = GitTestProject.Create("Init Job");

            Assert.True(Repository.IsValid(p.Repository));
            // The files of First and Second lie two levels below the folder's own file's
            // directory, so objects inside a folder get a subdirectory that sits beside the
            // folder's file.
            string folderPath = Path.GetDirectoryName(p.FileOf(p.Folder));
            Assert.Equal(folderPath, Path.GetDirectoryName(Path.GetDirectoryName(p.FileOf(p.First))));
            Assert.Equal(folderPath, Path.GetDirectoryName(Path.GetDirectoryName(p.FileOf(p.Second))));
            // The repository path is stored in the project's auxiliary file entry, and the service
            // reports the same value, so both the persisted settings and the live binding are
            // checked.
            Assert.Equal(p.Repository, GitProjectSettingsService.ReadFromAuxiliaryFileEntry(p.Handle).GitProjectStoragePath);
            Assert.Equal(p.Repository, Trees.GetGitProjectSettings(p.Handle).GitProjectStoragePath);

            // With init false the project only has a repository path reserved and no repository,
            // which gives the refused init calls below something to aim at.
            GitTestProject other = GitTestProject.Create("Init Job", init: false);
            File.WriteAllText(Path.Combine(Directory.CreateDirectory(other.Repository).FullName, "Some File.txt"), "x");
            // The target folder was just given a file, so init refuses a non-empty folder.
            Assert.Throws<ArgumentException>(() => Trees.GitInit(other.Handle, other.Repository));
            Assert.Throws<ArgumentException>(() => Trees.GitInit(other.Handle, "Relative Folder"));
            // The path with " Again" is new and empty, so this throws only because p already has a
            // working tree.
            Assert.Throws<ArgumentException>(() => Trees.GitInit(p.Handle, other.Repository + " Again"));
            // The refused calls must leave no half-made working tree behind.
            Assert.False(Trees.HasGitWorkingTree(other.Handle));
            p.Close();
            other.Close();
        }

        [Fact]
        public void OpeningAsPrimaryBindsTheStoredRepositoryAndAMissingOneAsksForRecovery()
        {
            // The project is saved and closed, and First's file is deleted, so reopening has to
            // rewrite that file from the project rather than find it on disk.
            GitTestProject p = GitTestProject.Create("Bind Job");
            p.Project.Save();
            string path = p.Project.Path;
            p.Close();
            string fileOfFirst = p.FileOf(p.First);
            File.Delete(fileOfFirst);

            HostProject reopened = HostRuntime.Engine.HostProjects.OpenProject(path, primary: true);

            // Opening as primary binds the stored repository and writes the deleted file again.
            Assert.True(Trees.HasGitWorkingTree(reopened.Handle));
            Assert.True(File.Exists(fileOfFirst));
            // Clearing the primary project unbinds the working tree of the still-open project.
            HostRuntime.Engine.HostProjects.SetPrimaryProject(null);
            Assert.False(Trees.HasGitWorkingTree(reopened.Handle));
            reopened.Close();

            // Deleting the whole repository makes the stored path point at nothing, which sends
            // the next primary open to the recovery delegate.
            Directory.Delete(p.Repository, true);
            var asked = new List<string>();
            // The delegate records each repository path it is asked about and always answers
            // ContinueLoadingProject.
            GitTestProject.Git.RegisterRecoveryStrategyDecisionDelegate((repository, inUse) =>
            {
                asked.Add(repository);
                return new Decision { RecoveryStrategy = GitRecoveryStrategy.ContinueLoadingProject };
            });
            try
            {
                reopened = HostRuntime.Engine.HostProjects.OpenProject(path, primary: true);
            }
            finally
            {
                // The delegate is global to the integration, so it is reset in finally even when
                // the open throws, or later tests would be answered by this lambda.
                GitTestProject.Git.RegisterRecoveryStrategyDecisionDelegate(null);
            }

            // The delegate was asked exactly once, and with the path that had been stored.
            Assert.Equal(new[] { p.Repository }, asked);
            // Continuing without the repository leaves no working tree and also drops the stored
            // settings entry.
            Assert.False(Trees.HasGitWorkingTree(reopened.Handle));
            Assert.Null(GitProjectSettingsService.ReadFromAuxiliaryFileEntry(reopened.Handle));
            HostRuntime.Engine.HostProjects.SetPrimaryProject(null);
            reopened.Close();
        }

        /// <summary>
        /// The value the recovery delegate returns; the test sets only RecoveryStrategy.
        /// </summary>
        private class Decision : IRecoveryStrategyDecision
        {
            public GitRecoveryStrategy RecoveryStrategy { get; set; }

            public string NewRepositoryPath { get; set; }
        }

        [Fact]
        public void ChangesInTheProjectChangeTheFilesAfterEachTransaction()
        {
            GitTestProject p = GitTestProject.Create("Sync Job");
            var updates = new List<IStorageUpdated>();
            // The subscription is disposed at the end of the using block, so updates counts only
            // the storage updates raised by the five changes inside it.
            using (GitTestProject.Git.Publisher.WhenStorageUpdated.Subscribe(updates.Add))
            {
                Guid third = p.Add("Third Text", "three", Guid.Empty);
                Assert.NotNull(p.FileOf(third));

                string before = File.ReadAllText(p.FileOf(p.First));
                p.SetText(p.First, "changed");
                Assert.NotEqual(before, File.ReadAllText(p.FileOf(p.First)));

                // The path is taken before the rename, because FileOf afterwards answers for the
                // new name.
                string oldPath = p.FileOf(p.Second);
                GitTestProject.ObjectManager.RenameObject(p.Handle, p.Second, "Renamed Text");
                Assert.False(File.Exists(oldPath));
                // The new file name is built from the object name, lower-cased with the space
                // turned into an underscore.
                Assert.Contains("renamed_text", p.FileOf(p.Second));

                // Moving third into Folder places its file below the folder's directory.
                GitTestProject.ObjectManager.MoveObject(p.Handle, third, p.Folder, -1);
                Assert.StartsWith(Path.GetDirectoryName(p.FileOf(p.Folder)), p.FileOf(third));

                GitTestProject.ObjectManager.RemoveObject(p.Handle, p.First);
                // A removed object has no file any more, so FileOf returns null.
                Assert.Null(p.FileOf(p.First));
            }
            // Five transactions ran (add, set text, rename, move, remove), and each raised exactly
            // one storage update for this project.
            Assert.Equal(new[] { p.Handle, p.Handle, p.Handle, p.Handle, p.Handle }, updates.Select(u => u.ProjectHandle));
            p.Close();
        }

        [Fact]
        public void StatusListsChangedObjectsAddStagesThemAndCommitRecordsThem()
        {
            GitTestProject p = GitTestProject.Create("Commit Job");
            // In a fresh repository nothing is tracked yet, so every object's file shows as new in
            // the working directory.
            Assert.Contains(Trees.GitStatus(p.Handle)[p.First], e => e.GitObjectStatus == GitObjectStatus.NewInWorkdir);
            // Adding only First's node stages First and leaves Second unstaged.
            Trees.GitAdd(p.Handle, new[] { p.Node(p.First) });
            Assert.Contains(Trees.GitStatus(p.Handle)[p.First], e => e.GitObjectStatus == GitObjectStatus.NewInIndex);
            Assert.DoesNotContain(Trees.GitStatus(p.Handle)[p.Second], e => e.GitObjectStatus == GitObjectStatus.NewInIndex);
            Trees.GitAddAll(p.Handle);
            IGitCommit commit = Trees.GitCommit(p.Handle, "First Commit", "Some Author", "some.author@example.com", false);

            Assert.Equal("First Commit", commit.MessageShortString);
            Assert.Contains("Some Author", commit.AuthorString);
            // The commit that was returned becomes the tip of HEAD, and the status is clean
            // afterwards.
            Assert.Equal(commit.ShaString, Trees.GitHeadTip(p.Handle).ShaString);
            Assert.False(Trees.GitStatus(p.Handle).IsDirty);

            p.SetText(p.First, "changed");
            // After a committed edit of First, the status holds exactly one entry, and it names
            // First.
            IGitStatusEntry changed = Assert.Single(Trees.GitStatus(p.Handle));
            Assert.Equal(GitObjectStatus.ModifiedInWorkdir, changed.GitObjectStatus);
            Assert.Equal(p.First, changed.GitNode.ObjectGuid);
            // A message of only white space is refused before anything is committed.
            Assert.ThrowsAny<ArgumentException>(() => p.Commit(" "));
            p.Commit("Second Commit");
            // Nothing changed since the last commit, so a further commit throws
            // EmptyCommitException.
            Assert.Throws<EmptyCommitException>(() => p.Commit("Third Commit"));
            p.Close();
        }

        [Fact]
        public void LogListsTheCommitsOfTheProjectOrOfOneObjectAndHistoryTheirGraph()
        {
            // Five commits in all: First, Second (edits First), Side on its own branch (edits
            // First), Third (edits Second), and the merge of Side-Branch.
            GitTestProject p = GitTestProject.Create("Log Job");
            p.Commit("First Commit");
            p.SetText(p.First, "changed");
            p.Commit("Second Commit");
            p.CommitOn("Side-Branch", "Side Commit", () => p.SetText(p.First, "changed on the side"));
            p.SetText(p.Second, "changed");
            p.Commit("Third Commit");
            Trees.GitMergeBranch(p.Handle, "Side-Branch");

            // The project log counts all five, the merge commit included.
            Assert.Equal(5, Trees.GitLog(p.Handle).Count());
            // Filtered to First's file, the log keeps only the three commits that changed that
            // object and leaves out the merge.
            Assert.Equal(new[] { "Side Commit", "Second Commit", "First Commit" }, Trees.GitLog(p.Handle, p.First).Select(c => c.MessageShortString));
            // Second's object changed only in First Commit and Third Commit.
            Assert.Equal(new[] { "Third Commit", "First Commit" }, Trees.GitLog(p.Handle, p.Second).Select(c => c.MessageShortString));
            IGitHistoryGraph history = Trees.GitHistory(p.Handle);
            Assert.Equal(5, history.Count);
            // Exactly one node has two parents, the merge commit.
            Assert.Single(history.Nodes, n => n.Parents.Count == 2);
            Assert.Contains(history.Nodes, n => n.Commit.BranchTipLabels.Contains("refs/heads/Side-Branch"));

            // Topic Commit reaches master only through a merge into feature that is itself merged
            // later, so this checks that the history still tags that commit with the topic branch.
            Trees.GitBranchCopy(p.Handle, "master", "topic");
            p.CommitOn("topic", "Topic Commit", () => p.SetText(p.Second, "topic"));
            p.SetText(p.First, "again");
            p.Commit("Fourth Commit");
            Trees.GitBranchCopy(p.Handle, "master", "feature");
            Trees.GitCheckoutBranch(p.Handle, "feature", false);
            Trees.GitMergeBranch(p.Handle, "topic");
            Trees.GitCheckoutBranch(p.Handle, "master", false);
            p.SetText(p.First, "once more");
            p.Commit("Fifth Commit");
            Trees.GitMergeBranch(p.Handle, "feature");
            Assert.Equal("refs/heads/topic", Trees.GitHistory(p.Handle).Nodes.Single(n => n.Commit.ShortMessage == "Topic Commit").Commit.Branch);
            p.Close();
        }

        [Fact]
        public void BranchesAreCopiedDeletedAndTrackedAndCheckoutChangesTheProject()
        {
            GitTestProject p = GitTestProject.Create("Branch Job");
            p.Commit("First Commit");
            Trees.GitBranchCopy(p.Handle, "master", "Other-Branch");
            // Copying onto an existing branch name throws unless the last argument is true, which
            // then moves it.
            Assert.Throws<NameConflictException>(() => Trees.GitBranchCopy(p.Handle, "master", "Other-Branch"));
            p.SetText(p.First, "changed on master");
            p.Commit("Second Commit");
            Trees.GitBranchCopy(p.Handle, "master", "Other-Branch", true);
            // After the forced copy, Other-Branch points at master's new tip.
            Assert.Equal(Trees.GitHeadTip(p.Handle).ShaString, p.TipOf("Other-Branch"));
            Trees.GitBranchCopy(p.Handle, "master", "Extra-Branch");
            // Ordinal order puts upper-case letters first, so "Extra-Branch" and "Other-Branch"
            // come before "master".
            Assert.Equal(new[] { "Extra-Branch", "Other-Branch", "master" }, Trees.GitBranch(p.Handle).Select(b => b.FriendlyName).OrderBy(n => n, StringComparer.Ordinal));

            Trees.GitBranchTrack(p.Handle, "Extra-Branch", "master");
            Assert.Equal("refs/heads/master", Trees.GitBranch(p.Handle)["Extra-Branch"].UpstreamBranchCanonicalName);
            Trees.GitBranchUnsetUpstream(p.Handle, "Extra-Branch");
            Assert.Null(Trees.GitBranch(p.Handle)["Extra-Branch"].UpstreamBranchCanonicalName);
            // The remote points back at the project's own repository; it only needs to exist so an
            // upstream can be set.
            Trees.GitRemoteAdd(p.Handle, "origin", p.Repository);
            Trees.GitBranchSetUpstreamTo(p.Handle, "origin", "Extra-Branch");
            Assert.Equal("origin", Trees.GitBranch(p.Handle)["Extra-Branch"].RemoteName);
            // Deleting the checked-out branch fails inside LibGit2Sharp even with the last
            // argument true.
            Assert.ThrowsAny<LibGit2SharpException>(() => Trees.GitBranchDelete(p.Handle, "master", true));
            Trees.GitBranchDelete(p.Handle, "Extra-Branch", false);
            Assert.False(Trees.GitBranch(p.Handle).Contains("Extra-Branch"));

            Guid added = Guid.Empty;
            // The guid is assigned inside the lambda, so the local must be declared before it.
            p.CommitOn("Side-Branch", "Side Commit", () => added = p.Add("Side Text", "side"));
            // CommitOn returns to the current branch, so the object added on Side-Branch is not in
            // the project.
            Assert.Null(p.Text(added));
            Trees.GitCheckoutBranch(p.Handle, "Side-Branch", false);
            // Checking out Side-Branch loads the committed object into the project and moves HEAD.
            Assert.Equal("side", p.Text(added));
            Assert.Equal("Side-Branch", Trees.GitHead(p.Handle).FriendlyName);
            p.Close();
        }

        [Fact]
        public void MergeFastForwardsOrMergesAndAConflictIsResolvedBySide()
        {
            GitTestProject p = GitTestProject.Create("Merge Job");
            p.Commit("First Commit");
            p.CommitOn("Side-Branch", "Side Commit", () => p.SetText(p.First, "side"));
            // master has no commits of its own past the branch point, so the merge fast-forwards.
            Assert.Equal(GitMergeStatus.FastForward, Trees.GitMergeBranch(p.Handle, "Side-Branch").GitMergeStatus);
            Assert.Equal("side", p.Text(p.First));

            p.CommitOn("Side-Branch", "Side Commit Again", () => p.SetText(p.First, "side again"));
            p.SetText(p.Second, "master");
            p.Commit("Master Commit");
            // Both sides changed different objects since they split, so a real merge commit is
            // made and it keeps both edits.
            Assert.Equal(GitMergeStatus.NonFastForward, Trees.GitMergeBranch(p.Handle, "Side-Branch").GitMergeStatus);
            Assert.Equal(new[] { "side again", "master" }, new[] { p.Text(p.First), p.Text(p.Second) });

            Guid third = p.Add("Third Text", "three");
            p.Commit("Third Commit");
            Guid[] conflicted = { p.First, p.Second, third };
            // Side-Branch first merges master so it also holds third, and then sets all three
            // objects to "theirs" while master sets them to "ours", so every one of them
            // conflicts.
            p.CommitOn("Side-Branch", "Their Commit", () =>
            {
                Trees.GitMergeBranch(p.Handle, "master");
                Array.ForEach(conflicted, g => p.SetText(g, "theirs"));
            });
            Array.ForEach(conflicted, g => p.SetText(g, "ours"));
            p.Commit("Our Commit");
            IGitMergeResult conflict = Trees.GitMergeBranch(p.Handle, "Side-Branch");

            Assert.Equal(GitMergeStatus.Conflicts, conflict.GitMergeStatus);
            Assert.True(Trees.HasConflicts(p.Handle));
            // The two conflicting versions are looked up by First's file path, and each carries
            // its side's text.
            IGitNode ours = GitTestProject.Git.GetConflictingOursGitNode(p.Handle, p.FileOf(p.First));
            IGitNode theirs = GitTestProject.Git.GetConflictingTheirsGitNode(p.Handle, p.FileOf(p.First));
            Assert.Equal(new[] { "ours", "theirs" }, new[] { ours, theirs }.Select(n => ((TextObject)n.Object).Text));
            GitTestProject.Git.ResolveConflictUsingTheirs(p.Handle, theirs);
            GitTestProject.Git.ResolveConflictUsingOurs(p.Handle, GitTestProject.Git.GetConflictingOursGitNode(p.Handle, p.FileOf(p.Second)));
            // First and Second are resolved, but third is still open, so the project stays
            // conflicted.
            Assert.True(Trees.HasConflicts(p.Handle));
            p.SetText(third, "merged");
            // third was edited by hand to a new text and then marked resolved, which clears the
            // last conflict.
            GitTestProject.Git.ResolveConflict(p.Handle, third);
            Assert.False(Trees.HasConflicts(p.Handle));
            Assert.Equal(new[] { "theirs", "ours", "merged" }, conflicted.Select(p.Text));
            // Resolving an object that is no longer conflicted throws an ArgumentException with
            // this message.
            Assert.Contains("is not conflicted", Assert.Throws<ArgumentException>(() => GitTestProject.Git.ResolveConflictUsingOurs(p.Handle, p.Node(p.First))).Message);
            IGitCommit merge = p.Commit("Merge Commit");
            // Committing after resolution records a merge with two parents.
            Assert.Equal(2, Trees.GitHistory(p.Handle).Nodes.Single(n => n.Commit.Sha == merge.ShaString).Parents.Count);

            // The branch renames First to "Clash" while master gets a new object named "Clash", so
            // the merge refuses to make two objects of the same name.
            p.CommitOn("Rename-Branch", "Rename Commit", () => GitTestProject.ObjectManager.RenameObject(p.Handle, p.First, "Clash"));
            p.Add("Clash", "sibling");
            p.Commit("Sibling Commit");
            Assert.Contains("an object named 'Clash' exists already", Assert.Throws<GitException>(() => Trees.GitMergeBranch(p.Handle, "Rename-Branch")).Message);
            p.Close();
        }

        [Fact]
        public void ResetAndRollbackBringTheProjectBack()
        {
            GitTestProject p = GitTestProject.Create("Reset Job");
            p.Commit("First Commit");
            p.SetText(p.First, "changed");
            Trees.GitAddAll(p.Handle);
            // A mixed reset of the whole index unstages the change and keeps it in the working
            // tree.
            Trees.GitResetMixed(p.Handle);
            Assert.Equal(GitObjectStatus.ModifiedInWorkdir, Assert.Single(Trees.GitStatus(p.Handle)[p.First]).GitObjectStatus);
            Trees.GitAddAll(p.Handle);
            // A mixed reset limited to First's node has the same effect on that object alone.
            Trees.GitResetMixed(p.Handle, new[] { p.Node(p.First) });
            Assert.Equal(GitObjectStatus.ModifiedInWorkdir, Assert.Single(Trees.GitStatus(p.Handle)[p.First]).GitObjectStatus);
            // A hard reset brings back First's committed text "one" and leaves a clean status.
            Trees.GitResetHard(p.Handle);
            Assert.Equal("one", p.Text(p.First));
            Assert.False(Trees.GitStatus(p.Handle).IsDirty);

            p.SetText(p.First, "changed");
            p.SetText(p.Second, "changed");
            Guid added = p.Add("Added Text", "added");
            // The rollback covers First and the added object, so Second keeps its edit, the added
            // object is removed, and its file goes with it.
            Trees.GitRollbackWorkingTree(p.Handle, new[] { p.Node(p.First), p.Node(added) });
            Assert.Equal(new[] { "one", "changed", null }, new[] { p.Text(p.First), p.Text(p.Second), p.Text(added) });
            Assert.Null(p.FileOf(added));
            p.Close();
        }
    }
}
