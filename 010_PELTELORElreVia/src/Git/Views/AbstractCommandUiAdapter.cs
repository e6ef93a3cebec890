/*
 * Binds a command from the command manager to WinForms tool strip items or controls. The
 * constructor looks up the command, hooks each component's Click to the subclass's OnClick, and
 * records one delegate per component that sets Enabled from the shared condition.
 * RefreshComponentState reruns those delegates, so it has to be called whenever the condition may
 * have changed. The constructor calls it once, so components start in the correct state.
 */
using PELTELOR.ElreVia.Core.Commands;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;


namespace PELTELOR.ElreVia.Git.Views
{
    internal abstract class AbstractCommandUiAdapter
    {
        #region members
        /// <summary>
        /// Set in the constructor from GetCommand, which throws rather than return null.
        /// </summary>
        protected ICommand _boundCommand;
        /// <summary>
        /// One entry per registered component, in registration order; each entry re-evaluates the
        /// enabled condition when run.
        /// </summary>
        protected readonly List<Action> _updatetUiComponentEnabledStateDelegates = new List<Action>();
        #endregion

        /// <summary>
        /// Order matters: the command must be resolved before RegisterClickHandler reads its
        /// Description for tool tips, and the first refresh needs the delegates already registered.
        /// </summary>
        protected AbstractCommandUiAdapter(Guid commandGuid, Func<bool> enabledCondition, params Component[] uiComponents)
        {
            _boundCommand = GetCommand(commandGuid);
            RegisterClickHandler(uiComponents, enabledCondition);
            RefreshComponentState();
        }

        /// <summary>
        /// Only tool strip items receive the command's Description as a tool tip; plain controls
        /// get just the click handler and enabled delegate. Any other component type throws
        /// NotSupportedException.
        /// </summary>
        protected virtual void RegisterClickHandler(Component[] uiComponents, Func<bool> enabledCondition)
        {
            foreach (var component in uiComponents)
            {
                if (component is ToolStripItem)
                {
                    var tsi = component as ToolStripItem;
                    tsi.Click += new EventHandler(OnClick);
                    tsi.ToolTipText = _boundCommand.Description;
                    // Captures this item's local variable, so each delegate updates its own
                    // component.
                    _updatetUiComponentEnabledStateDelegates.Add(() => { tsi.Enabled = enabledCondition(); });
                }
                else if (component is Control)
                {
                    var control = component as Control;
                    control.Click += new EventHandler(OnClick);
                    _updatetUiComponentEnabledStateDelegates.Add(() => { control.Enabled = enabledCondition(); });
                }
                else
                {
                    throw new NotSupportedException(string.Format("Component type {0} is not supported", component.GetType()));
                }
            }
        }

        /// <summary>
        /// Throws ArgumentException when the command manager returns null for the GUID.
        /// </summary>
        protected static ICommand GetCommand(Guid commandGuid)
        {
            var backupCommand = APEnvironment.Engine.CommandManager.GetCommand(commandGuid);
            if (null == backupCommand)
            {
                throw new ArgumentException(string.Format("The command with the Guid {0} could not be instantiated.", commandGuid));
            }
            return backupCommand;
        }

        internal abstract void OnClick(object sender, EventArgs e);

        internal void RefreshComponentState()
        {
            foreach (var itUdpateUiComponentStateDelegate in _updatetUiComponentEnabledStateDelegates)
            {
                itUdpateUiComponentStateDelegate();
            }
        }
    }
}
