/*
 * Round-trips objects through the archive writer and reader taken from the component model, and
 * checks the two refusals the reader makes. A text object with a string, a list, an enum, a Guid
 * and a nested detail record is written on its own, or together with a meta object under a
 * profile. It is then read back through the reader or through the Git node loader and compared
 * field by field. The assembly attribute and TestFeatures let one test switch the checksum flag on
 * for that test only, and another test strips the format version from the written JSON. Project
 * settings are saved to and read from a project's auxiliary entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ELREVIA.Git.GitArchive;
using ELREVIA.Git.GitJsonArchive.CustomExceptions;
using Newtonsoft.Json.Linq;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.Git.GitNode;
using PELTELOR.ElreVia.Git.ProjectSettings;
using PELTELOR.ElreVia.GitShared.Features;
using PELTELOR.ElreVia.Host;
using Xunit;

// The tests are loaded by the host like an installed module, so their features extend the trusted ones.
[assembly: PlugInGuid("{4C7D2E19-8B3A-4F60-9D15-A2E6C3B8F471}")]

namespace GitIntegration.Tests
{
    /// <summary>An installed module's feature switches, set by a test.</summary>
    [TypeGuid("{4C7D2E19-8B3A-4F60-9D15-A2E6C3B8F472}")]
    public class TestFeatures : AbstractSettableFeatures
    {
        /// <summary>
        /// Holds only the flags a test has set. A flag missing here is unset, which IsSet reports
        /// apart from a flag set to false.
        /// </summary>
        private readonly Dictionary<FeatureFlags, bool> m_flags = new Dictionary<FeatureFlags, bool>();

        /// <summary>
        /// An unset flag reads as disabled, the same as one set to false, so only IsSet tells the
        /// two apart.
        /// </summary>
        public override bool IsEnabled(FeatureFlags featureFlag) => m_flags.TryGetValue(featureFlag, out bool enabled) && enabled;

        public override bool IsSet(FeatureFlags featureFlag) => m_flags.ContainsKey(featureFlag);

        public override void Set(FeatureFlags featureFlag, bool isEnabled) => m_flags[featureFlag] = isEnabled;

        public override void Unset(FeatureFlags featureFlag) => m_flags.Remove(featureFlag);

        public override void Clear() => m_flags.Clear();
    }

    [Collection("Host")]
    public class JsonArchiveTests
    {
        /// <summary>
        /// Receives its providers from the component model through the InjectDependencies call in
        /// the constructor, which is why the setters can stay private.
        /// </summary>
        private class ArchiveServices
        {
            [InjectSingleInstance]
            public ISingleInstanceProvider<IMultipleObjectArchiveWriter> Writer { get; private set; }

            [InjectSingleInstance]
            public ISingleInstanceProvider<IMultipleObjectArchiveReader> Reader { get; private set; }

            /// <summary>
            /// Shared, so the TestFeatures instance found here is the shared one, not a new copy
            /// created for this test.
            /// </summary>
            [InjectMultipleInstances(Shared = true)]
            public ISharedMultipleInstancesProvider<IFeatures> Features { get; private set; }
        }

        private readonly ArchiveServices m_services = new ArchiveServices();

        public JsonArchiveTests()
        {
            ComponentModel.Singleton.InjectDependencies(m_services, typeof(ArchiveServices));
        }

        private static TextObject NewTextObject(string text)
        {
            // Fills each kind of field the comparisons check: a string, a list, an enum, a Guid
            // and a nested record, so a round trip that drops any of them fails.
            return new TextObject
            {
                Text = text,
                Lines = new List<string> { "First Line", "meta", "object" },
                Kind = TextKind.Code,
                Reference = Guid.NewGuid(),
                Details = new TextDetails { Author = "Some Author", Revision = 7 },
            };
        }

        /// <summary>
        /// Creates a fresh writer per call, writes one object as UTF-8 into memory and takes the
        /// bytes before the stream is disposed.
        /// </summary>
        private byte[] Write(IArchivable obj)
        {
            using (var stream = new MemoryStream())
            {
                IMultipleObjectArchiveWriter writer = m_services.Writer.Create();
                writer.Initialize(stream, Encoding.UTF8);
                writer.Save(obj);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Creates its own reader per call and loads one object from bytes made by Write, or from
        /// those bytes after a test has edited them.
        /// </summary>
        private IArchivable Read(byte[] document)
        {
            IMultipleObjectArchiveReader reader = m_services.Reader.Create();
            reader.Initialize(new MemoryStream(document));
            return reader.Load();
        }

        [Fact]
        public void ProjectObjectWrittenReadsBackEqualThroughTheGitNodeLoader()
        {
            TextObject text = NewTextObject("meta");
            var meta = new HostMetaObject(-1, Guid.NewGuid(), Guid.NewGuid(), "object", text, null);
            string path = Path.Combine(HostFixture.NewFolder("Json Archive"), "Some Folder", "Some Text.object");
            // The file lies in a subfolder, which has to exist before File.Create can open the
            // file.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var stream = File.Create(path))
            {
                IMultipleObjectArchiveWriter writer = m_services.Writer.Create();
                writer.Initialize(stream, Encoding.UTF8);
                // Stores the meta object and the text as two named entries of one document under a
                // profile, the shape the Git node loader is then asked to read.
                writer.Save(new Dictionary<string, IArchivable> { ["meta"] = meta, ["object"] = text }, new Profile("Some Profile"));
            }

            // The loader returns the meta object, the object and an incomplete flag through out
            // parameters, and incomplete must come back false for this document.
            Assert.True(GitNodeLoader.TryLoadFromFile(path, out IMetaObject readMeta, out IObject readObject, out bool incomplete, true));

            Assert.False(incomplete);
            // Only the name and the two Guids of the meta object are compared.
            Assert.Equal(new object[] { meta.Name, meta.ObjectGuid, meta.ParentObjectGuid }, new object[] { readMeta.Name, readMeta.ObjectGuid, readMeta.ParentObjectGuid });
            var readText = Assert.IsType<TextObject>(readObject);
            Assert.Equal(new object[] { text.Text, text.Kind, text.Reference, text.Details.Author, text.Details.Revision },
                new object[] { readText.Text, readText.Kind, readText.Reference, readText.Details.Author, readText.Details.Revision });
            Assert.Equal(text.Lines, readText.Lines);
        }

        [Fact]
        public void ProjectSettingsWrittenToTheProjectReadBackEqual()
        {
            string path = Path.Combine(HostFixture.NewFolder("Json Archive"), "Settings Project.project");
            HostProject project = HostRuntime.Engine.HostProjects.OpenProject(path, primary: false);
            var settings = new GitProjectSettings(Path.Combine(HostFixture.NewFolder("Json Archive"), "Some Repository"));

            // Saving and reading both go through the project's handle, so the project stays open
            // until after the read, and Close is checked last.
            GitProjectSettingsService.SaveToAuxiliaryFileEntry(settings, project.Handle);

            Assert.Equal(settings, GitProjectSettingsService.ReadFromAuxiliaryFileEntry(project.Handle));
            Assert.True(project.Close());
        }

        [Fact]
        public void DocumentWhoseChecksumDoesNotMatchIsRefused()
        {
            // Single fails unless exactly one TestFeatures is among the shared features, which
            // needs this assembly to be loaded as a plug-in.
            TestFeatures features = m_services.Features.Value.OfType<TestFeatures>().Single();
            // The flag is removed in finally, so tests that share the features find it unset even
            // when an assertion here fails.
            features.SetEnabled(FeatureFlags.PersistentChecksumNotImplemented);
            try
            {
                byte[] document = Write(NewTextObject("Original Text"));
                // Replaces the text inside the serialized bytes and leaves the rest of the
                // document as written, so the content no longer matches what was written with it.
                byte[] changed = Encoding.UTF8.GetBytes(Encoding.UTF8.GetString(document).Replace("Original Text", "Changed Text"));

                Assert.Equal("Original Text", ((TextObject)Read(document)).Text);
                // The refusal is a ChecksumExpectedException whose inner exception is a
                // ChecksumIncorrectException.
                var ex = Assert.Throws<ChecksumExpectedException>(() => Read(changed));
                Assert.IsType<ChecksumIncorrectException>(ex.InnerException);
            }
            finally
            {
                features.Unset(FeatureFlags.PersistentChecksumNotImplemented);
            }
        }

        [Fact]
        public void DocumentWithoutFormatVersionIsRefused()
        {
            var json = JObject.Parse(Encoding.UTF8.GetString(Write(NewTextObject("Some Text"))));
            // Confirms that the writer emits FormatVersion at the top level, so removing it really
            // changes the document.
            Assert.NotNull(json.Property("FormatVersion"));
            json.Remove("FormatVersion");

            Assert.Throws<FormatVersionExpectedException>(() => Read(Encoding.UTF8.GetBytes(json.ToString())));
        }
    }
}
