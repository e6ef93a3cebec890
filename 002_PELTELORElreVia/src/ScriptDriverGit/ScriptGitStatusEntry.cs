/*
 * Wraps one git status entry for scripts and exposes its file path and object status. Unlike the
 * collections, it takes the script project object directly, so entries built by
 * ScriptGitStatusEntryCollection share that collection's ScriptProject.
 */
using System;

using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.ScriptEngine;
using PELTELOR.ElreVia.ScriptEngine.BasicFunctionality;

namespace PELTELOR.ElreVia.ScriptDriverGit
{
    public sealed class ScriptGitStatusEntry : AbstractScriptGitElement
    {
        private readonly IGitStatusEntry m_gitStatusEntry;

        #region Constructor
        /// <summary>
        /// Receives the already-resolved project object instead of a handle, so no second lookup is
        /// needed for each entry.
        /// </summary>
        private ScriptGitStatusEntry(IExtendedObject<IScriptProject> scriptProject, IGitStatusEntry gitStatusEntry)
            :base(scriptProject)
        {
            m_gitStatusEntry = gitStatusEntry;
        }
        #endregion

        #region Properties
        public GitObjectStatus git_object_status
        {
            get
            {
                return m_gitStatusEntry.GitObjectStatus;
            }
        }
        public String file_path
        {
            get
            {
                return m_gitStatusEntry.ObjectFilePath;
            }
        }


        #endregion
        #region Methods
  
        /// <summary>
        /// Formats the entry as path followed by status in parentheses. For example, path
        /// "src/a.txt" gives "src/a.txt (" plus the status name and ")".
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0} ({1})", file_path, git_object_status.ToString());
        }
        #endregion

        #region Static method
        /// <summary>
        /// Always builds a wrapper; it has no null branch.
        /// </summary>
        internal static ScriptGitStatusEntry CreateScriptGitStatusEntry(IExtendedObject<IScriptProject> scriptProject, IGitStatusEntry gitStatusEntry)
        {
            return new ScriptGitStatusEntry(scriptProject,gitStatusEntry);
        }
        #endregion
    }
}
