using PELTELOR.ElreVia.Git.GitIntegration.Interlock;
using PELTELOR.ElreVia.Utilities;
using System;
using System.Collections.Generic;

namespace PELTELOR.ElreVia.Git.Interlock
{
    /// <summary>
    /// Decisions given a certain <see cref="IInterlockState">state</see>.
    /// </summary>
    /// <remarks>
    /// For every <see cref="InterlockAction"/> there is one <see cref="Func{T,TResult}"/> for every <see cref="IInterlockState"/>.
    /// </remarks>
    public class InterlockDecisions
    {
        #region public

        /// <summary>
        /// The 'general matrix' of the actions and the global states.
        /// </summary>
        /// <see cref="IInterlockState.CurrentGlobalStates"/>
        public IDictionary<InterlockAction, Func<InterlockStateValue, bool>[]> GlobalDecisionMatrix
        {
            // The dictionary is returned by reference, so changes made through this property
            // affect every caller that uses the shared Instance.
            get
            {
                return m_globalDecisionMatrix;
            }
        }

        /// <summary>
        /// The 'project-specific matrix' of the actions and the project states.
        /// </summary>
        /// <see cref="IInterlockState.CurrentProjectStates(int)"/>
        public IDictionary<InterlockAction, Func<InterlockStateValue, bool>[]> ProjectDecisionMatrix
        {
            get
            {
                return m_projectDecisionMatrix;
            }
        }

        /// <summary>
        /// The single instance of this class.
        /// </summary>
        public static InterlockDecisions Instance
        {
            // Built lazily on first access from CreateInterlockDecisions. Lazy<T> with its default
            // mode creates the instance thread-safely, exactly once.
            get
            {
                return lazy.Value;
            }
        }

        #endregion

        #region constructors

        private InterlockDecisions()
        {
        }

        /// <summary>
        /// The argument is ignored. This constructor produces an instance whose matrices are both
        /// null.
        /// </summary>
        private InterlockDecisions(InterlockDecisions interlockDecisions) : this()
        {
        }

        private InterlockDecisions(LDictionary<InterlockAction, Func<InterlockStateValue, bool>[]> globalDecisionMatrix, LDictionary<InterlockAction, Func<InterlockStateValue, bool>[]> projectDecisionMatrix) : this()
        {
            m_globalDecisionMatrix = globalDecisionMatrix;
            m_projectDecisionMatrix = projectDecisionMatrix;
        }

        #endregion

        #region internal

        /// <summary>
        /// Create a new instance of <see cref="InterlockDecisions"/>.
        /// </summary>
        /// <returns>
        /// A new <see cref="InterlockDecisions"/> instance.
        /// </returns>
        public static InterlockDecisions CreateInterlockDecisions()
        {
            return CreateInterlockDecisions(CreateGlobalDecisionMatrix(), CreateProjectDecisionMatrix());
        }

        /// <summary>
        /// Lets a caller supply its own matrices, for example to check decisions against a custom
        /// table instead of the default one.
        /// </summary>
        internal static InterlockDecisions CreateInterlockDecisions(LDictionary<InterlockAction, Func<InterlockStateValue, bool>[]> globalDecisionMatrix,
                                                LDictionary<InterlockAction, Func<InterlockStateValue, bool>[]> projectDecisionMatrix)
        {
            return new InterlockDecisions(globalDecisionMatrix, projectDecisionMatrix);
        }

