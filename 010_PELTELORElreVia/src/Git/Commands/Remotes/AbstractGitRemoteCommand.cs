using System;
using System.Windows.Forms;
using PELTELOR.ElreVia.Git.Infos;
using PELTELOR.ElreVia.Git.UI;

namespace PELTELOR.ElreVia.Git.Commands.Remotes
{
    /// <summary>Base of the commands on a remote, which the remote view offers for its selected remote.</summary>
    public abstract class AbstractGitRemoteCommand : AbstractGitCommand
    {
        public const string REMOTE_URL_KEY = "RemoteUrl";

        /// <summary>Whether the command can work on the remote (and so is offered for it).</summary>
        public virtual bool AcceptsRemote(GitRemoteInfo remoteInfo)
        {
            return remoteInfo != null && Enabled;
        }

        public override ArgumentsDictionary CreateBatchArgumentDictionary(bool bInvokedByContextMenu)
        {
            return CreateBatchArgumentDictionary(bInvokedByContextMenu, null);
        }

        /// <summary>The arguments for a run on the preselected remote (null: none); null when cancelled.</summary>
        public virtual ArgumentsDictionary CreateBatchArgumentDictionary(bool bInvokedByContextMenu, GitRemoteInfo preselectedRemote)
        {
            return base.CreateBatchArgumentDictionary(bInvokedByContextMenu);
        }

        /// <summary>The remote name of the arguments; throws when there is none.</summary>
        protected static string GetRemoteName(ArgumentsDictionary argumentsDictionary)
        {
            if (!argumentsDictionary.TryGetValue(REMOTE_NAME_KEY, out string sRemoteName) || string.IsNullOrWhiteSpace(sRemoteName))
            {
                throw new InvalidOperationException($"sRemoteName: '{sRemoteName}' is not valid.");
            }
            return sRemoteName;
        }

        /// <summary>
        /// The arguments the dialog gives: the project, the chosen remote and what addArguments
        /// takes from the dialog; null when cancelled. The dialog lists the project's remotes.
        /// </summary>
        protected ArgumentsDictionary CreateBatchArgumentDictionary<TDialog>(GitRemoteInfo preselectedRemote, Action<TDialog, ArgumentsDictionary> addArguments = null)
            where TDialog : AbstractGitRemoteParameters, new()
        {
            int nProjectHandle = ValidatePrimaryProject();
            using (var dialog = new TDialog())
            {
                dialog.SetGitRemoteInfoList(GitRemoteInfoCollection.CreateGitRemoteInfoCollection(nProjectHandle, APEnvironment.GitIntegration.GitRemotes(nProjectHandle)));
                dialog.PreselectGitRemote(preselectedRemote?.Name);
                if (dialog.ShowDialog(APEnvironment.FrameForm) != DialogResult.OK || !dialog.ValidateParameters())
                {
                    return null;
                }
                var argumentsDictionary = new ArgumentsDictionary
                {
                    { PRIMARY_PROJECT_HANDLE_KEY, Convert.ToString(nProjectHandle) },
                    { REMOTE_NAME_KEY, dialog.SelectedRemote.Name }
                };
                addArguments?.Invoke(dialog, argumentsDictionary);
                return argumentsDictionary;
            }
        }
    }
}
