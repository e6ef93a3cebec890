using System;
using System.IO;
using System.Linq;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.Services;
using PELTELOR.ElreVia.Git.WorkingTree;
using PELTELOR.ElreVia.Host;

namespace GitIntegration.Tests
{
    /// <summary>A project the host holds, with a folder and two text objects in it, bound to a repository beside it.</summary>
    public sealed class GitTestProject
    {
        public static readonly IObjectManager20 ObjectManager = new HostObjectManager();

        public static WorkingTreeService Trees => WorkingTreeService.Singleton;

        public static IGitIntegration Git => HostRuntime.SystemInstances.OfType<IGitIntegration>().Single();

        public HostProject Project { get; private set; }

        public int Handle => Project.Handle;

        public Guid Folder { get; private set; }

        public Guid First { get; private set; }

        public Guid Second { get; private set; }

        public string Repository { get; private set; }

        public static GitTestProject Create(string name, bool init = true)
        {
            string folder = HostFixture.NewFolder(name);
            var p = new GitTestProject
            {
                Project = HostRuntime.Engine.HostProjects.OpenProject(Path.Combine(folder, name + ".project"), primary: false),
                Repository = Path.Combine(folder, "Some Repository"),
            };
            p.Folder = ObjectManager.AddObject(p.Handle, Guid.Empty, Guid.Empty, new FolderObject(), "Some Folder", -1);
            p.First = p.Add("First Text", "one");
            p.Second = p.Add("Second Text", "two");
            if (init)
            {
                Trees.GitInit(p.Handle, p.Repository);
            }
            return p;
        }

        /// <summary>The same objects in another project of the host (a clone, a shadow project).</summary>
        public GitTestProject In(int handle, string repository = null)
        {
            return new GitTestProject { Project = HostRuntime.Engine.HostProjects.GetHostProject(handle), Repository = repository, Folder = Folder, First = First, Second = Second };
        }

        public Guid Add(string name, string text, Guid? parent = null)
        {
            return ObjectManager.AddObject(Handle, parent ?? Folder, Guid.Empty, new TextObject { Text = text }, name, -1);
        }

        /// <summary>The object's file in the repository; null when there is none.</summary>
        public string FileOf(Guid objectGuid)
        {
            return Directory.GetFiles(Path.Combine(Repository, GitFilesService.WORKING_TREE_REPOSITORY_SUBDIRECTORY), UtilsService.ComputeFileName(objectGuid), SearchOption.AllDirectories).SingleOrDefault();
        }

        /// <summary>The object's text in the project; null when the project does not hold it.</summary>
        public string Text(Guid objectGuid)
        {
            return ObjectManager.ExistsObject(Handle, objectGuid) ? ((TextObject)ObjectManager.GetObjectToRead(Handle, objectGuid).Object).Text : null;
        }

        public void SetText(Guid objectGuid, string text) => Modify<TextObject>(Handle, objectGuid, t => t.Text = text);

        /// <summary>Changes an object of a project and stores it through the object manager.</summary>
        public static void Modify<T>(int handle, Guid objectGuid, Action<T> change)
        {
            var meta = (IMetaObject6)ObjectManager.GetObjectToModify(handle, objectGuid);
            change((T)meta.Object);
            ObjectManager.SetObject(meta, true, null);
        }

        /// <summary>The tip of a branch, read from the repository itself.</summary>
        public string TipOf(string branch)
        {
            using (var repository = new LibGit2Sharp.Repository(Repository))
            {
                return repository.Branches[branch]?.Tip.Sha;
            }
        }

        /// <summary>The string representation of the object's file as a commit holds it.</summary>
        public string HistoryRepresentation(Guid objectGuid, string sha)
        {
            return $"ProjectHandle::{Handle}||ObjectGuid::{objectGuid}||GitSha1::{sha}||GitPath::{FileOf(objectGuid).Substring(Repository.Length + 1)}";
        }

        public IGitNode Node(Guid objectGuid) => Trees.GetGitNode(Handle, objectGuid);

        public IGitCommit Commit(string message) => Trees.GitCommitComplete(Handle, message, "Some Author", "some.author@example.com", false);

        /// <summary>Commits a change on another branch (made from master when missing) and checks master out again.</summary>
        public void CommitOn(string branch, string message, Action change)
        {
            if (!Trees.GitBranch(Handle).Contains(branch))
            {
                Trees.GitBranchCopy(Handle, "master", branch);
            }
            Trees.GitCheckoutBranch(Handle, branch, false);
            change();
            Commit(message);
            Trees.GitCheckoutBranch(Handle, "master", false);
        }

        /// <summary>Unbinds and closes the project, as closing it in the host does.</summary>
        public void Close()
        {
            Trees.Remove(Handle);
            Project.Close();
        }
    }
}
