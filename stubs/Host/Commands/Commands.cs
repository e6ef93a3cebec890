// Stand-in of the host IDE: commands, command categories and the command manager (PELTELOR.ElreVia.Core.Commands).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Core.Commands
{
    /// <summary>A command of the menus; its category is the TypeGuid of an ICommandCategory.</summary>
    public interface ICommand
    {
        Guid Category { get; }

        string Name { get; }

        string Description { get; }

        Icon SmallIcon { get; }

        bool Enabled { get; }

        bool IsVisible(bool bContextMenu);

        /// <summary>Runs the command from a menu (asks the user for what it needs).</summary>
        void Execute(bool bInvokedByContextMenu);
    }

    /// <summary>A command that also runs in batch mode, addressed by its tokens, with key/value arguments.</summary>
    public interface IBatchCommand : ICommand
    {
        string[] BatchCommand { get; }

        void ExecuteBatch(IDictionary<string, string> arguments);
    }

    /// <summary>The keys the host itself puts into batch arguments.</summary>
    public static class BatchArguments
    {
        /// <summary>The handle of the primary project.</summary>
        public const string PrimaryProjectHandleKey = "PrimaryProjectHandle";
    }

    /// <summary>A menu category of commands.</summary>
    public interface ICommandCategory
    {
        string Text { get; }

        string Description { get; }
    }

    public interface ICommandManager
    {
        /// <summary>The command with this TypeGuid, null when there is none.</summary>
        ICommand GetCommand(Guid commandGuid);

        IEnumerable<ICommand> Commands { get; }

        /// <summary>The batch command whose tokens equal the given ones (case-insensitive), null when none.</summary>
        IBatchCommand FindBatchCommand(IEnumerable<string> tokens);
    }
}

namespace PELTELOR.ElreVia.Host
{
    using PELTELOR.ElreVia.Core.Commands;

    /// <summary>The [TypeGuid] command classes of the plug-ins, one shared instance each.</summary>
    [TypeGuid("{4E0C9A62-7B1D-4F35-A8C6-1D2E3F405A61}")]
    public class HostCommandManager : ICommandManager
    {
        public ICommand GetCommand(Guid commandGuid) => ComponentModel.Singleton.GetSharedInstance<ICommand>(commandGuid);

        public IEnumerable<ICommand> Commands => ComponentModel.Singleton.GetSharedInstances<ICommand>();

        public IBatchCommand FindBatchCommand(IEnumerable<string> tokens)
        {
            return Commands.OfType<IBatchCommand>()
                .FirstOrDefault(c => c.BatchCommand.SequenceEqual(tokens, StringComparer.OrdinalIgnoreCase));
        }
    }
}