        /// <summary>
        /// The global matrix has four positional predicates per action, matched against the global
        /// states in the order of <see cref="InterlockGlobalStateKey"/> (long paths supported,
        /// primary project open, logged in to an application, Git licence). For example, Init
        /// requires states 0, 1 and 3 to be True and ignores state 2. Clone differs only in
        /// requiring state 1 to be False. The rules were written for an older action vocabulary;
        /// each is keyed by the Git action it stands for (Lock: Init, Unlock: Clone, FinishJob:
        /// Pull, CancelPreparation: RollbackWorkingTree, CheckIn: Push, CheckOut: Checkout, Save:
        /// Resynchronize, PrepareCheckIn: ResetMixed, AddFile: Add, CommitModifications: Commit,
        /// ClearAuxiliaryFileForProject: Deinit, ShowStatus: Status, ShowLog: Branch, ShowChanges:
        /// Fetch, ShowProjectSettings: ProjectSettings, CreateRepo: MoveRepository); the Git
        /// actions without a rule of their own share the rule of their kind.
        /// </summary>
        internal static LDictionary<InterlockAction, Func<InterlockStateValue, bool>[]> CreateGlobalDecisionMatrix()
        {
            LDictionary<InterlockAction, Func<InterlockStateValue, bool>[]> globalDecisionMatrix = new LDictionary<InterlockAction, Func<InterlockStateValue, bool>[]>()
            {
                [InterlockAction.Init] = new Func<InterlockStateValue, bool>[] { isTrue, isTrue, isIrrelevant, isTrue },
                [InterlockAction.Clone] = new Func<InterlockStateValue, bool>[] { isTrue, isFalse, isIrrelevant, isTrue },
                [InterlockAction.Pull] = new Func<InterlockStateValue, bool>[] { isTrue, isTrue, isFalse, isTrue },
            };

            // The following entries share the same array instance as Init, Pull or ResetMixed
            // rather than copies. Changing an element of one shared array changes every action
            // that aliases it.
            globalDecisionMatrix[InterlockAction.RollbackWorkingTree] = globalDecisionMatrix[InterlockAction.Pull];
            globalDecisionMatrix[InterlockAction.Push] = globalDecisionMatrix[InterlockAction.Init];
            globalDecisionMatrix[InterlockAction.Checkout] = globalDecisionMatrix[InterlockAction.Init];
            globalDecisionMatrix[InterlockAction.Resynchronize] = globalDecisionMatrix[InterlockAction.Init];
            globalDecisionMatrix[InterlockAction.ResetMixed] = globalDecisionMatrix[InterlockAction.Pull];
            globalDecisionMatrix[InterlockAction.Commit] = globalDecisionMatrix[InterlockAction.Pull];
            globalDecisionMatrix[InterlockAction.Deinit] = globalDecisionMatrix[InterlockAction.Init];
            // This has to come after the ResetMixed assignment above, because that key is not
            // present in the initializer. Moving it earlier throws KeyNotFoundException from the
            // dictionary indexer.
            globalDecisionMatrix[InterlockAction.Add] = globalDecisionMatrix[InterlockAction.ResetMixed];
            globalDecisionMatrix[InterlockAction.Fetch] = globalDecisionMatrix[InterlockAction.Init];
            globalDecisionMatrix[InterlockAction.Branch] = globalDecisionMatrix[InterlockAction.Init];
            globalDecisionMatrix[InterlockAction.Status] = globalDecisionMatrix[InterlockAction.Init];
            globalDecisionMatrix[InterlockAction.ProjectSettings] = globalDecisionMatrix[InterlockAction.Init];
            globalDecisionMatrix[InterlockAction.MoveRepository] = globalDecisionMatrix[InterlockAction.Init];
            AddActionsOfTheSameKind(globalDecisionMatrix);

            return globalDecisionMatrix;
        }

