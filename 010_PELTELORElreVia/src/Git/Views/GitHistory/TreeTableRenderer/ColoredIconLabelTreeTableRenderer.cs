/*
 * Derives from IconLabelTreeTableViewRenderer and replaces only the foreground brush, colouring
 * each row's text by the change status of the GitHistoryDetailsTreeTableNode behind it.
 */
using System.Drawing;
using System.Diagnostics.CodeAnalysis;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.Views.GitHistory;

namespace PELTELOR.ElreVia.Git.Views.GitHistory.TreeTableRenderer
{
    /// <summary>
    /// A table renderer that paints:
    /// - icons
    /// - colors text based on the underlying objects
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class ColoredIconLabelTreeTableRenderer : IconLabelTreeTableViewRenderer
    {
        /// <summary>
        /// Each access constructs a new renderer; no instance is shared.
        /// </summary>
        public static ColoredIconLabelTreeTableRenderer Singleton
        {
            get
            {
                return new ColoredIconLabelTreeTableRenderer();
            }
        }

        /// <summary>
        /// Default constuctor.
        /// </summary>
        public ColoredIconLabelTreeTableRenderer()
            : base(false)
        {
        }

        /// <summary>
        /// Nodes must map to a GitHistoryDetailsTreeTableNode, or the null cast result throws;
        /// every column of a row gets the same colour.
        /// </summary>
        protected override Brush GetForeColorBrush(TreeTableViewNode node, int nColumnIndex)
        {

            return new SolidBrush(UiRepresentation.GetChangeKindColor((node.View.GetModelNode(node) as GitHistoryDetailsTreeTableNode).GitTreeEntryChanges.Status));
        }
    }
}
