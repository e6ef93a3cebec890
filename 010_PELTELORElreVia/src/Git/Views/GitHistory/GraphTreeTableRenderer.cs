/*
 * Draws the graph and message columns of the history table with one shared instance. For the graph
 * column, the preferred width comes from the row's LaneCount. The row is drawn in four passes:
 * lines from the top into the middle, straight lines on to the bottom for lanes that pass through,
 * lines from the commit down to its parent lanes, and finally the dot. For other columns, coloured
 * label boxes are laid out left to right, and the cell text is drawn in the space that remains.
 * GetPreferredWidth adds up the label boxes in the same way Draw places them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.GitIntegrationWin.Views.GitHistory.UiModel;

namespace PELTELOR.ElreVia.Git.Views.GitHistory
{
    /// <summary>
    /// Draws the commit graph in the graph column (each lane in its own colour, a dot for the
    /// commit) and, in the message column, the commit's branch and tag labels before its message:
    /// local branches on the branch name's colour, remote branches and tags on their fixed colours.
    /// </summary>
    public class GraphTreeTableRenderer : LabelTreeTableViewRenderer
    {
        /// <summary>
        /// Pixel sizes. For example, GetMinWidth(3) = 2 * 6 + 3 * 14 = 54, and GetMinWidth(0) is
        /// raised to one lane, giving 26.
        /// </summary>
        private const int LANE_WIDTH = 14;
        private const int MARGIN = 6;
        private const int DOT_SIZE = 8;
        private const int LABEL_SPACING = 4;

        /// <summary>
        /// The renderer keeps no per-row state, so every column and row can share this single
        /// instance; the private constructor prevents further instances.
        /// </summary>
        public static GraphTreeTableRenderer Singleton { get; } = new GraphTreeTableRenderer();

        private GraphTreeTableRenderer() : base(false)
        {
        }

        /// <summary>The width of a graph with this many lanes (at least one).</summary>
        public int GetMinWidth(int nBranches) => 2 * MARGIN + Math.Max(1, nBranches) * LANE_WIDTH;

        public override int GetPreferredWidth(Graphics g, TreeTableViewNode node, int nColumnIndex)
        {
            // Every model node of this table must be a GitHistoryTreeTableNode; any other node
            // type makes this cast throw.
            var historyNode = (GitHistoryTreeTableNode)node.ModelNode;
            if (nColumnIndex == (int)GitHistoryTreeTableModel.ColumsIndex.Graph)
            {
                return GetMinWidth(historyNode.LaneCount);
            }
            // Each label adds its truncated text width plus 4 for the box and LABEL_SPACING after
            // it, exactly matching the x steps in Draw.
            return base.GetPreferredWidth(g, node, nColumnIndex) + GetLabels(historyNode).Sum(label => (int)g.MeasureString(label.Item1, GetFont(node)).Width + LABEL_SPACING + 4);
        }

        public override void Draw(Graphics g, Rectangle bounds, TreeTableViewNode node, int nColumnIndex, bool bSelected)
        {
            var historyNode = (GitHistoryTreeTableNode)node.ModelNode;
            if (nColumnIndex == (int)GitHistoryTreeTableModel.ColumsIndex.Graph)
            {
                DrawGraph(g, bounds, historyNode);
                return;
            }
            // Labels start 2 px into the cell, and each box is inset 2 px from the top and bottom.
            int x = bounds.X + 2;
            foreach (Tuple<string, Color> label in GetLabels(historyNode))
            {
                SizeF size = g.MeasureString(label.Item1, GetFont(node));
                var box = new Rectangle(x, bounds.Y + 2, (int)size.Width + 4, bounds.Height - 4);
                using (var background = new SolidBrush(label.Item2))
                {
                    g.FillRectangle(background, box);
                }
                g.DrawRectangle(Pens.DimGray, box);
                // The text colour is chosen from the label's background colour, and the text is
                // centred vertically in the box.
                g.DrawString(label.Item1, GetFont(node), UiRepresentation.GetFontBrushForBackground(label.Item2), box.X + 2, box.Y + (box.Height - size.Height) / 2);
                x = box.Right + LABEL_SPACING;
            }
            // The text gets the width left after the labels; Math.Max(0, …) keeps the width from
            // going negative when the labels overflow the cell.
            DrawText(g, new Rectangle(x, bounds.Y, Math.Max(0, bounds.Right - x), bounds.Height), node, nColumnIndex, bSelected, historyNode.GetValue(nColumnIndex)?.ToString());
        }

        private static IEnumerable<Tuple<string, Color>> GetLabels(GitHistoryTreeTableNode node)
        {
            var commit = node.GraphNode.Commit;
            // A null list counts as empty. Local branches come first, then remote branches, then
            // tags, and that order is the drawing order.
            return (commit.BranchTipLabels ?? new List<string>()).Select(name => Tuple.Create(name, UiRepresentation.GetColorForString(name)))
                .Concat((commit.RemoteBranchTipLabels ?? new List<string>()).Select(name => Tuple.Create(name, UiRepresentation.LabelColor.REMOTE_BRANCHES)))
                .Concat((commit.Tags ?? new List<string>()).Select(name => Tuple.Create(name, UiRepresentation.LabelColor.TAGS)));
        }

        private static void DrawGraph(Graphics g, Rectangle bounds, GitHistoryTreeTableNode node)
        {
            // X gives a lane's centre; for example, lane 2 is at bounds.X + 6 + 28 + 7 = bounds.X
            // + 41.
            int X(int lane) => bounds.X + MARGIN + lane * LANE_WIDTH + LANE_WIDTH / 2;
            int top = bounds.Top;
            int middle = bounds.Top + bounds.Height / 2;
            int bottom = bounds.Bottom;
            // The caller's smoothing mode is saved here and restored at the end, so anti-aliasing
            // applies only to the graph.
            SmoothingMode smoothing = g.SmoothingMode;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            for (int lane = 0; lane < node.LanesBefore.Length; lane++)
            {
                if (node.LanesBefore[lane] != null)
                {
                    // A lane that runs to this commit bends from its own column at the top to the
                    // commit's column at the middle; every other lane goes straight down.
                    bool bEndsHere = Equals(node.LanesBefore[lane], node.GraphNode);
                    DrawLine(g, lane, X(lane), top, bEndsHere ? X(node.Lane) : X(lane), middle);
                }
            }
            for (int lane = 0; lane < node.LanesAfter.Length; lane++)
            {
                // The lower half is drawn only for lanes that hold the same node above and below,
                // meaning they pass through. Lanes that start at this commit are drawn by the
                // parent loop instead.
                if (node.LanesAfter[lane] != null && lane < node.LanesBefore.Length && Equals(node.LanesBefore[lane], node.LanesAfter[lane]))
                {
                    DrawLine(g, lane, X(lane), middle, X(lane), bottom);
                }
            }
            foreach (int lane in node.ParentLanes)
            {
                // Each parent line runs from the dot to the parent's lane at the bottom and takes
                // that parent lane's colour.
                DrawLine(g, lane, X(node.Lane), middle, X(lane), bottom);
            }
            // The dot is drawn last so that it covers the line ends.
            using (var dot = new SolidBrush(GetLaneColor(node.Lane)))
            {
                g.FillEllipse(dot, X(node.Lane) - DOT_SIZE / 2, middle - DOT_SIZE / 2, DOT_SIZE, DOT_SIZE);
            }
            g.SmoothingMode = smoothing;
        }

        private static void DrawLine(Graphics g, int nLane, int x1, int y1, int x2, int y2)
        {
            using (var pen = new Pen(GetLaneColor(nLane), 2))
            {
                g.DrawLine(pen, x1, y1, x2, y2);
            }
        }

        /// <summary>
        /// The colour depends only on the lane index, through the string "lane N".
        /// </summary>
        private static Color GetLaneColor(int nLane) => UiRepresentation.GetColorForString("lane " + nLane);
    }
}
