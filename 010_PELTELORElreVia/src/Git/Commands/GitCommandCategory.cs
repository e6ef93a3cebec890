using System;

using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.GitIntegrationWin.Properties;

namespace PELTELOR.ElreVia.Git.Commands
{
	/// <summary>
	/// Implements the Git command category
	/// </summary>
	[TypeGuid("{F3F601C3-7228-4451-9D6C-CC4B47D5D1E0}")]
	public class GitCommandCategory : ICommandCategory
	{
		/// <summary>
		/// Type guid to access the command in the engine configuration file or to register a message id
		/// </summary>
		public static Guid TypeGuid
		{
			// Throws on [0] if the TypeGuid attribute is missing from the class.
			get { return ((TypeGuidAttribute)typeof(GitCommandCategory).GetCustomAttributes(typeof(TypeGuidAttribute), false)[0]).Guid; }
		}

		#region ICommandCategory

		/// <summary>
		/// Gets a more descriptive text for the command category
		/// </summary>
		public string Description
		{
			get { return Strings.Commands_Category_Description; }
		}


		/// <summary>
		/// Gets the command category's Text.
		/// This text is used to render the commands's categories.
		/// </summary>
		public string Text
		{
			get { return Strings.Commands_Category_Name; }
		}
		#endregion
	}
}
