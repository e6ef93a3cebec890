/*
 * Builds IGitNode instances of several kinds and sorts file paths into three groups: object files
 * ending in .object, the Git files .gitignore and .gitattributes, and everything else. Object
 * files are loaded through GitNodeLoader and wrapped in GitNodeReSyncImpl, live project nodes
 * become GitNodeSyncImpl, and other files become internal-file or foreign-file nodes. A node's
 * file location comes from a lowercased, dotted chain of name-plus-GUID components running from
 * the root down. Stubs stand in for deleted, renamed or moved objects, and string representations
 * are turned back into nodes. Failures mostly yield NullGitNode.Null unless the caller asks for
 * exceptions.
 */
namespace PELTELOR.ElreVia.Git.GitNode {
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Text;

    using PELTELOR.ElreVia.Core.Components;
    using PELTELOR.ElreVia.Core.Objects;
    using PELTELOR.ElreVia.Git.GitIntegration;
    using PELTELOR.ElreVia.Git.Services;
    using PELTELOR.ElreVia.Git.WorkingTree;
    using PELTELOR.ElreVia.Git.WorkingTree.GitRepository;
    using PELTELOR.ElreVia.GitIntegration;
    using PELTELOR.ElreVia.GitIntegration.GitNode;
    using PELTELOR.ElreVia.GitShared;
    using PELTELOR.ElreVia.Utilities;

    using LibGit2Sharp;

    /// <summary>
    /// Serves both as a set of static factory methods and, through Accepts and
    /// CreateFromStringRepresentation, as an instance factory that rebuilds nodes from a
    /// "Key::Value||Key::Value" string.
    /// </summary>
    [TypeGuid("{6A372DCD-AC91-4A3D-A000-D59690E1B87D}")]
    public class GitNodeFactory : IStringRepresentableArgumentFactory {
        /// <summary>
        /// Number of leading characters of the GUID's default string form used as the suffix of a
        /// path component; with the hyphenated form these are the first eight hex digits.
        /// </summary>
        public const int GUID_LENGTH = 8;

        /// <summary>
        /// Cap on the length of one generated path component, including the separator and GUID
        /// suffix.
        /// </summary>
        public const int MAXPATH_COMPONENT_LENGTH = 255;

        /// <summary>
        /// Same character as SUBSTITUTE_FOR_INVALID_CHAR, so RemoveGuid treats only the last
        /// underscore-separated part as the GUID suffix.
        /// </summary>
        public const char NAME_GUID_SEPERATOR = '_';

        public const char SUBSTITUTE_FOR_INVALID_CHAR = '_';

        /// <summary>
        /// Upper limit checked by CheckForVeryLongPath against a full path's character count.
        /// </summary>
        public const int MAX_TOTAL_PATH_LENGTH = 32739;
        /// <summary>
        /// Besides the platform's invalid path and file-name characters, this also contains the
        /// separators, '.' and space. Replacing '.' keeps dots free to act solely as component
        /// separators in the dotted full name, which CreateOriginalGitNodeStubBeforeRenaming relies
        /// on when it uses LastIndexOf('.').
        /// </summary>
        private static readonly List<char> InvalidChars = new List<char>(Path.GetInvalidPathChars().Concat(Path.GetInvalidFileNameChars()).Concat(new List<char> { Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar, Path.VolumeSeparatorChar, Path.PathSeparator, '.', ' ' }).Distinct());

        /// <summary>
        /// Construct a GitNode object for a given ELREVIA object using the 
        /// objectmanager to access the current content of the ObjectType, 
        /// ObjectPath and Blob.
        /// Editor objects always transient and not saved objects are considered.
        /// </summary>
        /// <param name="basePath"></param>
        /// <param name="projectHandle"></param>
        /// <param name="objectGuid"></param>
        /// <returns></returns>
        public static IGitNode CreateGitNodeSyncImpl(string basePath, int projectHandle, Guid objectGuid) {
            // If the project structure or the node cannot be found, psNode is null and the
            // overload below throws ArgumentNullException.
            var psNode = APEnvironment.ObjectMgr.GetProjectStructure(projectHandle)?.FindNode(objectGuid, true);
            return CreateGitNodeSyncImpl(basePath, psNode);
        }

