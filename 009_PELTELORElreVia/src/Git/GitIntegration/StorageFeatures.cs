/*
 * Answers storage-related feature flags with fixed values, except the long-path flag, which
 * reflects a probe run once when all system instances are available. Before that callback runs,
 * the long-path flag reads false.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.Git.GitIntegration
{
    [SystemInterface("PELTELOR.ElreVia.Git.GitIntegration.StorageFeatures")]
    internal class StorageFeatures : IFeatures, ISystemInstanceRequiresInitialization
    {
        private bool m_longPathUnsupported;

        public bool IsEnabled(FeatureFlags featureFlag)
        {
            switch (featureFlag)
            {
                case FeatureFlags.PersistentChecksum:
                    return true;
                case FeatureFlags.PersistentChecksumNotImplemented:
                    return false;
                case FeatureFlags.PersistentInfoJsonPayloadEnvelope:
                    // Derived from the two checksum flags; with the values above this is true ||
                    // false, so it is enabled.
                    return IsEnabled(FeatureFlags.PersistentChecksum) || IsEnabled(FeatureFlags.PersistentChecksumNotImplemented);
                case FeatureFlags.PersistentInfoJsonODFIndentation:
                    return false;
                case FeatureFlags.SystemLongPathSupported:
                    // Returns the probe result, which is true when ProbeLongPath could not create
                    // and delete its long test directory.
                    return m_longPathUnsupported;
                default:
                    return false;
            }
        }

        public void OnAllSystemInstancesAvailable()
        {
            m_longPathUnsupported = ProbeLongPath();
        }

        private bool ProbeLongPath()
        {
            try
            {
                // GetFullPath resolves the three long segments against the current directory, and
                // the \\?\ prefix requests the extended-length form for creation; an exception
                // from either step or from the recursive cleanup delete makes the probe return
                // true.
                var testPath = Path.GetFullPath(Path.Combine(
                    "Just a really long path for testing long path related problems.",
                    "Those problems will appear if a .NET Framework Version under 4.6.2 is used and the UseLegacyPathHandling-Switch of AppDomain is enabled.",
                    "On Path.GetFullPath() the most erros occured so we use it as our test."));
                Directory.CreateDirectory("\\\\?\\" + testPath + "\\");
                LongPathDirectory.Delete(Path.Combine(".", "Just a really long path for testing long path related problems."), true, false, false, false);
                return false;
            }
            catch (Exception)
            {
                return true;
            }
        }
    }
}
