/*
 * Checks what the git views show for the primary project's repository: status, log, history graph
 * lanes, branches, remotes and settings, the status-bar field, the recovery prompt and navigator
 * decorations. Each test first makes its project primary, because the controllers read from it. It
 * then runs a controller's update and copies the result into a view model, reading that model's
 * rows from the tree-table sentinel. Repository shapes that the service cannot build directly,
 * such as merges with fixed times and remote refs, are written straight through LibGit2Sharp. Some
 * tests dispose the view or clear the primary project before checking that its model keeps its
 * last content.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using LibGit2Sharp;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Git.Commands;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.Infos;
using PELTELOR.ElreVia.Git.Views;
using PELTELOR.ElreVia.Git.Views.Branch;
using PELTELOR.ElreVia.Git.Views.GitHistory;
using PELTELOR.ElreVia.Git.Views.ProjectSettings;
using PELTELOR.ElreVia.Git.Views.Remotes;
using PELTELOR.ElreVia.Git.Views.Status;
using PELTELOR.ElreVia.Git.Views.Status.TreeTableModels;
using PELTELOR.ElreVia.Git.WorkingTree;
using PELTELOR.ElreVia.GitIntegrationWin;
using PELTELOR.ElreVia.GitIntegrationWin.Controller;
using PELTELOR.ElreVia.GitIntegrationWin.UI;
using PELTELOR.ElreVia.GitIntegrationWin.Views.GitHistory;
using PELTELOR.ElreVia.GitIntegrationWin.Views.Status;
using PELTELOR.ElreVia.Host;
using PELTELOR.ElreVia.NavigatorControl;
using PELTELOR.ElreVia.Views;
using Xunit;

namespace GitIntegration.Tests
{
    /// <summary>What the views' models show for the primary project's repository, read through their controllers from the core.</summary>
    [Collection("Host")]
    public class ViewTests
    {
        /// <summary>
        /// Every job below goes through the shared working-tree service held by the helper.
        /// </summary>
        private static WorkingTreeService Trees => GitTestProject.Trees;

        /// <summary>
        /// The views read only the primary project, so this must run before any controller update.
        /// </summary>
        private static GitTestProject CreatePrimary(string name)
        {
            GitTestProject p = GitTestProject.Create(name);
            HostRuntime.Engine.HostProjects.SetPrimaryProject(p.Project);
            return p;
        }

        private static T[] Rows<T>(ITreeTableModel model)
        {
            // The rows are the sentinel's children in order, each cast to T, so a row of another
            // type throws InvalidCastException.
            return Enumerable.Range(0, model.Sentinel.ChildCount).Select(i => (T)model.Sentinel.GetChild(i)).ToArray();
        }

        private static T Shared<T>()
        {
            // Single throws if no shared instance of T is registered, or more than one.
            return ComponentModel.Singleton.GetSharedInstances<T>().Single();
        }

        /// <summary>The status view's models for the primary project, as its controller reads them.</summary>
        private static StatusViewModel ReadStatus(out StatusViewController controller)
        {
            // RequestModelUpdate must fill controller.Model before UpdateViewModel copies it into
            // the new view model.
            controller = new StatusViewController(new StatusModel(), null);
            var viewModel = new StatusViewModel();
            controller.RequestModelUpdate();
            viewModel.UpdateViewModel(controller.Model);
            return viewModel;
        }

        [Fact]
        public void StatusViewShowsTheIndexChangesAsStagedAndTheWorkingTreeChangesAsUnstaged()
        {
            GitTestProject p = CreatePrimary("Status View");
            // third is committed along with the rest, so its later edit shows as a modification
            // and not as a new object.
            Guid third = p.Add("Third Text", "three");
            string tip = p.Commit("First Commit").ShaString;
            p.SetText(p.First, "staged");
            Trees.GitAdd(p.Handle, new[] { p.Node(p.First) });
            p.SetText(p.Second, "unstaged");
            p.SetText(third, "unstaged");
            StatusView view;
            using (view = new StatusView())
            {
                view.RequestModelUpdate();
                StatusViewModel viewModel = view.ViewModel;

                Assert.Equal(new[] { Tuple.Create(p.First, GitObjectStatus.ModifiedInIndex) }, viewModel.StagedChanges.Select(c => Tuple.Create(c.GitNode.ObjectGuid, c.GitObjectStatus)));
                // The order of the unstaged rows is not fixed, so both sides are sorted by object
                // guid before comparing.
                Assert.Equal(new[] { p.Second, third }.OrderBy(g => g).Select(g => Tuple.Create(g, GitObjectStatus.ModifiedInWorkdir)), viewModel.UnstagedChanges.Select(c => Tuple.Create(c.GitNode.ObjectGuid, c.GitObjectStatus)).OrderBy(t => t.Item1));
                // The head tip is shown as the first seven characters of the commit's hash.
                Assert.Equal(new[] { "master", tip.Substring(0, 7) }, new[] { viewModel.HeadBranchName, viewModel.HeadTipSha });
                // The group box titles carry the counts: one staged change and two unstaged
                // changes.
                Assert.Equal(new[] { "Staged Changes (1)", "Unstaged Changes (2)" }, new[] { "m_grpBoxStagedChanges", "m_grpBoxUnstagedChanges" }.Select(name => view.Controls.Find(name, true).Single().Text));
            }
            HostRuntime.Engine.HostProjects.SetPrimaryProject(null);
            // After the view is disposed and the primary cleared, its model still holds the last
            // two unstaged changes.
            Assert.Equal(2, view.Model.UnstagedChanges.Count);
            p.Close();
        }

        [Fact]
        public void CheckingAnUnstagedChangeIsGrantedByTheSelectionVerification()
        {
            GitTestProject p = CreatePrimary("Status Selection");
            p.Commit("First Commit");
            p.SetText(p.Second, "unstaged");
            StatusViewModel viewModel = ReadStatus(out StatusViewController controller);
            UnstagedChangesTreeTableModel model = viewModel.UnstagedChangesModel;
            AbstractChangesTreeTableNode node = model.GetNodes().Single();

            // Setting the selection cell only requests the change, which the node reports as
            // pending.
            node.SetValue(model.GetIndexOfColumn(AbstractChangesTreeTableModel.ColumnType.Selection), true);
            Assert.True(node.IsSelectionRequested);
            // The verification hooks give a verdict per node, and only granting the request then
            // puts the node into the selection.
            var verdicts = controller.ApplySelectionVerificationHooksUnstaged(model.GetNodes());
            node.GrantSelectionChangeRequest();

            Assert.True(verdicts[node]);
            Assert.Equal(new[] { p.Second }, viewModel.UnstagedChangesSelection.Select(c => c.GitNode.ObjectGuid));
            p.Close();
        }

        [Fact]
        public void LogViewListsTheCommitsNewestFirstAndTheChangedEntriesOfOne()
        {
            GitTestProject p = CreatePrimary("Log View");
            p.Commit("First Commit");
            p.SetText(p.First, "changed");
            p.Commit("Second Commit");
            var model = new GitLogTreeTableModel();
            var details = new GitLogDetailsTreeTableModel();

            // The log is listed newest first, so commits[0] is Second Commit.
            model.UpdateGitCommit(GitCommitInfoList.CreateGitCommitInfoList(p.Handle, Guid.Empty, GitTestProject.Git.GitLog(p.Handle)));
            GitLogTreeTableNode[] commits = Rows<GitLogTreeTableNode>(model);
            details.SetGitCommit(commits[0].GitCommitInfo.GitCommit);

            Assert.Equal(new[] { "Second Commit", "First Commit" }, commits.Select(c => c.GetValue((int)GitLogTreeTableModel.ColumsIndex.MessageShortIndex)));
            // Second Commit changed only First, so its details have one row; only file names are
            // compared, because the column path and FileOf's absolute path may differ in form.
            Assert.Equal(System.IO.Path.GetFileName(p.FileOf(p.First)), System.IO.Path.GetFileName((string)Rows<GitLogDetailsTreeTableNode>(details).Single().GetValue((int)GitLogDetailsTreeTableModel.ColumsIndex.PathIndex)));
            p.Close();
        }

        [Fact]
        public void HistoryGraphPutsAMergedBranchInASecondLaneThatJoinsTheFirstAtTheirCommonParent()
        {
            GitTestProject p = CreatePrimary("History View");
            p.Commit("First Commit");
            // The commits are built directly with fixed times one, two and three minutes after
            // First, so their order is fixed; they all share First's tree, so the project content
            // does not change.
            using (var repository = new Repository(p.Repository))
            {
                Commit first = repository.Head.Tip;
                Signature At(int minutes) => new Signature("Some Author", "some.author@example.com", first.Author.When.AddMinutes(minutes));
                Commit theirs = repository.ObjectDatabase.CreateCommit(At(1), At(1), "Their Commit", first.Tree, new[] { first }, true);
                Commit ours = repository.ObjectDatabase.CreateCommit(At(2), At(2), "Our Commit", first.Tree, new[] { first }, true);
                Commit merge = repository.ObjectDatabase.CreateCommit(At(3), At(3), "Merge Commit", first.Tree, new[] { ours, theirs }, true);
                repository.Branches.Add("Side-Branch", theirs);
                // master is moved to the merge, whose first parent is ours and second is theirs,
                // while Side-Branch points at theirs.
                repository.Refs.UpdateTarget(repository.Refs["refs/heads/master"], merge.Id);
            }
            var controller = new HistoryViewController(new HistoryModel(), null);
            var viewModel = new HistoryViewModel();

            controller.RequestModelUpdate();
            viewModel.UpdateViewModel(controller.Model);

            GitHistoryTreeTableNode[] rows = Rows<GitHistoryTreeTableNode>(viewModel.GitHistoryModel);
            // Trailing white space is trimmed from each message before comparing.
            Assert.Equal(new[] { "Merge Commit", "Our Commit", "Their Commit", "First Commit" }, rows.Select(r => r.GraphNode.Commit.ShortMessage.TrimEnd()));
            // The merge, ours and First stay in lane 0, and theirs gets lane 1 because it is the
            // merge's second parent.
            Assert.Equal(new[] { 0, 0, 1, 0 }, rows.Select(r => r.Lane));
            // The merge's parents run into lanes 0 and 1, theirs runs back into lane 0 where the
            // lanes join at First, and First has no parents.
            Assert.Equal(new[] { "0,1", "0", "0", "" }, rows.Select(r => string.Join(",", r.ParentLanes)));
            // Two branches exist: master and Side-Branch.
            Assert.Equal(2, viewModel.BranchesCount);
            Assert.Equal(new[] { "refs/heads/Side-Branch" }, rows[2].GraphNode.Commit.BranchTipLabels);
            p.Close();
        }

        [Fact]
        public void BranchViewShowsLocalAndRemoteBranchesByItsFilterAndMarksTheCurrentOne()
        {
            GitTestProject p = CreatePrimary("Branch View");
            p.Commit("First Commit");
            Trees.GitBranchCopy(p.Handle, "master", "Side-Branch");
            Trees.GitRemoteAdd(p.Handle, "origin", HostFixture.NewFolder("Remote Repository"));
            using (var repository = new Repository(p.Repository))
            {
                // A remote-tracking ref is written straight into the repository, so a remote
                // branch exists without any fetch.
                repository.Refs.Add("refs/remotes/origin/master", repository.Head.Tip.Id);
            }
            var controller = new BranchViewController(new BranchModel(), null);
            var viewModel = new BranchViewModel();

            controller.UpdateModel();
            viewModel.UpdateViewModel(controller.Model);
            // The branch model keeps every branch and only filters what it shows: first local
            // branches only, then remote branches only.
            viewModel.GitBranchModel.FilterBranches(true, false);
            GitBranchInfo[] local = Rows<GitBranchTreeTableNode>(viewModel.GitBranchModel).Select(n => n.GitBranchInfo).ToArray();
            viewModel.GitBranchModel.FilterBranches(false, true);
            GitBranchInfo[] remote = Rows<GitBranchTreeTableNode>(viewModel.GitBranchModel).Select(n => n.GitBranchInfo).ToArray();

            Assert.Equal(new[] { "Side-Branch", "master" }, local.Select(b => b.FriendlyName).OrderBy(n => n, StringComparer.Ordinal));
            Assert.Equal(new[] { "master" }, local.Where(b => b.IsCurrentRepositoryHead).Select(b => b.FriendlyName));
            Assert.Equal(new[] { "origin/master" }, remote.Select(b => b.FriendlyName));
            // The counts are two local branches (master and Side-Branch) and one remote branch.
            Assert.Equal(new[] { 2, 1 }, new[] { viewModel.LocalBranchesCount, viewModel.RemoteBranchesCount });
            p.Close();
        }

        [Fact]
        public void RemoteAndProjectSettingsViewsShowTheRemotesWithTheirUrlAndTheRepositoryPath()
        {
            GitTestProject p = CreatePrimary("Remote View");
            string url = HostFixture.NewFolder("Remote Repository");
            // A bare repository at the remote's URL makes the remote point at a real repository.
            Repository.Init(url, true);
            Trees.GitRemoteAdd(p.Handle, "origin", url);
            var remoteModel = new RemoteModel();
            var remoteViewModel = new RemoteViewModel();
            var settingsModel = new ProjectSettingsViewModel();

            new RemoteViewController(remoteModel, null).RequestModelUpdate();
            remoteViewModel.UpdateViewModel(remoteModel);
            new ProjectSettingsViewController(settingsModel, null).UpdateModel();

            GitRemoteTreeTableNode remote = Rows<GitRemoteTreeTableNode>(remoteViewModel.GitRemoteModel).Single();
            // In a remote row, column 0 holds the name and column 1 the URL.
            Assert.Equal(new[] { "origin", url }, new[] { remote.GetValue(0), remote.GetValue(1) });
            Assert.Equal(p.Repository, settingsModel.GitProjectSettingsModel.GitProjectStoragePath);

            var view = new RemoteView();
            view.RequestModelUpdate();
            view.Dispose();
            HostRuntime.Engine.HostProjects.SetPrimaryProject(null);
            // The view was disposed and the primary cleared, yet its model still lists the one
            // remote.
            Assert.Single(view.Model.GitRemotes);
            p.Close();
        }

        [Fact]
        public void StatusFieldShowsTheBranchAndTurnsRedWhileAMergeIsConflicted()
        {
            GitTestProject p = CreatePrimary("Status Field");
            p.Commit("First Commit");
            p.CommitOn("Side-Branch", "Their Commit", () => p.SetText(p.First, "theirs"));
            p.SetText(p.First, "ours");
            p.Commit("Our Commit");
            // The field is the one shared instance, so it shows the state of the primary project.
            var field = Shared<ITextStatusField>();

            Assert.True(field.Visible);
            Assert.Contains("master", field.Text);
            // With no conflict, the field uses the normal text colour and a width of 100.
            Assert.Equal(new object[] { SystemColors.ControlText, 100 }, new object[] { field.ForeColor, field.Width });
            Trees.GitMergeBranch(p.Handle, "Side-Branch");
            // The merge conflicts on First, which turns the text red and widens the field to 170.
            Assert.Equal(new object[] { Color.Red, 170 }, new object[] { field.ForeColor, field.Width });
            Assert.IsType<GitBranchCommand>(field.DoubleClickCommand);
            p.Close();
            // Closing the primary project hides the field.
            Assert.False(field.Visible);
        }

        [Fact]
        public void RecoveryPromptConfirmsClosingOrRemovingWhateverTheOldPathButUsesOnlyAValidPath()
        {
            // The chosen path names a file, not a folder, so it is not a valid repository path.
            string file = Path.Combine(HostFixture.NewFolder("Recovery Prompt"), "Some Repository");
            File.WriteAllText(file, "not a folder");
            using (var prompt = new ProjectStorageRecoveryPrompt())
            {
                Control Find(string name) => prompt.Controls.Find(name, true).Single();
                Find("_txtBxRepositoryPath").Text = file;
                // With the default option, OK stays enabled whatever the path.
                Assert.True(Find("_btnOK").Enabled);
                ((RadioButton)Find("_rdBtnExistingRepoPath")).Checked = true;
                // The option that uses an existing repository needs a valid path, so this file
                // path disables OK.
                Assert.False(Find("_btnOK").Enabled);
                ((RadioButton)Find("_rdBtnDeinit")).Checked = true;
                // The de-init option does not use the path, so OK is enabled again.
                Assert.True(Find("_btnOK").Enabled);
            }
        }

        [Fact]
        public void NavigatorDecoratesAChangedObjectAsModifiedAndAnUnchangedOneAsNormal()
        {
            GitTestProject p = CreatePrimary("Navigator");
            p.Commit("First Commit");
            // The navigator decorations are checked while a main window for the project is open.
            using (var window = new MainWindow(p.Project))
            {
                var extension = (NavigatorControlExtension)Shared<INavigatorControlExtension4>();
                Icon Decoration(Guid objectGuid)
                {
                    Icon[] icons = null;
                    // The callback fills the icon array by ref, and this test expects exactly one
                    // icon per object.
                    extension.NavigatorRenderingCallback(p.Handle, objectGuid, ref icons);
                    return icons.Single();
                }
                Icon modified = extension.GitObjectWorkingTreeStatusToIcon(GitObjectStatus.ModifiedInWorkdir);

                p.SetText(p.First, "changed");
                var watch = Stopwatch.StartNew();
                // The decoration is updated asynchronously after the edit, so the loop polls every
                // 50 ms for up to 20 seconds before the assertion decides.
                while (Decoration(p.First) != modified && watch.Elapsed < TimeSpan.FromSeconds(20))
                {
                    Thread.Sleep(50);
                }

                // Assert.Same passes because the extension hands back the same Icon instance for a
                // status each time.
                Assert.Same(modified, Decoration(p.First));
                Assert.Same(extension.GitObjectWorkingTreeStatusToIcon(GitObjectStatus.Unaltered), Decoration(p.Second));
            }
            // Disposing the window leaves the host's frame set, so it is reset before closing the
            // project.
            HostRuntime.Engine.Frame = null;
            p.Close();
        }
    }
}