        /// <summary>
        /// The project matrix has five positional predicates per action, matched against the
        /// project states in the order of <see cref="InterlockProjectStateKey"/> (under SVN, under
        /// Git, conflicted, unknown objects, corrupted working tree). Clone ignores all five, so it
        /// passes any project state. Resynchronize and every action aliased to it only require
        /// state 1 (under Git) to be True; Init requires the project to be under neither.
        /// </summary>
        internal static LDictionary<InterlockAction, Func<InterlockStateValue, bool>[]> CreateProjectDecisionMatrix()
        {
            LDictionary<InterlockAction, Func<InterlockStateValue, bool>[]> projectDecisionMatrix = new LDictionary<InterlockAction, Func<InterlockStateValue, bool>[]>()
            {
                [InterlockAction.Init] = new Func<InterlockStateValue, bool>[] { isFalse, isFalse, isIrrelevant, isFalse, isIrrelevant },
                [InterlockAction.RollbackWorkingTree] = new Func<InterlockStateValue, bool>[] { isFalse, isTrue, isFalse, isFalse, isIrrelevant },
                [InterlockAction.Push] = new Func<InterlockStateValue, bool>[] { isFalse, isTrue, isFalse, isFalse, isFalse },
                [InterlockAction.Clone] = new Func<InterlockStateValue, bool>[] { isIrrelevant, isIrrelevant, isIrrelevant, isIrrelevant, isIrrelevant },
                [InterlockAction.Resynchronize] = new Func<InterlockStateValue, bool>[] { isIrrelevant, isTrue, isIrrelevant, isIrrelevant, isIrrelevant },
                [InterlockAction.ResetMixed] = new Func<InterlockStateValue, bool>[] { isIrrelevant, isTrue, isFalse, isFalse, isFalse },
                [InterlockAction.Pull] = new Func<InterlockStateValue, bool>[] { isIrrelevant, isTrue, isFalse, isFalse, isIrrelevant },
            };

            // These aliases reference only keys created in the initializer, so their order among
            // themselves does not matter. As in the global matrix, the arrays are shared
            // instances.
            projectDecisionMatrix[InterlockAction.Checkout] = projectDecisionMatrix[InterlockAction.Push];
            projectDecisionMatrix[InterlockAction.Commit] = projectDecisionMatrix[InterlockAction.ResetMixed];
            projectDecisionMatrix[InterlockAction.Deinit] = projectDecisionMatrix[InterlockAction.Resynchronize];
            projectDecisionMatrix[InterlockAction.Add] = projectDecisionMatrix[InterlockAction.ResetMixed];
            projectDecisionMatrix[InterlockAction.Fetch] = projectDecisionMatrix[InterlockAction.Resynchronize];
            projectDecisionMatrix[InterlockAction.Branch] = projectDecisionMatrix[InterlockAction.Resynchronize];
            projectDecisionMatrix[InterlockAction.Status] = projectDecisionMatrix[InterlockAction.Resynchronize];
            projectDecisionMatrix[InterlockAction.ProjectSettings] = projectDecisionMatrix[InterlockAction.Resynchronize];
            projectDecisionMatrix[InterlockAction.MoveRepository] = projectDecisionMatrix[InterlockAction.Resynchronize];
            AddActionsOfTheSameKind(projectDecisionMatrix);

            return projectDecisionMatrix;
        }

        /// <summary>
        /// The branch and remote actions share the rule of Branch and Fetch, Merge that of Pull,
        /// ResetHard that of RollbackWorkingTree.
        /// </summary>
        private static void AddActionsOfTheSameKind(LDictionary<InterlockAction, Func<InterlockStateValue, bool>[]> decisionMatrix)
        {
            foreach (var action in new[] { InterlockAction.BranchCopy, InterlockAction.BranchDelete, InterlockAction.BranchSetUpstreamTo, InterlockAction.BranchUnsetUpstream, InterlockAction.BranchTrack })
            {
                decisionMatrix[action] = decisionMatrix[InterlockAction.Branch];
            }
            foreach (var action in new[] { InterlockAction.Remote, InterlockAction.RemoteAdd, InterlockAction.RemoteRemove, InterlockAction.RemoteRename, InterlockAction.RemoteSetUrl })
            {
                decisionMatrix[action] = decisionMatrix[InterlockAction.Fetch];
            }
            decisionMatrix[InterlockAction.Merge] = decisionMatrix[InterlockAction.Pull];
            decisionMatrix[InterlockAction.ResetHard] = decisionMatrix[InterlockAction.RollbackWorkingTree];
        }

        #endregion

        #region private

        internal static readonly Func<InterlockStateValue, bool> isTrue = (InterlockStateValue state) => (InterlockStateValue.True == state);
        internal static readonly Func<InterlockStateValue, bool> isFalse = (InterlockStateValue state) => (InterlockStateValue.False == state);
        /// <summary>
        /// This predicate accepts every state value, which marks a position that does not constrain
        /// the action.
        /// </summary>
        internal static readonly Func<InterlockStateValue, bool> isIrrelevant = (InterlockStateValue state) => true;

        private readonly LDictionary<InterlockAction, Func<InterlockStateValue, bool>[]> m_globalDecisionMatrix;
        private readonly LDictionary<InterlockAction, Func<InterlockStateValue, bool>[]> m_projectDecisionMatrix;

        /// <summary>
        /// Instance is built from the default matrices. Tests or callers that need other tables use
        /// the internal CreateInterlockDecisions overload.
        /// </summary>
        private static readonly Lazy<InterlockDecisions> lazy = new Lazy<InterlockDecisions>(() => CreateInterlockDecisions());
        #endregion
    }
}
