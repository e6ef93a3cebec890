/*
 * Backs the object that scripts reach as "git". It keeps the executor it was created with and
 * offers a count helper that works on any enumerable handed in from a script.
 */
using System;

using PELTELOR.ElreVia.ScriptEngine;
using System.Collections;
using System.Collections.Generic;
using PELTELOR.ElreVia.ScriptEngine.BasicFunctionality;

namespace PELTELOR.ElreVia.ScriptDriverGit
{
    public class ScriptDriverGitImpl
    {
        private readonly IScriptExecutor m_executor;

        public ScriptDriverGitImpl(IScriptExecutor executor)
        {
            m_executor = executor;
        }


        /// <summary>
        /// Uses ICollection.Count when it is available. Otherwise it walks the sequence once, so a
        /// three-item iterator returns 3 after three MoveNext calls.
        /// </summary>
        public int count(IEnumerable source)
        {
            if (source == null) throw new ArgumentNullException("source");
            ICollection coll = source as ICollection;
            if (coll != null) return coll.Count;
            IEnumerator e = source.GetEnumerator();
            try
            {
                int cnt = 0;
                while (e.MoveNext()) cnt++;
                return cnt;
            }
            finally
            {
                // A non-generic enumerator may still be disposable, for example one from an
                // iterator block. Disposing it runs that iterator's finally blocks even though the
                // loop reads it to the end.
                IDisposable disposable = e as IDisposable;
                if (disposable != null) disposable.Dispose();
            }
        }

    }
}
