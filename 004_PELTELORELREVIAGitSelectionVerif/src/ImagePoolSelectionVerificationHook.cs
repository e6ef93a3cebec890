/*
 * Checks a git selection and, when a requested node is an image pool or an embedded file linked to
 * one, returns the other side of each such link as nodes to add to the request. Verify returns
 * early for None or Undefined operations and actions. ScanVirtualProject then splits the
 * selectable project nodes into image pools and embedded files keyed by node name, and
 * RequestNodes pairs them through the pool's file ids. GetObject resolves each node to its object,
 * falling back to the previous git node. The node comparer and the file-id comparer are static
 * instances shared by every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.External;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.ImagePool;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ELREVIA.Git.SelectionVerificationHook
{
    [TypeGuid("{12A68745-68C3-4673-8445-B76184E7B2D8}")]
    public class ImagePoolSelectionVerificationHook : IGitSelectionVerificationHook
    {
        /// <summary>
        /// Read by reflection from this class's TypeGuid attribute, so the attribute and the
        /// TypeGuid property report the same value; the [0] index needs the attribute to be
        /// present.
        /// </summary>
        public static readonly Guid StaticTypeGuid = ((TypeGuidAttribute[])typeof(ImagePoolSelectionVerificationHook).GetCustomAttributes(typeof(TypeGuidAttribute), false))[0].Guid;

        /// <summary>
        /// Created once when the class initializes, and used both as the ordering of the sorted
        /// sets and as the equality in the Intersect call in Verify.
        /// </summary>
        private static readonly IGitVirtualProjectNodeComparer ms_projectNodeComparer = APEnvironment.CreateGitVirtualProjectNodeComparer();
        private static readonly FileIdComparer ms_fileIdComparer = new FileIdComparer();

        public ImagePoolSelectionVerificationHook()
        {
        }

        public Guid TypeGuid
        {
            get { return StaticTypeGuid; }
        }

        public IGitSelectionVerificationResult Verify(IGitSelectionVerificationParameters gitSelectionVerificationParameters)
        {
            // A fresh result is made per call, and the early returns hand it back with no error
            // set and no nodes added.
            IGitSelectionVerificationResult gitSelectionVerificationResult = APEnvironment.CreateGitSelectionVerificationResult();

            switch (gitSelectionVerificationParameters.VerificationOperation)
            {
                // None means there is nothing to check, while Undefined is reported as an error;
                // any other operation goes on to the action check.
                case GitSelectionVerificationOperation.None:
                    return gitSelectionVerificationResult;
                case GitSelectionVerificationOperation.Undefined:
                    gitSelectionVerificationResult.ErrorCause = GitSelectionVerificationErrorCause.InvalidOperation;
                    gitSelectionVerificationResult.ErrorMessage = GetType().Name + " failed.";
                    return gitSelectionVerificationResult;
                default:
                    break;
            }

            switch (gitSelectionVerificationParameters.VerificationAction)
            {
                case GitSelectionVerificationAction.None:
                    return gitSelectionVerificationResult;
                // An undefined action gets InvalidAction and the same message as the operation
                // case, naming the runtime class.
                case GitSelectionVerificationAction.Undefined:
                    gitSelectionVerificationResult.ErrorCause = GitSelectionVerificationErrorCause.InvalidAction;
                    gitSelectionVerificationResult.ErrorMessage = GetType().Name + " failed.";
                    return gitSelectionVerificationResult;
                default:
                    break;
            }

            // An empty request skips the scan entirely and returns the empty result.
            if (gitSelectionVerificationParameters.Request.Any())
            {
                LList<ImagePoolObjectWrapper> imagePoolObjectList = new LList<ImagePoolObjectWrapper>();
                // Keys match ordinally ignoring case, so names differing only in case share one
                // entry and the node scanned later replaces the earlier one.
                LDictionary<string, IGitVirtualProjectNode> embeddedFileObjectDict = new LDictionary<string, IGitVirtualProjectNode>(0, ms_fileIdComparer);

                ScanVirtualProject(gitSelectionVerificationParameters, imagePoolObjectList, embeddedFileObjectDict);

                // Both kinds must be present, or no pool-to-file link can exist.
                if (imagePoolObjectList.Any() && embeddedFileObjectDict.Any())
                {
                    SortedSet<IGitVirtualProjectNode> requestedNodes = RequestNodes(imagePoolObjectList, embeddedFileObjectDict, gitSelectionVerificationParameters.Request);

                    // The extra nodes are reported only when at least one found node is itself
                    // part of the request.
                    if (requestedNodes.Intersect(gitSelectionVerificationParameters.Request, ms_projectNodeComparer).Any())
                    {
                        // Drops nodes that are already requested, so only missing partners are
                        // returned; with pool P requested and linked to file F, the set {P, F}
                        // shrinks to {F}.
                        requestedNodes.ExceptWith(gitSelectionVerificationParameters.Request);
                        gitSelectionVerificationResult.AddToRequest = new LList<IGitVirtualProjectNode>(requestedNodes);
                    }
                }
            }

            return gitSelectionVerificationResult;
        }

        private static void ScanVirtualProject(IGitSelectionVerificationParameters gitSelectionVerificationParameters, LList<ImagePoolObjectWrapper> imagePoolObjectList, LDictionary<string, IGitVirtualProjectNode> embeddedFileObjectDict)
        {
            // Only selectable Elrevia nodes are scanned, and a node that resolves to an image pool
            // is never also checked as an embedded file.
            foreach (IGitVirtualProjectNode gitVirtualProjectNode in gitSelectionVerificationParameters.GitVirtualProject.GitVirtualProjectNodeList)
            {
                if (gitVirtualProjectNode.IsElreviaObject && gitVirtualProjectNode.IsSelectable)
                {
                    IImagePoolObject imagePoolObject = GetImagePoolObject(gitVirtualProjectNode);

                    if (imagePoolObject != null)
                    {
                        ImagePoolObjectWrapper imagePoolObjectWrapper = new ImagePoolObjectWrapper(gitVirtualProjectNode, imagePoolObject);
                        imagePoolObjectList.Add(imagePoolObjectWrapper);
                    }
                    else
                    {
                        IEmbeddedFileObject embeddedFileObject = GetEmbeddedFileObject(gitVirtualProjectNode);

                        if (embeddedFileObject != null)
                        {
                            // The node name serves as the file id matched against each pool's
                            // entries; nodes with a null or empty name are left out.
                            string fileId = gitVirtualProjectNode.Name;

                            if (!string.IsNullOrEmpty(fileId))
                            {
                                embeddedFileObjectDict[fileId] = gitVirtualProjectNode;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Every pool is checked against every file id, so the cost is the pool count times the
        /// file count. A linked pair is taken only when its pool or its file is requested. The
        /// set's comparer keeps a node from appearing twice when it is linked more than once.
        /// </summary>
        private static SortedSet<IGitVirtualProjectNode> RequestNodes(LList<ImagePoolObjectWrapper> imagePoolObjectList, LDictionary<string, IGitVirtualProjectNode> embeddedFileObjectDict, IEnumerable<IGitVirtualProjectNode> request)
        {
            SortedSet<IGitVirtualProjectNode> requestSet = new SortedSet<IGitVirtualProjectNode>(request, ms_projectNodeComparer);
            SortedSet<IGitVirtualProjectNode> requestedNodeSet = new SortedSet<IGitVirtualProjectNode>(ms_projectNodeComparer);

            foreach (var imagePoolObjectWrapper in imagePoolObjectList)
            {
                foreach (var fileId in embeddedFileObjectDict.Keys)
                {
                    // Example: requesting only file F, which pools P1 and P2 both list, adds P1,
                    // P2 and F, whether or not the pools were requested.
                    if (imagePoolObjectWrapper.ContainsFileID(fileId) &&
                        (requestSet.Contains(imagePoolObjectWrapper.ImagePoolObjectNode) || requestSet.Contains(embeddedFileObjectDict[fileId])))
                    {
                        requestedNodeSet.Add(imagePoolObjectWrapper.ImagePoolObjectNode);
                        requestedNodeSet.Add(embeddedFileObjectDict[fileId]);
                    }
                }
            }

            return requestedNodeSet;
        }

        /// <summary>
        /// Pairs a project node with the image pool it resolved to, so the pool can be asked about
        /// file ids while the node is what goes into the result.
        /// </summary>
        private class ImagePoolObjectWrapper
        {
            public ImagePoolObjectWrapper(IGitVirtualProjectNode imagePoolObjectNode, IImagePoolObject imagePoolObject)
            {
                ImagePoolObjectNode = imagePoolObjectNode;
                ImagePoolObject = imagePoolObject;
            }

            public IGitVirtualProjectNode ImagePoolObjectNode { get; private set; }

            public IImagePoolObject ImagePoolObject { get; private set; }

            public bool ContainsFileID(string fileId)
            {
                int index;
                // The index the pool reports is discarded; only whether the id is present matters
                // here.
                return ImagePoolObject.ContainsFileID(fileId, out index);
            }
        }

        /// <summary>
        /// Uses the current git node, and the previous one when the current is null or reports
        /// IsNull, so a node without a current state still resolves through its earlier one; stubs
        /// and non-Elrevia nodes give null.
        /// </summary>
        private static IObject GetObject(IGitVirtualProjectNode gitVirtualProjectNode)
        {
            IGitNode gitNode = gitVirtualProjectNode.CurrentGitNode;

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

        private static IEmbeddedFileObject GetEmbeddedFileObject(IGitVirtualProjectNode gitVirtualProjectNode)
        {
            IObject obj = GetObject(gitVirtualProjectNode);

            if (obj == null)
            {
                return null;
            }

            // Both this type test and the as-cast yield null for a non-matching object, so callers
            // only test the result for null.
            if (!typeof(IEmbeddedFileObject).IsAssignableFrom(obj.GetType()))
            {
                return null;
            }

            return obj as IEmbeddedFileObject;
        }

        private static IImagePoolObject GetImagePoolObject(IGitVirtualProjectNode gitVirtualProjectNode)
        {
            IObject obj = GetObject(gitVirtualProjectNode);

            if (obj == null)
            {
                return null;
            }

            // Same pattern as the embedded-file lookup; ScanVirtualProject tries this lookup first
            // for each node.
            if (!typeof(IImagePoolObject).IsAssignableFrom(obj.GetType()))
            {
                return null;
            }

            return obj as IImagePoolObject;
        }

        /// <summary>
        /// Treats file ids as equal when they match ordinally ignoring case, such as "A.png" and
        /// "a.png", and counts two nulls as equal.
        /// </summary>
        private class FileIdComparer : IEqualityComparer<string>
        {
            public bool Equals(string x, string y)
            {
                if (x == null && y == null)
                {
                    return true;
                }

                if (x == null || y == null)
                {
                    return false;
                }

                return string.Compare(x, y, StringComparison.OrdinalIgnoreCase) == 0;
            }

            public int GetHashCode(string obj)
            {
                unchecked
                {
                    int hash = 17;
                    // Builds on the case-insensitive string hash, so ids that Equals accepts hash
                    // alike; null gets the fixed term 1, and unchecked lets the multiply wrap on
                    // overflow instead of throwing.
                    hash = hash * 23 + (obj != null ? StringComparer.OrdinalIgnoreCase.GetHashCode(obj) : 1);
                    return hash;
                }
            }
        }
    }
}