        public static IGitNode CreateGitNodeSyncImpl(string basePath, IPSNode psNode) {
            if (psNode == null) {
                throw new ArgumentNullException("psNode");
            }

            // The dotted name encodes the whole ancestor chain, so the file location changes
            // whenever the node or any ancestor is renamed or moved.
            var uniqueDottedFullName = CreateUniqueDottedFullName(psNode);

            string relativePath;
            Uri fullPathUri;
            ComputeRelativePathAndUri(basePath, psNode, uniqueDottedFullName, out relativePath, out fullPathUri);

            return GitNodeSyncImpl.CreateGitNodeSyncImpl(fullPathUri, psNode);
        }

        private static void ComputeRelativePathAndUri(
            string basePath,
            IPSNode psNode,
            string uniqueDottedFullName,
            out string relativePath,
            out Uri fullPathUri) {
            relativePath = UtilsService.ComputeFilePath(uniqueDottedFullName, psNode.ObjectGuid);
            var fullPath = Path.Combine(basePath, relativePath);
            // A relative basePath is resolved against the process's current directory by
            // Path.GetFullPath.
            if (!Path.IsPathRooted(fullPath)) {
                fullPath = Path.GetFullPath(fullPath);
            }

            // The length check runs before the URI is created, so an overlong path raises
            // GitPathTooLongException rather than producing a node.
            CheckForVeryLongPath(fullPath);
            fullPathUri = FileSystemService.CreateFileUri(fullPath);
        }

        internal static void CheckForVeryLongPath(string fullPath) {
            if (fullPath.Length > MAX_TOTAL_PATH_LENGTH) {
                GitPathTooLongException.ThrowException(fullPath);
            }
        }

        /// <summary>
        /// Walks from the node up to the root, inserting each parent's component in front with a
        /// trailing dot. Example: root "Project" with GUID aaaaaaaa-... and child "Main" with GUID
        /// bbbbbbbb-... gives "project_aaaaaaaa.main_bbbbbbbb". Any node in the chain with a blank
        /// name or an empty GUID makes GetUniqueDottedPathComponent throw.
        /// </summary>
        internal static string CreateUniqueDottedFullName(IPSNode psNode) {
            var parent = psNode.ParentNode;
            var uniqueDottedFullName = new StringBuilder();
            uniqueDottedFullName.Append(GetUniqueDottedPathComponent(psNode.GetName(false), psNode.ObjectGuid));

            while (parent != null) {
                uniqueDottedFullName.Insert(0, $"{GetUniqueDottedPathComponent(parent.GetName(false), parent.ObjectGuid)}.");
                parent = parent.ParentNode;
            }

            return uniqueDottedFullName.ToString().ToLower();
        }

        /// <summary>
        /// Example: name "My Folder.v2" with GUID 3f2a1b4c-... has its space and dot replaced,
        /// yielding "My_Folder_v2", which is under the 255 - 8 - 1 = 246 character cap, so the
        /// result is "my_folder_v2_3f2a1b4c". A longer name is cut to 246 characters before the
        /// suffix is appended.
        /// </summary>
        internal static string GetUniqueDottedPathComponent(string name, Guid objectGuid) {
            if (string.IsNullOrWhiteSpace(name)) {
                throw new ArgumentException("'name' cannot be null or whitespace", "name");
            }

            if (objectGuid == Guid.Empty) {
                throw new ArgumentException("'objectGuid' cannot be empty", "objectGuid");
            }

            // Replaces every character from InvalidChars; the guard above ensures name is not null
            // at this point.
            InvalidChars.ForEach(ch => name = name.Replace(ch, SUBSTITUTE_FOR_INVALID_CHAR));
            var guidString = objectGuid.ToString().Substring(0, GUID_LENGTH);
            int maxLenghtWthoutGuid = ((MAXPATH_COMPONENT_LENGTH - guidString.Length) - 1);
            if (name.Length > maxLenghtWthoutGuid) {
                name = name.Substring(0, maxLenghtWthoutGuid);
            }

            return $"{name}{NAME_GUID_SEPERATOR}{guidString}".ToLower();
        }

        public static IGitNode CreateGitNodeStub(
            int projectHandle,
            Guid objectGuid,
            Uri uri,
            string name,
            string dottedFullName) {
            return GitNodeStub.CreateGitNodeStub(projectHandle, objectGuid, uri, name, dottedFullName);
        }

        public static IGitNode CreateGitNodeForeignFileImpl(int projectHandle, Uri uri) {
            return GitNodeForeignFileImpl.CreateGitNodeForeignFileImpl(projectHandle, uri);
        }

