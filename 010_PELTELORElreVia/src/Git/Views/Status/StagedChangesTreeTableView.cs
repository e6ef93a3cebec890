/*
 * A tree table view whose only setup is the designer's, which turns off multi-select.
 */
using System.Windows.Forms;

using PELTELOR.ElreVia.Controls.Controls;

namespace PELTELOR.ElreVia.Git.Views.Status
{
    public partial class StagedChangesTreeTableView : TreeTableView
    {
        public StagedChangesTreeTableView()
        {
            InitializeComponent();
        }
    }
}
