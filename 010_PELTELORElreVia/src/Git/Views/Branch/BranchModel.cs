/*
 * Keeps the last branch collection handed to Update and exposes it through GitBranches; null is
 * rejected, so the property is null only before the first Update call.
 */
using PELTELOR.ElreVia.Git.Infos;
using System;

namespace PELTELOR.ElreVia.Git.Views.Branch
{
    public class BranchModel
    {
        private GitBranchInfoCollection m_gitBranchInfos;
        public GitBranchInfoCollection GitBranches
        {
            get { 
                return m_gitBranchInfos; 
            }
        }

        public void Update(GitBranchInfoCollection gitBranchInfos)
        {
            if (gitBranchInfos == null)
                throw new ArgumentNullException("gitBranchInfos");

            this.m_gitBranchInfos = gitBranchInfos;
        }
    }
}
