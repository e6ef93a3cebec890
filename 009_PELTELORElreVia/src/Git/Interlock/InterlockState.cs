/*
 * Keeps a shared table of three-valued interlock states (None, True or False): one set of global
 * keys, plus one set per project handle, all guarded by one static lock. UpdateCurrentGlobalStates
 * reads the environment for long-path support, an open primary project, logged-in applications and
 * a license, and stores each as True or False. When a primary project is open, it then calls
 * UpdateCurrentProjectStates, which queries the working-tree service, Subversion services and the
 * object manager for that project. Readers enumerate values in the order Enum.GetValues returns
 * the keys, and any value never stored reads as None. ResetAllStates returns everything to None.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.Git.GitIntegration.Interlock;
using PELTELOR.ElreVia.Git.WorkingTree;
using PELTELOR.ElreVia.SubversionIntegration;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.Git.Interlock
{
    /// <summary>
    /// Instance gives one shared object, but CreateInterlockState builds separate ones; all of them
    /// still share the static ms_lock.
    /// </summary>
    public sealed class InterlockState : IInterlockState
    {
        private InterlockState()
        {
            // Field initializers run before this body, so both dictionaries already exist here.
            // Every global key starts as None.
            ResetAllStates();
        }

        /// <summary>
        /// Lazy's default thread-safe mode runs the constructor once, on the first read of
        /// Instance.
        /// </summary>
        private static readonly Lazy<InterlockState> lazy = new Lazy<InterlockState>(() => new InterlockState());
        public static InterlockState Instance => lazy.Value;

        /// <summary>
        /// Static, so a long update on one instance also blocks reads and writes on every other
        /// instance.
        /// </summary>
        private static readonly object ms_lock = new object();

        #region IInterlockState

        /// <summary>
        /// This is an iterator, so the lock is taken on the first MoveNext, not when the property
        /// is read. It is held until the loop ends or the enumerator is disposed, so a caller that
        /// pauses mid-loop holds off all writers.
        /// </summary>
        public IEnumerable<InterlockStateValue> CurrentGlobalStates
        {
            get
            {
                lock (ms_lock)
                {
                    foreach (var stateKey in Enum.GetValues(typeof(InterlockGlobalStateKey)).Cast<InterlockGlobalStateKey>())
                    {
                        // Cannot miss, because the constructor fills every key and later writes
                        // only overwrite values.
                        yield return m_globalStateDict[stateKey];
                    }
                }
            }
        }

        /// <summary>
        /// Always yields exactly one value per project key, whether the handle is known or not.
        /// Like CurrentGlobalStates, it holds the lock for the whole enumeration.
        /// </summary>
        public IEnumerable<InterlockStateValue> CurrentProjectStates(int projectHandle)
        {
            lock (ms_lock)
            {
                var enumValues = Enum.GetValues(typeof(InterlockProjectStateKey));
                if (m_projectStateDict.TryGetValue(projectHandle, out var stateDict))
                {
                    foreach (var stateKey in enumValues.Cast<InterlockProjectStateKey>())
                    {
                        // The indexer cannot miss because SetState(int, ...) fills every key with
                        // None before storing a dictionary.
                        yield return stateDict[stateKey];
                    }
                }
                else
                {
                    // no states stored for this project yet: all available
                    foreach (var stateKey in enumValues)
                    {
                        // One None per key, so the sequence has the same length and key order
                        // as a stored project.
                        yield return InterlockStateValue.None;
                    }
                }
            }
        }

        public void UpdateCurrentGlobalStates()
        {
            lock (ms_lock)
            {
                var primaryProject = APEnvironment.Engine.Projects.PrimaryProject;

                // 1: LongPathSupported
                var longPaths = !APEnvironment.FeatureDecisions.LongPathUnsupported;

                // 2: Project open
                var projectOpen = primaryProject != null;

                // 3: Communication running
                var onlineManager = APEnvironment.OnlineMgr;
                // If the online manager is missing, this counts as no communication running.
                var communicationRunning = onlineManager != null && onlineManager.GetLoggedInApplications(false).Any();

                // 4: CodeMeter license present
                var codeMeterPresent = APEnvironment.FeatureDecisions.LicensePresent;

                // 5 - 9: project-related states only if a project is present
                // see UpdateCurrentProjectStates

                SetState(InterlockGlobalStateKey.LongPathSupported, longPaths);
                // The bool overloads store only True or False, so after an update no global
                // key reads None until a reset.
                SetState(InterlockGlobalStateKey.HasPrimaryProject, projectOpen);
                SetState(InterlockGlobalStateKey.HasLoggedInApplications, communicationRunning);
                SetState(InterlockGlobalStateKey.HasGitLicense, codeMeterPresent);

                // Without an open project, previously stored project values are left as they were
                // rather than reset. The nested lock taken inside UpdateCurrentProjectStates is
                // re-entrant, so it does not deadlock.
                if (projectOpen)
                {
                    UpdateCurrentProjectStates(primaryProject.Handle);
                }
            }
        }

        public void UpdateCurrentProjectStates(int projectHandle)
        {
            lock (ms_lock)
            {
                // 5: UnderGitVersionControl
                var gitRepositoryDirty = WorkingTreeService.Singleton.ContainsProject(projectHandle);
                
                // 6: UnderSVNVersionControl
                var svnServices = APEnvironment.SvnProjectServices;
                // With no Subversion services registered, this reads as False.
                var subversionRepositoryPresent = svnServices?.IsSubversionActive(projectHandle) ?? false;

                // 7: MergeConflictsState
                var conflicted = gitRepositoryDirty && WorkingTreeService.Singleton.HasConflicts(projectHandle);

                // 8: UnknownObjectsState
                var projectStructure = APEnvironment.ObjectMgr.GetProjectStructure(projectHandle);
                // If the project structure is missing, this reads as False. Otherwise it is True
                // if any node's ObjectType is assignable to IUnknownObject.
                var unknownObjecsPresent = projectStructure?.GetAllNodes().Any(psn =>
                    typeof(IUnknownObject).IsAssignableFrom(psn.ObjectType)) ?? false;

                // 9: CorruptedRepositoryState
                var gitRepositoryCorrupted = gitRepositoryDirty && WorkingTreeService.Singleton.IsCorrupted(projectHandle);

                // All five keys are written on every update, so afterwards none of them reads
                // None. The first write for a new handle creates the project's dictionary.
                SetState(projectHandle, InterlockProjectStateKey.UnderGitVersionControl, gitRepositoryDirty);
                SetState(projectHandle, InterlockProjectStateKey.UnderSVNVersionControl, subversionRepositoryPresent);
                SetState(projectHandle, InterlockProjectStateKey.Conflicted, conflicted);
                SetState(projectHandle, InterlockProjectStateKey.ContainsUnknownObjects, unknownObjecsPresent);
                SetState(projectHandle, InterlockProjectStateKey.HasCorruptedWorkingTree, gitRepositoryCorrupted);
            }
        }

        public void ResetAllStates()
        {
            lock (ms_lock)
            {
                // Clearing and then refilling guarantees every global key exists, which the
                // indexer in CurrentGlobalStates relies on.
                m_globalStateDict.Clear();
                foreach (var stateKey in Enum.GetValues(typeof(InterlockGlobalStateKey)).Cast<InterlockGlobalStateKey>())
                {
                    m_globalStateDict[stateKey] = InterlockStateValue.None;
                }
                // Each inner dictionary is emptied first; only then is the handle map itself
                // cleared.
                foreach (var handle in m_projectStateDict.Keys)
                {
                    m_projectStateDict[handle].Clear();
                }
                // After this, every project handle reads as None until SetState stores it
                // again.
                m_projectStateDict.Clear();
            }
        }

        /// <summary>
        /// Stores any value, including None, and overwrites whatever was there.
        /// </summary>
        public void SetState(InterlockGlobalStateKey stateKey, InterlockStateValue stateValue)
        {
            lock (ms_lock)
            {
                m_globalStateDict[stateKey] = stateValue;
            }
        }

        public void SetState(InterlockGlobalStateKey stateKey, bool state)
        {
            SetState(stateKey, state ? InterlockStateValue.True : InterlockStateValue.False);
        }

        public void ResetState(InterlockGlobalStateKey stateKey)
        {
            SetState(stateKey, InterlockStateValue.None);
        }

        /// <summary>
        /// Not taking the value from m_globalStateDict directly by indexer keeps reads from
        /// throwing, even though construction fills every key.
        /// </summary>
        public InterlockStateValue GetState(InterlockGlobalStateKey stateKey)
        {
            lock (ms_lock)
            {
                // A key with no stored value reads as None.
                return m_globalStateDict.TryGetValue(stateKey, out var value) ? value : InterlockStateValue.None;
            }
        }

        /// <summary>
        /// For example, SetState(7, Conflicted, True) on an unseen handle 7 first stores a
        /// dictionary with every key set to None, then sets Conflicted to True.
        /// CurrentProjectStates(7) then yields None everywhere except True at Conflicted's
        /// position.
        /// </summary>
        public void SetState(int projectHandle, InterlockProjectStateKey stateKey, InterlockStateValue stateValue)
        {
            lock (ms_lock)
            {
                if (!m_projectStateDict.TryGetValue(projectHandle, out var projectStateDict))
                {
                    // Every key is filled with None first, so the other keys of a newly seen
                    // project read as None rather than failing.
                    projectStateDict = new LDictionary<InterlockProjectStateKey, InterlockStateValue>();
                    foreach (var stKey in Enum.GetValues(typeof(InterlockProjectStateKey)).Cast<InterlockProjectStateKey>())
                    {
                        projectStateDict[stKey] = InterlockStateValue.None;
                    }
                    m_projectStateDict[projectHandle] = projectStateDict;
                }
                projectStateDict[stateKey] = stateValue;
            }
        }

        public void SetState(int projectHandle, InterlockProjectStateKey stateKey, bool state)
        {
            SetState(projectHandle, stateKey, state ? InterlockStateValue.True : InterlockStateValue.False);
        }

        /// <summary>
        /// Unlike a read, resetting creates the project entry if the handle was unknown, since it
        /// goes through SetState.
        /// </summary>
        public void ResetState(int projectHandle, InterlockProjectStateKey stateKey)
        {
            SetState(projectHandle, stateKey, InterlockStateValue.None);
        }

        /// <summary>
        /// Reading never creates an entry, so querying an unknown handle leaves m_projectStateDict
        /// unchanged.
        /// </summary>
        public InterlockStateValue GetState(int projectHandle, InterlockProjectStateKey stateKey)
        {
            lock (ms_lock)
            {
                // An unknown handle or key reads as None, the same as a freshly reset state.
                return m_projectStateDict.TryGetValue(projectHandle, out var projectStateDict)
                       && projectStateDict.TryGetValue(stateKey, out var value)
                    ? value
                    : InterlockStateValue.None;
            }
        }

        #endregion

        /// <summary>
        /// Holds every global key once the constructor or ResetAllStates has run.
        /// </summary>
        private readonly LDictionary<InterlockGlobalStateKey, InterlockStateValue> m_globalStateDict
            = new LDictionary<InterlockGlobalStateKey, InterlockStateValue>();

        /// <summary>
        /// Maps a project handle to that project's states. Each inner dictionary holds every
        /// project key from the moment SetState creates it.
        /// </summary>
        private readonly LDictionary<int, LDictionary<InterlockProjectStateKey, InterlockStateValue>> m_projectStateDict
            = new LDictionary<int, LDictionary<InterlockProjectStateKey, InterlockStateValue>>();

        /// <summary>
        /// Returns a fresh instance, separate from Instance, whose global keys start as None and
        /// which has no project entries.
        /// </summary>
        internal static InterlockState CreateInterlockState()
        {
            return new InterlockState();
        }
    }
}