        public static IGitNode CreateGitNodeInternalFileImpl(int projectHandle, Uri uri) {
            return GitNodeInternalFileImpl.CreateGitNodeInternalFileImpl(projectHandle, uri);
        }

        /// <summary>
        /// Builds a node for a file as stored in a given commit and records that commit SHA as the
        /// node's history source. If the object cannot be loaded, gitNode stays NullGitNode.Null,
        /// and any exception is swallowed, so callers only ever see NullGitNode.Null on failure.
        /// </summary>
        public static IGitNode CreateGitNode(int projectHandle, TreeEntry treeEntry, string commitSha) {
            try {
                var gitNode = NullGitNode.Null;
                var uri = FileSystemService.CreateFileUri(treeEntry.Path);
                if (IsElreviaObjectFileName(treeEntry.Path)) {
                    IMetaObject metaObject;
                    IObject @object;
                    bool isEditorObject;
                    if (GitNodeLoader.TryLoadFromTreeEntry(treeEntry, out metaObject, out @object, out isEditorObject)) {
                        gitNode = GitNodeReSyncImpl.CreateGitNodeReSyncImpl(
                            projectHandle,
                            uri,
                            metaObject,
                            @object,
                            isEditorObject);
                    }
                } else {
                    if (IsGitInternalFileName(treeEntry.Path)) {
                        gitNode = CreateGitNodeInternalFileImpl(projectHandle, uri);
                    } else {
                        gitNode = CreateGitNodeForeignFileImpl(projectHandle, uri);
                    }
                }

                gitNode.SourceInfo = GitNodeSourceInfo.CreateGitNodeHistoryInfo(commitSha);
                return gitNode;
            } catch {
                return NullGitNode.Null;
            }
        }

        /// <summary>
        /// Shortcut that loads the staged version of filePath.
        /// </summary>
        public static IGitNode CreateGitNodeFromIndex(
            string filePath,
            Repository repository,
            int projectHandle,
            Uri uri,
            bool throwException = false) {
            return CreateGitNodeFromRepository(
                filePath,
                repository,
                GitNodeLoader.RepositorySource.Index,
                projectHandle,
                uri,
                throwException);
        }

        /// <summary>
        /// Shortcut that loads the version of filePath committed at HEAD.
        /// </summary>
        public static IGitNode CreateGitNodeFromHEAD(
            string filePath,
            Repository repository,
            int projectHandle,
            Uri uri,
            bool throwException = false) {
            return CreateGitNodeFromRepository(
                filePath,
                repository,
                GitNodeLoader.RepositorySource.Head,
                projectHandle,
                uri,
                throwException);
        }

        /// <summary>
        /// With throwException false, a missing object id or a failed load returns
        /// NullGitNode.Null; with it true, both raise a GitException, and any other exception is
        /// rethrown. Non-object files are classified by path alone once an object id exists,
        /// without reading their content.
        /// </summary>
        public static IGitNode CreateGitNodeFromRepository(
            string filePath,
            Repository repository,
            GitNodeLoader.RepositorySource source,
            int projectHandle,
            Uri uri,
            bool throwException = false) {
            try {
                var gitNode = NullGitNode.Null;
                // The file-name classification below uses the path taken from uri, while the
                // object id is looked up by filePath.
                var relativePath = FileSystemService.GetFilePath(uri);
                var objectId = GitNodeLoader.GetObjectId(filePath, repository, source);
                if (null == objectId && throwException) {
                    GitException.ThrowException($"Cannot load Git node of file '{relativePath}'.");
                } else if (null != objectId) {
                    if (IsElreviaObjectFileName(relativePath)) {
                        IMetaObject metaObject;
                        IObject @object;
                        bool isEditorObject;
                        if (GitNodeLoader.TryLoadFromRepository(
                            repository,
                            objectId,
                            out metaObject,
                            out @object,
                            out isEditorObject,
                            throwException)) {
                            gitNode = GitNodeReSyncImpl.CreateGitNodeReSyncImpl(
                                projectHandle,
                                uri,
                                metaObject,
                                @object,
                                isEditorObject);
                        } else {
                            if (throwException) {
                                GitException.ThrowException($"Cannot load Git node of file '{relativePath}'.");
                            }
                        }
                    } else {
                        if (IsGitInternalFileName(relativePath)) {
                            gitNode = CreateGitNodeInternalFileImpl(projectHandle, uri);
                        } else {
                            gitNode = CreateGitNodeForeignFileImpl(projectHandle, uri);
                        }
                    }
                }

                return gitNode;
            } catch {
                if (throwException) {
                    throw;
                }

                return NullGitNode.Null;
            }
        }

