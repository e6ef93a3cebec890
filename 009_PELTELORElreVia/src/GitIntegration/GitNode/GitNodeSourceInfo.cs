using PELTELOR.ElreVia.Git.GitIntegration;

namespace PELTELOR.ElreVia.GitIntegration.GitNode
{
    /// <summary>
    /// Information about the content retrieval source and the source of git node.
    /// </summary>
    internal class GitNodeSourceInfo : IGitNodeSourceInfo
    {
        private GitNodeSourceInfo()
        { }

        private GitNodeSourceInfo(GitNodeSource nodeSource, string commitSha)
        {
            NodeSource = nodeSource;
            CommitSha = commitSha;
        }

        /// <summary>
        /// Creates an <see cref="GitNodeSourceInfo"/> instance using the given parameter.
        /// </summary>
        /// <param name="nodeSource">Source of the content retrieval.</param>
        /// <param name="commitSha">Sha of the commit of the object.</param>
        /// <returns>An instance of <see cref="GitNodeSourceInfo"/> that is correctly initialized.</returns>
        public static IGitNodeSourceInfo CreateGitNodeSourceInfo(GitNodeSource nodeSource, string commitSha)
        {
            return new GitNodeSourceInfo(nodeSource, commitSha);
        }

        /// <summary>
        /// Creates an <see cref="GitNodeSourceInfo"/> instance using the given parameter.
        /// </summary>
        /// <param name="commitSha">Sha of the commit of the object.</param>
        /// <returns>An instance of <see cref="GitNodeSourceInfo"/> that is correctly initialized.</returns>
        public static IGitNodeSourceInfo CreateGitNodeHistoryInfo(string commitSha)
        {
            return new GitNodeSourceInfo(GitNodeSource.History, commitSha);
        }

        /// <summary>
        /// Sha of the commit an object is contained in.
        /// </summary>
        public string CommitSha { get; private set; }

        /// <summary>
        /// Object if of the head gitNode
        /// </summary>
        public string GitObjectId { get; private set; }
        /// <summary>
        /// Source of the git node. e.g., working tree, index, history commit
        /// </summary>
        public GitNodeSource NodeSource { get; private set; }
    }
}
