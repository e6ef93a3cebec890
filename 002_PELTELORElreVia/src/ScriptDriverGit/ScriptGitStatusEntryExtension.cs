/*
 * Picks one entry from a list of status entries, for example the list returned by the collection's
 * object lookup. The choice depends on whether the entry's status reports an index state.
 */
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ElreVia.GitShared;

namespace PELTELOR.ElreVia.ScriptDriverGit
{
    public static class ScriptGitStatusEntryExtension
    {
        /// <summary>Return git status entry of staged objects.</summary>
        public static ScriptGitStatusEntry index_status(this IEnumerable<ScriptGitStatusEntry> statusList)
        {
            // Returns the first entry in list order whose status has an index state, or null if
            // there is none.
            return statusList.FirstOrDefault(statusEntry => statusEntry.git_object_status.HasIndexState());
        }

        /// <summary>Return git status entry of unstaged objects.</summary>
        public static ScriptGitStatusEntry workingtree_status(this IEnumerable<ScriptGitStatusEntry> statusList)
        {
            // Returns the first entry without an index state, or null. If several match, the later
            // ones are ignored.
            return statusList.FirstOrDefault(statusEntry => !statusEntry.git_object_status.HasIndexState());
        }

    }
}
