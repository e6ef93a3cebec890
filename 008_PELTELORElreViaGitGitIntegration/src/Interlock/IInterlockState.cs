/*
 * Holds interlock state at two levels, global keys and per-project keys, each with a tri-state
 * value. The Update methods refresh the current values, and the Current members read them back as
 * sequences.
 */
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Git.GitIntegration.Interlock
{
    [ReleasedInterface]
    public interface IInterlockState
    {
        IEnumerable<InterlockStateValue> CurrentGlobalStates { get; }
        IEnumerable<InterlockStateValue> CurrentProjectStates(int projectHandle);
        
        void UpdateCurrentGlobalStates();
        void UpdateCurrentProjectStates(int projectHandle);
        
        void ResetAllStates();

        void ResetState(InterlockGlobalStateKey stateKey);
        void SetState(InterlockGlobalStateKey stateKey, InterlockStateValue stateValue);
        /// <summary>
        /// The bool overloads let a caller pass a plain flag instead of an InterlockStateValue.
        /// </summary>
        void SetState(InterlockGlobalStateKey stateKey, bool state);
        InterlockStateValue GetState(InterlockGlobalStateKey stateKey);

        void SetState(int projectHandle, InterlockProjectStateKey stateKey, InterlockStateValue stateValue);
        void SetState(int projectHandle, InterlockProjectStateKey stateKey, bool state);
        void ResetState(int projectHandle, InterlockProjectStateKey stateKey);
        InterlockStateValue GetState(int projectHandle, InterlockProjectStateKey stateKey);
    }
}
