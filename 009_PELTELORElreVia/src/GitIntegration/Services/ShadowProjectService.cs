/*
 * Creates read-only temporary "shadow" projects from git nodes and keeps them by handle until
 * CloseShadowProject closes them. CreateShadowProject takes every node the working tree has
 * stored, swaps in the given node and builds a project from that list. CreateMinimalShadowProject
 * builds a project from only the given node and its chain of ancestors. It takes these either from
 * the working-tree status (HEAD, index or working tree) or from a commit's history, climbing by
 * each node's parent object guid until a guid is empty. Both methods register the new project in
 * m_tmpHandles, keyed by its handle.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Git;
using PELTELOR.ElreVia.Git.GitNode;
using PELTELOR.ElreVia.GitIntegration.GitNode;
using PELTELOR.ElreVia.GitShared;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.Services;
using PELTELOR.ElreVia.Git.WorkingTree;
using PELTELOR.ElreVia.Git.WorkingTree.GitRepository;
using PELTELOR.ElreVia.Utilities;
using LibGit2Sharp;

namespace PELTELOR.ElreVia.GitIntegration.Services
{
    public class ShadowProjectService
    {
        /// <summary>
        /// The placeholder takes a new guid, so each shadow project gets a file name of its own.
        /// </summary>
        private const string TEMPORARY_PROJECT_FILE = @"temporary{0}.project";
        /// <summary>
        /// Keys are handles of the temporary projects, not of the source projects;
        /// CloseShadowProject closes only handles found here.
        /// </summary>
        private readonly Dictionary<int, IProject> m_tmpHandles = new Dictionary<int, IProject>();
        /// <summary>
        /// Relative to the process's current directory, not to the repository.
        /// </summary>
        private static readonly string temporaryProjectDir = Path.Combine(@".", @"cds_tmp");

        public Dictionary<int, IProject> OpenShadowProjects => m_tmpHandles;

        /// <summary>
        /// The HEAD check runs before CheckParameters, so it indexes WorkingTreeService with a
        /// handle that has not yet been validated. commitSha and fallbackSha are used only for the
        /// Commit source.
        /// </summary>
        public int CreateMinimalShadowProject(int nProjectHandle, IGitNode gitNode, GitNodeSource gitProjectSource, string commitSha = "", string fallbackSha = "")
        {
            if (gitProjectSource == GitNodeSource.Head &&
                WorkingTreeService.Singleton[nProjectHandle].HeadTip == null)
            {
                GitException.ThrowException("Cannot create a minimal shadow project if no head is present", null, GitErrorCode.HeadNotFound);
            }

            CheckParameters(nProjectHandle, gitNode);
            IList<IGitNode> cachedNodes;
            switch (gitProjectSource)
            {
                case GitNodeSource.Head:
                case GitNodeSource.Index:
                case GitNodeSource.Working:
                {
                    // Head, Index and Working all read the current status; gitProjectSource then
                    // decides which version of each ancestor is used.
                    var gitStatus = WorkingTreeService.Singleton[nProjectHandle].GitStatus();
                    cachedNodes = GetNodesFromStatus(nProjectHandle, gitStatus, gitNode, gitProjectSource);
                    break;
                }

                case GitNodeSource.Commit:
                {
                    CheckCommitSha(commitSha);
                    cachedNodes = GetNodesFromHistory(nProjectHandle, gitNode, commitSha, fallbackSha);
                    break;
                }

                // History and any other source end here.
                default:
                    throw new NotSupportedException($@"GitNodeSource {gitProjectSource} is currently unsupported");
            }

            var dataSource = new ProjectDataSource(cachedNodes);

            // The cached nodes are the project's only content, and the project is opened with
            // ProjectAttributes.ReadOnly.
            var tmpProject = ((IProjects5) APEnvironment.Engine.Projects).CreateProject(temporaryProjectDir,
                string.Format(TEMPORARY_PROJECT_FILE, Guid.NewGuid().ToString("N")),
                APEnvironment.ProfileName, APEnvironment.Profile, dataSource, ProjectAttributes.ReadOnly);

            // Dictionary.Add throws if the handle is already registered.
            m_tmpHandles.Add(tmpProject.Handle, tmpProject);

            return tmpProject.Handle;
        }

        private void CheckCommitSha(string commitSha)
        {
            if (string.IsNullOrWhiteSpace(commitSha))
            {
                throw new ArgumentException(@"'commitSha' cannot be null or whitespace.", nameof(commitSha));
            }
        }

        /// <summary>
        /// Returns the node first, followed by its ancestors, nearest first. Paths are derived from
        /// the node's own path: for "project/X/Y/n.object", the last two segments are dropped to
        /// give "project/X", where the parent is looked up as "project/X/{guid}.object". Each
        /// further step drops one more segment, and the walk stops at an empty parent guid or when
        /// the path becomes "project".
        /// </summary>
        private LList<IGitNode> GetNodesFromHistory(int nProjectHandle, IGitNode gitNode, string commitSha,
            string fallbackSha)
        {
            var nodeCache = new LList<IGitNode>();

            var parentGuid = NodeService.GetParentObjectGuid(gitNode.MetaObject);

			var workingTreeRepository = WorkingTreeService.Singleton[nProjectHandle].GitRepository.WorkingDirectoryPath;
            // OriginalString is tested so that a relative Uri is kept as given; only rooted paths
            // are made relative to the working directory.
            var absoluteFilePath = gitNode.Uri.OriginalString;
            if (LongPath.IsPathRooted(absoluteFilePath))
                absoluteFilePath = FileSystemService.MakeRelative(gitNode.Uri.LocalPath, workingTreeRepository);

            // Splits on '/' after unifying separators, so Windows-style paths split the same way.
            var absolutePathSegments = FileSystemService.UnifyPathSeparatorToUnix(absoluteFilePath).Split(Path.AltDirectorySeparatorChar);
            Array.Resize(ref absolutePathSegments, absolutePathSegments.Length - 2);
            // Path.Combine joins with the platform separator, which is why the result is unified
            // again.
            var parentNodePath = FileSystemService.UnifyPathSeparatorToUnix(Path.Combine(absolutePathSegments));

            nodeCache.Add(gitNode);
            while (parentGuid != Guid.Empty && parentNodePath != @"project") {
                var parentNode = LoadNodeFromRepository(parentNodePath, nProjectHandle, parentGuid, commitSha, fallbackSha);

                // A missing ancestor is treated as an error rather than as the end of a shorter
                // chain.
                if (parentNode.IsNull)
                {
                    GitException.ThrowException(@"GitNode is null", null, GitErrorCode.InvalidGitNode);
                }

                nodeCache.Add(parentNode);
                parentGuid = NodeService.GetParentObjectGuid(parentNode?.MetaObject);
                Array.Resize(ref absolutePathSegments, absolutePathSegments.Length - 1);
                parentNodePath = FileSystemService.UnifyPathSeparatorToUnix(Path.Combine(absolutePathSegments));
            }

            return nodeCache;
        }

        /// <summary>
        /// Finds the parent file in the history reachable from commitSha; if that history has no
        /// entry for the path, the same search runs from fallbackSha, and its result, possibly
        /// NullGitNode, is returned.
        /// </summary>
        private IGitNode LoadNodeFromRepository(string parentPath, int nProjectHandle, Guid parentGuid, string commitSha, string fallbackSha)
        {
            IGitNode gitNode = null;
            var repository = WorkingTreeService.Singleton[nProjectHandle].GitRepository.Repository;
            // The guid is written as 32 lower-case hex digits without dashes.
            var relativeObjectPath = $@"{parentPath}{Path.AltDirectorySeparatorChar}{parentGuid.ToString("N").ToLowerInvariant()}.object";

            // CreateNodeFromHistory uses only the first entry this walk yields.
            var commitFilter = new CommitFilter {SortBy = CommitSortStrategies.Topological, IncludeReachableFrom = commitSha};
            var nodeHistory = GitRepository.FullHistory(repository, relativeObjectPath, commitFilter);

            if (nodeHistory.Any())
            {
                gitNode = CreateNodeFromHistory(nProjectHandle, commitSha, relativeObjectPath, nodeHistory);
            }
            else
            {
                var fallbackCommitFilter = new CommitFilter {SortBy = CommitSortStrategies.Topological, IncludeReachableFrom = fallbackSha};
                nodeHistory = GitRepository.FullHistory(repository, relativeObjectPath, fallbackCommitFilter);
                gitNode = CreateNodeFromHistory(nProjectHandle, fallbackSha, relativeObjectPath, nodeHistory);
            }

            return gitNode;
        }

        /// <summary>
        /// Reads the file from the tree of the first history entry's commit and tags the node with
        /// commitSha, which is the sha the search started from and not necessarily that entry's
        /// commit. parentNodePath receives the full relative object path. Returns NullGitNode when
        /// the history is empty or that tree has no entry at the path.
        /// </summary>
        private static IGitNode CreateNodeFromHistory(int nProjectHandle, string commitSha,
            string parentNodePath, IEnumerable<GitLogEntry> objectHistory)
        {
            IGitNode gitNode = NullGitNode.Null;
            var cachedHistory = objectHistory.ToLList();

            if (cachedHistory.Any())
            {
				var treeEntry = cachedHistory[0]?.Commit?.Tree?[parentNodePath];
                if (null != treeEntry)
                    gitNode = GitNodeFactory.CreateGitNode(nProjectHandle, treeEntry, commitSha);
            }

            return gitNode;
        }

        /// <summary>
        /// Returns the node (or, for a stub, its loaded replacement) followed by its ancestors,
        /// nearest first.
        /// </summary>
        private LList<IGitNode> GetNodesFromStatus(int nProjectHandle, GitRepositoryStatus gitStatus, IGitNode gitNode,
            GitNodeSource gitNodeSource)
        {
            var nodeCache = new LList<IGitNode>();

            var parentGuid = NodeService.GetParentObjectGuid(gitNode?.MetaObject);

            // A stub is replaced by the full node: for Index it comes from the index, with HEAD as
            // fallback; for Head it comes from HEAD. For Working no replacement is loaded, so
            // parentNode stays null and InvalidGitNode is thrown.
            if (gitNode != null && gitNode.IsElreviaObjectStub)
            {
                IGitNode parentNode = null;
				var workingTreeRepository = WorkingTreeService.Singleton[nProjectHandle].GitRepository.WorkingDirectoryPath;
                var relativeFilePath = FileSystemService.MakeRelative(gitNode.Uri.LocalPath, workingTreeRepository);

                if (gitNodeSource == GitNodeSource.Index)
                {
                    parentNode = GitNodeFactory.CreateGitNodeFromIndex(relativeFilePath, WorkingTreeService.Singleton[nProjectHandle].GitRepository.Repository, nProjectHandle, gitNode.Uri, false);
					if (parentNode.IsNull)
					{
						parentNode = GitNodeFactory.CreateGitNodeFromHEAD(relativeFilePath, WorkingTreeService.Singleton[nProjectHandle].GitRepository.Repository, nProjectHandle, gitNode.Uri, false);
					}
				}
                else if (gitNodeSource == GitNodeSource.Head)
                {
                    parentNode = GitNodeFactory.CreateGitNodeFromHEAD(relativeFilePath, WorkingTreeService.Singleton[nProjectHandle].GitRepository.Repository, nProjectHandle, gitNode.Uri, false);
                }

                if (parentNode == null || parentNode.IsNull)
	            {
                    GitException.ThrowException(@"GitNode is null", null, GitErrorCode.InvalidGitNode);
                }

                nodeCache.Add(parentNode);

                // The parent chain continues from the loaded node, so its parent guid is read
                // again here.
                parentGuid = NodeService.GetParentObjectGuid(parentNode?.MetaObject);
            }
            else
            {
                nodeCache.Add(gitNode);
            }

            // Each step resolves one ancestor by guid through LoadNodes; a NullGitNode result
            // aborts with InvalidGitNode.
            while (parentGuid != Guid.Empty)
            {
                var parentNode = LoadNodes(nProjectHandle, gitStatus, parentGuid, gitNodeSource);

                if (parentNode.IsNull)
                {
                    GitException.ThrowException(@"GitNode is null", null, GitErrorCode.InvalidGitNode);
                }

                nodeCache.Add(parentNode);

                parentGuid = NodeService.GetParentObjectGuid(parentNode?.MetaObject);
            }

            return nodeCache;
        }

        /// <summary>
        /// Chooses which version of one ancestor to use. Working always takes the working-tree
        /// entry, and Index takes the index entry when one exists. Otherwise (Head, or Index with
        /// no index entry), the working-tree node is used when it is unaltered or renamed without a
        /// preceding deletion; in every other case the file is read from HEAD.
        /// </summary>
        private static IGitNode LoadNodes(int nProjectHandle, GitRepositoryStatus gitStatus, Guid parentGuid,
            GitNodeSource nodeSource)
        {
            IGitNode gitNode = null;

            // An unchanged parent has no status entry: HEAD, index and working tree hold the same file.
            if (!gitStatus.TryGetValue(parentGuid, out _))
            {
                return WorkingTreeService.Singleton[nProjectHandle].GetGitNode(parentGuid);
            }

            var indexEntry = gitStatus.GetIndexStatusEntry(parentGuid);
            var workingTreeEntry = gitStatus.GetWorkingTreeStatusEntry(parentGuid);
            var previousWorkingTree = gitStatus[parentGuid].GetPreviousWorkingTreeStatus();

            if (nodeSource == GitNodeSource.Working)
            {
                gitNode = workingTreeEntry.GitNode;
			}
			else if (nodeSource == GitNodeSource.Index && null != indexEntry)
			{
				gitNode = indexEntry.GitNode;
			}
			else if (workingTreeEntry.GitObjectStatus == GitObjectStatus.Unaltered ||
                workingTreeEntry.GitObjectStatus == GitObjectStatus.RenamedInWorkdir && (null == previousWorkingTree || previousWorkingTree.GitObjectStatus != GitObjectStatus.DeletedFromWorkdir))
            {
                gitNode = workingTreeEntry.GitNode;
            }
            else
            {
                // For a rename, the HEAD version lives under the previous path, so the previous
                // status entry supplies both the path and the Uri.
                if (workingTreeEntry.GitObjectStatus == GitObjectStatus.RenamedInWorkdir)
                {
                    workingTreeEntry = previousWorkingTree;
                }

                gitNode =
                    GitNodeFactory.CreateGitNodeFromHEAD(workingTreeEntry.ObjectFilePath, WorkingTreeService.Singleton[nProjectHandle].GitRepository.Repository, nProjectHandle,
                        workingTreeEntry.GitNode.Uri, false);
                // If HEAD has nothing at that path, the path from the previous index status entry
                // is tried instead.
                if(gitNode.IsNull)
                {
                    var indexStatE = gitStatus[parentGuid].GetPreviousIndexStatus();
                    gitNode = GitNodeFactory.CreateGitNodeFromHEAD(indexStatE.ObjectFilePath, WorkingTreeService.Singleton[nProjectHandle].GitRepository.Repository, nProjectHandle,
						indexStatE.GitNode.Uri, false);
                }
            }

            return gitNode;
        }


        /// <summary>
        /// Creates a shadow project based on the given git node.
        /// </summary>
        /// <param name="nProjectHandle">Project handle that is used to retrieve the according working tree</param>
        /// <param name="gitNode">Git node representing the revision of the working tree based snapshot node</param>
        /// <returns>Handle of the temporary created project</returns>
        public int CreateShadowProject(int nProjectHandle, IGitNode gitNode)
        {

            CheckParameters(nProjectHandle, gitNode);


            // Starts from every node stored for the working tree, so the shadow project mirrors
            // the whole project with one node replaced.
            var gitNodes = WorkingTreeService.Singleton[nProjectHandle].WorkingTreeRepository.LoadFromFile();
            if (gitNodes.Any(node => node.ObjectGuid == gitNode.ObjectGuid))
            {
				// Remove all tmpHandles containing node with same object guid as gitNode.
				// This might happen, when two nodes from the same project are open and different changes are made in these nodes.
				// Then, the preview will be shown for the first node that is opened because in the second node, the object guid is already in the node cache.
				gitNodes.Remove(gitNodes.First(node => node.ObjectGuid == gitNode.ObjectGuid));
			}
            // Only the first node with the same guid was removed above, so the list now holds the
            // given node plus all the others.
            gitNodes.Add(gitNode);

            // NullGitNode entries are dropped before they reach the data source.
            var dataSource = new ProjectDataSource(gitNodes.Where(node => !node.IsNull).ToLList());

            var tmpProject = ((IProjects5) APEnvironment.Engine.Projects).CreateProject(temporaryProjectDir,
                string.Format(TEMPORARY_PROJECT_FILE, Guid.NewGuid().ToString("N")),
                APEnvironment.ProfileName, APEnvironment.Profile, dataSource, ProjectAttributes.ReadOnly);

            m_tmpHandles.Add(tmpProject.Handle,tmpProject);

            return tmpProject.Handle;
        }

        /// <summary>
        /// Validation shared by both creators: a negative handle raises ArgumentException, a handle
        /// without a working tree raises InvalidOperationException, and a null node raises
        /// ArgumentNullException.
        /// </summary>
        private static void CheckParameters(int nProjectHandle, IGitNode gitNode)
        {
            if (nProjectHandle < 0)
            {
                throw new ArgumentException($@"nProjectHandle {nProjectHandle} is not valid");
            }

            if (!WorkingTreeService.Singleton.ContainsProject(nProjectHandle))
            {
                throw new InvalidOperationException(
                    $@"There is no workingtree for project handle {nProjectHandle}");
            }

            if (gitNode == null)
            {
                throw new ArgumentNullException(nameof(gitNode));
            }
        }

        /// <summary>
        /// Expects a shadow project handle returned by one of the Create methods; any other handle
        /// is ignored. The entry is removed even when the engine no longer finds the project.
        /// </summary>
        public void CloseShadowProject(int nProjectHandle)
        {
            if (m_tmpHandles.ContainsKey(nProjectHandle))
            {
                APEnvironment.Engine.Projects.GetProjectByHandle(nProjectHandle)?.Close();
                m_tmpHandles.Remove(nProjectHandle);
            }
        }
    }
}
