/*
 * Creates Git log messages through three factory overloads that all end in the private
 * constructor: a project text with Severity.Text and no object, a text with a severity and
 * DEFAULT_PROJECT_HANDLE, or all four values given.
 */
using System;

using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Messages;

namespace PELTELOR.ElreVia.Git.Messages
{
	/// <summary>
	/// Log message with a free text, optionally of a project object and with a severity.
	/// </summary>
	[TypeGuid("{6C1E5B27-94D3-4A8F-B0E2-7F3A1D9C4E58}")]
	public class GitMessage : AbstractGitMessage
	{
		private GitMessage(string sText, Severity severity, int nProjectHandle, Guid objectGuid)
		{
			Text = sText;
			Severity = severity;
			ProjectHandle = nProjectHandle;
			ObjectGuid = objectGuid;
		}

		public static GitMessage CreateGitMessage(int nProjectHandle, string sText)
		{
			// Guid.Empty leaves the message without an object.
			return new GitMessage(sText, Severity.Text, nProjectHandle, Guid.Empty);
		}

		public static GitMessage CreateGitMessage(string sText, Severity severity)
		{
			// For messages without a project handle; DEFAULT_PROJECT_HANDLE is used in its place.
			return new GitMessage(sText, severity, DEFAULT_PROJECT_HANDLE, Guid.Empty);
		}

		public static GitMessage CreateGitMessage(string sText, Severity severity, int nProjectHandle, Guid objectGuid)
		{
			return new GitMessage(sText, severity, nProjectHandle, objectGuid);
		}
	}
}
