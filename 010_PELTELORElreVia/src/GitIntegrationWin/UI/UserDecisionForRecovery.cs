namespace PELTELOR.ElreVia.GitIntegrationWin.UI
{
    using System;
    using PELTELOR.ElreVia.Git.GitIntegration;

    /// <summary>
    /// Stores the decision of the user for the recovery.
    /// </summary>
    public class UserDecisionForRecovery : IRecoveryStrategyDecision
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UserDecisionForRecovery"/> class.
        /// </summary>
        public UserDecisionForRecovery(GitRecoveryStrategy gitRecoveryStrategy, string newRepositoryPath)
        {
            // Enum.IsDefined rejects cast integers with no named member, for example
            // (GitRecoveryStrategy)99.
            if (!Enum.IsDefined(typeof(GitRecoveryStrategy), gitRecoveryStrategy))
            {
                throw new ArgumentException($"{nameof(gitRecoveryStrategy)}: {gitRecoveryStrategy} is not defined",
                    nameof(gitRecoveryStrategy));
            }

            // Only null is rejected. An empty string is accepted for every strategy.
            if (newRepositoryPath == null)
            {
                throw new ArgumentNullException(nameof(newRepositoryPath));
            }

            this.RecoveryStrategy = gitRecoveryStrategy;

            this.NewRepositoryPath = newRepositoryPath;
        }

        /// <summary>
        /// Gets or sets the recovery strategy.
        /// </summary>
        public GitRecoveryStrategy RecoveryStrategy { get; set; }

        /// <summary>
        /// Gets or sets the new repository path.
        /// </summary>
        public string NewRepositoryPath { get; set; }
    }
}
