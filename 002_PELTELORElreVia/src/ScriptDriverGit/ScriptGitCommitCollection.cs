/*
 * Presents a git commit log to scripts as a sequence of ScriptGitCommit wrappers. The enumerator,
 * the indexer and ToString each build fresh wrappers from the log on demand, and all of them bind
 * to this collection's ScriptProject. Instances come only from the static factory, which returns
 * null for a null log.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;

using PELTELOR.ElreVia.Git.GitIntegration;

namespace PELTELOR.ElreVia.ScriptDriverGit
{
    public sealed class ScriptGitCommitCollection : AbstractScriptGitElement, IEnumerable<ScriptGitCommit>
    {
        private readonly IGitCommitLog m_gitCommitLog;

        #region Constructor

        /// <summary>
        /// The constructor is private so callers go through CreateScriptGitCommitCollection, which
        /// handles a null log.
        /// </summary>
        private ScriptGitCommitCollection(int nProjectHandle, IGitCommitLog gitCommitLog) : base(nProjectHandle)
        {
            m_gitCommitLog = gitCommitLog;
        }
        #endregion

        #region IEnumerable Members

        /// <summary>	
        /// Returns the enumerator of this enumerable.
        /// </summary>
        public IEnumerator<ScriptGitCommit> GetEnumerator()
        {
            return CreateEnumerable().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// The iterator is lazy. Each enumeration reads the log again and creates new wrapper
        /// objects, so two passes never return the same instances.
        /// </summary>
        private IEnumerable<ScriptGitCommit> CreateEnumerable()
        {
            foreach (IGitCommit gitCommit in m_gitCommitLog)
            {
                yield return ScriptGitCommit.CreateScriptGitCommit(ScriptProject, gitCommit);
            }
        }
        #endregion

        public ScriptGitCommit this[int nIndex]
        {
            get
            {
                // Range checking is left to the log's own indexer.
                IGitCommit gitCommit = m_gitCommitLog[nIndex];
                return ScriptGitCommit.CreateScriptGitCommit(ScriptProject, gitCommit);
            }
        }

        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            // Commit strings are appended with no separator between them. An empty log gives an
            // empty string.
            foreach (ScriptGitCommit scriptGitCommit in CreateEnumerable())
            {
                stringBuilder.Append(scriptGitCommit.ToString());
            }
            return stringBuilder.ToString();
        }

        internal static ScriptGitCommitCollection CreateScriptGitCommitCollection(int nProjectHandle, IGitCommitLog gitCommitLog)
        {
            // A null log gives a null collection rather than an empty one.
            return gitCommitLog != null ? new ScriptGitCommitCollection(nProjectHandle, gitCommitLog) : null;
        }
    }
}
