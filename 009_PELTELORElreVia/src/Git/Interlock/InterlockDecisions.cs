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
        /// states in order. For example, Lock requires states 0, 1 and 3 to be True and ignores
        /// state 2. Unlock differs only in requiring state 1 to be False.
        /// </summary>
        internal static LDictionary<InterlockAction, Func<InterlockStateValue, bool>[]> CreateGlobalDecisionMatrix()
        {
            LDictionary<InterlockAction, Func<InterlockStateValue, bool>[]> globalDecisionMatrix = new LDictionary<InterlockAction, Func<InterlockStateValue, bool>[]>()
            {
                [InterlockAction.Lock] = new Func<InterlockStateValue, bool>[] { isTrue, isTrue, isIrrelevant, isTrue },
                [InterlockAction.Unlock] = new Func<InterlockStateValue, bool>[] { isTrue, isFalse, isIrrelevant, isTrue },
                [InterlockAction.FinishJob] = new Func<InterlockStateValue, bool>[] { isTrue, isTrue, isFalse, isTrue },
            };

            // The following entries share the same array instance as Lock, FinishJob or
            // PrepareCheckIn rather than copies. Changing an element of one shared array changes
            // every action that aliases it.
            globalDecisionMatrix[InterlockAction.CancelPreparation] = globalDecisionMatrix[InterlockAction.FinishJob];
            globalDecisionMatrix[InterlockAction.CheckIn] = globalDecisionMatrix[InterlockAction.Lock];
            globalDecisionMatrix[InterlockAction.CheckOut] = globalDecisionMatrix[InterlockAction.Lock];
            globalDecisionMatrix[InterlockAction.Clone] = globalDecisionMatrix[InterlockAction.Lock];
            globalDecisionMatrix[InterlockAction.Save] = globalDecisionMatrix[InterlockAction.Lock];
            globalDecisionMatrix[InterlockAction.PrepareCheckIn] = globalDecisionMatrix[InterlockAction.FinishJob];
            globalDecisionMatrix[InterlockAction.InitRepo] = globalDecisionMatrix[InterlockAction.Lock];
            globalDecisionMatrix[InterlockAction.CommitModifications] = globalDecisionMatrix[InterlockAction.FinishJob];
            globalDecisionMatrix[InterlockAction.ClearAuxiliaryFileForProject] = globalDecisionMatrix[InterlockAction.Lock];
            globalDecisionMatrix[InterlockAction.ShowOptions] = globalDecisionMatrix[InterlockAction.Lock];
            globalDecisionMatrix[InterlockAction.CreateAuxiliaryFileForProject] = globalDecisionMatrix[InterlockAction.Lock];
            globalDecisionMatrix[InterlockAction.ShowProjectState] = globalDecisionMatrix[InterlockAction.Lock];
            // This has to come after the PrepareCheckIn assignment above, because that key is not
            // present in the initializer. Moving it earlier throws KeyNotFoundException from the
            // dictionary indexer.
            globalDecisionMatrix[InterlockAction.AddFile] = globalDecisionMatrix[InterlockAction.PrepareCheckIn];
            globalDecisionMatrix[InterlockAction.ShowAuxiliaryFileForProject] = globalDecisionMatrix[InterlockAction.Lock];
            globalDecisionMatrix[InterlockAction.ShowChanges] = globalDecisionMatrix[InterlockAction.Lock];
            globalDecisionMatrix[InterlockAction.ShowLog] = globalDecisionMatrix[InterlockAction.Lock];
            globalDecisionMatrix[InterlockAction.ShowStatus] = globalDecisionMatrix[InterlockAction.Lock];
            globalDecisionMatrix[InterlockAction.ShowAbout] = globalDecisionMatrix[InterlockAction.Lock];
            globalDecisionMatrix[InterlockAction.CommandTest] = globalDecisionMatrix[InterlockAction.Lock];
            globalDecisionMatrix[InterlockAction.Debug] = globalDecisionMatrix[InterlockAction.Lock];
            globalDecisionMatrix[InterlockAction.ShowSettings] = globalDecisionMatrix[InterlockAction.Lock];
            globalDecisionMatrix[InterlockAction.ShowProjectSettings] = globalDecisionMatrix[InterlockAction.Lock];
            globalDecisionMatrix[InterlockAction.CreateRepo] = globalDecisionMatrix[InterlockAction.Lock];
            globalDecisionMatrix[InterlockAction.RequestOpenSource] = globalDecisionMatrix[InterlockAction.Lock];
            globalDecisionMatrix[InterlockAction.Help] = globalDecisionMatrix[InterlockAction.Lock];

            return globalDecisionMatrix;
        }

        /// <summary>
        /// The project matrix has five positional predicates per action, matched against the
        /// project states. Unlock ignores all five, so it passes any project state. Save and every
        /// action aliased to it only require state 1 to be True.
        /// </summary>
        internal static LDictionary<InterlockAction, Func<InterlockStateValue, bool>[]> CreateProjectDecisionMatrix()
        {
            LDictionary<InterlockAction, Func<InterlockStateValue, bool>[]> projectDecisionMatrix = new LDictionary<InterlockAction, Func<InterlockStateValue, bool>[]>()
            {
                [InterlockAction.Lock] = new Func<InterlockStateValue, bool>[] { isFalse, isFalse, isIrrelevant, isFalse, isIrrelevant },
                [InterlockAction.CancelPreparation] = new Func<InterlockStateValue, bool>[] { isFalse, isTrue, isFalse, isFalse, isIrrelevant },
                [InterlockAction.CheckIn] = new Func<InterlockStateValue, bool>[] { isFalse, isTrue, isFalse, isFalse, isFalse },
                [InterlockAction.Unlock] = new Func<InterlockStateValue, bool>[] { isIrrelevant, isIrrelevant, isIrrelevant, isIrrelevant, isIrrelevant },
                [InterlockAction.Save] = new Func<InterlockStateValue, bool>[] { isIrrelevant, isTrue, isIrrelevant, isIrrelevant, isIrrelevant },
                [InterlockAction.PrepareCheckIn] = new Func<InterlockStateValue, bool>[] { isIrrelevant, isTrue, isFalse, isFalse, isFalse },
                [InterlockAction.FinishJob] = new Func<InterlockStateValue, bool>[] { isIrrelevant, isTrue, isFalse, isFalse, isIrrelevant },
            };

            // These aliases reference only keys created in the initializer, so their order among
            // themselves does not matter. As in the global matrix, the arrays are shared
            // instances.
            projectDecisionMatrix[InterlockAction.Clone] = projectDecisionMatrix[InterlockAction.Save];
            projectDecisionMatrix[InterlockAction.CheckOut] = projectDecisionMatrix[InterlockAction.CheckIn];
            projectDecisionMatrix[InterlockAction.InitRepo] = projectDecisionMatrix[InterlockAction.Save];
            projectDecisionMatrix[InterlockAction.CommitModifications] = projectDecisionMatrix[InterlockAction.PrepareCheckIn];
            projectDecisionMatrix[InterlockAction.ClearAuxiliaryFileForProject] = projectDecisionMatrix[InterlockAction.Save];
            projectDecisionMatrix[InterlockAction.ShowOptions] = projectDecisionMatrix[InterlockAction.Save];
            projectDecisionMatrix[InterlockAction.CreateAuxiliaryFileForProject] = projectDecisionMatrix[InterlockAction.Save];
            projectDecisionMatrix[InterlockAction.ShowProjectState] = projectDecisionMatrix[InterlockAction.Save];
            projectDecisionMatrix[InterlockAction.AddFile] = projectDecisionMatrix[InterlockAction.PrepareCheckIn];
            projectDecisionMatrix[InterlockAction.ShowAuxiliaryFileForProject] = projectDecisionMatrix[InterlockAction.Save];
            projectDecisionMatrix[InterlockAction.ShowChanges] = projectDecisionMatrix[InterlockAction.Save];
            projectDecisionMatrix[InterlockAction.ShowLog] = projectDecisionMatrix[InterlockAction.Save];
            projectDecisionMatrix[InterlockAction.ShowStatus] = projectDecisionMatrix[InterlockAction.Save];
            projectDecisionMatrix[InterlockAction.ShowAbout] = projectDecisionMatrix[InterlockAction.Save];
            projectDecisionMatrix[InterlockAction.CommandTest] = projectDecisionMatrix[InterlockAction.Save];
            projectDecisionMatrix[InterlockAction.Debug] = projectDecisionMatrix[InterlockAction.Save];
            projectDecisionMatrix[InterlockAction.ShowSettings] = projectDecisionMatrix[InterlockAction.Save];
            projectDecisionMatrix[InterlockAction.ShowProjectSettings] = projectDecisionMatrix[InterlockAction.Save];
            projectDecisionMatrix[InterlockAction.CreateRepo] = projectDecisionMatrix[InterlockAction.Save];
            projectDecisionMatrix[InterlockAction.RequestOpenSource] = projectDecisionMatrix[InterlockAction.Save];
            projectDecisionMatrix[InterlockAction.Help] = projectDecisionMatrix[InterlockAction.Save];

            return projectDecisionMatrix;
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
