/*
 * Decides whether an interlock action may run by matching the current global states, and then the
 * project states, against that action's row of predicates in the decision matrices. The public
 * CheckWithUpdate overloads take the shared InterlockState and InterlockDecisions instances and
 * ask CheckInternal to refresh the states before checking. CheckInternal runs the global check
 * first and looks at project states only when it passes. Check compares states and predicates
 * position by position and stops at the first rule that fails. With throwException false, any
 * failure or caught exception yields false; with it true, the exception is rethrown to the caller.
 */
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.GitIntegration.Interlock;
using System;
using System.Linq;

namespace PELTELOR.ElreVia.Git.Interlock
{
    [TypeGuid("{62F3B4BF-66F7-4602-9ACD-D8A2044DC92E}")]
    public class InterlockDecisionsService : IInterlockDecisionsService
    {
        /// <summary>
        /// Reads the GUID from the TypeGuid attribute on this class through reflection each time it
        /// is accessed.
        /// </summary>
        public static Guid TypeGuid => ((TypeGuidAttribute)typeof(InterlockDecisionsService).GetCustomAttributes(typeof(TypeGuidAttribute), false)[0]).Guid;

        public InterlockDecisionsService() { }

        private InterlockDecisionsService(InterlockDecisionsService interlockDecisionsService) { }

        public bool CheckWithUpdate(InterlockAction action, bool throwException = false)
        {
            InterlockState interlockState = InterlockState.Instance;
            InterlockDecisions interlockDecisions = InterlockDecisions.Instance;

            return CheckInternal(action, interlockState, interlockDecisions, true, throwException);
        }

        public bool CheckWithUpdate(InterlockAction action, int projectHandle, bool throwException = false)
        {
            InterlockState interlockState = InterlockState.Instance;
            InterlockDecisions interlockDecisions = InterlockDecisions.Instance;

            return CheckInternal(action, projectHandle, interlockState, interlockDecisions, true, throwException);
        }

        /// <summary>
        /// Without a handle, the project check uses whichever project is primary at call time.
        /// </summary>
        internal bool CheckInternal(InterlockAction action, InterlockState interlockState, InterlockDecisions interlockDecisions, bool doUpdate, bool throwException = false)
        {
            try
            {
                if (doUpdate)
                {
                    interlockState.UpdateCurrentGlobalStates();
                }
                bool check = CheckGlobal(action, interlockState, interlockDecisions, throwException);
                if (check)
                {
                    IProject primaryProject = APEnvironment.Engine.Projects.PrimaryProject;
                    // With no primary project open, the project check is skipped and the global
                    // result alone is returned. For example, if the global rules pass and no
                    // project is open, the result is true.
                    if (null != primaryProject)
                    {
                        var projectHandle = primaryProject.Handle;
                        // Project states are refreshed only after the global check has passed, so
                        // a failing global rule avoids that update.
                        if (doUpdate)
                        {
                            interlockState.UpdateCurrentProjectStates(projectHandle);
                        }
                        check = CheckProject(action, projectHandle, interlockState, interlockDecisions, throwException);
                    }
                }
                return check;
            }
            catch
            {
                if (throwException)
                {
                    throw;
                }
                return false;
            }
        }

        /// <summary>
        /// Same flow as the overload above, but with the caller's handle. A negative handle is
        /// rejected in CheckProject, not here.
        /// </summary>
        internal bool CheckInternal(InterlockAction action, int projectHandle, InterlockState interlockState, InterlockDecisions interlockDecisions, bool doUpdate, bool throwException = false)
        {
            try
            {
                if (doUpdate)
                {
                    interlockState.UpdateCurrentGlobalStates();
                }
                bool check = CheckGlobal(action, interlockState, interlockDecisions, throwException);
                if (check)
                {
                    if (doUpdate)
                    {
                        interlockState.UpdateCurrentProjectStates(projectHandle);
                    }
                    check = CheckProject(action, projectHandle, interlockState, interlockDecisions, throwException);
                }
                return check;
            }
            catch
            {
                if (throwException)
                {
                    throw;
                }
                return false;
            }
        }

        internal bool CheckGlobal(InterlockAction action, IInterlockState interlockState, InterlockDecisions interlockDecisions, bool throwException = false)
        {
            // The states are copied into an array so that Check can pair each one with the
            // predicate at the same index.
            return Check(action, interlockState.CurrentGlobalStates.ToArray(), interlockDecisions.GlobalDecisionMatrix, throwException);
        }

        internal bool CheckProject(InterlockAction action, int projectHandle, IInterlockState interlockState, InterlockDecisions interlockDecisions, bool throwException = false)
        {
            try
            {
                bool check = false;
                // Negative handles are invalid. Without throwException the result stays false;
                // with it, the ArgumentException passes through the catch below and is rethrown.
                if (0 <= projectHandle)
                {
                    check = Check(action, interlockState.CurrentProjectStates(projectHandle).ToArray(), interlockDecisions.ProjectDecisionMatrix, throwException);
                }
                else
                {
                    if (throwException)
                    {
                        throw new ArgumentException(string.Format("{0}: '{1}' is invalid.", nameof(projectHandle), projectHandle));
                    }
                }
                return check;
            }
            catch
            {
                if (throwException)
                {
                    throw;
                }
                return false;
            }
        }

        internal static bool Check(InterlockAction action, InterlockStateValue[] states, System.Collections.Generic.IDictionary<InterlockAction, Func<InterlockStateValue, bool>[]> decisionMatrix, bool throwException = false)
        {
            try
            {
                bool check = true;
                // An action with no entry in the matrix is not restricted, so the result stays
                // true.
                if (decisionMatrix.TryGetValue(action, out var func))
                {
                    // The loop runs only up to the shorter of the two arrays, so extra states go
                    // unchecked and extra predicates go unused. Example: Pull's global row is
                    // {True, True, False, True}; for states {True, True, True, True}, rule 2 fails
                    // and the loop stops there.
                    for (int i = 0; check && (i < states.Length) && (i < func.Length); i++)
                    {
                        check &= func[i].Invoke(states[i]);
                        if (!check && throwException)
                        {
                            // With throwException set, the first failing rule raises a
                            // PermissionDenied GitException naming the rule index and its state,
                            // for example rule 2 with state True.
                            GitException.ThrowException(string.Format("Permission denied: Rule '{0}' failed with state '{1}'.", i, states[i]), null, GitErrorCode.PermissionDenied);
                        }
                    }
                }
                else
                {
                    check = true;
                }
                return check;
            }
            catch
            {
                if (throwException)
                {
                    throw;
                }
                return false;
            }
        }
    }
}
