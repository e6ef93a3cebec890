using PELTELOR.ElreVia.Git.Services;
using PELTELOR.ElreVia.Utilities;
using System;
using System.IO;

namespace PELTELOR.ElreVia.Git.WorkingTree.WorkingTreeRepository
{
    static class WorkingTreeRepositoryFactory
    {
        /// <summary>
        /// creates a new, clean directory for a working tree (git repo)
        /// </summary>
        /// <param name="projectHandle"></param>
        /// <param name="fullPath"></param>
        /// <returns></returns>
        internal static IWorkingTreeRepository CreateWorkingTreeRepository(Int32 projectHandle, String fullPath)
        {
            // Rejects relative paths before creating anything, so no directory is ever made
            // relative to the working directory.
            if (!Path.IsPathRooted(fullPath) || !FileSystemService.IsValidWorkingTreeDirectory(fullPath))
            {
                throw new ArgumentException("fullPath: '" + fullPath + "' is not a valid full path.");
            }
            LongPathDirectory.CreateDirectory(fullPath, true, false);
            return new WorkingTreeRepository(projectHandle, fullPath);
        }
    }
}
