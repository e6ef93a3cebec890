/*
 * Calls the working tree Git jobs directly instead of going through commands, and checks
 * repository, project and settings after each one. Covered here are remotes with push, fetch, pull
 * and clone through a bare repository; resynchronizing, moving, deinit and the project archive;
 * diffs and shadow projects; interlock states; node string representations; and rejecting a file
 * whose checksum does not match. The services are injected once into a static holder that every
 * test in the class shares, and each provider's Value is read only when a test needs it. Each test
 * creates its own GitTestProject and closes it at the end.
 */
using System;
using System.IO;
using System.Linq;
using LibGit2Sharp;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.GitIntegration.Interlock;
using PELTELOR.ElreVia.Git.ProjectSettings;
using PELTELOR.ElreVia.GitShared.Features;
using PELTELOR.ElreVia.Host;
using PELTELOR.ElreVia.ProjectArchive;
using Xunit;

namespace GitIntegration.Tests
{
    public partial class CoreJobTests
    {
        /// <summary>
        /// Holds the providers that InjectDependencies fills through the attributes on its
        /// properties. The private setters are written by the component model, not by the test
        /// code.
        /// </summary>
        private class Services
        {
            [InjectMultipleInstances(Shared = true)]
            public ISharedMultipleInstancesProvider<IProjectArchiveCategory> ArchiveCategories { get; private set; }

            [InjectSingleInstance(Shared = true)]
            public ISharedSingleInstanceProvider<IInterlockDecisionsService> Interlock { get; private set; }

            [InjectMultipleInstances(Shared = true)]
            public ISharedMultipleInstancesProvider<IStringRepresentableArgumentFactory> ArgumentFactories { get; private set; }

            [InjectMultipleInstances(Shared = true)]
            public ISharedMultipleInstancesProvider<IFeatures> Features { get; private set; }
        }

        /// <summary>
        /// Static initialisation, so injection runs once, the first time the class is used, and
        /// every test uses the same providers.
        /// </summary>
        private static readonly Services s_services = Inject();

        private static Services Inject()
        {
            var services = new Services();
            // The type is passed explicitly, which tells the component model which attributed
            // properties to fill.
            ComponentModel.Singleton.InjectDependencies(services, typeof(Services));
            return services;
        }

        [Fact]
        public void RemotesAreKeptAndPushFetchPullAndCloneGoThroughABareRepository()
        {
            GitTestProject p = GitTestProject.Create("Remote Job");
            p.Commit("First Commit");
            string bare = Path.Combine(HostFixture.NewFolder("Remote Job"), "Bare Repository.git");
            Repository.Init(bare, true);
            // Two remotes at the same bare path. Adding, removing, renaming and changing the URL
            // should leave only "origin", now holding the file URI.
            Trees.GitRemoteAdd(p.Handle, "upstream", bare);
            Trees.GitRemoteAdd(p.Handle, "spare", bare);
            Trees.GitRemoteRemove(p.Handle, "spare");
            Trees.GitRemoteRename(p.Handle, "upstream", "origin");
            Trees.GitRemoteSetUrl(p.Handle, "origin", new Uri(bare).AbsoluteUri);
            Assert.Equal(new[] { "origin" }, Trees.GitRemotes(p.Handle).Select(r => r.Name));
            Assert.Equal(new Uri(bare).AbsoluteUri, Trees.GitRemotes(p.Handle)["origin"].Url);
            Trees.GitPush(p.Handle, "master", "origin", "master");
            // Sets master's upstream to origin/master so that the argument-free pull below knows
            // what to merge.
            Trees.GitBranchSetUpstreamTo(p.Handle, "origin", "master");

            string cloneFolder = HostFixture.NewFolder("Clone Job");
            IWorkingTree cloneTree = Trees.GitClone(cloneFolder, "Cloned Project.project", bare, Path.Combine(cloneFolder, "Cloned Repository"));
            // The clone holds objects with the same GUIDs, so the original test project's GUIDs
            // can be reused for it.
            GitTestProject clone = p.In(cloneTree.ProjectHandle, cloneTree.FullPath);
            Assert.Equal(new[] { "one", "two" }, new[] { clone.Text(clone.First), clone.Text(clone.Second) });
            clone.SetText(clone.First, "from the clone");
            clone.Commit("Clone Commit");
            // No remote is given here, so the push relies on the clone's own setup and goes to the
            // bare repository it was cloned from.
            Trees.GitPush(clone.Handle, "master");

            Trees.GitFetch(p.Handle, "origin");
            Assert.Equal(clone.TipOf("master"), p.TipOf("origin/master"));
            // Fetch has moved origin/master, but the project text stays "one" until the pull.
            Assert.Equal("one", p.Text(p.First));
            // The project made no commits since the push, so the pull can fast-forward to the
            // clone's commit.
            Assert.Equal(GitMergeStatus.FastForward, Trees.GitPull(p.Handle).GitMergeStatus);
            Assert.Equal("from the clone", p.Text(p.First));
            clone.Close();
            p.Close();
        }

