/*
 * Exercises the file system mailbox module on a temporary folder tree. The constructor builds two
 * folders and three scan files. CreateModule wraps the tree's root in a local mailbox with Id 5
 * and hands that mailbox to the manager, and each test browses or probes the tree through the
 * module it gets back. Dispose removes the whole tree, so every test instance works on a fresh
 * root of its own.
 */
namespace De.Lantavo.Client.Common.Tests {
    using System;
    using System.IO;
    using System.Linq;
    using De.Lantavo.Client.Common;
    using De.Lantavo.Common;
    using De.Lantavo.Common.FileSystem;
    using De.Lantavo.Exceptions;
    using Xunit;

    /// <summary>
    /// A local folder as a mailbox, through LantavoFileSystemManager and
    /// LantavoFileSystemModule on a folder tree made here.
    /// </summary>
    public sealed class LocalMailboxTests : IDisposable
    {
        /// <summary>
        /// A new Guid per instance keeps repeated or parallel runs from sharing a root; the "N"
        /// format gives 32 hex digits with no dashes.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "LantavoLocalMailbox" + Guid.NewGuid().ToString("N"));

        public LocalMailboxTests()
        {
            Directory.CreateDirectory(Path.Combine(_root, "Beta"));
            Directory.CreateDirectory(Path.Combine(_root, "Alpha", "Inner"));
            // Five characters, which is why scan.pdf is expected to have Size 5; scan001.pdf and
            // scan9.pdf give the naming schema tests names that are already taken.
            File.WriteAllText(Path.Combine(_root, "scan.pdf"), "12345");
            File.WriteAllText(Path.Combine(_root, "scan001.pdf"), "1");
            File.WriteAllText(Path.Combine(_root, "scan9.pdf"), "1");
        }

        public void Dispose()
        {
            // The recursive delete also removes anything a test wrote below the root.
            Directory.Delete(_root, true);
        }

        private ILantavoMailboxModule CreateModule(string namingSchema = "scan###", int counter = 1)
        {
            // The third argument true marks the mailbox as local; a mailbox with false gets an
            // ArgumentException from the manager instead of a module. Id 5 is the MailboxId every
            // object from the module is expected to carry.
            var mailbox = new LantavoMailboxInfo(-1, _root, true, LantavoMailboxGroup.DeviceAccount, namingSchema) { Id = 5, IsActive = true, NamingSchemaCounter = counter };
            return new LantavoFileSystemManager().CreateMailboxModule(mailbox);
        }

        [Fact]
        public void LocalFolderIsBrowsedAndTested()
        {
            var module = (LantavoFileSystemModule)CreateModule();
            Assert.True(module.Initialized);

            var root = module.GetRoot();
            Assert.True(root.IsRoot);
            Assert.Equal(_root, root.FullPath);

            var children = module.GetChildren(root).ToList();
            // Folders come before files, so the first two entries are Alpha and Beta; their own
            // order isn't fixed, hence the OrderBy.
            Assert.Equal(new[] { false, false, true, true, true }, children.Select(x => x.IsFile));
            Assert.Equal(new[] { "Alpha", "Beta" }, children.Take(2).Select(x => x.DisplayName).OrderBy(x => x));
            var scan = children.Single(x => x.DisplayName == "scan.pdf");
            Assert.Equal(5L, scan.Size);
            Assert.NotNull(scan.TimeStamp);
            Assert.Equal(5, scan.MailboxId);

            var alpha = children.Single(x => x.DisplayName == "Alpha");
            var inner = module.GetChildren(alpha).Single();
            Assert.Equal("Inner", inner.DisplayName);
            Assert.Equal(alpha.FullPath, module.GetParent(inner).FullPath);
            // The root has no parent of its own, so GetParent hands back the very same root
            // instance, not null or a new object.
            Assert.Same(root, module.GetParent(root));

            Assert.True(module.FileExists(scan.FullPath));
            Assert.False(module.FileExists(Path.Combine(_root, "missing.pdf")));

            // scan.pdf and scan001.pdf are taken, so the counter moves on to 2.
            var result = module.TestPath(new LantavoMailboxTestPathObject(5, _root, "scan", "pdf", true, "scan###", 1));
            // The tuple holds: whether the path exists, the suggested free name, the requested
            // name, the schema and the counter; names are given below a USB prefix, not the real
            // temp path.
            Assert.Equal(Tuple.Create(true, Path.Combine("USB", "scan002.pdf"), Path.Combine("USB", "scan.pdf"), "scan###", 2), result);

            // A mailbox that is not local gets no module.
            var remote = new LantavoMailboxInfo(3, _root, false, LantavoMailboxGroup.DeviceAccount, "scan###");
            Assert.Throws<ArgumentException>(() => new LantavoFileSystemManager().CreateMailboxModule(remote));
        }

        [Theory]
        // A free name is reported as free with the start counter.
        [InlineData("free", "scan###", 4, false, "", "", 4)]
        // A schema with a dot is replaced, and the replacement counts from 1.
        [InlineData("scan", "x.y", 7, true, "xy001.pdf", "xy###", 1)]
        // A counter too wide for its placeholders widens the schema.
        [InlineData("scan", "scan#", 9, true, "scan10.pdf", "scan##", 10)]
        public void TestPathFollowsTheNamingSchema(string fileName, string schema, int counter, bool exists, string suggested, string newSchema, int newCounter)
        {
            // The module is built with the same schema and counter the request carries. Case one:
            // free.pdf doesn't exist, so nothing is suggested and the counter stays 4. Case two:
            // x.y becomes xy### counting from 1, giving xy001.pdf. Case three: scan9.pdf is taken,
            // and the next counter 10 needs two digits, so scan# widens to scan##.
            var result = CreateModule(schema, counter).TestPath(new LantavoMailboxTestPathObject(5, _root, fileName, "pdf", true, schema, counter));
            Assert.Equal(exists, result.Item1);
            // An empty suggestion is compared as it is, because Path.Combine would turn it into a
            // bare USB.
            Assert.Equal(suggested == string.Empty ? string.Empty : Path.Combine("USB", suggested), result.Item2);
            Assert.Equal(newSchema, result.Item4);
            Assert.Equal(newCounter, result.Item5);
        }

        [Fact]
        public void MissingFolderHasNoChildrenAndMalformedPathIsPassedOn()
        {
            var module = CreateModule();
            // A path below the root that was never created; the module yields an empty list for it
            // instead of throwing.
            var missing = new LantavoMailboxObject(5, Path.Combine(_root, "gone"), 0, "gone", false, false, null, "gone");
            Assert.Empty(module.GetChildren(missing));
            // The null character makes the path malformed: GetParent answers null, while
            // FileExists below reports the failure as a LantavoPathException.
            Assert.Null(module.GetParent(new LantavoMailboxObject(5, "bad\0path", 0, "bad", false, false, null, "bad")));
            Assert.Throws<LantavoPathException>(() => ((LantavoFileSystemModule)module).FileExists("bad\0path"));
        }
    }
}
