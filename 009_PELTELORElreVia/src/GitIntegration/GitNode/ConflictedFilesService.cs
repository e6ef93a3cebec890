/*
 * Reads one side (ours or theirs) of a merge conflict straight from the libgit2 index, and either
 * turns it into a git node or writes it over the working-tree file. LoadConflictedGitNode and
 * ReplaceObjectOnDisk both go through GetConflictedObjectStream, which maps a
 * working-directory-relative path to its conflict entry and streams the chosen side's blob.
 * ReplaceObjectOnDisk first loads the chosen side as a node to decide whether to overwrite or
 * delete the file. HasConflict reports, for a project handle, which sides a path has.
 */
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Git.GitNode;
using PELTELOR.ElreVia.Git.Services;
using PELTELOR.ElreVia.Git.WorkingTree.GitRepository;
using PELTELOR.ElreVia.Utilities;
using LibGit2Sharp;
using System.IO;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Git;
using PELTELOR.ElreVia.GitShared;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.WorkingTree;

namespace PELTELOR.ElreVia.GitIntegration.GitNode
{
    static class ConflictedFilesService
    {
        /// <summary>
        /// These extensions are swapped onto the object path in LoadConflictedGitNode;
        /// Path.ChangeExtension replaces only the last extension, so "a/b.object" becomes
        /// "a/b.ours".
        /// </summary>
        internal const string OURS_FILE_EXT = @".ours";
        internal const string THEIRS_FILE_EXT = @".theirs";

        /// <summary>
        /// Returns null when the blob cannot be parsed as a node, and throws via
        /// GetConflictedObjectStream when the path has no conflict entry.
        /// </summary>
        internal static IGitNode LoadConflictedGitNode(string fullFilePath, GitRepository gitRepository, int projectHandle,
            ConflictedObjectKind objectKind)
        {
            var workingDirectoryPath = gitRepository.WorkingDirectoryPath;

            var gitInheritanceResolveFile = objectKind == ConflictedObjectKind.Ours
                    ? Path.ChangeExtension(fullFilePath, OURS_FILE_EXT)
                    : Path.ChangeExtension(fullFilePath, THEIRS_FILE_EXT);

            string relativeFilePath;
            // A rooted path is made relative for the index lookup and kept unchanged as the node's
            // Uri; a relative path is used as-is for the lookup, and the Uri is built from the
            // working directory plus the .ours/.theirs file name.
            if (LongPath.IsPathRooted(fullFilePath))
            {
                relativeFilePath = FileSystemService.MakeRelative(fullFilePath, workingDirectoryPath);
            }
            else
            {
                relativeFilePath = fullFilePath;
                fullFilePath = FileSystemService.UnifyPathSeparatorToUnix(Path.Combine(workingDirectoryPath, gitInheritanceResolveFile));
            }

            // TryLoadFromStream receives whatever GetConflictedObjectStream returns, including
            // null when the chosen side is missing.
            if (GitNodeLoader.TryLoadFromStream(GetConflictedObjectStream(gitRepository, relativeFilePath, objectKind), out var metaObject,
                out var cdsObject, out _,false))
            {
                return GitNodeReSyncImpl.CreateGitNodeReSyncImpl(projectHandle, new System.Uri(fullFilePath), metaObject, cdsObject, false);
            }

            return null;
        }

        private static Stream GetConflictedObjectStream(GitRepository gitRepository, string relativePath, ConflictedObjectKind objectKind)
        {
            var gitResolveRepository = gitRepository.Repository;
            // As in resolving by object, a path that is not conflicted is refused.
            var conflict = gitResolveRepository.Index.Conflicts[FileSystemService.UnifyPathSeparatorToUnix(relativePath)]
                ?? throw new System.ArgumentException($"{nameof(relativePath)}: '{relativePath}' is not conflicted.");
            // Ours is index stage 2 and Theirs stage 3; either one is null when that side has no
            // version of the file, as in a modify/delete conflict.
            var conflictedEntry = objectKind == ConflictedObjectKind.Ours
                ? conflict.Ours
                : conflict.Theirs;

            // Lookup plus the as-cast yields null when the id is not found or is not a blob, so
            // the method can also return null in those cases.
            var conflictedObject = conflictedEntry == null
                ? null
                : gitResolveRepository.Lookup(conflictedEntry.Id) as Blob;

            if (conflictedEntry == null)
            {
                return null;
            }

            // FilteringOptions with the entry's path applies that path's git filters, such as
            // line-ending conversion, just as a checkout of the file would.
            return conflictedObject?.GetContentStream(new FilteringOptions(conflictedEntry.Path));
        }

        /// <summary>
        /// For a non-ElreVia file, the passed node is reused and only its bytes are replaced; for
        /// an ElreVia object whose chosen side cannot be loaded, the file is deleted instead.
        /// </summary>
        internal static void ReplaceObjectOnDisk(GitRepository gitRepository, IGitNode gitNode, ConflictedObjectKind objectKind)
        {
            // To resolve conflicts, first the gitNode is loaded, so if it is not elrevia object
            // this means it is a not a conflicted object
            IGitNode resolveGitNode = gitNode.IsElreviaObject
                ? LoadConflictedGitNode(gitNode.Uri.LocalPath, gitRepository, gitNode.ProjectHandle, objectKind)
                : gitNode;

            if (resolveGitNode != null)
            {
                var absoluteNodeFilePath = resolveGitNode.Uri.LocalPath;
                var relativeObjectPath = FileSystemService.MakeRelative(absoluteNodeFilePath, gitRepository.WorkingDirectoryPath);

                var resolveStream = GetConflictedObjectStream(gitRepository, relativeObjectPath, objectKind);
                if (resolveStream != null)
                {
                    // FileMode.Create truncates an existing file, so afterwards the file holds
                    // exactly the chosen side's content.
                    using (var fileStream = LongPathFile.Open(absoluteNodeFilePath, FileMode.Create))
                    {
                        resolveStream.CopyTo(fileStream);
                    }
                }
            }
            else
            {
				LongPathFile.SafeDeleteFile(gitNode.Uri.LocalPath);
            }
        }

        /// <summary>
        /// The path goes to the index unchanged, without the separator unification used in
        /// GetConflictedObjectStream; a path with no conflict returns false with both outs false.
        /// </summary>
        internal static bool HasConflict(int projectHandle, string relativePath, out bool hasOurs, out bool hasTheirs)
        {
            var libGitConflict = WorkingTreeService.Singleton[projectHandle].GitRepository.Repository.Index.Conflicts[relativePath];

            hasOurs = (libGitConflict?.Ours != null);
            hasTheirs = (libGitConflict?.Theirs != null);

            return hasOurs | hasTheirs;
        }
    }
}
