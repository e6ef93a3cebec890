/*
 * Derives from LabelTreeTableViewRenderer and replaces just the foreground brush, colouring each
 * row's text by the change status of the GitHistoryDetailsTreeTableNode behind it, the same way
 * the icon variant does.
 */
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.Views.GitHistory;
using PELTELOR.ElreVia.GitIntegrationWin.Properties;
using PELTELOR.ElreVia.GitIntegrationWin.Views.GitHistory.UiModel;
using System.Diagnostics.CodeAnalysis;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Commands;
using System.Drawing;

namespace PELTELOR.ElreVia.Git.Views.GitHistory.TreeTableRenderer
{
    /// <summary>
    /// A table renderer that paints:
    /// - icons
    /// - colors text based on the underlying objects
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal class ColoredLabelTreeTableRenderer : LabelTreeTableViewRenderer
    {
        /// <summary>
        /// Each access builds a fresh renderer, so callers never share one instance.
        /// </summary>
        public static ColoredLabelTreeTableRenderer Singleton
        {
            get
            {
                return new ColoredLabelTreeTableRenderer();
            }
        }

        /// <summary>
        /// Default constuctor.
        /// </summary>
        public ColoredLabelTreeTableRenderer()
            : base(false)
        {
        }

        /// <summary>
        /// Returns a new SolidBrush per call, coloured by GetChangeKindColor; the column index is
        /// ignored, and a node not backed by a GitHistoryDetailsTreeTableNode makes the call throw.
        /// </summary>
        protected override Brush GetForeColorBrush(TreeTableViewNode node, int nColumnIndex)
        {

            return new SolidBrush(UiRepresentation.GetChangeKindColor((node.View.GetModelNode(node) as GitHistoryDetailsTreeTableNode).GitTreeEntryChanges.Status));
        }
    }

}
