using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.GitShared;

namespace PELTELOR.ElreVia.Git.GitNode
{
    /// <summary>
    /// Implements the NULL Git node object pattern.
    /// </summary>
    ///
    public class NullGitNode : AbstractGitNode
    {
        /// <summary>
        /// The singleton instance of the NULL Git node object pattern.
        /// </summary>
        public static readonly IGitNode Null = new NullGitNode();

        /// <summary>
        /// The only instance is Null, so identity comparison against it is valid.
        /// </summary>
        private NullGitNode() : base(-1, Constants.INVALID_OBJECT_GUID, null)
        {
        }

        /// <inheritdoc/>
        public override bool IsNull => true;

        /// <inheritdoc/>
        public override bool IsElreviaObject => false;
    }
}
