/*
 * Creates a new LogView on each Create call. TypeGuid reads the Guid from this class's own
 * TypeGuid attribute, so removing that attribute makes the property throw NullReferenceException.
 */
using System;

using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Git.Views
{
    [TypeGuid("{5AA46697-0623-496D-985D-5E7EE85F6BEF}")]
    internal class LogViewFactory : AbstractViewFactory
    {
        public static Guid TypeGuid
        {
            get
            {
                return ((TypeGuidAttribute)Attribute.GetCustomAttribute(typeof(LogViewFactory), typeof(TypeGuidAttribute))).Guid;
            }
        }

        public override string Name
        {
            get { return "Log View Factory"; }
        }

        #region Overrides of AbstractViewFactory
        public override PELTELOR.ElreVia.Core.Views.IView Create()
        {
            return new LogView();
        }
        #endregion
    }
}
