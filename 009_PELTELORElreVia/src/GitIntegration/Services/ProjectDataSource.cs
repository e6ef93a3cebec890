namespace PELTELOR.ElreVia.GitIntegration.Services
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using PELTELOR.ElreVia.Core.Objects;
    using PELTELOR.ElreVia.Git.GitIntegration;
    using PELTELOR.ElreVia.Git.Services;
    using PELTELOR.ElreVia.GitIntegration.GitNode;

    /// <summary>
    /// The <see cref="IProjectSource"/> of a read-only shadow project: the given Git nodes as a
    /// tree of <see cref="ProjectSourceNode"/>s, each under the node of its parent object; a node
    /// whose parent is not among them is a root.
    /// </summary>
    public class ProjectDataSource : IProjectSource
    {
        private readonly List<ProjectSourceNode> m_rootNodes = new List<ProjectSourceNode>();
        private readonly List<ProjectSourceNode> m_takenNodes = new List<ProjectSourceNode>();

        public ProjectDataSource(IList<IGitNode> gitNodes)
        {
            var nodesByGuid = new Dictionary<Guid, IGitNode>();
            foreach (IGitNode gitNode in gitNodes)
            {
                nodesByGuid[gitNode.ObjectGuid] = gitNode;
            }
            var sourceNodes = new Dictionary<Guid, ProjectSourceNode>();
            foreach (IGitNode gitNode in nodesByGuid.Values)
            {
                CreateSourceNode(gitNode, nodesByGuid, sourceNodes);
            }
        }

        public IEnumerable<IProjectSourceNode> RootNodes => m_rootNodes;

        /// <summary>The nodes whose objects the host has taken into the project.</summary>
        public IEnumerable<ProjectSourceNode> TakenNodes => m_takenNodes;

        /// <summary>Records that the host has taken the node's object into the project.</summary>
        public void MarkAsTaken(ProjectSourceNode sourceNode)
        {
            if (!m_takenNodes.Contains(sourceNode))
            {
                m_takenNodes.Add(sourceNode);
            }
        }

        private ProjectSourceNode CreateSourceNode(IGitNode gitNode, IDictionary<Guid, IGitNode> nodesByGuid, IDictionary<Guid, ProjectSourceNode> sourceNodes)
        {
            if (sourceNodes.TryGetValue(gitNode.ObjectGuid, out ProjectSourceNode existing))
            {
                return existing;
            }
            Guid parentGuid = NodeService.GetParentObjectGuid(gitNode.MetaObject);
            ProjectSourceNode parent = nodesByGuid.TryGetValue(parentGuid, out IGitNode parentGitNode) && parentGuid != gitNode.ObjectGuid
                ? CreateSourceNode(parentGitNode, nodesByGuid, sourceNodes)
                : null;
            var sourceNode = new ProjectSourceNode(gitNode, this, parent) { ParentNode = parent };
            sourceNodes[gitNode.ObjectGuid] = sourceNode;
            if (parent == null)
            {
                m_rootNodes.Add(sourceNode);
            }
            else
            {
                parent.AddChildNode(sourceNode);
            }
            return sourceNode;
        }
    }
}
