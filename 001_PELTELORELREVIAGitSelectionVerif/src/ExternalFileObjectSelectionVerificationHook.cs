/*
 * Widens a Git selection so that linked objects travel together: an external-file object and an
 * embedded-file object are paired when the external object's FileId equals the embedded node's
 * name, ignoring case. Verify first rejects or short-circuits undefined and None operations and
 * actions. It then indexes the requested nodes by object GUID and scans the whole virtual project
 * into external wrappers and embedded nodes. For every pair with one side requested, it adds both
 * sides. Nodes already in the request are then dropped, so AddToRequest holds only the additions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.External;
using PELTELOR.ElreVia.ExternalFileObject;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ELREVIA.Git.SelectionVerificationHook
{
    [TypeGuid("{133F821C-64B8-4156-BABB-42639B982094}")]
    public class ExternalFileObjectSelectionVerificationHook : IGitSelectionVerificationHook
    {
        /// <summary>
        /// Read from this class's own TypeGuid attribute, so the attribute must stay on the class
        /// or type initialisation throws on index 0.
        /// </summary>
        public static readonly Guid StaticTypeGuid =
            ((TypeGuidAttribute)typeof(ExternalFileObjectSelectionVerificationHook).GetCustomAttributes(typeof(TypeGuidAttribute), false)[0]).Guid;
        public Guid TypeGuid => StaticTypeGuid;

        /// <summary>
        /// Built when the type initialises, which makes APEnvironment build its dependency bag at
        /// that point.
        /// </summary>
        private static readonly IGitVirtualProjectNodeComparer ms_projectNodeComparer = APEnvironment.CreateGitVirtualProjectNodeComparer();
        private static readonly FileIdComparer ms_fileIdComparer = new FileIdComparer();

        public IGitSelectionVerificationResult Verify(IGitSelectionVerificationParameters gitSelectionVerificationParameters)
        {
            IGitSelectionVerificationResult result = APEnvironment.CreateGitSelectionVerificationResult();
            switch (gitSelectionVerificationParameters.VerificationOperation)
            {
                // Undefined counts as a caller error, while None below is a valid request to do
                // nothing and returns the empty result.
                case GitSelectionVerificationOperation.Undefined:
                    result.ErrorCause = GitSelectionVerificationErrorCause.InvalidOperation;
                    result.ErrorMessage = GetType().Name + " failed.";
                    return result;
                case GitSelectionVerificationOperation.None:
                    return result;
            }
            switch (gitSelectionVerificationParameters.VerificationAction)
            {
                case GitSelectionVerificationAction.Undefined:
                    result.ErrorCause = GitSelectionVerificationErrorCause.InvalidAction;
                    result.ErrorMessage = GetType().Name + " failed.";
                    return result;
                case GitSelectionVerificationAction.None:
                    return result;
            }
            // An empty request leaves AddToRequest unset, because pairs are only pulled in when
            // one side is already selected.
            if (gitSelectionVerificationParameters.Request.Any())
            {
                // Only ElreVia objects are indexed; a repeated GUID keeps the last node.
                LDictionary<Guid, IGitVirtualProjectNode> requestProjectNodeDict = new LDictionary<Guid, IGitVirtualProjectNode>();
                foreach (IGitVirtualProjectNode node in gitSelectionVerificationParameters.Request)
                {
                    if (node.IsElreviaObject)
                    {
                        requestProjectNodeDict[node.ObjectGuid] = node;
                    }
                }
                ScanVirtualProject(gitSelectionVerificationParameters.GitVirtualProject, out LList<ExternalFileObjectWrapper> externalFileObjectList,
                    out LDictionary<string, IGitVirtualProjectNode> embeddedFileObjectDict);
                // With no external-file objects nothing can pair, so the result stays empty even
                // when embedded files exist.
                if (externalFileObjectList.Any())
                {
                    SortedSet<IGitVirtualProjectNode> requestNode = RequestNodes(requestProjectNodeDict, externalFileObjectList, embeddedFileObjectDict);
                    // ExceptWith uses the set's node comparer. For example, if the request holds
                    // embedded "logo.png" and an external with FileId "LOGO.PNG" exists, both are
                    // collected and the embedded one is removed, leaving only the external node to
                    // add.
                    requestNode.ExceptWith(gitSelectionVerificationParameters.Request);
                    result.AddToRequest = new LList<IGitVirtualProjectNode>(requestNode);
                }
            }
            return result;
        }

        private static SortedSet<IGitVirtualProjectNode> RequestNodes(LDictionary<Guid, IGitVirtualProjectNode> requestProjectNodeDict,
            LList<ExternalFileObjectWrapper> externalFileObjectList, LDictionary<string, IGitVirtualProjectNode> embeddedFileObjectDict)
        {
            // The sorted set, ordered by the shared comparer, drops a node reached through several
            // pairs and gives a stable order.
            SortedSet<IGitVirtualProjectNode> result = new SortedSet<IGitVirtualProjectNode>(ms_projectNodeComparer);
            foreach (ExternalFileObjectWrapper externalFileObjectEntry in externalFileObjectList)
            {
                if (embeddedFileObjectDict.ContainsKey(externalFileObjectEntry.FileId))
                {
                    IGitVirtualProjectNode externalFileNode = externalFileObjectEntry.ExternalFileNode;
                    IGitVirtualProjectNode embeddedFileObject = embeddedFileObjectDict[externalFileObjectEntry.FileId];
                    // Either side being requested is enough to pull in both sides.
                    if (requestProjectNodeDict.ContainsKey(externalFileNode.ObjectGuid) || requestProjectNodeDict.ContainsKey(embeddedFileObject.ObjectGuid))
                    {
                        _ = result.Add(externalFileNode);
                        _ = result.Add(embeddedFileObject);
                    }
                }
            }
            return result;
        }

        private static void ScanVirtualProject(IGitVirtualProject gitVirtualProject, out LList<ExternalFileObjectWrapper> externalFileObjectList,
            out LDictionary<string, IGitVirtualProjectNode> embeddedFileObjectDict)
        {
            externalFileObjectList = new LList<ExternalFileObjectWrapper>();
            // Names are compared case-insensitively, so the later of two nodes whose names differ
            // only in case replaces the earlier.
            embeddedFileObjectDict = new LDictionary<string, IGitVirtualProjectNode>(0, ms_fileIdComparer);
            foreach (IGitVirtualProjectNode node in gitVirtualProject.GitVirtualProjectNodeList)
            {
                if (node.IsElreviaObject)
                {
                    IExternalFileObject externalFileObject = GetExternalFileObject(node);
                    if (externalFileObject != null)
                    {
                        ExternalFileObjectWrapper externalFileObjectWrapper = new ExternalFileObjectWrapper(node, externalFileObject);
                        externalFileObjectList.Add(externalFileObjectWrapper);
                        // A node that yields an external-file object is never also checked as an
                        // embedded file.
                        continue;
                    }
                    IEmbeddedFileObject embeddedFileObject = GetEmbeddedFileObject(node);
                    if (embeddedFileObject != null)
                    {
                        string fileName = node.Name;
                        // Empty names are skipped, so an external whose FileId resolves to an
                        // empty string never finds a partner.
                        if (!string.IsNullOrEmpty(fileName))
                        {
                            embeddedFileObjectDict[fileName] = node;
                        }
                        continue;
                    }
                }
            }
        }

        private static ElreVia.Core.Objects.IObject GetObject(IGitVirtualProjectNode gitVirtualProjectNode)
        {
            IGitNode gitNode = gitVirtualProjectNode.CurrentGitNode;
            // When the current side is missing, the previous side is used, so objects present on
            // only one side can still be classified.
            if (gitNode == null || gitNode.IsNull)
            {
                gitNode = gitVirtualProjectNode.PreviousGitNode;
            }
            // Stubs and non-ElreVia nodes yield null, so they are neither external nor embedded
            // files.
            return gitNode != null && !gitNode.IsNull && gitNode.IsElreviaObject && !gitNode.IsElreviaObjectStub ? gitNode.Object : null;
        }

        private static IEmbeddedFileObject GetEmbeddedFileObject(IGitVirtualProjectNode gitVirtualProjectNode)
        {
            ElreVia.Core.Objects.IObject obj = GetObject(gitVirtualProjectNode);
            // The type check and the cast agree, so this returns the object as IEmbeddedFileObject
            // or null.
            return obj == null ? null : typeof(IEmbeddedFileObject).IsAssignableFrom(obj.GetType()) ? obj as IEmbeddedFileObject : null;
        }

        private static IExternalFileObject GetExternalFileObject(IGitVirtualProjectNode gitVirtualProjectNode)
        {
            ElreVia.Core.Objects.IObject obj = GetObject(gitVirtualProjectNode);
            return obj == null ? null : typeof(IExternalFileObject).IsAssignableFrom(obj.GetType()) ? obj as IExternalFileObject : null;
        }

        private class ExternalFileObjectWrapper
        {
            public ExternalFileObjectWrapper(IGitVirtualProjectNode externalFileNode, IExternalFileObject externalFileObject)
            {
                ExternalFileNode = externalFileNode;
                // The FileId is read once here and then used as the key for pairing.
                FileId = GetFileId(externalFileObject);
            }

            public IGitVirtualProjectNode ExternalFileNode { get; private set; }

            public string FileId { get; private set; }

            public static string GetFileId(IExternalFileObject externalFileObject)
            {
                object fileIdPropVal = GetPropertyValue(externalFileObject, "FileId");
                // A missing property or a null value both become an empty string.
                return fileIdPropVal?.ToString() ?? string.Empty;
            }

            public static object GetPropertyValue(object sourceData, string propName)
            {
                // Looks up an instance property by name through reflection, public or not, because
                // FileId is not part of the IExternalFileObject members used here.
                return sourceData?.GetType()?.GetProperty(propName, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public)?.GetValue(sourceData, null);
            }
        }

        private class FileIdComparer : IEqualityComparer<string>
        {
            public bool Equals(string x, string y)
            {
                // Two nulls are equal and one null is not; otherwise the strings are compared by
                // ordinal value, ignoring case.
                return x == null && y == null ? true : x == null || y == null ? false : string.Compare(x, y, StringComparison.OrdinalIgnoreCase) == 0;
            }

            public int GetHashCode(string obj)
            {
                unchecked
                {
                    // The hash uses the same ignore-case ordinal rule as Equals, so keys differing
                    // only in case land in the same bucket. A null gives 391 + 1 = 392, and
                    // unchecked lets the sum wrap around instead of throwing.
                    return (17 * 23) + (obj != null ? StringComparer.OrdinalIgnoreCase.GetHashCode(obj) : 1);
                }
            }
        }
    }
}
