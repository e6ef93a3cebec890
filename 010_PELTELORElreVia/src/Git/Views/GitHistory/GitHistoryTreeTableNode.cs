using System;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.GitIntegrationWin.Views.GitHistory.UiModel;

namespace PELTELOR.ElreVia.Git.Views.GitHistory
{
    /// <summary>
    /// One history row: a commit with its place in the graph. LanesBefore are the lanes that come
    /// down from the row above (each holds the commit it runs to), LanesAfter those that go on to
    /// the row below, ParentLanes the lanes this commit's lines go down in to its parents.
    /// </summary>
    public class GitHistoryTreeTableNode : AbstractGitTreeTableNode
    {
        private GitHistoryTreeTableNode(IGitHistoryGraphNode graphNode, int nLane, IGitHistoryGraphNode[] lanesBefore, IGitHistoryGraphNode[] lanesAfter, int[] parentLanes)
        {
            GraphNode = graphNode;
            Lane = nLane;
            LanesBefore = lanesBefore;
            LanesAfter = lanesAfter;
            ParentLanes = parentLanes;
        }

        public IGitHistoryGraphNode GraphNode { get; }

        public int Lane { get; }

        public IGitHistoryGraphNode[] LanesBefore { get; }

        public IGitHistoryGraphNode[] LanesAfter { get; }

        public int[] ParentLanes { get; }

        /// <summary>The lanes this row draws: its own and those running past it.</summary>
        public int LaneCount => Math.Max(Lane + 1, Math.Max(LanesBefore.Length, LanesAfter.Length));

        public override object GetValue(int nColumnIndex)
        {
            IGitHistoryCommit commit = GraphNode.Commit;
            switch ((GitHistoryTreeTableModel.ColumsIndex)nColumnIndex)
            {
                case GitHistoryTreeTableModel.ColumsIndex.Message:
                    return commit.ShortMessage;
                case GitHistoryTreeTableModel.ColumsIndex.Author:
                    return commit.AuthorName;
                case GitHistoryTreeTableModel.ColumsIndex.Date:
                    return commit.AuthoredDate.LocalDateTime.ToString();
                case GitHistoryTreeTableModel.ColumsIndex.Sha:
                    return commit.Sha?.Substring(0, Math.Min(7, commit.Sha.Length));
                default:
                    return string.Empty;
            }
        }

        public static GitHistoryTreeTableNode CreateGitHistoryTreeTableNode(IGitHistoryGraphNode graphNode, int nLane, IGitHistoryGraphNode[] lanesBefore, IGitHistoryGraphNode[] lanesAfter, int[] parentLanes)
        {
            return new GitHistoryTreeTableNode(graphNode, nLane, lanesBefore, lanesAfter, parentLanes);
        }
    }
}