        [Fact]
        public void ResynchronizeMoveDeinitAndTheProjectArchiveKeepProjectAndRepositoryTogether()
        {
            GitTestProject p = GitTestProject.Create("Repository Job");
            p.Commit("First Commit");
            p.SetText(p.First, "changed");
            using (var repository = new Repository(p.Repository))
            {
                // Restores the file from HEAD after the project changed, so disk holds "one" while
                // the project holds "changed". Resynchronize must reload the file.
                repository.CheckoutPaths("HEAD", new[] { p.FileOf(p.First) }, new CheckoutOptions { CheckoutModifiers = CheckoutModifiers.Force });
            }
            Trees.Resynchronize(p.Handle);
            Assert.Equal("one", p.Text(p.First));
            string secondFile = p.FileOf(p.Second);
            GitTestProject.ObjectManager.RemoveObject(p.Handle, p.Second);
            // A new object takes the removed object's name, and the restored file still carries
            // that name, so resynchronizing is expected to fail on the name clash.
            p.Add("Second Text", "in the way");
            using (var repository = new Repository(p.Repository))
            {
                repository.CheckoutPaths("HEAD", new[] { secondFile }, new CheckoutOptions { CheckoutModifiers = CheckoutModifiers.Force });
            }
            Assert.Contains("an object named 'Second Text' exists already", Assert.Throws<GitException>(() => Trees.Resynchronize(p.Handle)).Message);
            // Deleting the restored file removes the clash before the move below.
            File.Delete(secondFile);

            string moved = Path.Combine(HostFixture.NewFolder("Moved Repository"), "Moved Here");
            // A relative target is rejected with an ArgumentException before anything is moved.
            Assert.Throws<ArgumentException>(() => Trees.GitMoveRepository(p.Handle, "Relative Folder"));
            Trees.GitMoveRepository(p.Handle, moved);
            Assert.False(Directory.Exists(p.Repository));
            Assert.Equal(moved, Trees.GetPath(p.Handle));
            // After the move, the old folder is gone, and both the working tree path and the
            // settings stored in the auxiliary file entry point at the new folder.
            Assert.Equal(moved, GitProjectSettingsService.ReadFromAuxiliaryFileEntry(p.Handle).GitProjectStoragePath);

            IProjectArchiveCategory category = s_services.ArchiveCategories.Value.Single();
            var archive = new MemoryStream();
            // The project has exactly one archive category and one item in it. SaveArchiveItem
            // leaves the stream at its end, so Position is reset before each extraction.
            category.SaveArchiveItem(p.Handle, category.GetArchiveItemIds(p.Handle).Single(), archive);
            string target = Path.Combine(HostFixture.NewFolder("Extracted Archive"), "Extracted Repository");
            ((IGitProjectArchiveService)category).RegisterExtractionTargetPromptCallback(() => null);
            try
            {
                archive.Position = 0;
                // When the target prompt returns null, extraction returns false.
                Assert.False(category.ExtractArchiveItem(p.Project.Path, "Git Repository", archive, null));
                ((IGitProjectArchiveService)category).RegisterExtractionTargetPromptCallback(() => target);
                archive.Position = 0;
                Assert.True(category.ExtractArchiveItem(p.Project.Path, "Git Repository", archive, null));
            }
            finally
            {
                ((IGitProjectArchiveService)category).RegisterExtractionTargetPromptCallback(null);
            }
            p.Project.Save();
            // Reopens the saved project file, which should now be bound to the extracted
            // repository with the same head commit.
            HostProject extracted = HostRuntime.Engine.HostProjects.OpenProject(p.Project.Path, primary: true);
            Assert.Equal(target, Trees.GetPath(extracted.Handle));
            Assert.Equal(Trees.GitHeadTip(p.Handle).ShaString, Trees.GitHeadTip(extracted.Handle).ShaString);
            // The primary project is cleared before the extracted project closes.
            HostRuntime.Engine.HostProjects.SetPrimaryProject(null);
            extracted.Close();

            // Deinit with false unbinds the project and drops its settings entry but leaves the
            // moved repository valid on disk.
            Trees.GitDeinit(p.Handle, false);
            Assert.False(Trees.HasGitWorkingTree(p.Handle));
            Assert.Null(GitProjectSettingsService.ReadFromAuxiliaryFileEntry(p.Handle));
            Assert.True(Repository.IsValid(moved));
            Trees.GitInit(p.Handle, p.Repository);
            // Binding the project again and calling deinit with true deletes the repository
            // folder.
            Trees.GitDeinit(p.Handle, true);
            Assert.False(Directory.Exists(p.Repository));
            p.Close();
        }

