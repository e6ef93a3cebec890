/*
 * Base view factory where subclasses supply only a name and Create; the description repeats the
 * name, and both icons are null.
 */
using PELTELOR.ElreVia.Core.Views;
using System.Drawing;

namespace PELTELOR.ElreVia.Git.Views
{
    public abstract class AbstractViewFactory : IViewFactory
    {
        public abstract string Name { get; }

        public string Description => Name;

        public Icon SmallIcon => null;

        public Icon LargeIcon => SmallIcon;

        public abstract IView Create();
    }
}
