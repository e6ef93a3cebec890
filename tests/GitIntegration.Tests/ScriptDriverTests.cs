/*
 * Drives the Git API of the host's Python script engine against a real repository and checks what
 * the scripts print. For each test the constructor opens a new primary project holding a folder
 * with one text, initializes a repository for it, commits once and saves. The test then makes its
 * own changes through the core working tree service before running a script. Run puts two lines in
 * front of each script, binding g to the primary project's Git object and objects to its children
 * by name, and returns the printed lines. The tests cover status, log, branches and the refusal of
 * calls that change the repository.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Git.WorkingTree;
using PELTELOR.ElreVia.Host;
using Xunit;

namespace GitIntegration.Tests
{
    /// <summary>
    /// Python scripts run by the host's script engine on a project bound to a repository. The
    /// repository and its commits are made through the core below the licence check.
    /// </summary>
    [Collection("Host")]
    public class ScriptDriverTests
    {
        private class Services
        {
            [InjectSingleInstance(Shared = true)]
            public ISharedSingleInstanceProvider<IObjectManager20> ObjectManager { get; private set; }
        }

        private readonly IObjectManager20 m_objectManager;
        private readonly HostProject m_project;
        private readonly string m_repository;
        private readonly Guid m_text;

        /// <summary>A primary project with a folder and a text in it, bound to a repository with one commit.</summary>
        public ScriptDriverTests()
        {
            var services = new Services();
            ComponentModel.Singleton.InjectDependencies(services, typeof(Services));
            m_objectManager = services.ObjectManager.Value;
            string folder = HostFixture.NewFolder("Script Driver");
            m_repository = Path.Combine(folder, "Some Repository");
            m_project = HostRuntime.Engine.HostProjects.OpenProject(Path.Combine(folder, "Script Project.project"), primary: true);
            // Guid.Empty as parent places the folder at the project root, and the text is then
            // added under the folder's Guid.
            Guid someFolder = m_objectManager.AddObject(m_project.Handle, Guid.Empty, Guid.Empty, new FolderObject(), "Some Folder", -1);
            m_text = m_objectManager.AddObject(m_project.Handle, someFolder, Guid.Empty, new TextObject { Text = "First Text" }, "Some Text", -1);
            WorkingTreeService.Singleton.GitInit(m_project.Handle, m_repository);
            Commit("First commit");
            m_project.Save();
        }

        private static WorkingTreeService Core => WorkingTreeService.Singleton;

        private void Commit(string message)
        {
            Core.GitAddAll(m_project.Handle);
            Core.GitCommit(m_project.Handle, message, "Some Author", "some.author@example.com", false);
        }

        /// <summary>
        /// Changes the one text created in the constructor, found by its Guid.
        /// </summary>
        private void ChangeText(string text) => GitTestProject.Modify<TextObject>(m_project.Handle, m_text, t => t.Text = text);

        /// <summary>The lines the script prints.</summary>
        private static string[] Run(string script)
        {
            string path = Path.Combine(HostFixture.NewFolder("Script Driver"), "Some Script.py");
            // The prelude reads projects.primary, so the project must stay primary. The objects
            // dict keys each child by name, and with a duplicate name only the last object is
            // kept.
            File.WriteAllText(path, "g = projects.primary.git\nobjects = dict((o.name, o) for o in projects.primary.get_children(True))\n" + script);
            using (var output = new MemoryStream())
            {
                HostScriptEngine.Instance.ExecuteFile(path, output);
                // Drops carriage returns and trailing newlines before splitting, so there is one
                // entry per printed line and no empty entry at the end.
                return Encoding.UTF8.GetString(output.ToArray()).Replace("\r", "").TrimEnd('\n').Split('\n');
            }
        }

        [Fact]
        public void StatusGivesEachChangedFileWithItsStateAndTheEntriesOfAnObject()
        {
            // Staging one change and then making another leaves the text modified in both the
            // index and the working tree, while the new text exists only in the working tree.
            ChangeText("Staged Text");
            Core.GitAddAll(m_project.Handle);
            ChangeText("Changed Text");
            Guid newText = m_objectManager.AddObject(m_project.Handle, Guid.Empty, Guid.Empty, new TextObject { Text = "New" }, "New Text", -1);

            string[] lines = Run(@"
import clr
clr.AddReference('PELTELOR.ElreVia.ScriptDriverGit')
import PELTELOR.ElreVia.ScriptDriverGit
clr.ImportExtensions(PELTELOR.ElreVia.ScriptDriverGit)
print(g.has_working_tree(), g.has_index_changes(), g.has_working_tree_changes(), g.path())
entries = g.status()[objects['Some Text']]
print(entries.index_status().git_object_status, entries.workingtree_status().git_object_status, g.status()[objects['Some Folder']])
print(str(g.status()) == ''.join(str(e) for e in g.status()))
for e in g.status():
    print(e)
");

            // Python's print joins the three boolean checks and the repository path with single
            // spaces.
            Assert.Equal($"True True True {m_repository}", lines[0]);
            Assert.Equal("ModifiedInIndex ModifiedInWorkdir None", lines[1]);
            Assert.Equal("True", lines[2]);
            // Three lines come before the loop's output, so three remaining lines means one entry
            // per change: the text twice and the new text once.
            Assert.Equal(3, lines.Length - 3);
            Assert.Contains(lines, l => l.EndsWith($"/{m_text:N}.object (ModifiedInIndex)"));
            Assert.Contains(lines, l => l.EndsWith($"/{m_text:N}.object (ModifiedInWorkdir)"));
            Assert.Contains(lines, l => l.EndsWith($"/{newText:N}.object (NewInWorkdir)"));
        }

        [Fact]
        public void LogGivesTheCommitsNewestFirstOfTheRepositoryOrOfAnObject()
        {
            ChangeText("Second Text");
            // Gives two commits in total, the second changing only the text.
            Commit("Second commit");

            string[] lines = Run(@"
log = g.log()
print(git.count(log), [c.message_short_string for c in log], [c.message_short_string for c in g.log(objects['Some Folder'])])
print([str(change) for change in log[0].tree_entry_changes])
print(str(log) == ''.join(str(c) for c in log))
print(log[0])
");

            // The log of the folder holds only the first commit, since the second commit changed
            // only the text.
            Assert.Equal("2 ['Second commit', 'First commit'] ['First commit']", lines[0]);
            Assert.Matches($@"^\['project/.*/{m_text:N}\.object NonExecutableFile Modified'\]$", lines[1]);
            Assert.Equal("True", lines[2]);
            // Printing a commit gives "commit" and the SHA of the head tip, then the author, the
            // date, an empty line and the indented message, checked line by line.
            Assert.Equal($"commit {Core.GitHeadTip(m_project.Handle).ShaString}", lines[3]);
            Assert.Equal("Author: Some Author <some.author@example.com>", lines[4]);
            Assert.StartsWith("Date:   ", lines[5]);
            Assert.Equal(new[] { "", "   Second commit" }, lines.Skip(6));
        }

        [Fact]
        public void BranchGivesTheBranchesByNameAndTheHead()
        {
            string head = Core.GitHead(m_project.Handle).FriendlyName;
            // Copies the current branch under the name feature, and the head stays on the original
            // branch.
            Core.GitBranchCopy(m_project.Handle, head, "feature");

            string[] lines = Run(@"
branches = g.branch()
print([b.friendly_name for b in branches], branches.current_repository_head, str(branches))
feature = branches['feature']
print(feature.canonical_name, feature.is_current_repository_head, feature.is_remote, feature.tracked_branch)
");

            // str(branches) joins the friendly names with no separator, in the order in which the
            // list shows them.
            Assert.Equal($"['feature', '{head}'] {head} feature{head}", lines[0]);
            Assert.Equal("refs/heads/feature False False None", lines[1]);
        }

        [Fact]
        public void ChangesThroughTheInterlockAreRefusedWithoutLicence()
        {
            Core.GitBranchCopy(m_project.Handle, Core.GitHead(m_project.Handle).FriendlyName, "feature");
            // The pending change gives add_all and reset_hard something to work on.
            ChangeText("Changed Text");

            string[] lines = Run(@"
for call in (g.init, lambda: g.commit('Refused', 'Some Author', 'some.author@example.com', True), lambda: g.checkout('feature'), lambda: g.merge('feature')):
    try:
        print(call())
    except Exception as e:
        print(e)
g.add_all()
g.reset_hard()
print(g.has_index_changes(), g.has_working_tree_changes(), git.count(g.log()), g.branch().current_repository_head.friendly_name != 'feature')
");

            // Each of the four changing calls prints its exception message, which must start with
            // "Permission denied".
            Assert.All(lines.Take(4), l => Assert.StartsWith("Permission denied", l));
            // Afterwards the index has no changes, the working tree still does, the log has one
            // commit and the head is not feature, so none of the four refused calls took effect.
            Assert.Equal("False True 1 True", lines[4]);
        }
    }
}
