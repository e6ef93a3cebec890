/*
 * Helpers for the navigator node tree and object parents. GetParentObjectGuid resolves an object's
 * parent through its folder property, trying three navigator factory ids in turn. UnfoldNodeTree
 * flattens a node tree into a list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.Git.Services
{
    internal static class NodeService
    {
        private static readonly Guid SVFOLDERSPROPERTY_GUID = new Guid("{829a18f2-c514-4f6e-9634-1df173429203}");

        private static readonly Guid DEVICENAVIGATORFACTORY_GUID = new Guid("{D9B2B2CC-EA99-4c3b-AA42-1E5C49E65B84}");

        private static readonly Guid POUSNAVIGATORFACTORY_GUID = new Guid("{21AF5390-2942-461a-BF89-951AAF6999F1}");

        private static readonly Guid MODULENAVIGATORFACTORY_GUID = new Guid("{1B602951-1910-457d-B59E-5453FF202F68}");

        /// <summary>
        /// The first non-empty guid wins, in the order DEVICENAVIGATORFACTORY_GUID,
        /// POUSNAVIGATORFACTORY_GUID, MODULENAVIGATORFACTORY_GUID. If all three give Guid.Empty, or
        /// the property is missing, the object's ParentObjectGuid is used. Null input returns
        /// Guid.Empty.
        /// </summary>
        internal static Guid GetParentObjectGuid(IMetaObject metaObject)
        {
            var result = Guid.Empty;
            if (null != metaObject)
            {
                // A property that is not an ISVFoldersProperty becomes null through the cast and
                // goes straight to the ParentObjectGuid fallback.
                var svFolders = metaObject?.GetProperty(SVFOLDERSPROPERTY_GUID) as ISVFoldersProperty;
                if (null != svFolders)
                {
                    result = svFolders.GetParentObject(DEVICENAVIGATORFACTORY_GUID);
                    if (result.Equals(Guid.Empty))
                    {
                        result = svFolders.GetParentObject(POUSNAVIGATORFACTORY_GUID);
                    }
                    if (result.Equals(Guid.Empty))
                    {
                        result = svFolders.GetParentObject(MODULENAVIGATORFACTORY_GUID);
                    }
                }
                if (result.Equals(Guid.Empty))
                {
                    result = metaObject.ParentObjectGuid;
                }
            }
            return result;
        }

        /// <summary>
        /// Root R with children A (having child A1) and B gives R, A, A1, B; recursion depth equals
        /// tree depth.
        /// </summary>
        public static IList<IPSNode> UnfoldNodeTree(IPSNode rootNode)
        {
            var unfoldedNodes = new LList<IPSNode>();
            AddChildNodesRecursively(ref unfoldedNodes, rootNode);
            return unfoldedNodes;
        }

        /// <summary>
        /// Traverse the navigator node tree recursively: the current node is added to
        /// the list first, then all of its children are visited in the same way (pre-order traversal).
        /// </summary>
        /// <param name="unfoldedNodes">The list that receives the visited nodes.</param>
        /// <param name="currentNode">The node to start from.</param>
        private static void AddChildNodesRecursively(ref LList<IPSNode> unfoldedNodes, IPSNode currentNode)
        {
            unfoldedNodes.Add(currentNode);
            foreach (var childNode in currentNode.GetNodes())
            {
                AddChildNodesRecursively(ref unfoldedNodes, childNode);
            }
        }

    }
}