        /// <summary>
        /// Like CreateGitNodeFromRepository, but the caller supplies the object id directly. The
        /// null check throws inside the try, so a null id yields NullGitNode.Null unless
        /// throwException is set.
        /// </summary>
        public static IGitNode CreateGitNodeByObjectId(
            ObjectId objectId,
            Repository repository,
            int projectHandle,
            Uri uri,
            bool throwException = false) {
            try {
                if (objectId == null) {
                    throw new ArgumentNullException("objectId");
                }

                var gitNode = NullGitNode.Null;
                var relativePath = FileSystemService.GetFilePath(uri);
                if (IsElreviaObjectFileName(relativePath)) {
                    IMetaObject metaObject;
                    IObject @object;
                    bool isEditorObject;
                    if (GitNodeLoader.TryLoadFromRepository(
                        repository,
                        objectId,
                        out metaObject,
                        out @object,
                        out isEditorObject,
                        throwException)) {
                        gitNode = GitNodeReSyncImpl.CreateGitNodeReSyncImpl(
                            projectHandle,
                            uri,
                            metaObject,
                            @object,
                            isEditorObject);
                    } else if (throwException) {
                        GitException.ThrowException($"Cannot load Git node of file '{relativePath}'.");
                    }
                } else {
                    if (IsGitInternalFileName(relativePath)) {
                        gitNode = CreateGitNodeInternalFileImpl(projectHandle, uri);
                    } else {
                        gitNode = CreateGitNodeForeignFileImpl(projectHandle, uri);
                    }
                }

                return gitNode;
            } catch {
                if (throwException) {
                    throw;
                }

                return NullGitNode.Null;
            }
        }

        /// <summary>
        /// Construct a Deleted-GitNode subinstance from its workingtree URI and ProjectHandle
        /// 
        /// For this purpose, we need to access the index and use it to load a similar node.
        /// This similar node, is used as the base for the deleted node, even if it is not 
        /// exactly the same node. 
        /// 
        /// It could be solved differently but it would definitelly require to store
        /// the full Git node.
        /// 
        /// Nevertheless, for what we are currently doing, this should be enough.
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="gitRepository"></param>
        /// <param name="projectHandle"></param>
        /// <param name="objectGuid"></param>
        /// <param name="uri"></param>
        /// <returns></returns>
        public static IGitNode CreateDeletedWorkingTreeGitNode(string filePath, GitRepository gitRepository, int projectHandle, Guid objectGuid, Uri uri) {
            // The index is tried first without exceptions; only the name and dotted full name of
            // the node found are kept, while objectGuid and uri come from the caller.
            var gitNode = CreateGitNodeFromIndex(filePath, gitRepository.Repository, projectHandle, uri);
            if (gitNode.IsNull) {
                // When the index has a conflict for this path with no "ours" side, the "theirs"
                // version is loaded; otherwise HEAD is read, and that read throws if it fails.
                if (gitRepository.Repository.Index.Conflicts[filePath] != null && gitRepository.Repository.Index.Conflicts[filePath].Ours == null) {
                    gitNode = ConflictedFilesService.LoadConflictedGitNode(filePath, gitRepository, projectHandle, ConflictedObjectKind.Theirs);
                } else {
                    gitNode = CreateGitNodeFromHEAD(filePath, gitRepository.Repository, projectHandle, uri, true);
                }
            }

            return CreateDeletedGitNode(projectHandle, objectGuid, uri, gitNode.Name, gitNode.DottedFullName);
        }

        /// <summary>
        /// Object files become stubs carrying only identity, location and names; other files are
        /// rebuilt from their path alone.
        /// </summary>
        public static IGitNode CreateDeletedGitNode(int projectHandle, Guid objectGuid, Uri uri, string name, string dottedFullName) {
            var relativePath = FileSystemService.GetFilePath(uri);

            if (IsElreviaObjectFileName(relativePath)) {
                return CreateGitNodeStub(projectHandle, objectGuid, uri, name, dottedFullName);
            } else {
                if (IsGitInternalFileName(relativePath)) {
                    return CreateGitNodeInternalFileImpl(projectHandle, uri);
                } else {
                    return CreateGitNodeForeignFileImpl(projectHandle, uri);
                }
            }
        }

