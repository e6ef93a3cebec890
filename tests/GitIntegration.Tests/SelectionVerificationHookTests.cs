/*
 * Checks the selection verification hooks, which decide which further project objects have to go
 * along with an object selected in the unstaged list. HookProject is built once for the whole test
 * class: a project bound to a repository whose single commit holds a visualization, a global text
 * list and a global image pool. Everything else is added or changed after that commit, so all of
 * it shows up as unstaged. Each test creates a service with one hook, or with every hook the
 * component model provides, builds a request from the live Git status for one named object, and
 * compares the sorted names the result adds. A further theory checks that each hook refuses an
 * operation or an action it does not accept.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.WorkingTree;
using PELTELOR.ElreVia.GitIntegration.SelectionVerificationHooks;
using PELTELOR.ElreVia.Host;
using Xunit;

namespace GitIntegration.Tests
{
    /// <summary>
    /// A project bound to a repository (through the core's working trees, below the licence check):
    /// a visualization with its global text list and image pool committed and then modified, and,
    /// added after the commit, a second visualization, files with an external link and an image
    /// pool, a file of the global image pool, and a device with a fixed and a free connector, a
    /// slot and its logic.
    /// </summary>
    public sealed class HookProject : IDisposable
    {
        public HookProject()
        {
            Project = HostRuntime.Engine.HostProjects.OpenProject(Path.Combine(HostFixture.NewFolder("Selection Hooks"), "Hook Project.project"), primary: false);
            Guid screen = Add(Guid.Empty, new Visualization(), "Start Screen");
            Guid texts = Add(Guid.Empty, new GlobalTextList(), "Global Texts");
            Guid images = Add(Guid.Empty, new GlobalImagePool(), "Global Images");
            // The repository is created and committed before the changes below, so the
            // modifications and every later addition appear as unstaged changes.
            WorkingTreeService.Singleton.GitInit(Project.Handle, Path.Combine(HostFixture.NewFolder("Selection Hooks"), "Hook Repository"));
            WorkingTreeService.Singleton.GitCommitComplete(Project.Handle, "Visualization", "Some Author", "author@example.com", false);

            // Each change ties an object to another one: the screen gains an element, the text
            // list a text, and the global pool the file id of Splash.png, which is added further
            // down.
            Modify<Visualization>(screen, v => v.Elements.Add("Start Button"));
            Modify<GlobalTextList>(texts, t => t.Texts.Add("Start"));
            Modify<GlobalImagePool>(images, p => p.FileIds.Add("Splash.png"));
            Add(Guid.Empty, new Visualization(), "New Screen");
            Add(Guid.Empty, new EmbeddedFile(), "Manual.pdf");
            // The link refers to MANUAL.pdf while the embedded file is named Manual.pdf, and the
            // tests expect the hook to pair the two in both directions.
            Add(Guid.Empty, new ExternalFile { FileId = "MANUAL.pdf" }, "Manual Link");
            Add(Guid.Empty, new EmbeddedFile(), "Logo.png");
            Add(Guid.Empty, new EmbeddedFile(), "Arrow.png");
            // The pool lists the two image files by name, so selecting one of them involves the
            // pool and the other file.
            Add(Guid.Empty, new ImagePool { FileIds = { "Logo.png", "Arrow.png" } }, "Icons");
            Add(Guid.Empty, new EmbeddedFile(), "Splash.png");
            // The device gets four children under its Guid: a fixed connector, a free connector, a
            // slot and a logic object.
            Guid drive = Add(Guid.Empty, new Device(), "Drive");
            Add(drive, new ExplicitConnector(), "Fixed Port");
            Add(drive, new Connector(), "Bus");
            Add(drive, new SlotDevice(), "Slot");
            Add(drive, new PlcLogic(), "Logic");
        }

        public HostProject Project { get; }

        /// <summary>
        /// Adds the object under the given parent, with Guid.Empty for the second Guid, and returns
        /// the new object's Guid.
        /// </summary>
        private Guid Add(Guid parent, IObject obj, string name) => GitTestProject.ObjectManager.AddObject(Project.Handle, parent, Guid.Empty, obj, name, -1);

        private void Modify<T>(Guid objectGuid, Action<T> change) => GitTestProject.Modify(Project.Handle, objectGuid, change);

        /// <summary>
        /// Removes the project's working tree from the service before the project is closed.
        /// </summary>
        public void Dispose()
        {
            WorkingTreeService.Singleton.Remove(Project.Handle);
            Project.Close();
        }
    }

    [Collection("Host")]
    public class SelectionVerificationHookTests : IClassFixture<HookProject>
    {
        /// <summary>
        /// TypeGuids that pick a single hook out of all the hooks the component model provides.
        /// </summary>
        private const string ExternalFileHook = "{133F821C-64B8-4156-BABB-42639B982094}";
        private const string VisualizationHook = "{13B47DE5-B4BB-420A-9FB8-57016682E38D}";
        private const string ImagePoolHook = "{12A68745-68C3-4673-8445-B76184E7B2D8}";
        private const string GuardFixedConnectorsHook = "{184C73E1-123C-4B8F-B285-ED6E519B6005}";
        private const string DeviceHook = "{12E1AEC5-38EE-44D4-AC41-4E18DB93F578}";

        private class HookServices
        {
            [InjectSingleInstance]
            public ISingleInstanceProvider<IGitSelectionVerificationHookService> Service { get; private set; }

            [InjectMultipleInstances(Shared = true)]
            public ISharedMultipleInstancesProvider<IGitSelectionVerificationHook> Hooks { get; private set; }
        }

        private readonly HookServices m_services = new HookServices();
        private readonly int m_handle;

        public SelectionVerificationHookTests(HookProject project)
        {
            ComponentModel.Singleton.InjectDependencies(m_services, typeof(HookServices));
            m_handle = project.Project.Handle;
        }

        /// <summary>A new service from the DI; with a hook's TypeGuid only that hook is registered, else all the DI finds.</summary>
        private GitSelectionVerificationHookService NewService(string hookTypeGuid)
        {
            // Casts to the concrete service to reach the registration methods called below.
            var service = (GitSelectionVerificationHookService)m_services.Service.Create();
            if (hookTypeGuid == null)
            {
                // Lets the service register every hook it finds, and the test that takes this path
                // checks that all five are present.
                service.RegisterGitSelectionVerificationHooks();
            }
            else
            {
                // Single fails if no hook, or more than one, has this TypeGuid.
                service.RegisterSelectionVerificationHook(m_services.Hooks.Value.Single(h => h.TypeGuid == new Guid(hookTypeGuid)));
            }
            return service;
        }

        /// <summary>What the status view asks when one object is selected in the unstaged list.</summary>
        private IGitSelectionVerificationParameters Request(IGitSelectionVerificationHookService service, string objectName, GitSelectionVerificationAction action)
        {
            // Reads the status afresh for each request, and the selected entry is the first one
            // whose node has the given name.
            IList<IGitStatusEntry> status = WorkingTreeService.Singleton.GitStatus(m_handle).ToList();
            Uri uri = status.First(e => e.GitNode.Name == objectName).GitNode.Uri;
            // Only that one URI is selected, for the staging operation on virtual project nodes.
            return service.CreateGitSelectionVerificationParameters(m_handle, status, new[] { uri }, action, GitSelectionVerificationOperation.StageGitVirtualProjectNodes);
        }

        private static string Names(IGitSelectionVerificationResult result)
        {
            // A refused verification fails here and shows its cause and message before any names
            // are compared.
            Assert.True(result.IsVerified, result.ErrorCause + ": " + result.ErrorMessage);
            // Sorts the names ordinally and joins them with ", ", which gives an empty string when
            // nothing is added, as some rows expect.
            return string.Join(", ", result.AddToRequest.Select(n => n.Name).OrderBy(n => n, StringComparer.Ordinal));
        }

        /// <summary>
        /// The external link and the embedded file add each other. A pooled image adds the pool and
        /// its other image. The global text list adds the global pool and the modified screen, but
        /// the new screen adds nothing. A fixed connector adds its device and a free one nothing,
        /// while the device hook adds the bus's device and all its siblings.
        /// </summary>
        [Theory]
        [InlineData(ExternalFileHook, "Manual Link", "Manual.pdf")]
        [InlineData(ExternalFileHook, "Manual.pdf", "Manual Link")]
        [InlineData(ImagePoolHook, "Logo.png", "Arrow.png, Icons")]
        [InlineData(VisualizationHook, "Global Texts", "Global Images, Start Screen")]
        [InlineData(VisualizationHook, "New Screen", "")]
        [InlineData(GuardFixedConnectorsHook, "Fixed Port", "Drive")]
        [InlineData(GuardFixedConnectorsHook, "Bus", "")]
        [InlineData(DeviceHook, "Bus", "Drive, Fixed Port, Logic, Slot")]
        public void SelectingAnObjectInTheUnstagedListAddsWhatItsHookKeepsWithIt(string hookTypeGuid, string selected, string added)
        {
            GitSelectionVerificationHookService service = NewService(hookTypeGuid);

            Assert.Equal(added, Names(service.Verify(Request(service, selected, GitSelectionVerificationAction.Commit))));
        }

        [Fact]
        public void AllHooksFoundThroughTheDiTakePartInOneRequest()
        {
            GitSelectionVerificationHookService service = NewService(null);

            foreach (string hook in new[] { ExternalFileHook, VisualizationHook, ImagePoolHook, GuardFixedConnectorsHook, DeviceHook })
            {
                Assert.True(service.ContainsRegisteredGitSelectionVerificationHook(new Guid(hook)), hook);
            }
            // With all the hooks together, selecting the fixed connector adds its device and,
            // through the device, the device's other children; the selected object itself is not
            // listed.
            Assert.Equal("Bus, Drive, Logic, Slot", Names(service.Verify(Request(service, "Fixed Port", GitSelectionVerificationAction.Commit))));
        }

        /// <summary>
        /// Each row makes one value invalid at a time: a bad operation must give InvalidOperation
        /// and a bad action InvalidAction.
        /// </summary>
        [Theory]
        [InlineData(ExternalFileHook, GitSelectionVerificationOperation.Undefined, GitSelectionVerificationAction.Commit, GitSelectionVerificationErrorCause.InvalidOperation)]
        [InlineData(ExternalFileHook, GitSelectionVerificationOperation.StageGitVirtualProjectNodes, GitSelectionVerificationAction.Undefined, GitSelectionVerificationErrorCause.InvalidAction)]
        [InlineData(VisualizationHook, GitSelectionVerificationOperation.None, GitSelectionVerificationAction.Commit, GitSelectionVerificationErrorCause.InvalidOperation)]
        [InlineData(VisualizationHook, GitSelectionVerificationOperation.StageGitVirtualProjectNodes, GitSelectionVerificationAction.None, GitSelectionVerificationErrorCause.InvalidAction)]
        [InlineData(ImagePoolHook, GitSelectionVerificationOperation.Undefined, GitSelectionVerificationAction.Commit, GitSelectionVerificationErrorCause.InvalidOperation)]
        [InlineData(ImagePoolHook, GitSelectionVerificationOperation.StageGitVirtualProjectNodes, GitSelectionVerificationAction.Undefined, GitSelectionVerificationErrorCause.InvalidAction)]
        [InlineData(GuardFixedConnectorsHook, GitSelectionVerificationOperation.Undefined, GitSelectionVerificationAction.Commit, GitSelectionVerificationErrorCause.InvalidOperation)]
        [InlineData(GuardFixedConnectorsHook, GitSelectionVerificationOperation.StageGitVirtualProjectNodes, GitSelectionVerificationAction.Undefined, GitSelectionVerificationErrorCause.InvalidAction)]
        [InlineData(DeviceHook, GitSelectionVerificationOperation.Undefined, GitSelectionVerificationAction.Commit, GitSelectionVerificationErrorCause.InvalidOperation)]
        [InlineData(DeviceHook, GitSelectionVerificationOperation.StageGitVirtualProjectNodes, GitSelectionVerificationAction.Undefined, GitSelectionVerificationErrorCause.InvalidAction)]
        public void AHookRefusesAnOperationOrActionItDoesNotAccept(string hookTypeGuid, GitSelectionVerificationOperation operation, GitSelectionVerificationAction action, GitSelectionVerificationErrorCause cause)
        {
            GitSelectionVerificationHookService service = NewService(hookTypeGuid);
            IGitSelectionVerificationHook hook = m_services.Hooks.Value.Single(h => h.TypeGuid == new Guid(hookTypeGuid));
            // Builds a valid request for the device first, then reuses its virtual project and
            // request together with the operation and action under test.
            IGitSelectionVerificationParameters request = Request(service, "Drive", action);

            // Calls the hook directly instead of through the service, so only that hook's own
            // check of operation and action runs.
            IGitSelectionVerificationResult result = hook.Verify(GitSelectionVerificationParameters.CreateGitSelectionVerificationParameters(request.GitVirtualProject, request.Request, action, operation));

            Assert.Equal(cause, result.ErrorCause);
            // The error message is the hook's class name followed by " failed.".
            Assert.Equal(hook.GetType().Name + " failed.", result.ErrorMessage);
        }
    }
}