        [Fact]
        public void DiffAndShadowProjectsShowTheObjectAsHeadIndexOrACommitHoldIt()
        {
            GitTestProject p = GitTestProject.Create("Diff Job");
            string first = p.Commit("First Commit").ShaString;
            p.SetText(p.First, "second");
            p.Commit("Second Commit");
            p.SetText(p.First, "staged");
            Trees.GitAdd(p.Handle, new[] { p.Node(p.First) });
            // First now differs in three places: "second" in HEAD, "staged" in the index and
            // "working" in the project.
            p.SetText(p.First, "working");

            Func<GitDiffTargets, string> diff = target => ((TextObject)Trees.GitDiff(p.Node(p.First), target).Object).Text;
            Assert.Equal(new[] { "second", "staged", "working" }, new[] { diff(GitDiffTargets.Head), diff(GitDiffTargets.Index), diff(GitDiffTargets.Working) });

            IGitNode head = Trees.GitDiff(p.Node(p.First), GitDiffTargets.Head);
            // A full shadow project built from HEAD holds both texts, with Second still "two", and
            // is read-only.
            GitTestProject shadow = p.In(GitTestProject.Git.CreateShadowProject(p.Handle, head));
            Assert.Equal(new[] { "second", "two" }, new[] { shadow.Text(p.First), shadow.Text(p.Second) });
            Assert.True(shadow.Project.ReadOnly);
            GitTestProject.Git.CloseShadowProject(shadow.Handle);
            // After the shadow project is closed, the host no longer knows its handle.
            Assert.Null(HostRuntime.Engine.HostProjects.GetHostProject(shadow.Handle));

            // A minimal shadow project built from the index holds First and its folder but not
            // Second, which is why Text returns null for it.
            shadow = p.In(GitTestProject.Git.CreateMinimalShadowProject(p.Handle, Trees.GitDiff(p.Node(p.First), GitDiffTargets.Index), GitNodeSource.Index));
            Assert.Equal(new[] { "staged", null }, new[] { shadow.Text(p.First), shadow.Text(p.Second) });
            Assert.True(GitTestProject.ObjectManager.ExistsObject(shadow.Handle, p.Folder));
            GitTestProject.Git.CloseShadowProject(shadow.Handle);

            // Parses the first commit's history representation into a node. A shadow project built
            // from it shows First as "one".
            var committed = (IGitNode)s_services.ArgumentFactories.Value.Single().CreateFromStringRepresentation(p.HistoryRepresentation(p.First, first));
            shadow = p.In(GitTestProject.Git.CreateMinimalShadowProject(p.Handle, committed, GitNodeSource.Commit, first, first));
            Assert.Equal("one", shadow.Text(p.First));
            GitTestProject.Git.CloseShadowProject(shadow.Handle);
            p.Close();
        }

