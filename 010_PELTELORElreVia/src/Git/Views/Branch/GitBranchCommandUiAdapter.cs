/*
 * Binds a git branch command, found by its GUID, to UI components. It gives the base adapter a
 * condition that is true only when that command accepts the currently selected branch. On click,
 * it runs the command in batch mode without a dialog for that branch, reporting any exception
 * through the message service.
 */
using System;
using System.ComponentModel;
using PELTELOR.ElreVia.Git.Commands;
using PELTELOR.ElreVia.Git.Infos;
using PELTELOR.ElreVia.GitIntegrationWin.Properties;

namespace PELTELOR.ElreVia.Git.Views.Branch
{
    internal class GitBranchCommandUiAdapter : AbstractCommandUiAdapter
    {
        private readonly Func<GitBranchInfo> _getSelectedBranchInfoDelegate;

        internal GitBranchCommandUiAdapter(Guid commandGuid, Func<GitBranchInfo> getSelectedBranchInfoDelegate, params Component[] uiComponents) : base(commandGuid, GitBranchCommandEnabledCondition(commandGuid, getSelectedBranchInfoDelegate), uiComponents)
        {
            _getSelectedBranchInfoDelegate = getSelectedBranchInfoDelegate;
        }

        /// <summary>
        /// The command is looked up once, but the returned lambda reads the selection anew each
        /// time it is evaluated. It yields false if the GUID does not resolve to an
        /// AbstractGitBranchCommand.
        /// </summary>
        private static Func<bool> GitBranchCommandEnabledCondition(Guid commandGuid, Func<GitBranchInfo> getSelectedBranchInfoDelegate)
        {
            AbstractGitBranchCommand boundCommand = GetCommand(commandGuid) as AbstractGitBranchCommand;

            return () => boundCommand?.AcceptsBranch(getSelectedBranchInfoDelegate.Invoke()) ?? false;
        }

        internal override void OnClick(object sender, EventArgs e)
        {
            try
            {
                if (_boundCommand is AbstractGitBranchCommand)
                {
                    AbstractGitBranchCommand branchCommand = _boundCommand as AbstractGitBranchCommand;
                    ArgumentsDictionary currCommand = branchCommand.CreateBatchArgumentDictionary(executionWithoutDialoge: true, _getSelectedBranchInfoDelegate.Invoke());

                    // If no argument dictionary was produced, the command is not executed.
                    if (currCommand != null)
                    {
                        branchCommand.ExecuteBatch(currCommand);
                    }

                }
            }
            catch (Exception exception)
            {
                // Exceptions from building arguments or executing are shown as an error naming the
                // command instead of leaving the click handler.
                APEnvironment.MessageService.Error(
                    string.Format(Strings.CommandItemAdapter_Error_On_Execution_Message, _boundCommand.Name,
                        exception.Message),
                    Strings.CommandItemAdapter_Error_On_Execution_Key);
            }
        }
    }
}
