/*
 * Runs 'Git History' from a menu or a batch. The project handle is read from the arguments.
 * Without a frame, each commit of the history is written as one message. Otherwise the history
 * view is opened, or requested again under the same key, and its caption is refreshed.
 */
using System;
using System.Drawing;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Git;
using PELTELOR.ElreVia.Git.Commands;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.Messages;
using PELTELOR.ElreVia.Git.Views.GitHistory;
using PELTELOR.ElreVia.GitIntegrationWin.Properties;

namespace PELTELOR.ElreVia.GitIntegrationWin.Commands
{
    /// <summary>
    /// Command 'Show History': opens the history view (the commit graph of the project's
    /// repository). Without a main window the commits are written to the message view.
    /// </summary>
    [TypeGuid("{1C5F8A3E-9B27-4D60-8F4A-2E7B6D0C9A13}")]
    public class GitHistoryCommand : AbstractGitCommand
    {
        private static readonly string[] BATCH_COMMAND = { "Git", "History" };

        /// <summary>
        /// The Guid is read from the class's TypeGuid attribute on each access; the [0] index
        /// relies on that attribute being present.
        /// </summary>
        public static Guid TypeGuid => ((TypeGuidAttribute)typeof(GitHistoryCommand).GetCustomAttributes(typeof(TypeGuidAttribute), false)[0]).Guid;

        public override string Name => Strings.Commands_Git_History_Name;

        public override Icon SmallIcon => Resources.Ico_Log;

        public override string[] BatchCommand => BATCH_COMMAND;

        public override void ExecuteBatch(ArgumentsDictionary argumentsDictionary)
        {
            if (argumentsDictionary == null)
            {
                return;
            }
            int nProjectHandle = TryGetProjectHandle(argumentsDictionary);
            // With no frame there is nowhere to open a view, so the history is written as text
            // instead.
            if (APEnvironment.Engine.Frame == null)
            {
                foreach (IGitHistoryGraphNode node in APEnvironment.GitIntegration.GitHistory(nProjectHandle))
                {
                    // Each message reads "sha author short message", in the order GitHistory
                    // returns the nodes.
                    APEnvironment.MessageStorage.AddMessage(GitMessageCategory.Instance, GitMessage.CreateGitMessage(nProjectHandle, $"{node.Commit.Sha} {node.Commit.AuthorName} {node.Commit.ShortMessage}"));
                }
                return;
            }
            // One history view: the key comes from this command's TypeGuid.
            var view = APEnvironment.Engine.Frame.OpenView(HistoryViewFactory.TypeGuid, TypeGuid.GetHashCode().ToString());
            // OpenView can return null; in that case there is no view whose caption could be
            // updated.
            if (view != null)
            {
                APEnvironment.Engine.Frame.UpdateCaption(view);
            }
        }
    }
}
