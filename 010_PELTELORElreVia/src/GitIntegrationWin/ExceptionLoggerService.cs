/*
 * Routes git exceptions into the message storage as git messages. Once all system instances are
 * available, it subscribes to the git integration's exception stream, hands each exception to the
 * primary thread, and builds the message there. The severity depends on the error code, and any
 * project and object reference is taken from object exceptions.
 */
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Git;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.Messages;
using PELTELOR.ElreVia.GitIntegrationWin.Properties;
using PELTELOR.ElreVia.GitShared;
using System;
using System.Reactive.Linq;


namespace PELTELOR.ElreVia.GitIntegrationWin
{
    /// <summary>
    /// Provides the ability of routing the message informations of the git exceptions to the appropriate output channel.
    /// </summary>
    [TypeGuid("501266FE-858D-46F5-9E2C-09BD45BB5CE6"), SystemInterface("PELTELOR.ElreVia.GitIntegrationWin.ExceptionLoggerService")]
    public class ExceptionLoggerService : ISystemInstanceRequiresInitialization
    {
        public void OnAllSystemInstancesAvailable()
        {
            APEnvironment.GitIntegration.Publisher.
                WhenGitExceptionOccurs.
                Subscribe
                (
                    ex => { HandleException(ex); },
                    Exception => { }, // no strong error handling as current (no initialized) exception here
                    () => { } // no strong error handling as current (no initialized) exception here
                );
        }

        private void HandleException(GitException ex)
        {
            // The subscription callback only posts the work, so message creation and storage
            // happen on the primary thread.
            APEnvironment.Engine.InvokeInPrimaryThread(new Action<GitException>(PrintToMessageStorage), new object[] { ex }, false);
        }

        private void PrintToMessageStorage(GitException ex)
        {
            // Exceptions that are not GitObjectException make the null-conditional yield null, so
            // the invalid-handle and invalid-object constants are used instead.
            int projectHandle = (ex as GitObjectException)?.ProjectHandle ?? Constants.INVALID_PROJECT_HANDLE;
            var objectGuid = (ex as GitObjectException)?.ObjectGuid ?? Constants.INVALID_OBJECT_GUID;

            IMessage message;
            switch (ex.ErrorCode)
            {
                // Only these two codes keep the bare exception text at a lower severity.
                case GitErrorCode.NoChangesMade_ObjectIgnored_Warning:
                    message = GitMessage.CreateGitMessage(ex.Message, Severity.Warning, projectHandle, objectGuid);
                    break;

                case GitErrorCode.MethodNotInvokeable_Info:
                    message = GitMessage.CreateGitMessage(ex.Message, Severity.Info, projectHandle, objectGuid);
                    break;

                default:
                    // All other codes become errors whose text adds the exception type name and
                    // error code through the resource template.
                    message = GitMessage.CreateGitMessage(string.Format(Strings.ExceptionLogger_Message_Template, ex.Message, ex.GetType().Name, ex.ErrorCode), Severity.Error, projectHandle, objectGuid);
                    break;
            }

            APEnvironment.MessageStorage.AddMessage(GitMessageCategory.Instance, message);
        }
    }
}
