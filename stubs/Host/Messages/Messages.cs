// Stand-in of the host IDE: messages of the message view and the message storage that keeps them.
using System;
using System.Collections.Generic;
using System.Drawing;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.MessageStorage;

namespace PELTELOR.ElreVia.Core.Messages
{
    public enum Severity
    {
        Text,
        Information,
        Info = Information,
        Warning,
        Error,
    }

    /// <summary>Shows the details of a message (double-click in the message view).</summary>
    public delegate void MessageDetailsHandler(IMessage message, object detailsHandlerData);

    public interface IMessage
    {
        string Text { get; }

        Severity Severity { get; }

        Icon Icon { get; }

        uint? Number { get; }

        string Prefix { get; }

        MessageDetailsHandler DetailsHandler { get; }

        object DetailsHandlerData { get; }

        long Position { get; }

        short PositionOffset { get; }

        short Length { get; }
    }

    public interface IMessage2 : IMessage
    {
        /// <summary>The project the message belongs to, -1 for none.</summary>
        int ProjectHandle { get; }
    }

    public interface IMessage3 : IMessage2
    {
        Guid ObjectGuid { get; }
    }

    public interface IMessage4 : IMessage3
    {
        /// <summary>Color.Empty for the view's default.</summary>
        Color FontColor { get; }
    }
}

namespace PELTELOR.ElreVia.Core.MessageStorage
{
    /// <summary>A category (tab) of the message view.</summary>
    public interface IMessageCategory
    {
        string Text { get; }
    }

    public interface IMessageStorage
    {
        void AddMessage(IMessageCategory category, IMessage message);
    }
}

namespace PELTELOR.ElreVia.Host
{
    /// <summary>Keeps every message added, in order; tells listeners about each new one.</summary>
    [TypeGuid("{9A4F2C71-3E5B-4D08-B6A9-2C7D8E9F0A13}")]
    public class HostMessageStorage : IMessageStorage
    {
        private readonly List<KeyValuePair<IMessageCategory, IMessage>> m_messages = new List<KeyValuePair<IMessageCategory, IMessage>>();

        /// <summary>The shared instance, the one the plug-ins get through DI.</summary>
        public static HostMessageStorage Instance => (HostMessageStorage)ComponentModel.Singleton.GetSharedInstance(typeof(HostMessageStorage));

        public event EventHandler<KeyValuePair<IMessageCategory, IMessage>> MessageAdded;

        public IList<KeyValuePair<IMessageCategory, IMessage>> Messages
        {
            get
            {
                lock (m_messages)
                {
                    return m_messages.ToArray();
                }
            }
        }

        public void AddMessage(IMessageCategory category, IMessage message)
        {
            var entry = new KeyValuePair<IMessageCategory, IMessage>(category, message);
            lock (m_messages)
            {
                m_messages.Add(entry);
            }
            MessageAdded?.Invoke(this, entry);
        }

        /// <summary>One line: severity, prefix and text.</summary>
        public static string Format(IMessage message)
        {
            return $"[{message.Severity}] {message.Prefix}: {message.Text}";
        }
    }
}
