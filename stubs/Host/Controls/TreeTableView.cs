// Stand-in of the host IDE: the tree table control — a table of the model's rows below a column header (PELTELOR.ElreVia.Controls.Controls).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Controls.Controls
{
    /// <summary>A row of a tree table view, standing for one node of its model.</summary>
    public class TreeTableViewNode
    {
        internal TreeTableViewNode(TreeTableView view, ITreeTableNode modelNode, int nDepth)
        {
            View = view;
            ModelNode = modelNode;
            Depth = nDepth;
        }

        public TreeTableView View { get; }

        public ITreeTableNode ModelNode { get; }

        public int Depth { get; internal set; }
    }

    /// <summary>A column of the view: the model's column and its width on screen.</summary>
    public class TreeTableViewColumn
    {
        private readonly TreeTableView m_view;
        private int m_width;

        internal TreeTableViewColumn(TreeTableView view, TreeTableModelColumn modelColumn, int nWidth)
        {
            m_view = view;
            ModelColumn = modelColumn;
            m_width = nWidth;
        }

        public TreeTableModelColumn ModelColumn { get; }

        public string Text => ModelColumn.Text;

        public int Width
        {
            get { return m_width; }
            set
            {
                if (m_width != value)
                {
                    m_width = Math.Max(0, value);
                    m_view.OnColumnWidthChanged();
                }
            }
        }
    }

    /// <summary>
    /// Shows a tree table model as a table: a column header and one row per node (children below
    /// their parent, indented, all expanded). Cells are drawn by the columns' renderers; a click on
    /// an editable check box cell toggles it, a double-click on an editable text cell opens a text
    /// box. Rows are selected by click (Ctrl adds with MultiSelect) and by the arrow keys.
    /// </summary>
    public class TreeTableView : UserControl
    {
        private const int RESIZE_MARGIN = 4;
        private ITreeTableModel m_model;
        private readonly List<TreeTableViewColumn> m_columns = new List<TreeTableViewColumn>();
        private List<TreeTableViewNode> m_rows = new List<TreeTableViewNode>();
        private readonly List<TreeTableViewNode> m_selected = new List<TreeTableViewNode>();
        private int m_updateCount;
        private bool m_rebuildPending;
        private int m_resizingColumn = -1;
        private TextBox m_editBox;

        public TreeTableView()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
            BackColor = SystemColors.Window;
            AutoScroll = true;
        }

        public event EventHandler SelectionChanged;

        public event MouseEventHandler ColumnRClick;

        public event EventHandler ColumnWidthChanged;

        public ITreeTableModel Model
        {
            get { return m_model; }
            set
            {
                if (m_model == value)
                {
                    return;
                }
                if (m_model != null)
                {
                    m_model.Changed -= OnModelChanged;
                }
                m_model = value;
                if (m_model != null)
                {
                    m_model.Changed += OnModelChanged;
                }
                Rebuild();
            }
        }

        public IList<TreeTableViewColumn> Columns => m_columns;

        public TreeTableViewNode FocusedNode { get; private set; }

        public TreeTableViewNode[] SelectedNodes => m_selected.ToArray();

        public int RowHeight => Math.Max(Font.Height + 4, 20);

        public int HeaderHeight => HeaderStyle == ColumnHeaderStyle.None ? 0 : Font.Height + 8;

        #region settings of the designer (plain flags)
        public bool AllowColumnReorder { get; set; }
        public bool AutoRestoreSelection { get; set; }
        public bool DoNotShrinkColumnsAutomatically { get; set; } = true;
        public bool ForceFocusOnClick { get; set; }
        public bool GridLines { get; set; }
        public ColumnHeaderStyle HeaderStyle { get; set; } = ColumnHeaderStyle.Clickable;
        public bool HideSelection { get; set; }
        public bool ImmediateEdit { get; set; }
        public int Indent { get; set; } = 20;
        public bool KeepColumnWidthsAdjusted { get; set; }
        public bool MultiSelect { get; set; }
        public bool NoSearchStrings { get; set; }
        public bool OnlyWhenFocused { get; set; }
        public bool OpenEditOnDblClk { get; set; }
        public bool ReadOnly { get; set; }
        public bool Scrollable { get { return AutoScroll; } set { AutoScroll = value; } }
        public bool ShowLines { get; set; }
        public bool ShowPlusMinus { get; set; }
        public bool ShowRootLines { get; set; }
        public bool ToggleOnDblClk { get; set; }
        #endregion

        public ITreeTableNode GetModelNode(TreeTableViewNode node) => node?.ModelNode;

        public void BeginUpdate()
        {
            m_updateCount++;
        }

        public void EndUpdate()
        {
            if (m_updateCount > 0 && --m_updateCount == 0 && m_rebuildPending)
            {
                Rebuild();
            }
        }

        /// <summary>All rows are always shown expanded; this shows the model's rows anew.</summary>
        public void ExpandAll()
        {
            Rebuild();
        }

        internal void OnColumnWidthChanged()
        {
            UpdateScrollSize();
            Invalidate();
            ColumnWidthChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnModelChanged(object sender, TreeTableModelEventArgs e)
        {
            if (e.Node != null && m_rows.Any(r => r.ModelNode == e.Node))
            {
                Invalidate();
            }
            else
            {
                Rebuild();
            }
        }

        /// <summary>Rows and columns anew from the model; the selection stays on the nodes still there.</summary>
        private void Rebuild()
        {
            if (m_updateCount > 0)
            {
                m_rebuildPending = true;
                return;
            }
            m_rebuildPending = false;
            CloseEditor(false);
            var oldRows = m_rows.ToDictionary(r => r.ModelNode);
            var rows = new List<TreeTableViewNode>();
            void Add(ITreeTableNode parent, int depth)
            {
                for (int i = 0; i < parent.ChildCount; i++)
                {
                    ITreeTableNode child = parent.GetChild(i);
                    if (!oldRows.TryGetValue(child, out TreeTableViewNode row))
                    {
                        row = new TreeTableViewNode(this, child, depth);
                    }
                    row.Depth = depth;
                    rows.Add(row);
                    if (child.HasChildren)
                    {
                        Add(child, depth + 1);
                    }
                }
            }
            if (m_model != null)
            {
                Add(m_model.Sentinel, 0);
            }
            m_rows = rows;

            int columnCount = m_model?.ColumnCount ?? 0;
            bool columnsChanged = columnCount != m_columns.Count || Enumerable.Range(0, columnCount).Any(i => m_columns[i].ModelColumn != m_model.GetColumn(i));
            if (columnsChanged)
            {
                var widths = m_columns.ToDictionary(c => c.ModelColumn, c => c.Width);
                m_columns.Clear();
                for (int i = 0; i < columnCount; i++)
                {
                    TreeTableModelColumn modelColumn = m_model.GetColumn(i);
                    m_columns.Add(new TreeTableViewColumn(this, modelColumn, widths.TryGetValue(modelColumn, out int width) ? width : 0));
                }
            }
            FitColumnWidths();

            bool selectionChanged = m_selected.RemoveAll(r => !m_rows.Contains(r)) > 0;
            if (FocusedNode != null && !m_rows.Contains(FocusedNode))
            {
                FocusedNode = m_selected.FirstOrDefault();
                selectionChanged = true;
            }
            UpdateScrollSize();
            Invalidate();
            if (selectionChanged)
            {
                SelectionChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>Columns grow to their header and content; they do not shrink.</summary>
        private void FitColumnWidths()
        {
            using (Graphics g = CreateGraphics())
            {
                for (int i = 0; i < m_columns.Count; i++)
                {
                    TreeTableViewColumn column = m_columns[i];
                    int width = (int)g.MeasureString(column.Text ?? string.Empty, Font).Width + 12;
                    foreach (TreeTableViewNode row in m_rows.Take(200))
                    {
                        int indent = i == 0 ? row.Depth * Indent : 0;
                        width = Math.Max(width, indent + (column.ModelColumn.Renderer?.GetPreferredWidth(g, row, i) ?? 20));
                    }
                    if (width > column.Width)
                    {
                        column.Width = Math.Min(width, 400);
                    }
                }
            }
        }

        private void UpdateScrollSize()
        {
            AutoScrollMinSize = new Size(m_columns.Sum(c => c.Width), HeaderHeight + m_rows.Count * RowHeight);
        }

        private int ColumnLeft(int nColumn) => AutoScrollPosition.X + m_columns.Take(nColumn).Sum(c => c.Width);

        private int ColumnWidthOnScreen(int nColumn)
        {
            int width = m_columns[nColumn].Width;
            if (KeepColumnWidthsAdjusted && nColumn == m_columns.Count - 1)
            {
                width = Math.Max(width, ClientSize.Width - ColumnLeft(nColumn));
            }
            return width;
        }

        private Rectangle GetCellBounds(int nRow, int nColumn)
        {
            int top = HeaderHeight + AutoScrollPosition.Y + nRow * RowHeight;
            int left = ColumnLeft(nColumn);
            int width = ColumnWidthOnScreen(nColumn);
            if (nColumn == 0)
            {
                int indent = m_rows[nRow].Depth * Indent;
                left += indent;
                width -= indent;
            }
            return new Rectangle(left, top, Math.Max(0, width), RowHeight);
        }

        private int RowAt(int y)
        {
            if (y < HeaderHeight)
            {
                return -1;
            }
            int row = (y - HeaderHeight - AutoScrollPosition.Y) / RowHeight;
            return row < m_rows.Count ? row : -1;
        }

        private int ColumnAt(int x)
        {
            for (int i = 0; i < m_columns.Count; i++)
            {
                int left = ColumnLeft(i);
                if (x >= left && x < left + ColumnWidthOnScreen(i))
                {
                    return i;
                }
            }
            return -1;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(BackColor);
            bool showSelection = Focused || !HideSelection || m_editBox != null;
            int first = Math.Max(0, -AutoScrollPosition.Y / RowHeight);
            for (int r = first; r < m_rows.Count; r++)
            {
                TreeTableViewNode row = m_rows[r];
                int top = HeaderHeight + AutoScrollPosition.Y + r * RowHeight;
                if (top > ClientSize.Height)
                {
                    break;
                }
                bool selected = showSelection && m_selected.Contains(row);
                if (selected)
                {
                    g.FillRectangle(SystemBrushes.Highlight, AutoScrollPosition.X, top, Math.Max(ClientSize.Width, AutoScrollMinSize.Width), RowHeight);
                }
                for (int c = 0; c < m_columns.Count; c++)
                {
                    Rectangle bounds = GetCellBounds(r, c);
                    g.SetClip(Rectangle.Intersect(bounds, new Rectangle(0, HeaderHeight, ClientSize.Width, ClientSize.Height)));
                    m_columns[c].ModelColumn.Renderer?.Draw(g, bounds, row, c, selected);
                    g.ResetClip();
                    if (GridLines)
                    {
                        g.DrawRectangle(SystemPens.ControlLight, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
                    }
                }
            }
            if (HeaderHeight > 0)
            {
                int x = AutoScrollPosition.X;
                for (int c = 0; c < m_columns.Count; c++)
                {
                    var header = new Rectangle(x, 0, ColumnWidthOnScreen(c), HeaderHeight);
                    ControlPaint.DrawButton(g, header, ButtonState.Flat);
                    g.FillRectangle(SystemBrushes.Control, header.X + 1, 1, Math.Max(0, header.Width - 2), HeaderHeight - 2);
                    using (var format = new StringFormat(StringFormatFlags.NoWrap) { LineAlignment = StringAlignment.Center, Trimming = StringTrimming.EllipsisCharacter })
                    {
                        g.DrawString(m_columns[c].Text ?? string.Empty, Font, SystemBrushes.ControlText, new Rectangle(header.X + 4, 0, Math.Max(0, header.Width - 6), HeaderHeight), format);
                    }
                    x += header.Width;
                }
            }
            base.OnPaint(e);
        }

        protected override void OnScroll(ScrollEventArgs se)
        {
            base.OnScroll(se);
            CloseEditor(true);
            Invalidate();
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            Invalidate();
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            Invalidate();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            Invalidate();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            Focus();
            CloseEditor(true);
            if (e.Y < HeaderHeight)
            {
                int border = ColumnBorderAt(e.X);
                if (e.Button == MouseButtons.Left && border >= 0)
                {
                    m_resizingColumn = border;
                }
                base.OnMouseDown(e);
                return;
            }
            int row = RowAt(e.Y);
            if (row >= 0)
            {
                TreeTableViewNode node = m_rows[row];
                if (e.Button == MouseButtons.Left)
                {
                    Select(node, MultiSelect && (ModifierKeys & Keys.Control) != 0);
                    int column = ColumnAt(e.X);
                    if (column >= 0 && !ReadOnly && m_columns[column].ModelColumn.Editor is CheckBoxTreeTableViewEditor && node.ModelNode.IsEditable(column))
                    {
                        node.ModelNode.SetValue(column, !(node.ModelNode.GetValue(column) as bool? ?? false));
                        Invalidate();
                    }
                }
                else if (e.Button == MouseButtons.Right && !m_selected.Contains(node))
                {
                    Select(node, false);
                }
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (m_resizingColumn >= 0)
            {
                m_columns[m_resizingColumn].Width = Math.Max(8, e.X - ColumnLeft(m_resizingColumn));
            }
            else
            {
                Cursor = e.Y < HeaderHeight && ColumnBorderAt(e.X) >= 0 ? Cursors.VSplit : Cursors.Default;
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            m_resizingColumn = -1;
            if (e.Button == MouseButtons.Right && e.Y < HeaderHeight)
            {
                ColumnRClick?.Invoke(this, e);
                return;
            }
            base.OnMouseUp(e);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            int row = RowAt(e.Y);
            int column = ColumnAt(e.X);
            if (row >= 0 && column >= 0 && OpenEditOnDblClk && !ReadOnly && m_columns[column].ModelColumn.Editor is TextBoxTreeTableViewEditor && m_rows[row].ModelNode.IsEditable(column))
            {
                OpenTextEditor(row, column);
            }
        }

        private int ColumnBorderAt(int x)
        {
            for (int i = 0; i < m_columns.Count; i++)
            {
                if (Math.Abs(ColumnLeft(i) + m_columns[i].Width - x) <= RESIZE_MARGIN)
                {
                    return i;
                }
            }
            return -1;
        }

        protected override bool IsInputKey(Keys keyData) => keyData == Keys.Up || keyData == Keys.Down || base.IsInputKey(keyData);

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            int index = FocusedNode == null ? -1 : m_rows.IndexOf(FocusedNode);
            if (e.KeyCode == Keys.Down && index + 1 < m_rows.Count)
            {
                Select(m_rows[index + 1], false);
            }
            else if (e.KeyCode == Keys.Up && index > 0)
            {
                Select(m_rows[index - 1], false);
            }
        }

        private void Select(TreeTableViewNode node, bool bToggle)
        {
            if (bToggle)
            {
                if (!m_selected.Remove(node))
                {
                    m_selected.Add(node);
                }
            }
            else
            {
                if (m_selected.Count == 1 && m_selected[0] == node && FocusedNode == node)
                {
                    return;
                }
                m_selected.Clear();
                m_selected.Add(node);
            }
            FocusedNode = node;
            Invalidate();
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OpenTextEditor(int nRow, int nColumn)
        {
            TreeTableViewNode node = m_rows[nRow];
            m_editBox = new TextBox { Bounds = GetCellBounds(nRow, nColumn), Text = node.ModelNode.GetValue(nColumn)?.ToString() ?? string.Empty, Tag = Tuple.Create(node, nColumn) };
            m_editBox.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape)
                {
                    CloseEditor(e.KeyCode == Keys.Enter);
                    e.Handled = true;
                }
            };
            m_editBox.Leave += (s, e) => CloseEditor(true);
            Controls.Add(m_editBox);
            m_editBox.Focus();
            m_editBox.SelectAll();
        }

        private void CloseEditor(bool bCommit)
        {
            TextBox editBox = m_editBox;
            if (editBox == null)
            {
                return;
            }
            m_editBox = null;
            var cell = (Tuple<TreeTableViewNode, int>)editBox.Tag;
            string stText = editBox.Text;
            Controls.Remove(editBox);
            editBox.Dispose();
            if (bCommit && stText != cell.Item1.ModelNode.GetValue(cell.Item2)?.ToString())
            {
                cell.Item1.ModelNode.SetValue(cell.Item2, stText);
            }
            Invalidate();
        }
    }
}
