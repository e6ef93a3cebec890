/*
 * Base for the Git messages that the message interfaces report. It gives subclasses default values
 * to override: project handle -1, an empty object GUID, empty text and Text severity. Every
 * subclass shares its fixed display values: the prefix "Git", no icon, number or details handler,
 * an empty font color, position -1 and length 0.
 */
using System;
using System.Drawing;

using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.GitIntegrationWin.Properties;

namespace PELTELOR.ElreVia.Git.Messages
{
	public abstract class AbstractGitMessage : IMessage4
	{
		/// <summary>
		/// Stands for "no project", and subclasses fall back to it when they have no handle to
		/// report.
		/// </summary>
		public const int DEFAULT_PROJECT_HANDLE = -1;

		#region IMessage2

		public virtual int ProjectHandle { get; protected set; } = DEFAULT_PROJECT_HANDLE;

		#endregion

		#region IMessage3

		public virtual Guid ObjectGuid { get; protected set; } = Guid.Empty;

		public virtual string Text { get; protected set; } = string.Empty;

		public virtual Severity Severity { get; protected set; } = Severity.Text;

		#endregion

		#region Constructors

		protected AbstractGitMessage()
		{
		}

		private AbstractGitMessage(AbstractGitMessage gitMessage)
		{
		}

		#endregion

		#region IMessage

		public Icon Icon => null;

		public uint? Number => null;

		public string Prefix => "Git";

		public MessageDetailsHandler DetailsHandler => null;

		public object DetailsHandlerData => null;

		public Color FontColor => Color.Empty;

		/// <summary>
		/// Position -1 together with Length 0 means the message points at no location.
		/// </summary>
		public long Position => -1;

		public short PositionOffset => 0;

		public short Length => 0;

		#endregion
	}
}
