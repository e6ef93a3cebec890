namespace PELTELOR.ElreVia.ScriptDriverGit
{
    using System;
    using PELTELOR.ElreVia.Core.Objects;
    using PELTELOR.ElreVia.Git;
    using PELTELOR.ElreVia.ScriptEngine;
    using PELTELOR.ElreVia.ScriptEngine.BasicFunctionality;

    /// <summary>
    /// Represents an abstract script GIT element. This class represents the python API in cli mode.
    /// </summary>
    public abstract class AbstractScriptGitElement
    {
        #region Constructors and Destructors

        /// <summary>
        /// Private constructors force subclasses to supply a project or a handle.
        /// </summary>
        private AbstractScriptGitElement()
        {
        }

        /// <summary>
        /// Unreachable copy constructor; it would leave the project null.
        /// </summary>
        private AbstractScriptGitElement(AbstractScriptGitElement abstractScriptGitElement)
        {
        }

        /// <summary>
        /// The project is stored without a null check.
        /// </summary>
        protected AbstractScriptGitElement(IExtendedObject<IScriptProject> scriptProject)
        {
            this.m_scriptProject = scriptProject;
        }

        /// <summary>
        /// The project is resolved before the body runs, so an invalid handle throws before
        /// construction finishes.
        /// </summary>
        protected AbstractScriptGitElement(int nProjectHandle) : this(CreateScriptProject(nProjectHandle))
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the ELREVIA script project.
        /// </summary>
        protected IExtendedObject<IScriptProject> ScriptProject => this.m_scriptProject;

        #endregion

        #region Methods

        /// <summary>
        /// Gets a script object from a given script project and a object guid.
        /// </summary>
        /// <param name="scriptProject">The project object in which the object should be retrieved.</param>
        /// <param name="objectGuid">The guid of the object.</param>
        /// <returns>The script object or <c>null</c> if the object doesn't exist.</returns>
        protected static IExtendedObject<IScriptObject> GetScriptObject(IExtendedObject<IScriptProject> scriptProject, Guid objectGuid)
        {
            // Stays null when the project structure or the object is missing.
            IExtendedObject<IScriptObject> result = null;
            // Throws if the project wrapper or its base object is null.
            int nProjectHandle = scriptProject.BaseObject.handle;
            IProjectStructure ps = APEnvironment.ObjectMgr.GetProjectStructure(nProjectHandle);
            // The structure is checked for the object first, so script objects are made only for
            // guids present in the project.
            if ((ps != null) && (ps.FindNode(objectGuid, true) != null))
            {
                // The script object is created through the script driver, not the object manager.
                result = APEnvironment.ScriptDriverProjects.CreateScriptObject(scriptProject, objectGuid);
            }
            return result;
        }

        /// <summary>
        /// Creates a script project.
        /// </summary>
        /// <param name="nProjectHandle">The project handle.</param>
        /// <returns>The script project object.</returns>
        protected static IExtendedObject<IScriptProject> CreateScriptProject(int nProjectHandle)
        {
            // Each call makes a new project wrapper; wrappers built from handles do not share
            // state.
            IExtendedObject<IScriptProject> scriptProject =
                APEnvironment.ScriptDriverProjects.CreateScriptProject(nProjectHandle);

            // Null means the handle does not name a project; it becomes an ArgumentException.
            if (scriptProject == null)
            {
                throw new ArgumentException(
                    string.Format("nProjectHandle: '{0}' is not a valid project handle.", nProjectHandle));
            }

            // Never null here.
            return scriptProject;
        }

        #endregion

        #region Fields

        /// <summary>
        /// The ELREVIA script project
        /// </summary>
        private readonly IExtendedObject<IScriptProject> m_scriptProject;

        #endregion
    }
}
