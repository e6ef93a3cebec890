using System;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.Git.Views.Branch
{
    [TypeGuid("{3F7A2C94-58E1-4B0D-9C6A-E21B7D84F5A3}")]
    public class BranchViewFactory : AbstractViewFactory
    {
        /// <summary>
        /// Read from the class attribute, so this id and the registered id stay identical.
        /// </summary>
        public static Guid TypeGuid => ((TypeGuidAttribute)typeof(BranchViewFactory).GetCustomAttributes(typeof(TypeGuidAttribute), false)[0]).Guid;

        public override string Name => "Branch View Factory";

        /// <summary>
        /// Each call creates a new view.
        /// </summary>
        public override IView Create() => new BranchView();
    }
}