        /// <summary>
        /// Rebuilds the stub at the location the node had under oldName. The parent prefix is kept
        /// up to and including the last dot; for a root node LastIndexOf returns -1, so
        /// Substring(0, 0) leaves only the new component.
        /// </summary>
        public static IGitNode CreateOriginalGitNodeStubBeforeRenaming(string basePath, IPSNode currentNode, string oldName) {
            var uniqueDottedFullName = CreateUniqueDottedFullName(currentNode);
            var indexOfLastDot = uniqueDottedFullName.LastIndexOf('.');
            var uniqueDottedFullNameOld = uniqueDottedFullName.Substring(0, indexOfLastDot + 1) + GetUniqueDottedPathComponent(oldName, currentNode.ObjectGuid);

            string relativePathOld;
            Uri fullPathUriOld;
            ComputeRelativePathAndUri(basePath, currentNode, uniqueDottedFullNameOld, out relativePathOld, out fullPathUriOld);

            return CreateDeletedGitNode(currentNode.ProjectHandle, currentNode.ObjectGuid, fullPathUriOld, oldName, uniqueDottedFullNameOld);
        }

        /// <summary>
        /// Recomputes the location from oldParent's dotted name plus the node's current component;
        /// a null oldParent puts the node at the top level.
        /// </summary>
        public static IGitNode CreateOriginalGitNodeStubBeforeMoving(string basePath, IPSNode currentNode, IPSNode oldParent) {
            var uniqueDottedFullNameOld = (oldParent != null ? CreateUniqueDottedFullName(oldParent) + "." : string.Empty) + GetUniqueDottedPathComponent(currentNode.GetName(false), currentNode.ObjectGuid);

            string relativePathOld;
            Uri fullPathUriOld;
            ComputeRelativePathAndUri(basePath, currentNode, uniqueDottedFullNameOld, out relativePathOld, out fullPathUriOld);

            // If an ancestor was renamed as well, the computed old location may not exist, so the
            // file is looked up on disk instead.
            TryCorrectImplicitRenamingAfterMoving(basePath, currentNode, ref relativePathOld, ref fullPathUriOld);

            return CreateDeletedGitNode(currentNode.ProjectHandle, currentNode.ObjectGuid, fullPathUriOld, currentNode.GetName(false), uniqueDottedFullNameOld);
        }

        /// <summary>
        /// When no directory exists at the computed old path, this goes two directory levels up and
        /// searches recursively for a file named after the object's GUID. The first match, if any,
        /// replaces both the relative path and the URI; otherwise both are left as computed.
        /// </summary>
        private static void TryCorrectImplicitRenamingAfterMoving(string basePath, IPSNode currentNode, ref string oldRelativePath, ref Uri oldFullPathUri) {
            var fullPathOld = LongPath.Combine(basePath, oldRelativePath);
            if (!LongPathDirectory.Exists(fullPathOld)) {
                var parentOfParentDir = LongPath.GetDirectoryName(LongPath.GetDirectoryName(fullPathOld));
                var fileNameAsGuid = UtilsService.ComputeFileName(currentNode.ObjectGuid);
                var resourceDirs = LongPathDirectory.EnumerateFiles(parentOfParentDir, fileNameAsGuid, SearchOption.AllDirectories);
                if (resourceDirs.Any()) {
                    var resourceFile = resourceDirs.First();
                    oldRelativePath = FileSystemService.MakeRelative(resourceFile, basePath);
                    oldFullPathUri = FileSystemService.CreateFileUri(resourceFile);
                }
            }
        }

