/*
 * Wraps a LibGit2Sharp Branch behind IGitBranch, passing each property straight through to the
 * wrapped branch. Instances come only from CreateGitBranch, which rejects null. Equality and
 * hashing defer to the wrapped Branch, so two wrappers around equal branches compare equal.
 */
namespace PELTELOR.ElreVia.Git.WorkingTree.GitRepository {
    using PELTELOR.ElreVia.Git.GitIntegration;
    using LibGit2Sharp;
    using System;

    public sealed class GitBranch : IGitBranch, IEquatable<IGitBranch> {
        public string CanonicalName  => m_branch.CanonicalName;
        public string FriendlyName  => m_branch.FriendlyName;
        public string RemoteName  => m_branch.RemoteName;
        public string UpstreamBranchCanonicalName => m_branch.UpstreamBranchCanonicalName;

        public bool IsCurrentRepositoryHead => m_branch.IsCurrentRepositoryHead;

        public bool IsRemote => m_branch.IsRemote;

        public bool IsTracking => m_branch.IsTracking;
        /// <summary>
        /// Builds a new wrapper on each read, or returns null when there is no tracked branch.
        /// </summary>
        public IGitBranch TrackedBranch 
            => null == m_branch || null == m_branch.TrackedBranch ? null : CreateGitBranch(m_branch.TrackedBranch);

        private GitBranch() {
            
        }
        private GitBranch(GitBranch gitBranch)
            : this() {
            
        }
        /// <summary>
        /// The only constructor that sets m_branch; CreateGitBranch calls it.
        /// </summary>
        private GitBranch(Branch branch)
            : this() {
            m_branch = branch;
        }

        public override string ToString() {
            return m_branch.ToString();
        }
        public override Boolean Equals(Object obj) {
            if (null == obj) {
                return false;
            }
            // obj is typed Object here, so this is a reference check, not the overloaded operator.
            if (this == obj) {
                return true;
            }
            if (GetType() != obj.GetType()) {
                return false;
            }
            return Equals(obj as GitBranch);
        }
        public override int GetHashCode() {
            // Adds the constant 391 to the wrapped branch's hash, which keeps it consistent with
            // Equals.
            return unchecked(17 * 23) + m_branch.GetHashCode();
        }
        public Boolean Equals(IGitBranch other) {
            if (null == other) {
                return false;
            }
            if (this == other) {
                return true;
            }
            // A non-GitBranch argument casts to null and is passed to the wrapped branch's Equals.
            return m_branch.Equals((other as GitBranch)?.m_branch);
        }
        public static Boolean operator ==(GitBranch left, GitBranch right) {
            // Object.Equals handles null operands before calling the instance Equals.
            return Equals(left, right);
        }
        public static Boolean operator !=(GitBranch left, GitBranch right) {
            return !Equals(left, right);
        }
        public static GitBranch CreateGitBranch(Branch branch) {
            if (null == branch) {
                throw new ArgumentNullException("branch");
            }
            return new GitBranch(branch);
        }

        private readonly Branch m_branch;
    }
}
