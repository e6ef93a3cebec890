using System.Windows.Forms;

using PELTELOR.ElreVia.Controls.Controls;

namespace PELTELOR.ElreVia.Git.Views.Status
{
    public class UnstagedChangesTreeTableView : TreeTableView
    {
        /// <summary>
        /// Unlike the staged list, several unstaged changes can be selected at once.
        /// </summary>
        public UnstagedChangesTreeTableView()
        {
            AutoScaleMode = AutoScaleMode.Font;
            MultiSelect = true;
            Name = "UnstagedChangesTreeTableView";
        }
    }
}