        /// <summary>
        /// shallowCheck chooses between an extension test and an exact file-name test; with
        /// mergeFilesAreCDSFiles, .ours and .theirs files count as object files under the shallow
        /// test. With throwException set, a failed load and any other exception both surface as a
        /// GitException with GitErrorCode.LoadingFailed, the latter carrying the original exception
        /// as inner exception.
        /// </summary>
        public static IGitNode LoadFromFile(int projectHandle, string fullFilePath, bool throwException = false, bool shallowCheck = true, bool mergeFilesAreCDSFiles = false) {
            try {
                var gitNode = NullGitNode.Null;
                var uri = FileSystemService.CreateFileUri(fullFilePath);
                if (IsElreviaObjectFileName(fullFilePath, shallowCheck, mergeFilesAreCDSFiles)) {
                    IMetaObject metaObject;
                    IObject @object;
                    bool isEditorObject;
                    if (GitNodeLoader.TryLoadFromFile(uri, out metaObject, out @object, out isEditorObject, throwException)) {
                        gitNode = GitNodeReSyncImpl.CreateGitNodeReSyncImpl(projectHandle, uri, metaObject, @object, isEditorObject);
                    } else {
                        if (throwException) {
                            GitException.ThrowException(
                                string.Format(
                                    Strings.Error_LoadingGitNodeFailed,
                                    fullFilePath),
                                null,
                                GitErrorCode.LoadingFailed);
                        }
                    }
                } else {
                    if (IsGitInternalFileName(fullFilePath, shallowCheck)) {
                        gitNode = CreateGitNodeInternalFileImpl(projectHandle, uri);
                    } else {
                        gitNode = CreateGitNodeForeignFileImpl(projectHandle, uri);
                    }
                }

                return gitNode;
            } catch (Exception exception) {
                if (throwException) {
                    GitException.ThrowException(
                        string.Format(
                            Strings.Error_LoadingFileFailed,
                            fullFilePath),
                        exception,
                        GitErrorCode.LoadingFailed);
                    throw;
                } else {
                    return NullGitNode.Null;
                }
            }
        }

        /// <summary>
        /// Builds a SyncImpl node for every project node whose type does not implement
        /// ITransientObject. Nodes are collected in a SortedSet, so order and duplicate removal
        /// follow IGitNode's comparison. A single failure, such as an overlong path, discards the
        /// whole set and returns an empty one unless throwException is set.
        /// </summary>
        public static ISet<IGitNode> LoadFromObjectMgr(int projectHandle, string basePath, bool throwException = false) {
            try {
                var gitNodes = new SortedSet<IGitNode>();
                var projectStructure = APEnvironment.ObjectMgr.GetProjectStructure(projectHandle) as IProjectStructure8;
                if (projectStructure != null) {
                    foreach (var psNode in projectStructure.GetAllNodes()) {
                        if (!typeof(ITransientObject).IsAssignableFrom(psNode.ObjectType)) {
                            var gitNode = CreateGitNodeSyncImpl(basePath, psNode);
                            gitNodes.Add(gitNode);
                        }
                    }
                } else {
                    if (throwException) {
                        throw new InvalidOperationException($"Project handle: '{projectHandle}' is invalid.");
                    }
                }

                return gitNodes;
            } catch {
                if (throwException) {
                    throw;
                }

                return new SortedSet<IGitNode>();
            }
        }

        /// <summary>
        /// Looks up a live project node only for object files; a missing node yields
        /// NullGitNode.Null, and any exception is swallowed.
        /// </summary>
        public static IGitNode LoadFromObjectMgr(int projectHandle, Guid objectGuid, Uri uri) {
            try {
                var gitNode = NullGitNode.Null;
                var relativePath = FileSystemService.GetFilePath(uri);
                if (IsElreviaObjectFileName(relativePath)) {
                    var psNode = APEnvironment.ObjectMgr.GetProjectStructure(projectHandle)?.FindNode(objectGuid, true);
                    if (psNode != null) {
                        gitNode = GitNodeSyncImpl.CreateGitNodeSyncImpl(uri, psNode);
                    }
                } else {
                    if (IsGitInternalFileName(relativePath)) {
                        gitNode = CreateGitNodeInternalFileImpl(projectHandle, uri);
                    } else {
                        gitNode = CreateGitNodeForeignFileImpl(projectHandle, uri);
                    }
                }

                return gitNode;
            } catch {
                return NullGitNode.Null;
            }
        }

        #region IStringRepresentableArgumentFactory

        /// <summary>
        /// Parses "Key::Value" pairs separated by "||". The four known keys default to empty
        /// strings so lookups never fail. Segments that do not split into exactly two parts are
        /// skipped, unknown keys are added, and a repeated key keeps its last value. Example:
        /// "ProjectHandle::3||GitPath::a/b.txt" gives ProjectHandle "3", GitPath "a/b.txt", and
        /// ObjectGuid and GitSha1 empty.
        /// </summary>
        private static Dictionary<string, string> SplitStringRepresentation(string stringRepresentation) {
            var kvp = new Dictionary<string, string>();
            kvp.Add("ProjectHandle", string.Empty);
            kvp.Add("ObjectGuid", string.Empty);
            kvp.Add("GitPath", string.Empty);
            kvp.Add("GitSha1", string.Empty);

            foreach (var kvpString in stringRepresentation.Split(new string[] { "||" }, StringSplitOptions.None)) {
                var ks = kvpString.Split(new string[] { "::" }, StringSplitOptions.None);
                if (ks.Length == 2) {
                    kvp[ks[0]] = ks[1];
                }
            }

            return kvp;
        }

