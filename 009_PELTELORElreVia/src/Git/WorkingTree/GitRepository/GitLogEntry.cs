using PELTELOR.ElreVia.Git.GitIntegration;
using LibGit2Sharp;
using System.IO;

namespace PELTELOR.ElreVia.Git.WorkingTree.GitRepository
{
    /// <summary>
    /// Represents a <see cref="GitLogEntry"/> of the repository.
    /// </summary>
    public class GitLogEntry
    {
        /// <summary>
        /// The project path of the log-entry
        /// </summary>
        public string Path
        {
            // Set only inside the assembly; outside callers see a read-only entry.
            get;
            internal set;
        }

        /// <summary>
        /// The commit of the log-entry.
        /// </summary>
        public Commit Commit
        {
            get;
            internal set;
        }
    }
}
