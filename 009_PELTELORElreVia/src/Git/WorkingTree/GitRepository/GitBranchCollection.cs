/*
 * Wraps a LibGit2Sharp branch collection behind IGitBranchCollection and turns each native branch
 * it hands out into a new GitBranch wrapper at the moment it is accessed. Lookups by name, TryGet
 * and Contains all go through the one indexer, and enumeration is lazy, so no wrapper is kept
 * between calls. Instances are created through CreateGitBranchCollection, which rejects a null
 * collection, so the members read the wrapped collection without null checks.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

using PELTELOR.ElreVia.Git.GitIntegration;


namespace PELTELOR.ElreVia.Git.WorkingTree.GitRepository
{
    #region GitBranchCollection
    /// <summary> 
    /// Member of the implementation of IGitBranchCollection delegates to the wrapped LibGit2Sharp.BranchCollection
    /// <see cref="WorkingTree.GitRepository.GitBranchCollection"/> 
    /// </summary> 
    /// <remarks> 
    /// Used class: LibGit2Sharp.BranchCollection, LibGit2Sharp.Branch
    /// </remarks> 
    public class GitBranchCollection : IGitBranchCollection
    {
        #region member

        /// <summary>
        /// Set once by the constructor and read by every member; nothing here copies or caches its
        /// branches.
        /// </summary>
        private readonly LibGit2Sharp.BranchCollection m_branchCollection;

        #endregion member

        #region constructors
        private GitBranchCollection()
        {

        }

        private GitBranchCollection(GitBranchCollection gitBranchCollection) : this()
        {

        }

        private GitBranchCollection(LibGit2Sharp.BranchCollection branchCollection) : this()
        {
            m_branchCollection = branchCollection;
        }

        #endregion constructors

        #region public properties

        public IGitBranch this[string sName]
        {
            get
            {
                LibGit2Sharp.Branch branch = m_branchCollection[sName];
                // A null lookup result is passed on as null rather than wrapped. A found branch
                // gets a fresh wrapper, so two lookups of the same name return different objects.
                return ((null != branch) ? GitBranch.CreateGitBranch(branch) : null);
            }
        }

        public bool TryGet(string sName, out IGitBranch branch)
        {
            // Builds a wrapper just to test it. Contains does the same, so calling Contains and
            // then the indexer wraps the branch twice.
            branch = this[sName];
            return (null != branch);
        }

        public bool Contains(string sName)
        {
            return (null != this[sName]);
        }

        public IGitBranch CurrentRepositoryHead
        {
            get
            {
                // Scans the branches one by one for the one flagged as the repository head. When
                // no branch is flagged, the property returns null.
                LibGit2Sharp.Branch branch = m_branchCollection.FirstOrDefault(b => b.IsCurrentRepositoryHead);
                return (null != branch) ? GitBranch.CreateGitBranch(branch) : null;
            }
        }

        #endregion public properties
        #region public methods

        #region private methods

        private IEnumerable<IGitBranch> CreateEnumerable()
        {
            // Deferred: nothing is wrapped until the caller iterates, and each new enumeration
            // wraps every branch again.
            foreach (LibGit2Sharp.Branch branch in m_branchCollection)
            {
                yield return GitBranch.CreateGitBranch(branch);
            }
        }
        #endregion private methods

        //enumerable

        public IEnumerator<IGitBranch> GetEnumerator()
        {
            return CreateEnumerable().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion public methods

        #region static methods

        public static GitBranchCollection CreateGitBranchCollection(LibGit2Sharp.BranchCollection branchCollection)
        {
            // Rejecting null here is what lets the indexer and enumerator dereference the field
            // without checks.
            if (null == branchCollection)
                throw new ArgumentNullException("branchCollection");

            return new GitBranchCollection(branchCollection);
        }

        #endregion static methods
    }
    #endregion GitBranchCollection

}
