/*
 * Widens a Git selection so that changed visual objects, global text lists and global image pools
 * are selected together. Verify rejects a None operation or action, leaves Revert and FollowUp
 * alone, then walks every project node: IsRelevantObjectNode keeps selectable removed or modified
 * objects, and the Is… checks, each resolving the object through GetObject, sort them into visual
 * and global-list groups. If at least one visual node exists and the request touches either group,
 * the nodes not yet requested come back in AddToRequest, ordered by the shared comparer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.ImagePool;
using PELTELOR.ElreVia.TextList;
using PELTELOR.ElreVia.Utilities;
using PELTELOR.ElreVia.VisualObject;

namespace PELTELOR.ELREVIA.Git.SelectionVerificationHook
{
    [TypeGuid("{13B47DE5-B4BB-420A-9FB8-57016682E38D}")]
    public class VisualizationSelectionVerificationHook : IGitSelectionVerificationHook
    {
        #region properties

        /// <summary>
        /// Read once at type initialization from the class's own TypeGuid attribute; indexing [0]
        /// relies on that attribute staying on the class.
        /// </summary>
        public static readonly Guid StaticTypeGuid = ((TypeGuidAttribute)typeof(VisualizationSelectionVerificationHook).GetCustomAttributes(typeof(TypeGuidAttribute), false)[0]).Guid;

        public Guid TypeGuid { get { return StaticTypeGuid; } }

        #endregion

        #region methods

        public IGitSelectionVerificationResult Verify(IGitSelectionVerificationParameters gitSelectionVerificationParameters)
        {
            var gitSelectionVerificationResult = APEnvironment.CreateGitSelectionVerificationResult();

            switch (gitSelectionVerificationParameters.VerificationOperation)
            {
                // A None operation is reported as an error; Revert returns the fresh result
                // unchanged, and any other operation goes on to the action check.
                case GitSelectionVerificationOperation.None:
                    gitSelectionVerificationResult.ErrorCause = GitSelectionVerificationErrorCause.InvalidOperation;
                    gitSelectionVerificationResult.ErrorMessage = GetType().Name + " failed.";
                    return gitSelectionVerificationResult;
                case GitSelectionVerificationOperation.Revert:
                    return gitSelectionVerificationResult; // don't handle
            }

            switch (gitSelectionVerificationParameters.VerificationAction)
            {
                case GitSelectionVerificationAction.None:
                    gitSelectionVerificationResult.ErrorCause = GitSelectionVerificationErrorCause.InvalidAction;
                    gitSelectionVerificationResult.ErrorMessage = GetType().Name + " failed.";
                    return gitSelectionVerificationResult;
                case GitSelectionVerificationAction.FollowUp:
                    return gitSelectionVerificationResult; // don't handle
            }

            // With an empty request there is nothing to widen, so the fresh result is returned as
            // is.
            if (gitSelectionVerificationParameters.Request.Any())
            {
                IList<IGitVirtualProjectNode> allObjectNodes = new LList<IGitVirtualProjectNode>();

                IList<IGitVirtualProjectNode> globalListNodes = new LList<IGitVirtualProjectNode>();

                foreach (var node in gitSelectionVerificationParameters.GitVirtualProject.GitVirtualProjectNodeList)
                {
                    if (IsRelevantObjectNode(node))
                    {
                        // The checks run in this order, so an object matching more than one
                        // interface counts as visual; text lists and image pools share one group.
                        if (IsVisualObject(node))
                        {
                            allObjectNodes.Add(node);
                        }
                        else if (IsGlobalTextListObject(node))
                        {
                            globalListNodes.Add(node);
                        }
                        else if (IsGlobalImagePoolObject(node))
                        {
                            globalListNodes.Add(node);
                        }
                    }
                }

                if (allObjectNodes.Any())
                {
                    // The comparer fixes the order of AddToRequest and decides which nodes count
                    // as the same in the intersect and except steps.
                    var sortedAllNodeSet = new SortedSet<IGitVirtualProjectNode>(ms_projectNodeComparer);
                    sortedAllNodeSet.AddRange(allObjectNodes);
                    sortedAllNodeSet.AddRange(globalListNodes);

                    // Example: with modified visual nodes V1, V2 and a modified text list T, a
                    // request of {V1} leaves {V2, T} after the except step, and a request of {T}
                    // leaves {V1, V2}; that remainder is added.
                    if (sortedAllNodeSet.Intersect(gitSelectionVerificationParameters.Request, ms_projectNodeComparer).Any())
                    {
                        // ExceptWith matches by the set's own comparer, so a requested node ranked
                        // equal to a member is removed even if it is another instance.
                        sortedAllNodeSet.ExceptWith(gitSelectionVerificationParameters.Request);

                        gitSelectionVerificationResult.AddToRequest = new LList<IGitVirtualProjectNode>(sortedAllNodeSet);
                    }
                }
            }

            return gitSelectionVerificationResult;
        }

        public bool IsRelevantObjectNode(IGitVirtualProjectNode projectNode)
        {
            // Null, root, non-object and unselectable nodes never qualify, whatever their status.
            if (projectNode.IsNull || projectNode.IsRoot ||
                !projectNode.IsElreviaObject || !projectNode.IsSelectable)
            {
                return false;
            }

            // Only removed or modified nodes qualify; any other status returns false.
            switch (projectNode.GitVirtualProjectNodeStatus)
            {
                case GitVirtualProjectNodeStatus.Removed:        // but, in Revert case not handled
                case GitVirtualProjectNodeStatus.Modified:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Prefers the current Git node and falls back to the previous one when the current is null
        /// or a null node, as for a removed object; returns null for non-object nodes and object
        /// stubs, which makes every Is… check false.
        /// </summary>
        private static PELTELOR.ElreVia.Core.Objects.IObject GetObject(IGitVirtualProjectNode gitVirtualProjectNode)
        {
            var gitNode = gitVirtualProjectNode.CurrentGitNode;
            if (gitNode == null || gitNode.IsNull)
            {
                gitNode = gitVirtualProjectNode.PreviousGitNode;
            }

            if (gitNode == null || gitNode.IsNull || !gitNode.IsElreviaObject || gitNode.IsElreviaObjectStub)
            {
                return null;
            }

            return gitNode.Object;
        }

        private static bool IsGlobalTextListObject(IGitVirtualProjectNode gitVirtualProjectNode)
        {
            var cwObject = GetObject(gitVirtualProjectNode);
            if (cwObject == null)
            {
                return false;
            }

            // Tests the runtime type, so any class implementing the interface matches.
            return typeof(IGlobalTextListObject).IsAssignableFrom(cwObject.GetType());
        }

        private static bool IsGlobalImagePoolObject(IGitVirtualProjectNode gitVirtualProjectNode)
        {
            var cwObject = GetObject(gitVirtualProjectNode);
            if (cwObject == null)
            {
                return false;
            }

            return typeof(IGlobalImagePoolObject).IsAssignableFrom(cwObject.GetType());
        }

        private static bool IsVisualObject(IGitVirtualProjectNode gitVirtualProjectNode)
        {
            var cwObject = GetObject(gitVirtualProjectNode);
            if (cwObject == null)
            {
                return false;
            }

            return typeof(IVisualObject).IsAssignableFrom(cwObject.GetType());
        }

        #endregion

        #region data

        /// <summary>
        /// Shared by all instances; creating it at type initialization triggers the lazy dependency
        /// bag in APEnvironment.
        /// </summary>
        private static readonly IGitVirtualProjectNodeComparer ms_projectNodeComparer = APEnvironment.CreateGitVirtualProjectNodeComparer();

        #endregion
    }
}
