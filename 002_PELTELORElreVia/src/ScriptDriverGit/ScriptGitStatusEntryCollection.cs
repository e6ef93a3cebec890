/*
 * Exposes the repository status to scripts in two ways: as a flat sequence of status entries, and
 * as a lookup from a script object to the entries recorded for that object's guid. Both paths wrap
 * the underlying entries lazily and bind them to this collection's ScriptProject. A single object
 * can map to several entries, and scripts can then pick one with the index_status and
 * workingtree_status extensions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.ScriptEngine;
using PELTELOR.ElreVia.ScriptEngine.BasicFunctionality;

namespace PELTELOR.ElreVia.ScriptDriverGit
{
    public sealed class ScriptGitStatusEntryCollection : AbstractScriptGitElement, IEnumerable<ScriptGitStatusEntry>
    {
        /// <summary>
        /// Serves as both the entry sequence and a guid-keyed map of entry lists.
        /// </summary>
        private readonly IGitRepositoryStatus m_gitRepositoryStatus;

        #region Constructor
        private ScriptGitStatusEntryCollection(int nProjectHandle, IGitRepositoryStatus gitRepositoryStatus)
            : base(nProjectHandle)
        {
            m_gitRepositoryStatus = gitRepositoryStatus;
        }
        #endregion

        #region IEnumerable Members
        /// <summary>	
        /// Returns the enumerator of this enumerable.
        /// </summary>
        public IEnumerator<ScriptGitStatusEntry> GetEnumerator()
        {
            return CreateEnumerable().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
        #region Methods
        /// <summary>
        /// Returns null rather than an empty list when the object or its base object is null or has
        /// no status. Each call builds a new list with new wrappers, so edits a script makes to it
        /// do not affect the status.
        /// </summary>
        public List<ScriptGitStatusEntry> this[IExtendedObject<IScriptObject> extendedObject]
        {
            get
            {
                if (extendedObject == null || extendedObject.BaseObject == null) return null;
                Guid aGuid = extendedObject.BaseObject.guid;
                IList<IGitStatusEntry> gitStatusEntryList = null;
                // The lookup key is the base object's guid. An object with two entries, such as a
                // staged change and an unstaged change, yields a two-item list.
                if( m_gitRepositoryStatus.TryGetValue(aGuid, out gitStatusEntryList))
                {
                    List<ScriptGitStatusEntry> scriptGitStatusEntryList = new List<ScriptGitStatusEntry>();
                    foreach( var item in gitStatusEntryList)
                    {
                        scriptGitStatusEntryList.Add(ScriptGitStatusEntry.CreateScriptGitStatusEntry(ScriptProject, item));
                    }
                    return scriptGitStatusEntryList;
                }
                return null;
            }
        }


        /// <summary>
        /// Re-reads the status on every enumeration and creates fresh wrappers each time.
        /// </summary>
        private IEnumerable<ScriptGitStatusEntry> CreateEnumerable()
        {
            foreach (IGitStatusEntry gitStatusEntry in m_gitRepositoryStatus)
            {
                yield return ScriptGitStatusEntry.CreateScriptGitStatusEntry(ScriptProject, gitStatusEntry);
            }
        }
        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            // Entries are concatenated with no separator.
            foreach (ScriptGitStatusEntry scriptGitStatusEntry in CreateEnumerable())
            {
                stringBuilder.Append(scriptGitStatusEntry.ToString());
            }
            return stringBuilder.ToString();
        }
        #endregion

        #region Static Method
        internal static ScriptGitStatusEntryCollection CreateScriptGitStatusEntryCollection(int nProjectHandle, IGitRepositoryStatus gitRepositoryStatus)
        {
            // The collection is created unconditionally, with no null check on the status.
            return new ScriptGitStatusEntryCollection(nProjectHandle, gitRepositoryStatus);
        }
        #endregion
    }
}
