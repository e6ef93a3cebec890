/*
 * Exposes git operations and git enum types to scripts. When the driver loads, it registers one
 * ScriptDriverGitImpl instance under the script name "git" and prepares the status, change-kind
 * and merge-status types under their own script names.
 */
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Git;
using PELTELOR.ElreVia.ScriptEngine;

namespace PELTELOR.ElreVia.ScriptDriverGit
{
    [TypeGuid("{7B010078-DB58-49CE-A1A9-D2BA6F87C7F6}")]
    public class ScriptDriverGit : IScriptDriver
    {
        public void OnDriverLoad(IScriptExecutor executor)
        {
            // The executor passed in is handed on to the wrapper, so each load gets its own "git"
            // object bound to that executor.
            executor.ProvideObjectForScript("git", new ScriptDriverGitImpl(executor));

            // The same GitObjectStatus type is registered here and again under two more names
            // below, so scripts can use any of the three names.
            executor.ProvideObjectForScript("GitObjectStatus", APEnvironment.ScriptEngine.PrepareType(typeof(Git.GitIntegration.GitObjectStatus)));
            // The working-tree and the index states are both members of GitObjectStatus.
            executor.ProvideObjectForScript("GitObjectWorkingTreeStatus", APEnvironment.ScriptEngine.PrepareType(typeof(Git.GitIntegration.GitObjectStatus)));
            executor.ProvideObjectForScript("GitObjectIndexStatus", APEnvironment.ScriptEngine.PrepareType(typeof(Git.GitIntegration.GitObjectStatus)));
            executor.ProvideObjectForScript("GitChangeKind", APEnvironment.ScriptEngine.PrepareType(typeof(Git.GitIntegration.GitChangeKind)));
            executor.ProvideObjectForScript("GitMergeStatus", APEnvironment.ScriptEngine.PrepareType(typeof(Git.GitIntegration.GitMergeStatus)));
        }
    }
}
