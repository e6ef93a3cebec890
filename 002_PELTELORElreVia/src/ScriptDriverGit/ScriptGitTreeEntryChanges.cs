/*
 * Describes one changed path in a git tree comparison for scripts. It exposes the path, the mode
 * text, the status text and the status as a GitChangeKind. Instances come from the factory, which
 * returns null for null input and is also used by ScriptGitTreeEntryChangesCollection for each
 * list element.
 */
using System;

using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.ScriptEngine;
using PELTELOR.ElreVia.ScriptEngine.BasicFunctionality;
using PELTELOR.ElreVia.Git.GitIntegration;

namespace PELTELOR.ElreVia.ScriptDriverGit
{
    public class ScriptGitTreeEntryChanges : AbstractScriptGitElement
    {
        private readonly IGitTreeEntryChanges m_gitTreeEntryChanges;


        #region Constructor

        private ScriptGitTreeEntryChanges(IExtendedObject<IScriptProject> scriptProject, IGitTreeEntryChanges gitTreeEntryChanges)
            : base(scriptProject)
        {
            m_gitTreeEntryChanges = gitTreeEntryChanges;
        }
        #endregion

        #region Properties

        public String path
        {
            get
            {
                return m_gitTreeEntryChanges.Path;
            }
        }

        public String mode_string
        {
            get
            {
                return m_gitTreeEntryChanges.ModeString;
            }
        }

        /// <summary>
        /// Status is available both as raw text here and as a typed GitChangeKind in status, which
        /// scripts can compare against the registered GitChangeKind names.
        /// </summary>
        public String status_string
        {
            get
            {
                return m_gitTreeEntryChanges.StatusString;
            }
        }

        public GitChangeKind status
        {
            get
            {
                return m_gitTreeEntryChanges.Status;
            }
        }
        #endregion

        public override string ToString()
        {
            // Uses the typed status, not status_string, so the output reads as path, mode text and
            // GitChangeKind name separated by spaces.
            return string.Format("{0} {1} {2}", path, mode_string, status);
        }

        internal static ScriptGitTreeEntryChanges CreateScriptGitTreeEntryChanges(IExtendedObject<IScriptProject> scriptProject, IGitTreeEntryChanges gitTreeEntryChanges)
        {
            // A null change gives null, so a null list element becomes a null wrapper.
            return gitTreeEntryChanges != null ? new ScriptGitTreeEntryChanges(scriptProject, gitTreeEntryChanges) : null;
        }

    }
}
