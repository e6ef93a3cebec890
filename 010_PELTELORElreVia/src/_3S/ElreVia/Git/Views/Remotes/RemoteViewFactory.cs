using System;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.Views;

namespace _3S.ElreVia.Git.Views.Remotes
{
    [TypeGuid("{E161F5F1-5690-4855-A6CF-018E3AAF945C}")]
    public class RemoteViewFactory : AbstractViewFactory
    {
        /// <summary>
        /// Read from the class attribute; throws if the attribute is removed.
        /// </summary>
        public static Guid TypeGuid => ((TypeGuidAttribute)(typeof(RemoteViewFactory).GetCustomAttributes(typeof(TypeGuidAttribute), false))[0]).Guid;

        public override string Name => "Remote View Factory";

        /// <summary>
        /// Each call creates a new, separate view.
        /// </summary>
        public override IView Create() => new RemoteView();
    }
}