        [Fact]
        public void TheInterlockRefusesWithoutLicenceAndReadsTheProjectStates()
        {
            GitTestProject p = GitTestProject.Create("Interlock Job");
            IInterlockDecisionsService interlock = s_services.Interlock.Value;
            IInterlockState states = GitTestProject.Git.InterlockState;

            // Without a licence, CheckWithUpdate returns false. Passing true as the third argument
            // makes it throw PermissionDenied instead.
            Assert.False(interlock.CheckWithUpdate(InterlockAction.Commit, p.Handle));
            Assert.Equal(GitErrorCode.PermissionDenied, Assert.Throws<GitException>(() => interlock.CheckWithUpdate(InterlockAction.Commit, p.Handle, true)).ErrorCode);
            // HasPrimaryProject is false because GitTestProject opens its projects with primary
            // false.
            Assert.Equal(InterlockStateValue.False, states.GetState(InterlockGlobalStateKey.HasPrimaryProject));
            Assert.Throws<GitException>(() => GitTestProject.Git.GitCommitComplete(p.Handle, "Refused Commit", "Some Author", "some.author@example.com", false));
            // The refused commit made no commit at all, so the head tip is still null.
            Assert.Null(Trees.GitHeadTip(p.Handle));

            GitTestProject unbound = GitTestProject.Create("Interlock Job", init: false);
            // Refreshes the project's interlock states before reading one of them, since GetState
            // alone reads what the last update stored.
            Func<GitTestProject, InterlockProjectStateKey, InterlockStateValue> state = (project, key) =>
            {
                states.UpdateCurrentProjectStates(project.Handle);
                return states.GetState(project.Handle, key);
            };
            Assert.Equal(InterlockStateValue.True, state(p, InterlockProjectStateKey.UnderGitVersionControl));
            Assert.Equal(InterlockStateValue.False, state(unbound, InterlockProjectStateKey.UnderGitVersionControl));
            Assert.Equal(InterlockStateValue.False, state(p, InterlockProjectStateKey.HasCorruptedWorkingTree));
            File.Delete(p.FileOf(p.Second));
            // A missing object file counts as a corrupted working tree.
            Assert.Equal(InterlockStateValue.True, state(p, InterlockProjectStateKey.HasCorruptedWorkingTree));
            // An UnknownObject at the root of the unbound project sets ContainsUnknownObjects for
            // that project only.
            GitTestProject.ObjectManager.AddObject(unbound.Handle, Guid.Empty, Guid.Empty, new UnknownObject(), "Unknown Object", -1);
            Assert.Equal(InterlockStateValue.True, state(unbound, InterlockProjectStateKey.ContainsUnknownObjects));
            Assert.Equal(InterlockStateValue.False, state(p, InterlockProjectStateKey.ContainsUnknownObjects));

            p.Commit("First Commit");
            p.CommitOn("Side-Branch", "Their Commit", () => p.SetText(p.First, "theirs"));
            p.SetText(p.First, "ours");
            p.Commit("Our Commit");
            Assert.Equal(InterlockStateValue.False, state(p, InterlockProjectStateKey.Conflicted));
            // Both branches changed First from the same base, so the merge leaves the project
            // conflicted.
            Trees.GitMergeBranch(p.Handle, "Side-Branch");
            Assert.Equal(InterlockStateValue.True, state(p, InterlockProjectStateKey.Conflicted));
            p.Close();
            unbound.Close();
        }

        [Fact]
        public void NodesTurnIntoTheirStringRepresentationAndBack()
        {
            GitTestProject p = GitTestProject.Create("String Job");
            IStringRepresentableArgumentFactory factory = s_services.ArgumentFactories.Value.Single();
            IGitNode node = p.Node(p.First);

            // A node's string representation follows the pattern "ProjectHandle::h||ObjectGuid::g"
            // with more parts. A history representation adds "||GitSha1::sha||GitPath::path".
            Assert.True(factory.Accepts(node.StringRepresentation));
            var created = (IGitNode)factory.CreateFromStringRepresentation(node.StringRepresentation);
            Assert.Equal(new object[] { node.ObjectGuid, node.Uri, node.StringRepresentation }, new object[] { created.ObjectGuid, created.Uri, created.StringRepresentation });
            string history = p.HistoryRepresentation(p.First, p.Commit("First Commit").ShaString);
            var committed = (IGitNode)factory.CreateFromStringRepresentation(history);
            // A representation that includes a SHA creates a History node that shows the text as
            // it was in that commit.
            Assert.Equal(new object[] { GitNodeSource.History, history, "one" }, new object[] { committed.SourceInfo.NodeSource, committed.StringRepresentation, ((TextObject)committed.Object).Text });
            // A handle on its own is not enough for the factory to accept the string.
            Assert.False(factory.Accepts("ProjectHandle::" + p.Handle));
            p.Close();
        }

        [Fact]
        public void AnObjectFileWhoseChecksumDoesNotMatchIsNotTakenIntoTheProject()
        {
            TestFeatures features = s_services.Features.Value.OfType<TestFeatures>().Single();
            // Turns the checksum check on for this test only. The finally block turns it off again
            // so other tests are not affected.
            features.SetEnabled(FeatureFlags.PersistentChecksumNotImplemented);
            try
            {
                GitTestProject p = GitTestProject.Create("Checksum Job");
                string file = p.FileOf(p.First);
                // Edits the file behind the object's checksum so that the checksum no longer
                // matches.
                File.WriteAllText(file, File.ReadAllText(file).Replace("\"one\"", "\"uno\""));

                // Resynchronize refuses the file and names it in the exception message, and the
                // project keeps its text "one".
                Assert.Contains(Path.GetFileName(file), Assert.Throws<GitException>(() => Trees.Resynchronize(p.Handle)).Message);
                Assert.Equal("one", p.Text(p.First));
                p.Close();
            }
            finally
            {
                features.Unset(FeatureFlags.PersistentChecksumNotImplemented);
            }
        }
    }
}