        /// <summary>
        /// Requires a non-empty ProjectHandle and at least one of ObjectGuid or GitPath; the
        /// handle's numeric format and the GUID's syntax are not checked here.
        /// </summary>
        public bool Accepts(string stringRepresentation) {
            var kvp = SplitStringRepresentation(stringRepresentation);
            var projectHandle = kvp["ProjectHandle"];
            if (string.IsNullOrEmpty(projectHandle)) {
                return false;
            }

            return !(string.IsNullOrEmpty(kvp["ObjectGuid"]) && string.IsNullOrEmpty(kvp["GitPath"]));
        }

        /// <summary>
        /// Chooses one path by priority: a SHA with a Git working tree reads the commit's tree
        /// entry; otherwise a parsable GUID goes through the project structure or Git status;
        /// otherwise the GitPath is classified by name. int.Parse throws if ProjectHandle is not a
        /// number. A SHA whose commit or tree entry is missing returns NullGitNode.Null without
        /// trying the GUID.
        /// </summary>
        public object CreateFromStringRepresentation(string stringRepresentation) {
            var gitNode = NullGitNode.Null;
            var kvp = SplitStringRepresentation(stringRepresentation);
            var projectHandle = int.Parse(kvp["ProjectHandle"]);
            var isValidGuid = Guid.TryParse(kvp["ObjectGuid"], out Guid objectGuid);
            var gitPath = kvp["GitPath"];
            var gitSha1 = kvp["GitSha1"];
            var isValidSha1 = !string.IsNullOrEmpty(gitSha1);
            var hasGitWorkingTree = WorkingTreeService.Singleton.HasGitWorkingTree(projectHandle);
            var workingTree = hasGitWorkingTree ? WorkingTreeService.Singleton[projectHandle] : null;

            if (isValidSha1 && hasGitWorkingTree) {
                var commit = workingTree.GitRepository.Repository.Lookup<Commit>(gitSha1);
                var treeEntry = commit?.Tree?[gitPath];

                if (null != commit && null != treeEntry) {
                    gitNode = CreateGitNode(projectHandle, treeEntry, commit.Sha);
                }
            } else if (isValidGuid) {
                gitNode = CreateGitNodeSyncImplForStringRepresentation(gitNode, projectHandle, objectGuid, hasGitWorkingTree, workingTree);
            } else {
                if (IsGitInternalFileName(gitPath)) {
                    gitNode = CreateGitNodeInternalFileImpl(projectHandle, FileSystemService.CreateFileUri(gitPath));
                } else {
                    gitNode = CreateGitNodeForeignFileImpl(projectHandle, FileSystemService.CreateFileUri(gitPath));
                }
            }

            return gitNode;
        }

        private static IGitNode CreateGitNodeSyncImplForStringRepresentation(
            IGitNode gitNode,
            int projectHandle,
            Guid objectGuid,
            bool hasGitWorkingTree,
            WorkingTree workingTree) {
            // The live node is used only when a working tree exists, since its full path is the
            // base for the node's location.
            var psNode = APEnvironment.ObjectMgr.GetProjectStructure(projectHandle)?.FindNode(objectGuid, true);

            if (null != psNode && hasGitWorkingTree) {
                gitNode = CreateGitNodeSyncImpl(workingTree.WorkingTreeRepository.FullPath, psNode);
            } else {
                // Otherwise, a status entry for the same GUID that is deleted from the working
                // directory or the index supplies the node. With no working tree, deletedEntries
                // is null and the NullGitNode passed in is returned.
                var deletedEntries = workingTree?.GitStatus().Where(entry => entry.GitNode.ObjectGuid == objectGuid && (entry.GitObjectStatus == GitObjectStatus.DeletedFromWorkdir || entry.GitObjectStatus == GitObjectStatus.DeletedFromIndex));
                if (deletedEntries != null && deletedEntries.Any()) {
                    var node = deletedEntries?.Select(entry => entry.GitNode)?.First();
                    if (null != node) {
                        gitNode = node;
                    }
                }
            }

            return gitNode;
        }

        #endregion

