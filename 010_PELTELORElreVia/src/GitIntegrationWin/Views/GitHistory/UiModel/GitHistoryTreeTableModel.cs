using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.Views.GitHistory;

namespace PELTELOR.ElreVia.GitIntegrationWin.Views.GitHistory.UiModel
{
    /// <summary>
    /// The history table: one row per commit, newest first, with the commit graph. Each commit sits
    /// in a lane; a lane runs down to the commit it waits for (a parent of a commit above). A commit
    /// continues its lane with its first parent; further parents (a merge) get a lane of their own
    /// unless a lane waits for them already. Lanes of a commit's other children end at it.
    /// </summary>
    public class GitHistoryTreeTableModel : AbstractTreeTableModel
    {
        public enum ColumsIndex
        {
            Graph,
            Message,
            Author,
            Date,
            Sha,
        }

        public GitHistoryTreeTableModel()
        {
            UnderlyingModel.AddColumn(GitHistoryStrings.UI_History_Column_Graph, HorizontalAlignment.Left, GraphTreeTableRenderer.Singleton, null, false);
            UnderlyingModel.AddColumn(GitHistoryStrings.UI_History_Column_Message, HorizontalAlignment.Left, GraphTreeTableRenderer.Singleton, null, true);
            UnderlyingModel.AddColumn(GitHistoryStrings.UI_History_Column_Author, HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString, null, true);
            UnderlyingModel.AddColumn(GitHistoryStrings.UI_History_Column_Date, HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString, null, true);
            UnderlyingModel.AddColumn(GitHistoryStrings.UI_History_Column_Sha, HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString, null, true);
        }

        /// <summary>The most lanes any row has: the width the graph needs.</summary>
        public int LaneCount { get; private set; }

        /// <summary>Rows anew from the graph (none for a null graph), in the graph's order.</summary>
        public void UpdateGitHistory(IGitHistoryGraph gitHistoryGraph)
        {
            List<IGitHistoryGraphNode> graphNodes = gitHistoryGraph?.ToList() ?? new List<IGitHistoryGraphNode>();
            var rowOf = new Dictionary<IGitHistoryGraphNode, int>();
            for (int row = 0; row < graphNodes.Count; row++)
            {
                rowOf[graphNodes[row]] = row;
            }

            var lanes = new List<IGitHistoryGraphNode>();
            var nodes = new List<GitHistoryTreeTableNode>();
            for (int row = 0; row < graphNodes.Count; row++)
            {
                IGitHistoryGraphNode graphNode = graphNodes[row];
                IGitHistoryGraphNode[] lanesBefore = lanes.ToArray();
                int lane = lanes.IndexOf(graphNode);
                if (lane < 0)
                {
                    lane = TakeFreeLane(lanes, -1);
                }
                for (int i = 0; i < lanes.Count; i++)
                {
                    if (Equals(lanes[i], graphNode))
                    {
                        lanes[i] = null;
                    }
                }

                var parentLanes = new List<int>();
                foreach (IGitHistoryGraphNode parent in graphNode.Parents.Where(p => rowOf.TryGetValue(p, out int parentRow) && parentRow > row))
                {
                    int parentLane = lanes.IndexOf(parent);
                    if (parentLane < 0)
                    {
                        parentLane = lanes[lane] == null ? lane : TakeFreeLane(lanes, lane);
                        lanes[parentLane] = parent;
                    }
                    parentLanes.Add(parentLane);
                }
                while (lanes.Count > 0 && lanes[lanes.Count - 1] == null)
                {
                    lanes.RemoveAt(lanes.Count - 1);
                }
                nodes.Add(GitHistoryTreeTableNode.CreateGitHistoryTreeTableNode(graphNode, lane, lanesBefore, lanes.ToArray(), parentLanes.ToArray()));
            }

            LaneCount = nodes.Count == 0 ? 0 : nodes.Max(n => n.LaneCount);
            UnderlyingModel.ClearRootNodes();
            foreach (GitHistoryTreeTableNode node in nodes)
            {
                UnderlyingModel.AddRootNode(node);
            }
        }

        /// <summary>The first free lane other than the excluded one, a new lane when none is free.</summary>
        private static int TakeFreeLane(List<IGitHistoryGraphNode> lanes, int nExcluded)
        {
            for (int i = 0; i < lanes.Count; i++)
            {
                if (lanes[i] == null && i != nExcluded)
                {
                    return i;
                }
            }
            lanes.Add(null);
            return lanes.Count - 1;
        }
    }
}
