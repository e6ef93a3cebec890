/*
 * Lazily created single instance listing the archive format versions that are supported, currently
 * only 1.0, and checking a version against them.
 */
using System;
using System.Linq;
using ELREVIA.Git.GitJsonArchive.CustomExceptions;
using PELTELOR.ElreVia.Utilities;

namespace ELREVIA.Git.GitJsonArchive.Services
{
    public class FormatVersionService
    {
        private static readonly Lazy<FormatVersionService> lazy =
            new Lazy<FormatVersionService>(() => new FormatVersionService());

        private readonly Set<Version> availableVersions = new Set<Version>
        {
            new Version(1, 0),
        };

        private FormatVersionService()
        {
        }

        public static FormatVersionService Singleton => lazy.Value;

        public Version ActiveVersion
        {
            // With 1.0 as the only entry, this returns 1.0.
            get { return availableVersions.First(); }
        }

        public bool CheckVersionIsSupported(Version version)
        {
            return availableVersions.Contains(version);
        }
    }
}
