/*
 * Injects the core services through the component model and checks the state the integration
 * reaches after start-up. The injected integration must be one of the host's system instances. It
 * must open a project at a fresh path without raising any Git exception and must report that no
 * licence is present. The exception publisher is observed only inside the using block, so errors
 * raised after it are not collected.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.GitIntegration.Interlock;
using PELTELOR.ElreVia.Host;
using Xunit;

namespace GitIntegration.Tests
{
    [Collection("Host")]
    public class CoreStartTests
    {
        /// <summary>
        /// The component model fills these providers. InjectionComplete has no work to do here.
        /// </summary>
        private class CoreServices : IDependencyInjectable
        {
            [InjectSingleInstance(Shared = true)]
            public ISharedSingleInstanceProvider<IGitIntegration> GitIntegration { get; private set; }

            /// <summary>
            /// This provider is picked by the GUID string given in the attribute, not by its type.
            /// </summary>
            [InjectSpecificInstance("{7500247B-4208-473A-88B7-810303BAB434}", Shared = true)]
            public ISharedSingleInstanceProvider<IFeatureDecisions> FeatureDecisions { get; private set; }

            [InjectSingleInstance(Shared = true)]
            public ISharedSingleInstanceProvider<IInterlockDecisionsService> InterlockDecisions { get; private set; }

            [InjectMultipleInstances(Shared = true)]
            public ISharedMultipleInstancesProvider<IStringRepresentableArgumentFactory> ArgumentFactories { get; private set; }

            [InjectSingleInstance(Shared = true)]
            public ISharedSingleInstanceProvider<IGitSelectionVerificationHookService> SelectionVerification { get; private set; }

            public void InjectionComplete()
            {
            }
        }

        [Fact]
        public void StartCreatesTheCoreInstancesWhichOpenAProjectWithoutErrorAndRefuseWithoutLicence()
        {
            var services = new CoreServices();
            ComponentModel.Singleton.InjectDependencies(services, typeof(CoreServices));
            IGitIntegration gitIntegration = services.GitIntegration.Value;
            Assert.Contains(gitIntegration, HostRuntime.SystemInstances);
            var errors = new List<GitException>();
            string path = Path.Combine(HostFixture.NewFolder("Core Start"), "Some Project.project");

            using (gitIntegration.Publisher.WhenGitExceptionOccurs.Subscribe(errors.Add))
            {
                HostProject project = HostRuntime.Engine.HostProjects.OpenProject(path, primary: true);
                // Hooks are registered after the project has opened, which keeps any errors they
                // raise inside the observed block.
                services.SelectionVerification.Value.RegisterGitSelectionVerificationHooks();

                Assert.False(gitIntegration.HasGitWorkingTree(project.Handle));
                Assert.False(services.FeatureDecisions.Value.LicensePresent);
                Assert.False(services.InterlockDecisions.Value.CheckWithUpdate(InterlockAction.Init, project.Handle));
                Assert.Equal(InterlockStateValue.False, gitIntegration.InterlockState.GetState(InterlockGlobalStateKey.HasGitLicense));
                // The component model holds exactly one string-representable argument factory.
                Assert.Single(services.ArgumentFactories.Value);
                Assert.True(project.Close());
            }
            // Disposing the subscription before this check means the list holds only errors raised
            // while the project was open.
            Assert.Empty(errors);
        }
    }
}
