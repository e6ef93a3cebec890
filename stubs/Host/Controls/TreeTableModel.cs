// Stand-in of the host IDE: the model side of the tree table control (PELTELOR.ElreVia.Controls.Controls).
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Controls.Controls
{
    /// <summary>A row of a tree table: one value per column, and its child rows.</summary>
    public interface ITreeTableNode
    {
        object GetValue(int nColumnIndex);

        bool HasChildren { get; }

        int ChildCount { get; }

        ITreeTableNode Parent { get; }

        ITreeTableNode GetChild(int nIndex);

        int GetIndex(ITreeTableNode node);

        bool IsEditable(int nColumnIndex);

        void SetValue(int nColumnIndex, object value);
    }

    public interface ITreeTableNode3 : ITreeTableNode
    {
        string GetToolTipText(int nColumnIndex);

        void SetChild(int nIndex, ITreeTableNode child);

        void SwapChildren(int nIndex1, int nIndex2);
    }

    /// <summary>A column of a tree table model.</summary>
    public class TreeTableModelColumn
    {
        public TreeTableModelColumn(string stText, HorizontalAlignment alignment, TreeTableViewRenderer renderer, TreeTableViewEditor editor, bool bResizable)
        {
            Text = stText;
            Alignment = alignment;
            Renderer = renderer;
            Editor = editor;
            Resizable = bResizable;
        }

        public string Text { get; }

        public HorizontalAlignment Alignment { get; }

        public TreeTableViewRenderer Renderer { get; }

        public TreeTableViewEditor Editor { get; }

        public bool Resizable { get; }
    }

    /// <summary>Tells what changed in a model: a node (null: the rows or the columns as a whole).</summary>
    public class TreeTableModelEventArgs : EventArgs
    {
        public TreeTableModelEventArgs(ITreeTableNode node)
        {
            Node = node;
        }

        public ITreeTableNode Node { get; }
    }

    public delegate void TreeTableModelEventHandler(object sender, TreeTableModelEventArgs e);

    /// <summary>What a tree table view shows: columns and the rows below the sentinel.</summary>
    public interface ITreeTableModel
    {
        ITreeTableNode Sentinel { get; }

        int ColumnCount { get; }

        TreeTableModelColumn GetColumn(int nColumnIndex);

        event TreeTableModelEventHandler Changed;
    }

    /// <summary>The plain model: a column list and root nodes held by a sentinel.</summary>
    public class DefaultTreeTableModel : ITreeTableModel
    {
        private readonly List<TreeTableModelColumn> m_columns = new List<TreeTableModelColumn>();
        private readonly SentinelNode m_sentinel = new SentinelNode();

        public ITreeTableNode Sentinel => m_sentinel;

        public int ColumnCount => m_columns.Count;

        public event TreeTableModelEventHandler Changed;

        public TreeTableModelColumn GetColumn(int nColumnIndex) => m_columns[nColumnIndex];

        public int AddColumn(string stText, HorizontalAlignment alignment, TreeTableViewRenderer renderer, TreeTableViewEditor editor, bool bResizable)
        {
            InsertColumn(m_columns.Count, stText, alignment, renderer, editor, bResizable);
            return m_columns.Count - 1;
        }

        public void InsertColumn(int nIndex, string stText, HorizontalAlignment alignment, TreeTableViewRenderer renderer, TreeTableViewEditor editor, bool bResizable)
        {
            m_columns.Insert(nIndex, new TreeTableModelColumn(stText, alignment, renderer, editor, bResizable));
            RaiseChanged(null);
        }

        public void RemoveColumn(int nIndex)
        {
            m_columns.RemoveAt(nIndex);
            RaiseChanged(null);
        }

        public void AddRootNode(ITreeTableNode node)
        {
            m_sentinel.Children.Add(node);
            RaiseChanged(null);
        }

        public void ClearRootNodes()
        {
            m_sentinel.Children.Clear();
            RaiseChanged(null);
        }

        /// <summary>Tells the views that the node's values changed (null: everything).</summary>
        public void RaiseChanged(ITreeTableNode node)
        {
            Changed?.Invoke(this, new TreeTableModelEventArgs(node));
        }

        private class SentinelNode : ITreeTableNode
        {
            public readonly List<ITreeTableNode> Children = new List<ITreeTableNode>();

            public object GetValue(int nColumnIndex) => null;

            public bool HasChildren => Children.Count > 0;

            public int ChildCount => Children.Count;

            public ITreeTableNode Parent => null;

            public ITreeTableNode GetChild(int nIndex) => Children[nIndex];

            public int GetIndex(ITreeTableNode node) => Children.IndexOf(node);

            public bool IsEditable(int nColumnIndex) => false;

            public void SetValue(int nColumnIndex, object value)
            {
            }
        }
    }

    /// <summary>Base of the plug-ins' models: they fill the UnderlyingModel.</summary>
    public abstract class AbstractTreeTableModel : ITreeTableModel
    {
        protected AbstractTreeTableModel()
        {
            UnderlyingModel = new DefaultTreeTableModel();
        }

        public DefaultTreeTableModel UnderlyingModel { get; }

        public ITreeTableNode Sentinel => UnderlyingModel.Sentinel;

        public int ColumnCount => UnderlyingModel.ColumnCount;

        public TreeTableModelColumn GetColumn(int nColumnIndex) => UnderlyingModel.GetColumn(nColumnIndex);

        public event TreeTableModelEventHandler Changed
        {
            add { UnderlyingModel.Changed += value; }
            remove { UnderlyingModel.Changed -= value; }
        }
    }
}