        #region Utility

        /// <summary>
        /// The shallow test matches any path ending in these names, so "x.gitignore" counts; the
        /// deep test needs the file name to be exactly ".gitignore" or ".gitattributes",
        /// case-insensitively.
        /// </summary>
        internal static bool IsGitInternalFileName(string filePath, bool shallowCheck = true) {
            var retVal = false;
            if (shallowCheck) {
                retVal = filePath.EndsWith(".gitignore", StringComparison.OrdinalIgnoreCase)
                    || filePath.EndsWith(".gitattributes", StringComparison.OrdinalIgnoreCase);
            } else {
                var ext = LongPath.GetFileName(filePath);
                retVal = string.Equals(ext, ".gitignore", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(ext, ".gitattributes", StringComparison.OrdinalIgnoreCase);
            }

            return retVal;
        }

        /// <summary>
        /// The deep test accepts only a file name of the form "&lt;guid&gt;.object" with exactly
        /// one dot, whatever the directories are; the shallow test looks only at the extension.
        /// </summary>
        internal static bool IsElreviaObjectFileName(string filePath, bool shallowCheck = true, bool mergeFilesAreCDSFiles = false) {
            var retVal = false;
            if (shallowCheck) {
                retVal = filePath.EndsWith(".object", StringComparison.OrdinalIgnoreCase);
                if (mergeFilesAreCDSFiles && !retVal) {
                    retVal |= filePath.EndsWith(".ours", StringComparison.OrdinalIgnoreCase)
                    || filePath.EndsWith(".theirs", StringComparison.OrdinalIgnoreCase);
                }
            } else {
                var tokens = LongPath.GetFileName(filePath).Split('.');

                Guid guid;
                retVal = null != tokens && tokens.Count() == 2 && Guid.TryParse(tokens[0], out guid) &&
                         string.Equals("." + tokens[1], ".object", StringComparison.OrdinalIgnoreCase);
            }

            return retVal;
        }

        /// <summary>
        /// Absolute URIs are made relative to basePath, while relative URIs are used as given. Only
        /// object and stub nodes get GUID suffixes and the file name removed; other nodes show
        /// their plain relative path.
        /// </summary>
        internal static string GenerateDisplayPath(string basePath, IGitNode gitNode) {
            if (string.IsNullOrWhiteSpace(basePath)) {
                throw new ArgumentException("'basePath' cannot be null or whitespace.", "basePath");
            }

            if (gitNode == null) {
                throw new ArgumentNullException("gitNode");
            }

            if (gitNode.IsNull) {
                return Strings.NullGitNode_DisplayPath;
            }

            string relativePath;
            if (gitNode.Uri.IsAbsoluteUri) {
                relativePath = FileSystemService.MakeRelative(gitNode.Uri.LocalPath, basePath);
            } else {
                relativePath = gitNode.Uri.OriginalString;
            }

            if (gitNode.IsElreviaObject || gitNode.IsElreviaObjectStub) {
                return MakeDisplayPath(relativePath);
            } else {
                return relativePath;
            }
        }

        /// <summary>
        /// Drops the last segment, the file itself, and strips the GUID suffix from each directory,
        /// joining with the platform separator. Example: "a_1234abcd/b_c_5678ef01/x.object" becomes
        /// "a" + separator + "b_c". A path with a single segment yields an empty string.
        /// </summary>
        private static string MakeDisplayPath(string relativePath) {
            var url = relativePath.Split(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);
            var builder = new StringBuilder();
            for (int i = 0; i < url.Length - 1; i++) {
                if (i == 0) {
                    builder.Append(RemoveGuid(url[i]));
                } else {
                    builder.AppendFormat("{0}{1}", Path.DirectorySeparatorChar, RemoveGuid(url[i]));
                }
            }

            return builder.ToString();
        }

        private static string RemoveGuid(string component) {
            // RemoveEmptyEntries collapses consecutive underscores, so "my__x_1234abcd" splits
            // into three parts and becomes "my_x". A component without an underscore is returned
            // unchanged.
            var nameGuid = component.Split(new[] { NAME_GUID_SEPERATOR }, StringSplitOptions.RemoveEmptyEntries);
            if (nameGuid.Length == 2) {
                return nameGuid[0];
            } else if (nameGuid.Length > 2) {
                return string.Join("_", nameGuid.Take(nameGuid.Length - 1));
            } else {
                return component;
            }
        }
        #endregion
    }
}
