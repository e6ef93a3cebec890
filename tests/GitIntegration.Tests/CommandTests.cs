/*
 * Runs the host's registered batch commands directly through the command manager and checks what
 * each one does with its arguments. Every run gets an argument dictionary holding the primary
 * project handle plus any "key=value" pairs, and the test reads back the host messages that run
 * added. Deinit and a batch clone started through Program.Main are expected to be refused by the
 * licence, while log, history and fetch are expected to write their results as messages. Tests
 * that change host-wide state (the primary project, the prompt and choice handlers, Console.Error)
 * put it back in finally blocks, because the "Host" collection shares that state with other test
 * classes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LibGit2Sharp;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Git.Commands;
using PELTELOR.ElreVia.Git.Commands.Remotes;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.GitIntegrationWin.Commands;
using PELTELOR.ElreVia.GitIntegrationWin.Commands.Remotes;
using PELTELOR.ElreVia.GitIntegrationWin.Commands.Status;
using PELTELOR.ElreVia.GitIntegrationWin.Credentials;
using PELTELOR.ElreVia.GitIntegrationWin.Credentials.WincredAPI;
using PELTELOR.ElreVia.Host;
using Xunit;

namespace GitIntegration.Tests
{
    /// <summary>The UI's commands as the host runs them in batch mode, each on its own rule (the licence refuses the Git jobs behind them).</summary>
    [Collection("Host")]
    public class CommandTests
    {
        /// <summary>
        /// Read from the running engine on every access, so no command instance is cached between
        /// tests.
        /// </summary>
        private static ICommandManager Commands => HostRuntime.Engine.CommandManager;

        /// <summary>
        /// One storage shared by all tests. Callers compare message counts before and after a step
        /// instead of expecting the storage to start out empty.
        /// </summary>
        private static HostMessageStorage Messages => HostMessageStorage.Instance;

        /// <summary>
        /// Each pair is split on '='. Only the pieces before and after the first '=' are used, so a
        /// value must not contain '=', and a pair with no '=' fails with an index error.
        /// </summary>
        private static void Run(Guid command, GitTestProject p, params string[] pairs)
        {
            // The project handle goes in first, so a pair with the same key replaces it.
            var arguments = new Dictionary<string, string> { { BatchArguments.PrimaryProjectHandleKey, p.Handle.ToString() } };
            foreach (string[] pair in pairs.Select(pair => pair.Split('=')))
            {
                // Indexer assignment means that when a key appears twice, the later pair wins
                // instead of throwing.
                arguments[pair[0]] = pair[1];
            }
            ((IBatchCommand)Commands.GetCommand(command)).ExecuteBatch(arguments);
        }

        /// <summary>
        /// Returns the texts of the entries added after the count taken before the action runs. If
        /// the action throws, the exception propagates and no list is returned.
        /// </summary>
        private static List<string> MessagesDuring(Action action)
        {
            int count = Messages.Messages.Count;
            action();
            return Messages.Messages.Skip(count).Select(entry => entry.Value.Text).ToList();
        }

        [Fact]
        public void EachBatchCommandIsFoundByItsOwnTokens()
        {
            // Every registered command that also implements IBatchCommand, which the test expects
            // to number exactly 28.
            List<IBatchCommand> commands = Commands.Commands.OfType<IBatchCommand>().ToList();

            Assert.Equal(28, commands.Count);
            // Looking a command up by its own tokens must return that same instance, so no two
            // batch commands share the same token sequence.
            Assert.All(commands, command => Assert.Same(command, Commands.FindBatchCommand(command.BatchCommand)));
            Assert.IsType<ResolveTheirsCommand>(Commands.FindBatchCommand(new[] { "git", "resolve", "theirs" }));
        }

        [Fact]
        public void DeinitKeepsTheFilesWhenTheAnswerIsNo()
        {
            GitTestProject p = GitTestProject.Create("Deinit Answer");
            IProject previous = HostRuntime.Engine.Projects.PrimaryProject;
            HostRuntime.Engine.HostProjects.SetPrimaryProject(p.Project);
            var command = (GitDeinitCommand)Commands.GetCommand(GitDeinitCommand.TypeGuid);
            var answers = new Dictionary<PromptResult, string>();
            try
            {
                // Yes should ask for the files to be cleaned up, No should keep them, and Cancel
                // should produce no argument dictionary at all.
                foreach (PromptResult answer in new[] { PromptResult.Yes, PromptResult.No, PromptResult.Cancel })
                {
                    // The foreach variable is a fresh variable on each pass, so each handler
                    // returns the answer from its own pass.
                    HostRuntime.Engine.HostMessageService.PromptHandler = (message, choice, defaultResult, key) => answer;
                    ArgumentsDictionary arguments = command.CreateBatchArgumentDictionary(false);
                    // On Cancel the dictionary is null, and the ?. operator stores null for that
                    // answer instead of throwing.
                    answers[answer] = arguments?[GitDeinitCommand.CLEAN_UP_FILESYSTEM_KEY];
                }
            }
            finally
            {
                HostRuntime.Engine.HostMessageService.PromptHandler = null;
                // Putting the previous primary project back keeps later tests independent of this
                // one.
                HostRuntime.Engine.HostProjects.SetPrimaryProject(previous);
            }

            Assert.Equal("True", answers[PromptResult.Yes]);
            Assert.Equal("False", answers[PromptResult.No]);
            Assert.Null(answers[PromptResult.Cancel]);
            int count = Messages.Messages.Count;
            // The licence refuses the deinit job with a GitException. The count check that follows
            // shows the refusal adds no host message.
            Assert.Throws<GitException>(() => Run(GitDeinitCommand.TypeGuid, p));
            Assert.Equal(count, Messages.Messages.Count);
            p.Close();
        }

        [Fact]
        public void LogAndHistoryWithoutAWindowWriteTheCommitsOfTheObjectOrProject()
        {
            GitTestProject p = GitTestProject.Create("Log Batch");
            p.Commit("Both texts");
            p.SetText(p.Second, "changed");
            p.Commit("Second text changed");

            // Only the first commit touched First, so the object log holds a single entry ending
            // with that commit's message. The project log holds both commits.
            List<string> objectLog = MessagesDuring(() => Run(GitLogCommand.TypeGuid, p, GitLogCommand.OBJECT_GUID_KEY + "=" + p.First));
            List<string> projectLog = MessagesDuring(() => Run(GitLogCommand.TypeGuid, p));
            List<string> history = MessagesDuring(() => Run(GitHistoryCommand.TypeGuid, p));

            Assert.EndsWith("Both texts", Assert.Single(objectLog));
            Assert.Equal(2, projectLog.Count);
            Assert.Equal(2, history.Count);
            // At least one history line starts with the SHA of master's current tip, which is the
            // second commit.
            Assert.Contains(history, text => text.StartsWith(p.TipOf("master")));
            p.Close();
            GitTestProject plain = GitTestProject.Create("Log Batch", init: false);
            // A project that was never bound to a repository makes log write one failure message
            // instead of throwing.
            Assert.StartsWith("Git Log Failed!", Assert.Single(MessagesDuring(() => Run(GitLogCommand.TypeGuid, plain))));
            plain.Close();
        }

        [Fact]
        public void CommandsRefuseMissingOrInvalidInputBeforeTheJob()
        {
            GitTestProject p = GitTestProject.Create("Refused Input");
            p.Commit("First");
            // The remote "origin" points at the project's own repository, given as a file URI.
            GitTestProject.Trees.GitRemoteAdd(p.Handle, "origin", new Uri(p.Repository).AbsoluteUri);

            // Each command below is refused for a missing or invalid argument: an unknown branch,
            // an added remote with no URL, a removal with no name, a rename with no new name, a
            // URL of "no url", and a move with no target.
            Assert.Throws<InvalidOperationException>(() => Run(GitMergeBranchCommand.TypeGuid, p, AbstractGitBranchCommand.BRANCH_NAME_KEY + "=no-such-branch"));
            Assert.Throws<InvalidOperationException>(() => Run(GitRemoteAddCommand.TypeGuid, p, AbstractGitCommand.REMOTE_NAME_KEY + "=second"));
            Assert.Throws<InvalidOperationException>(() => Run(GitRemoteRemoveCommand.TypeGuid, p));
            Assert.Throws<InvalidOperationException>(() => Run(GitRemoteRenameCommand.TypeGuid, p, AbstractGitCommand.REMOTE_NAME_KEY + "=origin"));
            Assert.Throws<ArgumentException>(() => Run(GitRemoteSetUrlCommand.TypeGuid, p, AbstractGitCommand.REMOTE_NAME_KEY + "=origin", AbstractGitRemoteCommand.REMOTE_URL_KEY + "=no url"));
            Assert.Throws<ArgumentException>(() => Run(GitCloneCommand.TypeGuid, p, GitCloneCommand.PROJECT_LOCATION_KEY + "=" + HostFixture.NewFolder("Clone Target"),
                GitCloneCommand.PROJECT_NAME_KEY + "=Clone.project", AbstractGitRemoteCommand.REMOTE_URL_KEY + "=no url"));
            Assert.Throws<ArgumentException>(() => Run(GitMoveRepositoryCommand.TypeGuid, p));

            // Every refusal came before any job ran, so the remote list and the checked-out branch
            // are unchanged.
            Assert.Equal(new[] { "origin" }, GitTestProject.Git.GitRemotes(p.Handle).Select(remote => remote.Name));
            Assert.Equal("master", GitTestProject.Git.GitHead(p.Handle).FriendlyName);
            p.Close();
        }

        [Fact]
        public void BatchCloneWithoutAProjectIsRefusedByTheLicenceRuleOnly()
        {
            string folder = HostFixture.NewFolder("Clone Batch");
            Repository.Init(Path.Combine(folder, "Remote"), true);
            IProject previous = HostRuntime.Engine.Projects.PrimaryProject;
            // With no primary project, the clone arguments alone have to describe the project
            // location, the name, the remote and the repository path.
            HostRuntime.Engine.HostProjects.SetPrimaryProject(null);
            TextWriter error = Console.Error;
            var written = new StringWriter();
            // Captures standard error so the refusal text that Main writes there can be checked.
            // The original writer is put back in the finally block.
            Console.SetError(written);
            int exitCode;
            try
            {
                exitCode = Program.Main(new[] { "Git", "Clone", GitCloneCommand.PROJECT_LOCATION_KEY + "=" + folder, GitCloneCommand.PROJECT_NAME_KEY + "=Clone.project",
                    AbstractGitRemoteCommand.REMOTE_URL_KEY + "=" + new Uri(Path.Combine(folder, "Remote")).AbsoluteUri,
                    AbstractGitCommand.GIT_PROJECT_STORAGE_PATH_KEY + "=" + Path.Combine(folder, "Clone Repository") });
            }
            finally
            {
                Console.SetError(error);
                HostRuntime.Engine.HostProjects.SetPrimaryProject(previous);
            }

            Assert.Equal(1, exitCode);
            // Exit code 1 together with this exact text shows that the licence rule refused the
            // run, not an argument check.
            Assert.Contains("GitException: Permission denied: Rule '3'", written.ToString());
        }

        [Fact]
        public void FetchTakesTheNamedRemote()
        {
            GitTestProject p = GitTestProject.Create("Fetch Batch");
            p.Commit("First");
            string remote = p.Repository + " Remote";
            // A sibling clone of the project's repository serves as the remote.
            Repository.Clone(p.Repository, remote);
            string remoteTip;
            using (var repository = new Repository(remote))
            {
                var author = new Signature("Some Author", "some.author@example.com", DateTimeOffset.Now);
                // AllowEmptyCommit lets the remote get a new tip without changing any file, so
                // fetch has something new to bring.
                remoteTip = repository.Commit("Remote commit", author, author, new CommitOptions { AllowEmptyCommit = true }).Sha;
            }
            GitTestProject.Trees.GitRemoteAdd(p.Handle, "upstream", new Uri(remote).AbsoluteUri);

            List<string> messages = MessagesDuring(() => Run(GitFetchCommand.TypeGuid, p, AbstractGitCommand.REMOTE_NAME_KEY + "=upstream"));

            // Fetch reports the remote it used in a single message.
            Assert.Equal(new[] { "Git Fetch upstream" }, messages);
            // Fetch only updates the remote-tracking branch, whose tip now equals the remote's new
            // commit.
            Assert.Equal(remoteTip, p.TipOf("upstream/master"));
            p.Close();
        }

        [Fact]
        public void TheCredentialStoreKeepsALoginAndASecondRequestWithinTwoSecondsAsksAboutIt()
        {
            // Points the credential store at a file in a fresh folder so stored logins do not leak
            // into other runs.
            CredentialStore.FilePath = Path.Combine(HostFixture.NewFolder("Credential Store"), "Credentials.json");
            CredentialService service = HostRuntime.SystemInstances.OfType<CredentialService>().Single();
            const string uri = "https://example.com/Some Repository.git";

            service.CredRepo.AddOrUpdateCredential(new Credential(CredType.Generic, uri, "Some User", "Some Password", "Some Comment"));
            Credential read = service.CredRepo.ReadCredential(uri);
            int asked = 0;
            // Counts how often the user is asked and always answers with choice 1.
            HostRuntime.Engine.HostMessageService.MultipleChoiceHandler = (message, choices, defaultChoice, key) => { asked++; return 1; };
            try
            {
                // The first request returns the stored login without asking anything.
                Assert.Equal("Some Password", GitTestProject.Git.GetCredentials(uri, null).Password);
                Assert.Equal(0, asked);
                // A second request for the same URI asks once and, with choice 1, still returns
                // the stored password.
                Assert.Equal("Some Password", GitTestProject.Git.GetCredentials(uri, null).Password);
                Assert.Equal(1, asked);
            }
            finally
            {
                HostRuntime.Engine.HostMessageService.MultipleChoiceHandler = null;
            }
            service.CredRepo.DeleteCredential(uri);

            Assert.Equal(new[] { uri, "Some User", "Some Password", "Some Comment" }, new[] { read.Uri, read.Username, read.Password, read.Comment });
            Assert.Null(service.CredRepo.ReadCredential(uri));
            // The store file stays on disk even after its only credential has been deleted.
            Assert.True(File.Exists(CredentialStore.FilePath));
        }
    }
}
