/*
 * Base row for change lists that reads its cells from a Git object status and keeps a checkbox
 * selection. The model maps each column position to a ColumnType, and that type decides what
 * GetValue returns and what SetValue handles. A user toggle does not select directly: it records a
 * request and raises a model change, and a later GrantSelectionChangeRequest or
 * DenySelectionRequest call settles it. Select and Deselect use the same request path and then
 * force the final state.
 */
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.Infos;
using PELTELOR.ElreVia.Git.Services;
using System;

namespace PELTELOR.ElreVia.Git.Views.Status.TreeTableModels
{
    public abstract class AbstractChangesTreeTableNode : AbstractGitTreeTableNode
    {
        protected readonly GitObjectStatusInfo m_gitObjectStatusInfo;
        protected readonly AbstractChangesTreeTableModel m_model;

        /// <summary>
        /// Both private constructors leave the status info and the model unset; rows from the
        /// protected constructor also start Deselected, since that is the enum's default value.
        /// </summary>
        private AbstractChangesTreeTableNode() => SelectionState = Selection.Deselected;
        private AbstractChangesTreeTableNode(AbstractChangesTreeTableNode node) { }
        protected AbstractChangesTreeTableNode(GitObjectStatusInfo gitObjectStatusInfo, AbstractChangesTreeTableModel model)
        {
            m_gitObjectStatusInfo = gitObjectStatusInfo;
            m_model = model;
        }

        public object GetValue(AbstractChangesTreeTableModel.ColumnType columnType)
        {
            if (m_gitObjectStatusInfo == null)
                return string.Empty;

            switch (columnType)
            {
                case AbstractChangesTreeTableModel.ColumnType.ObjectName:
                    return APEnvironment.GitIntegration.GetDisplayPath(m_gitObjectStatusInfo.GitNode) ?? string.Empty;
                case AbstractChangesTreeTableModel.ColumnType.ObjectPhysicalPath:
                    return MakeRelativePhysicalPath(m_gitObjectStatusInfo.GitNode);
                case AbstractChangesTreeTableModel.ColumnType.ObjectStatus:
                // All three status columns receive the same status object.
                case AbstractChangesTreeTableModel.ColumnType.WorkingTreeStatusIcons:
                case AbstractChangesTreeTableModel.ColumnType.IndexStatusIcons:
                    return m_gitObjectStatusInfo.GitObjectStatus;
                case AbstractChangesTreeTableModel.ColumnType.Selection:
                    // A pending selection request already shows as checked, while a pending
                    // deselection request shows as unchecked.
                    return IsSelected || IsSelectionRequested;
                case AbstractChangesTreeTableModel.ColumnType.None:
                default:
                    return string.Empty;
            }
        }

        public override object GetValue(int nColumnIndex) => GetValue(m_model.GetColumnType(nColumnIndex));

        internal string MakeRelativePhysicalPath(IGitNode gitNode)
        {
            string projectDirectory = APEnvironment.GitIntegration.GetPath(gitNode.ProjectHandle);
            // The node's local file path is made relative to the directory of its project, which
            // is looked up by the node's project handle.
            return FileSystemService.MakeRelative(gitNode.Uri.LocalPath, projectDirectory);
        }

        public override bool IsEditable(int nColumnIndex)
        {
            AbstractChangesTreeTableModel.ColumnType columnType = m_model.GetColumnType(nColumnIndex);
            return columnType == AbstractChangesTreeTableModel.ColumnType.ObjectName || columnType == AbstractChangesTreeTableModel.ColumnType.Selection;
        }

        public override void SetValue(int nColumnIndex, object value)
        {
            AbstractChangesTreeTableModel.ColumnType columnType = m_model.GetColumnType(nColumnIndex);

            switch (columnType)
            {
                case AbstractChangesTreeTableModel.ColumnType.Selection:
                    // Only the selection column reacts, and its value must be a bool or the cast
                    // throws; any other column is left unchanged.
                    bool bValue = (bool)value;
                    SendSelectionChangeRequest(bValue);
                    break;
            }
        }

        public GitObjectStatusInfo GetGitObjectStatusInfo => m_gitObjectStatusInfo;

        #region Selection
        public enum Selection
        {
            Deselected,
            Selected,
            SelectionRequested,
            DeselectionRequested
        }

        /// <summary>
        /// Only this class sets the state; other code reads it or changes it through the request,
        /// grant and deny methods.
        /// </summary>
        protected Selection SelectionState { get; private set; }

        public bool IsSelected => SelectionState == Selection.Selected;
        public bool IsSelectionRequested => SelectionState == Selection.SelectionRequested;
        public bool IsDeselectionRequested => SelectionState == Selection.DeselectionRequested;

        /// <summary>
        /// Only records the request; it raises no change event itself.
        /// </summary>
        internal virtual void SetSelectionChangeRequest(bool bViewNodeIsSelected)
        {
            if (bViewNodeIsSelected)
                SelectionState = Selection.SelectionRequested;
            else
                SelectionState = Selection.DeselectionRequested;
        }

        protected virtual void SendSelectionChangeRequest(bool bViewNodeIsSelected)
        {
            SetSelectionChangeRequest(bViewNodeIsSelected);
            m_model.RaiseChanged(this);
        }

        /// <summary>
        /// Example: a Deselected row is checked by the user and becomes SelectionRequested, and a
        /// grant then makes it Selected; a deny would return it to Deselected. Rows that are
        /// already Selected or Deselected stay as they are and raise no event.
        /// </summary>
        public void GrantSelectionChangeRequest()
        {
            switch (SelectionState)
            {
                case Selection.SelectionRequested:
                    SelectionState = Selection.Selected;
                    m_model.RaiseChanged(this);
                    break;
                case Selection.DeselectionRequested:
                    SelectionState = Selection.Deselected;
                    m_model.RaiseChanged(this);
                    break;
            }
        }

        /// <summary>
        /// Undoes a pending request: SelectionRequested falls back to Deselected, and
        /// DeselectionRequested falls back to Selected.
        /// </summary>
        public void DenySelectionRequest()
        {
            switch (SelectionState)
            {
                case Selection.SelectionRequested:
                    SelectionState = Selection.Deselected;
                    m_model.RaiseChanged(this);
                    break;
                case Selection.DeselectionRequested:
                    SelectionState = Selection.Selected;
                    m_model.RaiseChanged(this);
                    break;
            }
        }

        public void Select()
        {
            int nSelectionColumnIndex = m_model.GetIndexOfColumn(AbstractChangesTreeTableModel.ColumnType.Selection);
            // This call goes through SendSelectionChangeRequest, so the change event fires while
            // the node is still SelectionRequested; the state is set to Selected afterwards
            // without a second event.
            SetValue(nSelectionColumnIndex, true);
            SelectionState = Selection.Selected;
        }

        public void Deselect()
        {
            // As in Select, the event fires in the requested state, and Deselected is set
            // afterwards.
            int nSelectionColumnIndex = m_model.GetIndexOfColumn(AbstractChangesTreeTableModel.ColumnType.Selection);
            SetValue(nSelectionColumnIndex, false);
            SelectionState = Selection.Deselected;
        }

        #endregion Selection
    }
}
