/*
 * Binds a command, looked up by Guid, to tool strip items or controls. The components are shown
 * only while the command is a resolve-conflict command that accepts the currently selected status
 * object. A click builds a batch argument dictionary from that selection and runs it. The
 * selection is read through a delegate every time, so visibility and execution always follow the
 * current selection and never a value captured at construction.
 */
using System;

using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Git.Infos;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.GitIntegrationWin.Commands.Status;

namespace PELTELOR.ElreVia.Git.Views.Status
{
    internal class GitStatusCommandUiAdapter : AbstractCommandUiAdapter
    {
        private readonly Func<GitObjectStatusInfo> _getSelectedStatusObjectInfoDelegate;

        /// <summary>
        /// The visibility condition is built inside the base constructor call, before the field is
        /// set, so it captures the parameter itself rather than the field.
        /// </summary>
        internal GitStatusCommandUiAdapter(Guid commandGuid, Func<GitObjectStatusInfo> getSelectedObjectStatusInfoDelegate, params System.ComponentModel.Component[] uiComponents) : base(commandGuid, GitStatusCommandVisibleCondition(commandGuid, getSelectedObjectStatusInfoDelegate), uiComponents)
        {
            this._getSelectedStatusObjectInfoDelegate = getSelectedObjectStatusInfoDelegate;
        }

        private static Func<bool> GitStatusCommandVisibleCondition(Guid commandGuid, Func<GitObjectStatusInfo> getSelectedBranchInfoDelegate)
        {
            // The command is looked up once. If it is not an AbstractResolveConflictCommand,
            // boundCommand is null and the condition always yields false, keeping the components
            // hidden.
            GitIntegrationWin.Commands.Status.AbstractResolveConflictCommand boundCommand = (ICommand)(AbstractCommandUiAdapter.GetCommand(commandGuid)) as GitIntegrationWin.Commands.Status.AbstractResolveConflictCommand;
            // The selection delegate runs only when boundCommand is not null; "?? false" turns the
            // nullable result into a plain bool.
            return new Func<bool>(() => boundCommand?.AcceptsObjectStatusInfo(getSelectedBranchInfoDelegate()) ?? false);
        }

        /// <summary>
        /// A click on any other command type does nothing, and a null argument dictionary skips
        /// execution. Any exception is shown as an error message that includes the command name and
        /// the exception text.
        /// </summary>
        internal override void OnClick(Object sender, EventArgs e)
        {
            try
            {
                if ((ICommand)this._boundCommand is GitIntegrationWin.Commands.Status.AbstractResolveConflictCommand)
                {
                    var command = (ICommand)this._boundCommand as GitIntegrationWin.Commands.Status.AbstractResolveConflictCommand;
                    var argumentsDictionary = command.CreateBatchArgumentDictionary(true, this._getSelectedStatusObjectInfoDelegate.Invoke());
                    if (argumentsDictionary != null)
                    {
                        command.ExecuteBatch(argumentsDictionary);
                    }
                }
            }
            catch (Exception ex)
            {
                APEnvironment.MessageService.Error(String.Format(GitIntegrationWin.Properties.Strings.CommandItemAdapter_Error_On_Execution_Message, this._boundCommand.Name, ex.Message), GitIntegrationWin.Properties.Strings.CommandItemAdapter_Error_On_Execution_Key);
            }
        }

        /// <summary>
        /// Each registered action sets Visible from the condition, so components are hidden rather
        /// than disabled. Only tool strip items get the command description as a tooltip. An
        /// unsupported component type throws NotSupportedException after the earlier components
        /// have already been wired.
        /// </summary>
        protected override void RegisterClickHandler(System.ComponentModel.Component[] uiComponents, Func<bool> enabledCondition)
        {
            foreach (System.ComponentModel.Component uiComponent in uiComponents)
            {
                if (uiComponent is System.Windows.Forms.ToolStripItem)
                {
                    System.Windows.Forms.ToolStripItem menuItem = uiComponent as System.Windows.Forms.ToolStripItem;
                    menuItem.Click += OnClick;
                    menuItem.ToolTipText = this._boundCommand.Description;
                    _updatetUiComponentEnabledStateDelegates.Add(new Action(() => menuItem.Visible = enabledCondition()));
                }
                else if (uiComponent is System.Windows.Forms.Control)
                {
                    System.Windows.Forms.Control control = uiComponent as System.Windows.Forms.Control;
                    control.Click += OnClick;
                    _updatetUiComponentEnabledStateDelegates.Add(new Action(() => control.Visible = enabledCondition()));
                }
                else
                {
                    throw new NotSupportedException(String.Format("Component type {0} is not supported", uiComponent.GetType()));
                }
            }
        }
    }
}
