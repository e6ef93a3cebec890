/*
 * Creates a new Status.StatusView on each Create call. TypeGuid reads the Guid from this class's
 * own TypeGuid attribute and throws NullReferenceException if that attribute is removed.
 */
using System;

using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.Git.Views
{
    [TypeGuid("{C0AE0B59-92B2-4B77-90E7-BC18E5220596}")]
    internal class StatusViewFactory : AbstractViewFactory
    {
        public static Guid TypeGuid
        {
            get
            {
                return ((TypeGuidAttribute)Attribute.GetCustomAttribute(typeof(StatusViewFactory), typeof(TypeGuidAttribute))).Guid;
            }
        }

        public override string Name
        {
            get { return "Git Status View Factory"; }
        }

        #region Overrides of AbstractViewFactory
        public override IView Create()
        {
            return new Status.StatusView();
        }
        #endregion
    }

}
