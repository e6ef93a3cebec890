/*
 * Wraps a list of tree-entry changes as a script sequence with index access. Both iteration and
 * indexing wrap each element through the ScriptGitTreeEntryChanges factory on demand and bind it
 * to the shared script project object. The static factory returns null for a null list.
 */
using System.Collections;
using System.Collections.Generic;

using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.ScriptEngine;
using PELTELOR.ElreVia.ScriptEngine.BasicFunctionality;
using PELTELOR.ElreVia.Git.GitIntegration;

namespace PELTELOR.ElreVia.ScriptDriverGit
{
    public class ScriptGitTreeEntryChangesCollection : AbstractScriptGitElement, IEnumerable<ScriptGitTreeEntryChanges>
    {

        /// <summary>
        /// Stores the list passed in without copying it, so later changes to that list show through
        /// this wrapper.
        /// </summary>
        private readonly IList<IGitTreeEntryChanges> m_gitTreeEntryChangesList;
        
        #region Constructor

        private ScriptGitTreeEntryChangesCollection(IExtendedObject<IScriptProject> scriptProject
            , IList<IGitTreeEntryChanges> gitTreeEntryChangesList) : base(scriptProject)
        {
            m_gitTreeEntryChangesList = gitTreeEntryChangesList;
        }
        #endregion

        #region IEnumerable Members

        /// <summary>	
        /// Returns the enumerator of this enumerable.
        /// </summary>
        public IEnumerator<ScriptGitTreeEntryChanges> GetEnumerator()
        {
            return CreateEnumerable().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        /// <summary>
        /// An index outside the list is handled by the list's own indexer. A null element gives
        /// null.
        /// </summary>
        public ScriptGitTreeEntryChanges this[int nIndex]
        {
            get
            {
                IGitTreeEntryChanges gitTreeEntryChanges = m_gitTreeEntryChangesList[nIndex];
                return ScriptGitTreeEntryChanges.CreateScriptGitTreeEntryChanges(ScriptProject, gitTreeEntryChanges);
            }
        }

        /// <summary>
        /// Lazy. Each pass creates new wrappers, and null elements are yielded as null.
        /// </summary>
        private IEnumerable<ScriptGitTreeEntryChanges> CreateEnumerable()
        {
            foreach (IGitTreeEntryChanges gitTreeEntryChanges in m_gitTreeEntryChangesList)
            {
                yield return ScriptGitTreeEntryChanges.CreateScriptGitTreeEntryChanges(ScriptProject, gitTreeEntryChanges);
            }
        }

        internal static ScriptGitTreeEntryChangesCollection CreateScriptGitTreeEntryChangesCollection(IExtendedObject<IScriptProject>  scriptProject, IList<IGitTreeEntryChanges> gitTreeEntryChangesList)
        {
            // A null list gives a null collection, not an empty one.
            return gitTreeEntryChangesList != null ? new ScriptGitTreeEntryChangesCollection(scriptProject, gitTreeEntryChangesList) : null;
        }
    }
}
