/*
 * Serves as a base for flat, read-only rows in the Git tree table views: nodes report no children
 * and no parent, tool tips are empty, and cells are not editable. Subclasses supply only GetValue
 * per column. Child access and mutation members throw NotImplementedException; since ChildCount is
 * 0, no index passed to GetChild is valid anyway.
 */
using PELTELOR.ElreVia.Controls.Controls;
using System;

namespace PELTELOR.ElreVia.Git.Views
{
    public abstract class AbstractGitTreeTableNode : ITreeTableNode3
    {
        public abstract object GetValue(int nColumnIndex);

        public bool HasChildren => false;

        public int ChildCount => 0;

        public ITreeTableNode Parent => null;

        public ITreeTableNode GetChild(int nIndex)
        {
            throw new NotImplementedException();
        }

        public int GetIndex(ITreeTableNode node)
        {
            throw new NotImplementedException();
        }

        public string GetToolTipText(int nColumnIndex)
        {
            return string.Empty;
        }

        public virtual bool IsEditable(int nColumnIndex)
        {
            return false;
        }

        public virtual void SetChild(int nIndex, ITreeTableNode child)
        {
            throw new NotImplementedException();
        }

        public virtual void SetValue(int nColumnIndex, object value)
        {
            throw new NotImplementedException();
        }

        public virtual void SwapChildren(int nIndex1, int nIndex2)
        {
            throw new NotImplementedException();
        }
    }
}
