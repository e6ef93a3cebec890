using System.Collections.Generic;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;

namespace PELTELOR.ElreVia.Git.Views
{
    /// <summary>
    /// The meaning of each column of a model whose columns come and go: nodes ask for the meaning
    /// of a column index, so the column order lives only here.
    /// </summary>
    public class TreeTableColumnTypes<TColumnType>
    {
        private readonly DefaultTreeTableModel m_model;
        private readonly List<TColumnType> m_columnTypes = new List<TColumnType>();
        private readonly TColumnType m_none;

        public TreeTableColumnTypes(DefaultTreeTableModel model, TColumnType none)
        {
            m_model = model;
            m_none = none;
        }

        public void Add(TColumnType columnType, string stText, HorizontalAlignment alignment, TreeTableViewRenderer renderer, TreeTableViewEditor editor)
        {
            m_columnTypes.Add(columnType);
            m_model.AddColumn(stText, alignment, renderer, editor, true);
        }

        public TColumnType GetColumnType(int nColumnIndex)
        {
            return nColumnIndex >= 0 && nColumnIndex < m_columnTypes.Count ? m_columnTypes[nColumnIndex] : m_none;
        }

        /// <summary>-1 when the column is not shown.</summary>
        public int GetIndexOfColumn(TColumnType columnType) => m_columnTypes.IndexOf(columnType);

        /// <summary>Shows the column right after another one, once.</summary>
        public void Show(TColumnType columnType, TColumnType after, string stText, TreeTableViewRenderer renderer)
        {
            if (GetIndexOfColumn(columnType) < 0)
            {
                int index = GetIndexOfColumn(after) + 1;
                m_columnTypes.Insert(index, columnType);
                m_model.InsertColumn(index, stText, HorizontalAlignment.Left, renderer, TextBoxTreeTableViewEditor.TextBox, true);
            }
        }

        public void Hide(TColumnType columnType)
        {
            int index = GetIndexOfColumn(columnType);
            if (index >= 0)
            {
                m_columnTypes.RemoveAt(index);
                m_model.RemoveColumn(index);
            }
        }
    }
}
