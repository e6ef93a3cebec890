/*
 * Stages selected repository nodes through the git integration. ExecuteBatch takes the project
 * handle and node list from the ArgumentsDictionary and passes them to GitAdd, which can also be
 * called directly. GitAdd runs the staging under a lengthy-operation progress callback, then logs
 * the action and marks the project dirty.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.GitIntegration.Interlock;
using PELTELOR.ElreVia.Git.Messages;
using PELTELOR.ElreVia.GitIntegrationWin.Commands.Status;
using PELTELOR.ElreVia.GitIntegrationWin.Properties;

namespace PELTELOR.ElreVia.Git.Commands.Status
{
    /// <summary>
    /// Command ‘Add’ in the submenu ‘Git’. 
    /// </summary>
    [TypeGuid("{10D6B982-43C8-4C96-8A64-036CE1FB9BD7}")]
    public class GitAddCommand : AbstractGitStatusCommand
    {
        /// <summary>
        /// Word path under which this command is reachable as a batch command.
        /// </summary>
        private static readonly string[] BATCH_COMMAND = { "Git", "Add" };
        public static Guid TypeGuid => ((TypeGuidAttribute)typeof(GitAddCommand).GetCustomAttributes(typeof(TypeGuidAttribute), false)[0]).Guid;

        public override string Name { get { return Strings.Commands_Git_Add_Name; } }

        public override string Description { get { return Strings.Commands_Git_Add_Description; } }

        public override Icon SmallIcon { get { return Resources.Ico_Operation_Stage; } }

        /// <summary>
        /// Re-checked against the interlock service on every read.
        /// </summary>
        public override bool Enabled { get { return APEnvironment.InterlockDecisionsService.CheckWithUpdate(InterlockAction.Add); } }

        public override string[] BatchCommand
        {
            get { return BATCH_COMMAND; }
        }

        public override void ExecuteBatch(ArgumentsDictionary argumentsDictionary)
        {
            if (argumentsDictionary == null)
            {
                return;
            }
            var nProjectHandle = TryGetProjectHandle(argumentsDictionary);
            // The nodes travel in the dictionary's GitNodes property rather than under a string
            // key.
            IEnumerable<IGitNode> nodesToStage = argumentsDictionary.GitNodes;
            GitAdd(nProjectHandle, nodesToStage);
        }

        public void GitAdd(int nProjectHandle, IEnumerable<IGitNode> nodesToStage)
        {
            var progressCB = (APEnvironment.Engine as IEngine).StartLengthyOperation();
            try
            {
                // With no nodes the method returns early: nothing is staged, logged or marked
                // dirty, though the finally block still ends the progress indication.
                if (nodesToStage.Any())
                {
                    APEnvironment.GitIntegration.GitAdd(nProjectHandle, nodesToStage, progressCB);
                }
                else
                {
                    return;
                }
                
                // The log entry and the dirty flag follow only after the integration's GitAdd
                // returns without throwing.
                APEnvironment.MessageStorage.AddMessage(GitMessageCategory.Instance, GitMessage.CreateGitMessage(nProjectHandle, "git add all"));
                SetProjectDirty(nProjectHandle);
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
