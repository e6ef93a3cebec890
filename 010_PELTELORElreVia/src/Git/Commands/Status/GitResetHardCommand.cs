/*
 * Runs a hard reset on a project after user confirmation. ExecuteBatch reads only the project
 * handle from the ArgumentsDictionary and calls GitResetHard. GitResetHard asks the user and only
 * on OK runs the reset, logs it and marks the project dirty. The question is asked while the
 * lengthy-operation progress callback is already running, and the finally block ends that callback
 * in every case, a cancel included.
 */
using System;
using System.Drawing;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Git.GitIntegration.Interlock;
using PELTELOR.ElreVia.Git.Messages;
using PELTELOR.ElreVia.GitIntegrationWin.Commands.Status;
using PELTELOR.ElreVia.GitIntegrationWin.Properties;

namespace PELTELOR.ElreVia.Git.Commands.Status
{
    [TypeGuid("{76BAC033-8597-4693-8747-075F6C2ADBC3}")]
    public class GitResetHardCommand : AbstractGitStatusCommand
    {
        public override string Name { get { return Strings.Commands_Git_Reset_Hard_Name; } }

        public override string Description { get { return Strings.Commands_Git_Reset_Hard_Description; } }

        public override Icon SmallIcon { get { return Resources.Ico_Operation_ResetHard; } }

        /// <summary>
        /// Read by reflection on every access from the TypeGuid attribute on this class, taking the
        /// first match.
        /// </summary>
        public static Guid TypeGuid => ((TypeGuidAttribute)typeof(GitResetHardCommand).GetCustomAttributes(typeof(TypeGuidAttribute), false)[0]).Guid;

        private static readonly string[] BATCH_COMMAND = { "Git", "Reset", "Hard" };
        public override string[] BatchCommand
        {
            get { return BATCH_COMMAND; }
        }

        /// <summary>
        /// Re-checked against the interlock service on every read.
        /// </summary>
        public override bool Enabled { get { return APEnvironment.InterlockDecisionsService.CheckWithUpdate(InterlockAction.ResetHard); } }

        public override void ExecuteBatch(ArgumentsDictionary argumentsDictionary)
        {
            if (argumentsDictionary == null)
            {
                return;
            }

            // Only the project handle is read from the dictionary; no other argument affects the
            // reset.
            var nProjetHandle = TryGetProjectHandle(argumentsDictionary);
            GitResetHard(nProjetHandle);
        }

        /// <summary>
        /// Visible whether or not invoked from a context menu.
        /// </summary>
        public override bool IsVisible(bool bContextMenu)
        {
            return true;
        }

        public void GitResetHard(int nProjectHandle)
        {
            var progressCB = (APEnvironment.Engine as IEngine).StartLengthyOperation();
            try
            {
                // Cancel is the default answer, and the inherited MessageKey goes to the message
                // service with the prompt; any result other than OK skips the reset, so there is
                // no log entry and no dirty flag.
                if (APEnvironment.MessageService.Prompt(Strings.Commands_Git_Reset_Hard_Prompt, PromptChoice.OKCancel, PromptResult.Cancel, MessageKey) == PromptResult.OK)
                {
                    APEnvironment.GitIntegration.GitResetHard(nProjectHandle, progressCB);
                    APEnvironment.MessageStorage.AddMessage(GitMessageCategory.Instance, GitMessage.CreateGitMessage(nProjectHandle, "git reset hard"));
                    SetProjectDirty(nProjectHandle);
                }
            }
            finally
            {
                if (progressCB != null)
                {
                    progressCB.Finish();
                }
            }
        }
    }
}
