using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Git.GitIntegration.Interlock
{
    /// <summary>
    /// Decides whether a Git action may run now.
    /// </summary>
    [ReleasedInterface]
    public interface IInterlockDecisionsService
    {
        /// <summary>
        /// Checks whether the specified action is allowed in the current state.
        /// The engine interlock states are updated first.
        /// </summary>
        /// <param name="action">the action to check</param>
        /// <param name="throwException">set to true to get InterlockException on fail</param>
        /// <returns>true on success, false otherwise</returns>
        bool CheckWithUpdate(InterlockAction action, bool throwException = false);


        /// <summary>
        /// Checks whether the specified action is allowed in the current state.
        /// The project interlock states and engine interlock states are updated first.
        /// </summary>
        /// <param name="action">the action to check</param>
        /// <param name="projectHandle">the project handle as base for the request</param>
        /// <param name="throwException">set to true to get InterlockException on fail</param>
        /// <returns>true on success, false otherwise</returns>
        bool CheckWithUpdate(InterlockAction action, int projectHandle, bool throwException = false);
    }
}
