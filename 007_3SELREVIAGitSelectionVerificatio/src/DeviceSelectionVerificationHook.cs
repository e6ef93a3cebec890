/*
 * Widens a Git selection request so that it also includes the related device, connector, slot and
 * controller logic nodes. Verify returns an error for an Undefined operation or action and returns
 * early for None. Otherwise it walks from each requested node through parents and children,
 * collecting every qualifying node in a set ordered by an injected comparer. It then removes the
 * nodes the caller already requested and returns the rest as AddToRequest. A node that fails
 * IsInterestingProjectNode ends its branch, which bounds the walk.
 */
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.DeviceObject;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.PlcLogicObject;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PELTELOR.ELREVIA.Git.SelectionVerificationHook
{
    [TypeGuid("{12E1AEC5-38EE-44D4-AC41-4E18DB93F578}")]
    public class DeviceSelectionVerificationHook : IGitSelectionVerificationHook
    {
        public DeviceSelectionVerificationHook()
        {}

        public Guid TypeGuid => StaticTypeGuid;

        public IGitSelectionVerificationResult Verify(IGitSelectionVerificationParameters gitSelectionVerificationParameters)
        {
            // Each call gets a new result. It comes back untouched for None or for an empty
            // request.
            IGitSelectionVerificationResult gitSelectionVerificationResult = APEnvironment.CreateGitSelectionVerificationResult();

            #region runtime verification context validation

            // Undefined reports an error and None skips verification; every other operation goes on
            // to the action check.
            switch (gitSelectionVerificationParameters.VerificationOperation)
            {
                case GitSelectionVerificationOperation.Undefined:
                    gitSelectionVerificationResult.ErrorCause = GitSelectionVerificationErrorCause.InvalidOperation;
                    gitSelectionVerificationResult.ErrorMessage = GetType().Name + " failed.";
                    return gitSelectionVerificationResult;
                case GitSelectionVerificationOperation.None:
                    return gitSelectionVerificationResult;
                default:
                    break;
            }

            switch (gitSelectionVerificationParameters.VerificationAction)
            {
                case GitSelectionVerificationAction.Undefined:
                    gitSelectionVerificationResult.ErrorCause = GitSelectionVerificationErrorCause.InvalidAction;
                    gitSelectionVerificationResult.ErrorMessage = GetType().Name + " failed.";
                    return gitSelectionVerificationResult;
                case GitSelectionVerificationAction.None:
                    return gitSelectionVerificationResult;
                default:
                    break;
            }

            #endregion

            if (gitSelectionVerificationParameters.Request.Any())
            {
                // Membership follows the injected comparer rather than object references, so nodes
                // the comparer treats as equal are stored once.
                SortedSet<IGitVirtualProjectNode> requestSet = new SortedSet<IGitVirtualProjectNode>(ms_projectNodeComparer);
                foreach (IGitVirtualProjectNode projectNode in gitSelectionVerificationParameters.Request)
                {
                    AddParentAndChildrenRecursively(projectNode, ref requestSet);
                }
                // Requested nodes that qualify are collected too, because the walk starts at them.
                // Example: requesting one device whose parent is a controller logic object and
                // whose child is a connector leaves those two nodes as the additions.
                requestSet.ExceptWith(gitSelectionVerificationParameters.Request);
                gitSelectionVerificationResult.AddToRequest = new PELTELOR.ElreVia.Utilities.LList<IGitVirtualProjectNode>(requestSet);
            };

            return gitSelectionVerificationResult;
        }

        /// <summary>
        /// Read once from the class's own TypeGuid attribute, so the TypeGuid property returns the
        /// GUID declared above the class.
        /// </summary>
        public static readonly Guid StaticTypeGuid = ((TypeGuidAttribute)typeof(DeviceSelectionVerificationHook).GetCustomAttributes(typeof(TypeGuidAttribute), false)[0]).Guid;

        /// <summary>
        /// A node counts only if it is a selectable, non-root ELREVIA object whose Git node holds a
        /// device, connector, slot or controller logic object.
        /// </summary>
        public static bool IsInterestingProjectNode(IGitVirtualProjectNode projectNode)
        {
            if (projectNode.IsNull || projectNode.IsRoot || !projectNode.IsElreviaObject || !projectNode.IsSelectable)
            {
                return false;
            }

            IGitNode node = projectNode.CurrentGitNode;

            // If the current Git node is missing or null, the previous Git node is checked
            // instead.
            if (node is null || node.IsNull)
            {
                node = projectNode.PreviousGitNode;
            }

            if (node is null || node.IsNull || !node.IsElreviaObject || node.IsElreviaObjectStub)
            {
                return false;
            }

            IObject elreviaObject = node.Object;

            if (elreviaObject is null)
            {
                return false;
            }

            Type type = elreviaObject.GetType();

            return typeof(IDeviceObject).IsAssignableFrom(type) ||
                typeof(IConnector).IsAssignableFrom(type) ||
                typeof(IPlcLogicObject).IsAssignableFrom(type) ||
                typeof(ISlotDeviceObject).IsAssignableFrom(type);
        }

        /// <summary>
        /// Works depth first. When Add returns false, the node was already collected, so the
        /// recursion stops there and parent-child links cannot loop. The walk never passes through
        /// a node that does not qualify to reach nodes beyond it.
        /// </summary>
        public static void AddParentAndChildrenRecursively(IGitVirtualProjectNode projectNode, ref SortedSet<IGitVirtualProjectNode> requestSet)
        {
            if (!IsInterestingProjectNode(projectNode))
            {
                return;
            }

            if (requestSet.Add(projectNode))
            {
                AddParentAndChildrenRecursively(projectNode.ParentNode, ref requestSet);
                foreach (IGitVirtualProjectNode childNode in projectNode.ChildNodes)
                {
                    AddParentAndChildrenRecursively(childNode, ref requestSet);
                }
            }
        }

        /// <summary>
        /// Set when the type is initialized, which also builds the dependency bag if no earlier
        /// call has done so.
        /// </summary>
        private static readonly IGitVirtualProjectNodeComparer ms_projectNodeComparer = APEnvironment.CreateGitVirtualProjectNodeComparer();
    }

}
