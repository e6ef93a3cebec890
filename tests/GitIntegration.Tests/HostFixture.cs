using System;
using System.IO;
using PELTELOR.ElreVia.Host;
using Xunit;

namespace GitIntegration.Tests
{
    /// <summary>Starts the host stand-in once, as its program does, with the parts beside the tests.</summary>
    public sealed class HostFixture
    {
        public HostFixture()
        {
            HostRuntime.Start(AppDomain.CurrentDomain.BaseDirectory);
        }

        /// <summary>A new empty folder whose path has capitals and spaces.</summary>
        public static string NewFolder(string name)
        {
            string path = Path.Combine(Path.GetTempPath(), "Git Integration Tests", name + " " + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(path);
            return path;
        }
    }

    [CollectionDefinition("Host")]
    public class HostCollection : ICollectionFixture<HostFixture>
    {
    }
}
