/*
 * Connects a remote command, identified by its GUID, to UI components. The command is enabled only
 * while it accepts the currently selected remote, and a click runs it with that remote. A delegate
 * supplies the selection each time it is needed; without a delegate the command is always enabled
 * and runs without a remote.
 */
using System;
using System.ComponentModel;
using PELTELOR.ElreVia.Git.Commands;
using PELTELOR.ElreVia.Utilities;
using System.Windows.Forms;
using PELTELOR.ElreVia.Git.Commands.Remotes;
using PELTELOR.ElreVia.Git.Infos;
using PELTELOR.ElreVia.GitIntegrationWin.Properties;

namespace PELTELOR.ElreVia.Git.Views.Remotes
{
    class GitRemotesCommandUiAdapter : AbstractCommandUiAdapter
    {
        private readonly Func<GitRemoteInfo> _getSelectedRemoteInfoDelegate;

        internal GitRemotesCommandUiAdapter(Guid commandGuid, Func<GitRemoteInfo> getSelectedRemoteInfoDelegate, params Component[] uiComponents)
            : base(commandGuid, GitRemoteCommandEnabledCondition(commandGuid, getSelectedRemoteInfoDelegate), uiComponents)
        {
            _getSelectedRemoteInfoDelegate = getSelectedRemoteInfoDelegate;
        }

        /// <summary>
        /// The method is static because it is called in the base constructor's argument list,
        /// before the instance exists. The command is looked up once, and the returned check asks
        /// it about the current selection, giving false when the command is not a remote command.
        /// </summary>
        private static Func<bool> GitRemoteCommandEnabledCondition(Guid commandGuid, Func<GitRemoteInfo> getSelectedRemoteInfoDelegate)
        {
            if (getSelectedRemoteInfoDelegate == null)
                return () => { return true; };

            AbstractGitRemoteCommand boundCommand = GetCommand(commandGuid) as AbstractGitRemoteCommand;

            return () => { return boundCommand?.AcceptsRemote(getSelectedRemoteInfoDelegate()) ?? false; };
        }

        internal override void OnClick(object sender, EventArgs e)
        {
            try
            {
                if (_boundCommand is AbstractGitCommand)
                {
                    AbstractGitRemoteCommand gitRemoteCommand = _boundCommand as AbstractGitRemoteCommand;
                    // With a selection delegate the current remote is passed in; a null argument
                    // dictionary skips execution, and any exception is reported through the
                    // message service with the command name.
                    ArgumentsDictionary args = _getSelectedRemoteInfoDelegate == null ? gitRemoteCommand.CreateBatchArgumentDictionary(true) :
                        gitRemoteCommand.CreateBatchArgumentDictionary(true, _getSelectedRemoteInfoDelegate());

                    if (args != null)
                        gitRemoteCommand.ExecuteBatch(args);
                }
            }
            catch (Exception exception)
            {
                APEnvironment.MessageService.Error(
                    string.Format(Strings.CommandItemAdapter_Error_On_Execution_Message, _boundCommand.Name, exception.Message),
                    Strings.CommandItemAdapter_Error_On_Execution_Key);
            }
        }
    }
}
