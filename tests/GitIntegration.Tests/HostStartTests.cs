/*
 * Checks that the shared host start has loaded the Git integration module, and that opening a path
 * where no project file exists creates an empty project file and makes the opened project the
 * primary one.
 */
using System.IO;
using System.Linq;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Host;
using Xunit;

namespace GitIntegration.Tests
{
    [Collection("Host")]
    public class HostStartTests
    {
        [Fact]
        public void StartLoadsThePartsAndOpensAMissingProjectEmpty()
        {
            Assert.Contains(HostRuntime.PlugIns, a => a.GetName().Name == "PELTELOR.ElreVia.Git.GitIntegration");
            string path = Path.Combine(HostFixture.NewFolder("Host Start"), "New Project.project");

            // Passing primary: true is what makes the engine's PrimaryProject the same instance
            // that is returned here.
            HostProject project = HostRuntime.Engine.HostProjects.OpenProject(path, primary: true);

            Assert.True(File.Exists(path));
            Assert.Empty(HostProjectFile.Read(path).Objects);
            Assert.Same(project, HostRuntime.Engine.Projects.PrimaryProject);
            HostRuntime.Engine.HostProjects.CloseProject(project);
        }
    }
}
