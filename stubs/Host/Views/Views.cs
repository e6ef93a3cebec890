// Stand-in of the host IDE: views, view factories and the frame that shows them (PELTELOR.ElreVia.Core.Views).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.Core.Views
{
    public enum DockingPosition
    {
        Left,
        Bottom,
        Bot = Bottom,
        Document,
    }

    /// <summary>A view the frame docks: its control (panes), caption and icons.</summary>
    public interface IView
    {
        Control Control { get; }

        Control[] Panes { get; }

        string Caption { get; }

        string Description { get; }

        Icon SmallIcon { get; }

        Icon LargeIcon { get; }

        DockingPosition DefaultDockingPosition { get; }

        DockingPosition PossibleDockingPositions { get; }
    }

    public interface IView2 : IView
    {
        bool CanExecuteStandardCommand(Guid commandGuid);

        void ExecuteStandardCommand(Guid commandGuid);
    }

    public interface IView3 : IView2
    {
        bool CollapseByDefault { get; }

        int ActivePaneIndex { get; set; }
    }

    /// <summary>A view that wants to know when it is shown or hidden.</summary>
    public interface INotifyOnVisibilityChanged
    {
        void OnVisibilityChanged(bool bVisible);

        void EnableVisibilityChangeNotification();
    }

    /// <summary>Creates views; registered by its TypeGuid.</summary>
    public interface IViewFactory
    {
        string Name { get; }

        string Description { get; }

        Icon SmallIcon { get; }

        Icon LargeIcon { get; }

        IView Create();
    }

    /// <summary>An editor view factory whose icon depends on the object.</summary>
    public interface IHasDynamicIcons
    {
        Icon GetSmallIcon(IMetaObjectStub metaObjectStub);
    }

    public interface IViewFactoryManager
    {
        /// <summary>The editor for objects of the type (with these embedded types), Guid.Empty when none.</summary>
        Guid GetDefaultEditorViewFactory(Type objectType, Type[] embeddedObjectTypes);

        /// <summary>The view factory with this TypeGuid, null when none.</summary>
        IViewFactory GetEditorViewFactory(Guid viewFactoryGuid);
    }

    public class ViewEventArgs : EventArgs
    {
        public ViewEventArgs(IView view)
        {
            View = view;
        }

        public IView View { get; }
    }

    /// <summary>The main window: opens, shows and closes the views.</summary>
    public interface IFrame
    {
        /// <summary>The main window, owner of dialogs.</summary>
        Form Form { get; }

        IView ActiveView { get; }

        IViewFactoryManager ViewFactoryManager { get; }

        /// <summary>Opens (or shows again) the view of the factory for the key.</summary>
        IView OpenView(Guid viewFactoryGuid, string stSecondaryKey);

        void CloseView(IView view);

        IView[] GetViews();

        void UpdateCaption(IView view);

        /// <summary>Shows the context menu of the commands at a point of the control.</summary>
        void DisplayContextMenu(Guid contextMenuGuid, object context, object selection, Control control, Point position);

        event EventHandler<ViewEventArgs> ViewClosed;
    }
}

namespace PELTELOR.ElreVia.ProjectCompare
{
    /// <summary>A view comparing two projects.</summary>
    public interface IDiffView : IView
    {
    }
}

namespace PELTELOR.ElreVia.Core.OnlineHelp
{
    /// <summary>The help topic shown on F1 for a command, view or dialog.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class AssociatedOnlineHelpTopicAttribute : Attribute
    {
        public AssociatedOnlineHelpTopicAttribute(string topic)
        {
            Topic = topic;
        }

        public string Topic { get; }
    }
}

namespace PELTELOR.ElreVia.Host
{
    /// <summary>The [TypeGuid] view factories of the plug-ins; the stand-in has no object editors.</summary>
    public class HostViewFactoryManager : IViewFactoryManager
    {
        public IEnumerable<Guid> ViewFactoryGuids => ComponentModel.Singleton.FindImplementations(typeof(IViewFactory))
            .Select(t => TypeGuidAttribute.FromType(t).Guid);

        public Guid GetDefaultEditorViewFactory(Type objectType, Type[] embeddedObjectTypes) => Guid.Empty;

        public IViewFactory GetEditorViewFactory(Guid viewFactoryGuid) => ComponentModel.Singleton.GetSharedInstance<IViewFactory>(viewFactoryGuid);
    }
}
