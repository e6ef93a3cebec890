/*
 * Creates remote views on request; each Create call returns a new view.
 */
using System;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.Git.Views.Remotes
{
    [TypeGuid("{E161F5F1-5690-4855-A6CF-018E3AAF945C}")]
    public class RemoteViewFactory : AbstractViewFactory
    {
        /// <summary>
        /// Reads the GUID from the class's TypeGuid attribute through reflection on every access.
        /// </summary>
        public static Guid TypeGuid => ((TypeGuidAttribute)(typeof(RemoteViewFactory).GetCustomAttributes(typeof(TypeGuidAttribute), false))[0]).Guid;

        public override string Name => "Remote View Factory";

        public override IView Create() => new RemoteView();
    }
}
