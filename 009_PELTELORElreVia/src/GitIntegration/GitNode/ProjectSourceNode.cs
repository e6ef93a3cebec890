namespace PELTELOR.ElreVia.GitIntegration.GitNode
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using PELTELOR.ElreVia.Core.Objects;
    using PELTELOR.ElreVia.GitIntegration.Services;
    using PELTELOR.ElreVia.Git.GitIntegration;

    /// <summary>
    /// Implements the necessary functionality of the <see cref="IProjectSourceNode"/> interface
    /// for the source node implementation for GIT integration.
    /// </summary>
    public class ProjectSourceNode : VirtualPSNodeImpl, IProjectSourceNode
    {
        /// <summary>
        /// Null for the root node.
        /// </summary>
        private readonly ProjectSourceNode _parentNode;

        /// <summary>
        /// Constructs ProjectSourceNode.
        /// </summary>
        /// <param name="gitNode">The one <see cref="IGitNode"/> corresponding with this one.</param>
        /// <param name="projectSource">The <see cref="IProjectSource"/> active for the project. May be null for projects created in previous versions.</param>
        /// <param name="parent">Specifies the parent <see cref="ProjectSourceNode"/>. May be null for the root node.</param>
        public ProjectSourceNode(IGitNode gitNode, ProjectDataSource projectSource, ProjectSourceNode parent)
            : base(gitNode)
        {
            // May be null; MarkAsTaken then only sets the flag.
            this.DataSource = projectSource;
            _parentNode = parent;
        }

        /// <summary>
        /// Gets the <see cref="ProjectDataSource"/> of this source node.
        /// </summary>
        public ProjectDataSource DataSource { get; private set; }

        /// <summary>
        /// Gets the <see cref="IProjectSource"/> for the <see cref="ProjectSourceNode"/>.
        /// </summary>
        public IProjectSource ProjectSource
        {
            get { return this.DataSource; }
        }

        #region IProjectSourceNode Members
        /// <summary>
        /// Gets the parent source node of this one.
        /// </summary>
        public IProjectSourceNode Parent
        {
            get
            {
                return _parentNode;
            }
        }

        /// <summary>
        /// Gets an array containing the <see cref="System.Type"/> objects for all available embedded objects for this <see cref="ProjectSourceNode"/>.
        /// </summary>
        /// <value>An empty array is returned if the source node contains no embedded objects.</value>
        public Type[] EmbeddedObjectTypes
        {
            get { return this.GetEmbeddedObjectTypes(); }
        }

        /// <summary>
        /// Gets whether the object of this source node was accessed by calling <see cref="GetObject"/>.
        /// </summary>
        public bool Accessed { get; private set; }

        /// <summary>
        /// Gets whether this source node was marked as taken by <see cref="MarkAsTaken"/>.
        /// </summary>
        public bool WasTaken { get; private set; }
        #endregion

        #region Private helper methods
        private Type[] GetEmbeddedObjectTypes()
        {
            // A missing Git node, object or embedded object list yields an empty array instead of
            // null.
            var embeddedObjects = this.GitNode?.Object?.EmbeddedObjects;

            if (embeddedObjects == null)
            {
                return new Type[0];
            }

            return embeddedObjects.Select(o => o.GetType()).ToArray();
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Gets the <see cref="IObject"/> instance and marks this source node as accessed.
        /// </summary>
        public override PELTELOR.ElreVia.Core.Objects.IObject GetObject()
        {
            var result = base.GetObject();
            // Set only after the base call returns, so a throwing GetObject leaves Accessed false.
            this.Accessed = true;
            return result;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Marks this source node as taken and notifies the <see cref="DataSource"/>, if any.
        /// </summary>
        public void MarkAsTaken()
        {
            // Repeated calls notify the data source only once.
            if (this.WasTaken)
            {
                return;
            }

            if (this.DataSource != null)
            {
                this.DataSource.MarkAsTaken(this);
            }

            // Set after notifying, so if MarkAsTaken on the data source throws, a later call
            // notifies again.
            this.WasTaken = true;
        }
        #endregion

        #region More members

        /// <summary>
        /// Add child nodes to this <see cref="ProjectSourceNode"/>.
        /// </summary>
        /// <param name="childNodes">The child nodes that are to be added.</param>
        public void AddChildNodes(IEnumerable<ProjectSourceNode> childNodes)
        {
            // Each child goes through AddChildNode one by one; the child's own parent field is not
            // changed.
            foreach (var childNode in childNodes)
            {
                this.AddChildNode(childNode);
            }
        }
        #endregion
    }
}
