/*
 * Draws a change's status as either an icon or text, using one of four shared instances. Each
 * instance combines icon-or-text with index-or-working-tree. The models pick an instance through
 * GetIconRenderer or GetTextRenderer. Draw and GetPreferredWidth handle only cells whose value is
 * a GitObjectStatus; other cells stay empty. The foreground colour comes from the row's status
 * info, and the base colour is used when the row isn't a changes node.
 */
using System.Drawing;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.Infos;
using PELTELOR.ElreVia.GitIntegrationWin.Properties;

namespace PELTELOR.ElreVia.Git.Views.Status.TreeTableModels
{
    /// <summary>
    /// Draws a change's status, as its icon (the status icon columns) or as its text (the details
    /// column), coloured by its index state (staged list) or its working tree state (unstaged list).
    /// </summary>
    public class GitObjectStatusTreeTableRenderer : LabelTreeTableViewRenderer
    {
        /// <summary>
        /// The array order is bIcon * 2 + bIndex, and the getters depend on it. For example,
        /// GetIconRenderer(true) returns index 3, the (true, true) renderer.
        /// </summary>
        private static readonly GitObjectStatusTreeTableRenderer[] s_renderers =
        {
            new GitObjectStatusTreeTableRenderer(false, false), new GitObjectStatusTreeTableRenderer(false, true),
            new GitObjectStatusTreeTableRenderer(true, false), new GitObjectStatusTreeTableRenderer(true, true),
        };

        private readonly bool m_bIcon;
        private readonly bool m_bIndex;

        private GitObjectStatusTreeTableRenderer(bool bIcon, bool bIndex) : base(false)
        {
            m_bIcon = bIcon;
            m_bIndex = bIndex;
        }

        public static GitObjectStatusTreeTableRenderer GetIconRenderer(bool bIndex) => s_renderers[bIndex ? 3 : 2];

        public static GitObjectStatusTreeTableRenderer GetTextRenderer(bool bIndex) => s_renderers[bIndex ? 1 : 0];

        private static GitObjectStatusInfo GetStatusInfo(TreeTableViewNode node)
        {
            // The model node is found through the view. Any node that isn't a changes row yields
            // null.
            return (node.View.GetModelNode(node) as AbstractChangesTreeTableNode)?.GetGitObjectStatusInfo;
        }

        protected override Brush GetForeColorBrush(TreeTableViewNode node, int nColumnIndex)
        {
            GitObjectStatusInfo statusInfo = GetStatusInfo(node);
            if (statusInfo == null)
            {
                return base.GetForeColorBrush(node, nColumnIndex);
            }
            // The index flag decides which colour is used: the index state's colour or the working
            // tree state's colour.
            return new SolidBrush(m_bIndex ? UiRepresentation.GetDominantIndexStatusColor(statusInfo) : UiRepresentation.GetDominantWorkingTreeStatusColor(statusInfo));
        }

        public override void Draw(Graphics g, Rectangle bounds, TreeTableViewNode node, int nColumnIndex, bool bSelected)
        {
            if (!(GetValue(node, nColumnIndex) is GitObjectStatus status))
            {
                return;
            }
            if (m_bIcon)
            {
                // The icon is at most 16 px and centred. In a 20 px high cell it is 16 px at an
                // offset of 2; in a 12 px cell it shrinks to 12.
                int size = System.Math.Min(16, bounds.Height);
                g.DrawIcon(GetStatusIcon(status), new Rectangle(bounds.X + (bounds.Width - size) / 2, bounds.Y + (bounds.Height - size) / 2, size, size));
            }
            else
            {
                DrawText(g, bounds, node, nColumnIndex, bSelected, UiRepresentation.GetLocalizedText(status));
            }
        }

        public override int GetPreferredWidth(Graphics g, TreeTableViewNode node, int nColumnIndex)
        {
            // Icon columns and non-status cells ask for 24 px. Text cells ask for the localized
            // text's width plus 8.
            return m_bIcon || !(GetValue(node, nColumnIndex) is GitObjectStatus status)
                ? 24
                : (int)g.MeasureString(UiRepresentation.GetLocalizedText(status), GetFont(node)).Width + 8;
        }

        private static Icon GetStatusIcon(GitObjectStatus status)
        {
            // Pairs of index and working-tree states share one icon. Any status not listed here
            // shows the modified icon.
            switch (status)
            {
                case GitObjectStatus.NewInIndex:
                case GitObjectStatus.NewInWorkdir:
                    return Resources.Ico_Status_Added;
                case GitObjectStatus.DeletedFromIndex:
                case GitObjectStatus.DeletedFromWorkdir:
                    return Resources.Ico_Status_Deleted;
                case GitObjectStatus.Conflicted:
                    return Resources.Ico_Status_Conflicted;
                case GitObjectStatus.Ignored:
                    return Resources.Ico_Status_Ignored;
                case GitObjectStatus.Unreadable:
                case GitObjectStatus.Nonexistent:
                case GitObjectStatus.Invalid:
                    return Resources.Ico_Status_Unversioned;
                case GitObjectStatus.Unaltered:
                    return Resources.Ico_Status_Normal;
                default:
                    return Resources.Ico_Status_Modified;
            }
        }
    }
}
