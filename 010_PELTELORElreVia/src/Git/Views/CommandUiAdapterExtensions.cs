/*
 * Lets a collection of command adapters be refreshed in one call, running each adapter's
 * enabled-state delegates in enumeration order.
 */
using System.Collections.Generic;


namespace PELTELOR.ElreVia.Git.Views
{
    internal static class CommandUiAdapterExtensions
    {
        internal static void RefreshComponentStates(this IEnumerable<AbstractCommandUiAdapter> commandAdapters)
        {
            foreach (var adp in commandAdapters)
            {
                adp.RefreshComponentState();
            }
        }
    }
}
