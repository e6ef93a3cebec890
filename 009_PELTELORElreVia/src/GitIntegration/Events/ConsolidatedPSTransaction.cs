/*
 * Event payload for ICompletedPSTransaction: a project handle fixed at construction plus a list of
 * IPSChange entries.
 */
namespace PELTELOR.ElreVia.GitIntegration.Events
{
    using PELTELOR.ElreVia.Core.Objects;
    using PELTELOR.ElreVia.Utilities;
    using System.Collections.Generic;

    internal class ConsolidatedPSTransaction : Git.GitIntegration.Events.ICompletedPSTransaction
    {
        public int ProjectHandle { get; private set; }

        /// <summary>
        /// Starts as an empty list, so it is never null unless code in the assembly assigns null.
        /// </summary>
        public IList<IPSChange> Changes { get; internal set; } = new LList<IPSChange>();

        public ConsolidatedPSTransaction(int projectHandle)
        {
            this.ProjectHandle = projectHandle;
        }
    }
}
