/*
 * Creates a new ProjectSettingsView on each Create call; TypeGuid reads the identifier from this
 * class's own TypeGuid attribute.
 */
namespace PELTELOR.ElreVia.Git.Views.ProjectSettings {
    using PELTELOR.ElreVia.Core.Components;
    using PELTELOR.ElreVia.Core.Views;
    using System;

    [Core.Components.TypeGuid("{B6387FE0-593B-4C45-B7BA-727CA2D01D85}")]
    public class ProjectSettingsViewFactory : AbstractViewFactory {

        public static Guid TypeGuid {
            // Takes index 0 of the attribute array, which holds the single attribute declared on
            // this class.
            get { return ((TypeGuidAttribute)typeof(ProjectSettingsViewFactory).GetCustomAttributes(typeof(TypeGuidAttribute), false)[0]).Guid; }
        }

        public override string Name { get { return "Project Settings View Factory"; } }

        public override IView Create() {
              return new Views.ProjectSettings.ProjectSettingsView();
        }
    }
}
