/*
 * Base class for commands that settle a git conflict on one node. By default it accepts only
 * status entries marked Conflicted. It builds the batch arguments from the validated primary
 * project handle and the node of the preselected entry, if there is one.
 */
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Git.Commands;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.Infos;

namespace PELTELOR.ElreVia.GitIntegrationWin.Commands.Status
{
	public abstract class AbstractResolveConflictCommand : AbstractGitCommand
	{
		public virtual bool AcceptsObjectStatusInfo(GitObjectStatusInfo statusInfo)
		{
			return (statusInfo != null) && 
				   (statusInfo.GitObjectStatus == GitObjectStatus.Conflicted);
		}

		public virtual ArgumentsDictionary CreateBatchArgumentDictionary(bool bInvokedByContextMenu, GitObjectStatusInfo preselectedStatusObject)
		{
			// The handle is stored as a string under PRIMARY_PROJECT_HANDLE_KEY, so the command
			// that runs later can read it back.
			var nProjectHandle 	    = ValidatePrimaryProject();
			var gitNode             = preselectedStatusObject?.GitNode;

			var argumentDictionary  = new ArgumentsDictionary();
			argumentDictionary.Add(PRIMARY_PROJECT_HANDLE_KEY, Convert.ToString(nProjectHandle));
			// With no preselection, or an entry without a node, GitNodes is left as the dictionary
			// created it.
			if (gitNode != null)
				argumentDictionary.GitNodes = new List<IGitNode> { gitNode };

			return argumentDictionary;
		}
	}
}
