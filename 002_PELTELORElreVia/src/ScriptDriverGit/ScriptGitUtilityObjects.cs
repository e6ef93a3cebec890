namespace PELTELOR.ElreVia.ScriptDriverGit
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Text;
    using PELTELOR.ElreVia.Core.Components;
    using PELTELOR.ElreVia.Core.Objects;
    using PELTELOR.ElreVia.Git;
    using PELTELOR.ElreVia.Git.GitIntegration;
    using PELTELOR.ElreVia.ScriptEngine;
    using PELTELOR.ElreVia.ScriptEngine.BasicFunctionality;

    #region Git Object Extension

    /// <summary>
    /// Extends type for python API developing purpose.
    /// </summary>
    [TypeGuid("{2183DA12-696A-4130-A798-CD92E9417630}")]
    public sealed class GitObjectExtender : IObjectExtender
    {
        #region IObjectExtender Implementation

        /// <summary>
        /// Contains a list of types which can be extended.
        /// </summary>
        public IEnumerable<Type> ExtendableTypes => SUPPORTED_TYPES;

        #endregion
        #region Constants and Fields

        /// <summary>
        /// Only script projects get the git extension; other extended objects get nothing from
        /// GetExtensions.
        /// </summary>
        private static readonly ReadOnlyCollection<Type> SUPPORTED_TYPES =
            new ReadOnlyCollection<Type>(new[]
                { typeof(IScriptProject) });
        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Returns the extension for the given type.
        /// The returned object type must support API functions.
        /// </summary>
        /// <typeparam name="T">The type of base object.</typeparam>
        /// <param name="extendedObject">An object of type T.</param>
        /// <returns>The extension.</returns>
        public IEnumerable<object> GetExtensions<T>(IExtendedObject<T> extendedObject) where T : IBaseObject<T> {
            // For other base objects the iterator yields nothing instead of throwing.
            if (extendedObject.BaseObject is IScriptProject scriptProject) {
                // A new extender each call; it holds only the project reference.
                yield return GitScriptProjectExtender.CreateGitScriptProjectExtender(scriptProject);
            }
        }

        #endregion
    }

    /// <summary>
    /// Extender for script project object.
    /// This class extends the script project object. After extending this object, the object properties are available.
    /// </summary>
    public class GitScriptProjectExtender
    {
        #region Constants and Fields

        private readonly IScriptProject m_scriptProject;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// The private constructors stop script code or other assemblies from creating instances
        /// directly; only the factory below builds them.
        /// </summary>
        private GitScriptProjectExtender()
        {
        }

        /// <summary>
        /// The private copy constructor leaves m_scriptProject null, and it cannot be reached from
        /// outside.
        /// </summary>
        private GitScriptProjectExtender(GitScriptProjectExtender gitScriptProjectExtender)
        {
        }

        /// <summary>
        /// Chains through the empty constructor so that every path into the object runs it.
        /// </summary>
        private GitScriptProjectExtender(IScriptProject scriptProject) : this()
        {
            // May be null; GitScriptProject.project_handle checks for that on use.
            m_scriptProject = scriptProject;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// A new wrapper on every access of the git property; it keeps no state, so this costs only
        /// an allocation.
        /// </summary>
        public GitScriptProject git => GitScriptProject.CreateGitScriptProject(m_scriptProject);

        #endregion

        #region Methods

        /// <summary>
        /// Creates a extended ELREVIA script GIT project object. The main purpose of this instances is to
        /// retrieve all information about the repository head and all of it's objects.
        /// </summary>
        /// <param name="scriptProject">The script project object.</param>
        /// <returns>ELREVIA script GIT interface object</returns>
        internal static GitScriptProjectExtender CreateGitScriptProjectExtender(IScriptProject scriptProject)
        {
            // Does not check the project for null; the check happens later, in project_handle.
            return new GitScriptProjectExtender(scriptProject);
        }

        #endregion
    }

    /// <summary>
    /// Git extended project object. This class represent the python API in cli mode.
    /// Note: Instance of this object can only be retrieved by using <c>GitScriptProjectExtender.git</c>
    /// </summary>
    public class GitScriptProject
    {
        #region Constants and Fields

        /// <summary>
        /// Null when created from a null project, which makes every operation throw through
        /// project_handle.
        /// </summary>
        private readonly IScriptProject m_scriptProject;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Private constructors leave CreateGitScriptProject as the only way to get an instance.
        /// </summary>
        private GitScriptProject()
        {
        }

        /// <summary>
        /// This copy constructor leaves the project null.
        /// </summary>
        private GitScriptProject(GitScriptProject gitScriptProject)
        {
        }

        /// <summary>
        /// Keeps the project reference without checking it.
        /// </summary>
        private GitScriptProject(IScriptProject scriptProject) : this()
        {
            m_scriptProject = scriptProject;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Every git operation reads the handle through this property, so a missing project fails
        /// with the same message everywhere.
        /// </summary>
        public int project_handle
        {
            get
            {
                if (m_scriptProject == null)
                {
                    throw new InvalidOperationException("No project loaded!");
                }
                return m_scriptProject.handle;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Internal factory used only by GitScriptProjectExtender.git.
        /// </summary>
        internal static GitScriptProject CreateGitScriptProject(IScriptProject scriptProject)
        {
            return new GitScriptProject(scriptProject);
        }

        /// <summary>
        /// Inits a new git repository.
        /// </summary>
        public void init()
        {
            // All repository work is passed on to the git integration for the project handle.
            APEnvironment.GitIntegration.GitInit(
                project_handle);
        }

        /// <summary>
        /// Deinits the git repository.
        /// </summary>
        public void de_init()
        {
            // The second argument is passed as true on every call from scripts.
            APEnvironment.GitIntegration.GitDeinit(
                project_handle,
                true);
        }

        /// <summary>
        /// Retrieves project/object uncommited changes.
        /// </summary>
        public ScriptGitStatusEntryCollection status()
        {
            // The handle is read once, so the status and its wrapper refer to the same project.
            var nProjectHandle = project_handle;
            // The second argument is false for script status queries.
            IGitRepositoryStatus gitRepositoryStatus = APEnvironment.GitIntegration.GitStatus(nProjectHandle, false);
            // The collection is built for the handle read above.
            return ScriptGitStatusEntryCollection.CreateScriptGitStatusEntryCollection(
                nProjectHandle,
                gitRepositoryStatus);
        }

        /// <summary>
        /// Retrieves the GIT commit history
        /// </summary>
        /// <returns>A collection of <see cref="ScriptGitCommit"/></returns>
        public ScriptGitCommitCollection log(IExtendedObject<IScriptObject> extendedObject = null)
        {
            // The handle is read once, so both branches of the call below use the same one.
            var nProjectHandle = project_handle;
            // Retrieve all commits from HEAD
            IGitCommitLog gitLog = null;
            // With no object given, the history of the whole repository is returned.
            if (extendedObject == null)
            {
                // All commits reachable from HEAD.
                gitLog = APEnvironment.GitIntegration.GitLog(nProjectHandle);
            }
            else
            {
                // Retrieve all commits from a given object
                Guid objectGuid = extendedObject.BaseObject == null ? Guid.Empty : extendedObject.BaseObject.guid;
                // An extended object with no base object asks for history of Guid.Empty instead of
                // throwing.
                gitLog = APEnvironment.GitIntegration.GitLog(nProjectHandle, objectGuid);
            }

            // The commit collection is tied to the same handle as the log.
            return ScriptGitCommitCollection.CreateScriptGitCommitCollection(nProjectHandle, gitLog);
        }

        /// <summary>
        /// Adds all projects/objects to staging index.
        /// </summary>
        public void add_all()
        {
            // Stages every change in the project's working tree.
            APEnvironment.GitIntegration.GitAddAll(project_handle);
        }

        /// <summary>
        /// Commits to git repository.
        /// </summary>
        /// <param name="sCommitMessage">The commit message.</param>
        /// <param name="sUserName">Name of the user.</param>
        /// <param name="sUserEmail">The user email.</param>
        /// <param name="bAllowEnptyCommits">Allow empty commits, Default value is <c>false</c></param>
        public void commit(string sCommitMessage, string sUserName, string sUserEmail, bool bAllowEnptyCommits = false)
        {
            // Name and email are passed through unchecked here. Empty commits are refused unless
            // the last argument is true.
            APEnvironment.GitIntegration.GitCommit(
                project_handle,
                sCommitMessage,
                sUserName,
                sUserEmail,
                bAllowEnptyCommits);
        }
        /// <summary>
        /// Retrieves all branches.
        /// </summary>
        /// <returns>All git branches as <see cref="ScriptGitBranch"/> collection.</returns>
        public ScriptGitBranchCollection branch()
        {
            // The handle is read once so the branch list and its wrapper match.
            var nProjectHandle = project_handle;
            // The integration returns a collection for the project.
            var gitBranches = APEnvironment.GitIntegration.GitBranch(nProjectHandle);

            // A null collection gives a null wrapper, not an empty one.
            return ScriptGitBranchCollection.CreateScriptGitBranchCollection(nProjectHandle, gitBranches);
        }

        /// <summary>
        /// Copies an existing branch <c>sOldBranchName</c> to a new one <c>sNewBranchName</c>.
        /// The new branch has the same commit history as the old one.
        /// </summary>
        /// <param name="sOldBranchName">Name of the old branch.</param>
        /// <param name="sNewBranchName">Name of the new branch.</param>
        /// <param name="bForce">If <c>true</c> the target branch will be overridden if already exists.</param>
        /// <returns>The git branch object.</returns>
        public ScriptGitBranch branch_copy(
            string sOldBranchName,
            string sNewBranchName,
            bool bForce = false)
        {
            // The handle is read once for the copy and the wrapper.
            var nProjectHandle = project_handle;
            // With bForce set, an existing target branch is overwritten.
            var gitBranch = APEnvironment.GitIntegration.GitBranchCopy(nProjectHandle, sOldBranchName, sNewBranchName, bForce);
            // The result is null if the integration returns no branch.
            return ScriptGitBranch.CreateScriptGitBranch(nProjectHandle, gitBranch);
        }

        /// <summary>
        /// Deletes an existing branch.
        /// </summary>
        /// <param name="sBranchName">The branch name.</param>
        /// <param name="bForce">If <c>true</c> the branch is deleted although a upstream branch exists.</param>
        public void branch_delete(string sBranchName, bool bForce = false)
        {
            // With bForce set, the branch is deleted even though an upstream branch exists.
            APEnvironment.GitIntegration.GitBranchDelete(project_handle, sBranchName, bForce);
        }

        /// <summary>
        /// Checkouts the specified branch.
        /// </summary>
        /// <param name="sBranchName">The branch name.</param>
        /// <param name="bForce">If <c>true</c> the checkout is done although there are uncommitted changes.</param>
        /// <returns>The git branch object of the new checkouted branch.</returns>
        public ScriptGitBranch checkout(string sBranchName, bool bForce = false)
        {
            // The handle is read once for the checkout and the wrapper.
            var nProjectHandle = project_handle;
            // With bForce set, uncommitted changes do not stop the checkout.
            var gitBranch = APEnvironment.GitIntegration.GitCheckoutBranch(nProjectHandle, sBranchName, bForce);
            // The result wraps the branch now checked out, or null.
            return ScriptGitBranch.CreateScriptGitBranch(nProjectHandle, gitBranch);
        }

        /// <summary>
        /// Merges a given branch into the HEAD branch.
        /// </summary>
        /// <param name="sBranchName">The branch name to merge into HEAD</param>
        /// <returns>A <see cref="ScriptGitMergeResult"/> object.</returns>
        public ScriptGitMergeResult merge(string sBranchName)
        {
            // The handle is read once for the merge and its result.
            var nProjectHandle = project_handle;
            // Merges into the current HEAD branch, whichever that is.
            IGitMergeResult gitMergeResult = APEnvironment.GitIntegration.GitMergeBranch(nProjectHandle, sBranchName);
            // Wraps the merge result for the script side.
            return ScriptGitMergeResult.CreateScriptGitMergeResult(nProjectHandle, gitMergeResult);
        }

        /// <summary>
        /// Resets the HEAD branch. Overrides all project/object changes!.
        /// </summary>
        public void reset_hard()
        {
            // Overwrites uncommitted project and object changes; they cannot be recovered here.
            APEnvironment.GitIntegration.GitResetHard(project_handle);
        }
            
        /// <summary>
        /// Resets mixed.
        /// </summary>
        public void reset_mixed()
        {
            // A mixed reset: the index is reset and working-tree content is left alone.
            APEnvironment.GitIntegration.GitResetMixed(project_handle);
        }

        /// <summary>
        /// Retrieves the path to GIT repository, if project data isn't stored.
        /// </summary>
        /// <returns>The absolute path to git repository</returns>
        public string path()
        {
            // The returned path is whatever the integration reports for the handle.
            return APEnvironment.GitIntegration.GetPath(project_handle);
        }

        /// <summary>
        /// Determines whether [has working tree].
        /// The working tree is a special ASCII encoded file only format which is used as interface between
        /// ELREVIA binary project and the git repository.
        /// </summary>
        /// <returns><c>true</c> if the repository has a working tree; otherwise, <c>false</c>.</returns>
        public bool has_working_tree()
        {
            // Asks whether the project has its file-based working tree.
            return APEnvironment.GitIntegration.HasGitWorkingTree(project_handle);
        }

        /// <summary>
        /// Determines whether a given object has a working tree.
        /// </summary>
        /// <param name="extendedObject">The extended project object.</param>
        /// <returns><c>true</c> if the object with a given object guid has a working tree; otherwise, <c>false</c>.</returns>
        public bool has_working_object(IExtendedObject<IScriptObject> extendedObject)
        {
            // A null wrapper or a missing base object becomes Guid.Empty, so the query runs
            // instead of throwing.
            var objectGuid = extendedObject == null || extendedObject.BaseObject == null ? Guid.Empty : extendedObject.BaseObject.guid;
            // Guid.Empty is not a real object guid, so the answer for it reflects that.
            return APEnvironment.GitIntegration.HasGitWorkingObject(project_handle, objectGuid);
        }

        /// <summary>
        /// Determines whether the repository has uncommitted changes.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if the repository has uncommitted changes; otherwise, <c>false</c>.
        /// </returns>
        public bool has_uncommitted_changes()
        {
            // Delegates to the integration for the project.
            return APEnvironment.GitIntegration.HasUncommittedChanges(project_handle);
        }

        /// <summary>
        /// Determines whether the working tree is different from <c>HEAD</c>.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if the working tree is different from <c>HEAD</c>; otherwise, <c>false</c>.
        /// </returns>
        public bool has_working_tree_changes()
        {
            // Compares the working tree with HEAD.
            return APEnvironment.GitIntegration.HasWorkingTreeChanges(project_handle);
        }

        /// <summary>
        /// Determines whether the git rpository has stagged commits.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if the repository has stagged commits; otherwise, <c>false</c>.
        /// </returns>
        public bool has_index_changes()
        {
            // Reports staged changes only.
            return APEnvironment.GitIntegration.HasIndexChanges(project_handle);
        }

        #endregion
    }

    #endregion
    
    #region Script GIT Branch Wrapper class

    /// <summary>
    /// Represents a GIT branch. This class represents the python API in cli mode.
    /// </summary>
    public sealed class ScriptGitBranch : AbstractScriptGitElement
    {
        #region Constants and Fields

        /// <summary>
        /// Never null: both factory methods return null instead of wrapping a null branch.
        /// </summary>
        private readonly IGitBranch m_gitBranch;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ScriptGitBranch"/> class.
        /// </summary>
        /// <param name="gitBranch">The git branch.</param>
        /// <param name="scriptProject">The script project.</param>
        private ScriptGitBranch(IExtendedObject<IScriptProject> scriptProject, IGitBranch gitBranch) : base(
            scriptProject)
        {
            // The project comes from an existing wrapper, so no new script project is created.
            m_gitBranch = gitBranch;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScriptGitBranch"/> class.
        /// </summary>
        /// <param name="gitBranch">The git branch.</param>
        /// <param name="nProjectHandle">The project handle.</param>
        private ScriptGitBranch(int nProjectHandle, IGitBranch gitBranch) : base(nProjectHandle)
        {
            // This constructor builds a new script project from the handle and throws if the
            // handle is invalid.
            m_gitBranch = gitBranch;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the branch's canonical name.
        /// A branch's canonical name is it's full name (e.g. refs/heads/feature, refs/heads/master)
        /// </summary>
        public string canonical_name => m_gitBranch.CanonicalName;

        /// <summary>
        /// Gets the branch's friendly name.
        /// A friendly name is the branch's short branch name (e.g. feature, master)
        /// </summary>
        public string friendly_name => m_gitBranch.FriendlyName;

        /// <summary>
        /// Gets a value indicating whether this branch is pointing at the current repository head.
        /// If the branch is current <c>true</c> else <c>false</c>
        /// </summary>
        public bool is_current_repository_head => m_gitBranch.IsCurrentRepositoryHead;

        /// <summary>
        /// Determines whether the branch is a remote branch.
        /// If the branch is remote <c>true</c> else <c>false</c>
        /// </summary>
        public bool is_remote => m_gitBranch.IsRemote;

        /// <summary>
        /// Determines whether the branch is a tracking reference.
        /// If the branch is tracking <c>true</c> else <c>false</c>
        /// </summary>
        public bool is_tracking => m_gitBranch.IsTracking;

        /// <summary>
        /// Gets the name of the remote. If <c>IsRemote</c> is <c>false</c> <c>null</c> will be returned.
        /// </summary>
        public string remote_name => m_gitBranch.RemoteName;

        /// <summary>
        /// Gets the canonical name of the upstream branch.
        /// </summary>
        public string upstream_branch_canonical_name => m_gitBranch.UpstreamBranchCanonicalName;

        /// <summary>
        /// Gets the tracked branch.
        /// Returns <c>null</c> if no tracking branch exists.
        /// </summary>
        public ScriptGitBranch tracked_branch
        {
            // Reads from the wrapped branch on each access; nothing is cached.
            get
            {
                // Null when no tracked branch exists.
                var gitBranch = m_gitBranch.TrackedBranch;
                // The shared project wrapper is reused, and null becomes null.
                return CreateScriptGitBranch(ScriptProject, gitBranch);
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// The <see cref="string"/> representation is a ShortBranchName.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // May be null if the underlying branch has no friendly name.
            return friendly_name;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Creates a ELREVIA script GIT branch object.
        /// The main purpose of this instances is to provide information about a specific branch.
        /// </summary>
        /// <param name="scriptProject">The script project.</param>
        /// <param name="gitBranch">The git branch object.</param>
        /// <returns>ELREVIA script GIT branch interface object</returns>
        internal static ScriptGitBranch CreateScriptGitBranch(IExtendedObject<IScriptProject> scriptProject,
            IGitBranch gitBranch)
        {
            // Null in gives null out, so optional branches such as the tracked one pass through
            // unchanged.
            return gitBranch == null ? null : new ScriptGitBranch(scriptProject, gitBranch);
        }

        /// <summary>
        /// Creates a ELREVIA script GIT branch object.
        /// The main purpose of this instances is to provide information about a specific branch.
        /// </summary>
        /// <param name="nProjectHandle">The project handle.</param>
        /// <param name="gitBranch">The git branch object.</param>
        /// <returns>ELREVIA script GIT branch interface object</returns>
        internal static ScriptGitBranch CreateScriptGitBranch(int nProjectHandle,
            IGitBranch gitBranch)
        {
            // Building with a handle throws when the handle is invalid, but only for a non-null
            // branch.
            return gitBranch == null ? null : new ScriptGitBranch(nProjectHandle, gitBranch);
        }

        #endregion
    }

    /// <summary>
    /// Represents a collection of GIT branches. This class represents the python API in cli mode.
    /// </summary>
    public sealed class ScriptGitBranchCollection : AbstractScriptGitElement, IEnumerable<ScriptGitBranch>
    {
        #region Constants and Fields

        /// <summary>
        /// Never null: the factory returns null instead of wrapping a null collection.
        /// </summary>
        private readonly IGitBranchCollection m_gitBranches;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ScriptGitBranchCollection"/> class.
        /// </summary>
        /// <param name="nProjectHandle">The project handle.</param>
        /// <param name="gitBranches">The git gitBranches.</param>
        private ScriptGitBranchCollection(int nProjectHandle, IGitBranchCollection gitBranches) : base(
            nProjectHandle)
        {
            // The script project is created once here and reused for every branch the collection
            // yields.
            m_gitBranches = gitBranches;
        }

        #endregion

        #region IEnumerable<ScriptGitBranch> Implementation

        /// <summary>
        /// Gets the branch collection enumerator.
        /// </summary>
        /// <returns>Script branch collection enumerator.</returns>
        public IEnumerator<ScriptGitBranch> GetEnumerator()
        {
            // A lazy iterator: each enumeration walks the underlying collection again and creates
            // new wrappers.
            return CreateEnumerable().GetEnumerator();
        }

        /// <summary>
        /// Gets the branch collection enumerator as untyped interface.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            // The non-generic interface goes through the same typed path.
            return GetEnumerator();
        }

        #endregion
        #region Methods

        /// <summary>
        /// Creates enumeration of script git branch objects.
        /// This makes it possible to use these objects in python for loops.
        /// Retrieves the script git branch object for every branch.
        /// </summary>
        /// <returns>The enumeration</returns>
        private IEnumerable<ScriptGitBranch> CreateEnumerable()
        {
            // Passes through entries in the order the underlying collection gives them.
            foreach (var gitBranch in m_gitBranches)
            {
                // A null entry would come out as null.
                yield return ScriptGitBranch.CreateScriptGitBranch(ScriptProject, gitBranch);
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets a <see cref="ScriptGitBranch"/> by a given branch name.
        /// </summary>
        public ScriptGitBranch this[string sName]
        {
            // Looks up by name on each access.
            get
            {
                // The behaviour for unknown names depends on the underlying collection's indexer;
                // a null result becomes null.
                var gitBranch = m_gitBranches[sName];
                return ScriptGitBranch.CreateScriptGitBranch(ScriptProject, gitBranch);
            }
        }

        /// <summary>
        /// Gets the HEAD's <see cref="ScriptGitBranch"/>.
        /// </summary>
        public ScriptGitBranch current_repository_head
        {
            // Reads HEAD on each access, so it follows checkouts done after the collection was
            // built.
            get
            {
                var gitBranch = m_gitBranches.CurrentRepositoryHead;
                // Null when the collection reports no current head.
                return ScriptGitBranch.CreateScriptGitBranch(ScriptProject, gitBranch);
            }
        }
        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// The <see cref="string"/> representation is be a concatenation of all
        /// <see cref="ScriptGitBranch"/> friendly names.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Names are joined with no separator, e.g. "main" and "dev" give "maindev".
            var stringBuilder = new StringBuilder();
            foreach (var gitBranch in CreateEnumerable())
            {
                stringBuilder.Append(gitBranch.ToString());
            }
            // Empty string when there are no branches.
            return stringBuilder.ToString();
        }

        #endregion
        
        #region Methods

        /// <summary>
        /// Creates a ELREVIA script GIT branch collection object.
        /// The main purpose of this instances is to provide information about all branches of a git.
        /// </summary>
        /// <param name="nProjectHandle">The project handle.</param>
        /// <param name="gitBranches">The collection of git branch object.</param>
        /// <returns>ELREVIA script GIT branch collection interface object.</returns>
        internal static ScriptGitBranchCollection CreateScriptGitBranchCollection(int nProjectHandle,
            IGitBranchCollection gitBranches)
        {
            // Null in gives null out; a non-null collection with a bad handle throws.
            return gitBranches == null ? null : new ScriptGitBranchCollection(nProjectHandle, gitBranches);
        }

        #endregion
    }

    #endregion

    #region Script GIT Commit Wrapper class

    /// <summary>
    /// Represents a GIT commit. This class represents the python API in cli mode.
    /// </summary>
    public sealed class ScriptGitCommit : AbstractScriptGitElement
    {
        #region Constants and Fields

        /// <summary>
        /// Never null when built by the factory.
        /// </summary>
        private readonly IGitCommit m_gitCommit;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ScriptGitCommit"/> class.
        /// </summary>
        /// <param name="gitCommit">The git commit.</param>
        /// <param name="scriptProject">The script project.</param>
        private ScriptGitCommit(IExtendedObject<IScriptProject> scriptProject, IGitCommit gitCommit) : base(
            scriptProject)
        {
            // Shares the caller's project wrapper.
            m_gitCommit = gitCommit;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Commit SHA string.
        /// </summary>
        public string sha_string => m_gitCommit.ShaString;

        /// <summary>
        /// Formatted author string.
        /// </summary>
        public string author_string => m_gitCommit.AuthorString;

        /// <summary>
        /// Formatted date string (YYYY-MM-DD HH:MM:SS ZZZZ).
        /// </summary>
        public string date_string => m_gitCommit.DateString;        

        /// <summary>
        /// The short commit message.
        /// </summary>
        public string message_short_string => m_gitCommit.MessageShortString;

        /// <summary>
        /// The complete commit message string.
        /// </summary>
        public string message_string => m_gitCommit.MessageString;

        /// <summary>
        /// Gets a list of tree entry comparisons containing the files that differ between different trees. Which two tree objects differ is determined by the underlying repository.
        /// </summary>
        public ScriptGitTreeEntryChangesCollection tree_entry_changes
        {
            // Asks the commit for its change list on every access.
            get
            {
                var gitTreeEntryChanges = m_gitCommit.GetTreeEntryChangesList();
                // Shares this commit's project wrapper.
                return ScriptGitTreeEntryChangesCollection.CreateScriptGitTreeEntryChangesCollection(ScriptProject, gitTreeEntryChanges);
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance. 
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Lays the commit out like git log: sha, author and date lines, a blank line, then the
            // short message indented three spaces.
            var sb = new StringBuilder();
            sb.Append("commit " + sha_string + Environment.NewLine );
            sb.Append("Author: " + author_string + Environment.NewLine);
            sb.Append("Date:   " + date_string + Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append("   " + message_short_string + Environment.NewLine);
            sb.Append(Environment.NewLine);

            // Ends with a blank line, so joined commits stay separated.
            return sb.ToString();
        }

        #endregion
        
        #region Methods

        /// <summary>
        /// Creates a ELREVIA script GIT commit object.
        /// The main purpose of this instances is to provide information about a specific commit.
        /// </summary>
        /// <param name="scriptProject">The script project.</param>
        /// <param name="gitCommit">The git commit object.</param>
        /// <returns>ELREVIA script GIT commit interface object</returns>
        internal static ScriptGitCommit CreateScriptGitCommit(IExtendedObject<IScriptProject> scriptProject,
            IGitCommit gitCommit)
        {
            // Null in gives null out.
            return gitCommit == null ? null : new ScriptGitCommit(scriptProject, gitCommit);
        }
        #endregion
    }

    #endregion
}
