/*
 * Tests of PatchPool, PatchInfo and XdeltaPatchBuilder that run the real xdelta3 program. Version
 * builds repeatable 1000-byte contents, Delta turns two of them into a delta stream through the
 * builder, and Wait blocks on the callback-style operations, rethrowing any error reported through
 * them. The tests check that a pool keeps the newest complete file and drops old patches once
 * their total reaches the file's size. They also check that a failed patch leaves the pool and its
 * files unchanged, along with the rules for patch file names, the reading of large process output
 * and the quoting of arguments.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;
using Zalrenix.Patching;
using Zalrenix.Patching.Xdelta;

namespace Tests
{
    public class PatchPoolTests
    {
        /// <summary>
        /// The program name "xdelta3" must resolve on the machine running the tests.
        /// </summary>
        private readonly XdeltaPatchBuilder builder = new XdeltaPatchBuilder("xdelta3");
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets a fresh folder.
        /// </summary>
        private readonly string folder = TestSupport.NewTempFolder();

        /// <summary>
        /// 1000 bytes of which the first changed bytes differ with each version, so each delta is
        /// a little over that size.
        /// </summary>
        private static byte[] Version(int number, int changed)
        {
            var bytes = new byte[1000];
            // Random(1) gives the same base for every version; only the first changed bytes come
            // from a seed that differs per number, so Version(1, 400) and Version(2, 400) share
            // bytes 400 to 999.
            new Random(1).NextBytes(bytes);
            var fresh = new byte[changed];
            new Random(number + 1).NextBytes(fresh);
            Array.Copy(fresh, bytes, changed);
            return bytes;
        }

        private static void Wait(Action<Action, Action<Exception>> operation)
        {
            Exception error = null;
            var done = new ManualResetEvent(false);
            operation(() => done.Set(), e => { error = e; done.Set(); });
            // A sixty-second limit turns a hung operation into a failed assertion.
            Assert.True(done.WaitOne(60000));
            if (error != null)
                throw error;
        }

        private Stream Delta(byte[] from, byte[] to)
        {
            // The same three file names are reused and overwritten on every call.
            var paths = new[] { "from", "to", "delta" }.Select(x => Path.Combine(folder, x)).ToArray();
            File.WriteAllBytes(paths[0], from);
            File.WriteAllBytes(paths[1], to);
            Wait((completed, error) => builder.CreateDeltaFromFiles(paths[0], paths[1], paths[2], completed, error));
            return new MemoryStream(File.ReadAllBytes(paths[2]));
        }

        [Fact]
        public void Keeps_the_complete_file_and_the_newest_patches()
        {
            var poolPath = Directory.CreateDirectory(Path.Combine(folder, "pool")).FullName;
            var pool = new PatchPool(poolPath, builder);
            // A pool with no complete file refuses patches.
            Assert.Throws<InvalidOperationException>(() => pool.PutPatch(new MemoryStream(), "Patch1.zip"));

            pool.PutFile(new MemoryStream(Version(0, 400)));
            Assert.Equal(Version(0, 400), File.ReadAllBytes(pool.GetFile()));
            Assert.Null(pool.FirstPatchId);

            // Each delta is about 400 bytes: the third pushes the total past the 1000 byte file,
            // and the oldest goes.
            for (var id = 1; id <= 3; id++)
            {
                var delta = Delta(Version(id - 1, 400), Version(id, 400));
                Wait((completed, error) => pool.PutPatch(delta, $"Patch{id}.zip", completed, error));
                Assert.Equal(Version(id, 400), File.ReadAllBytes(pool.CompleteFilePath));
            }
            // Three deltas of about 400 bytes exceed the 1000-byte file, so Patch1 is dropped and
            // 2 and 3 remain.
            Assert.Equal("2", pool.FirstPatchId);
            Assert.Equal("3", pool.LastPatchId);
            Assert.Null(pool.GetPatch("1"));
            Assert.False(File.Exists(Path.Combine(poolPath, "Patch1.zip")));
            Assert.True(pool.PatchInfos.Sum(p => p.PatchSize) < 1000);

            // A pool opened on the folder finds the stored patches.
            var reopened = new PatchPool(poolPath, builder);
            // GetPatch gives the full path of the stored zip.
            Assert.Equal(Path.Combine(poolPath, "Patch3.zip"), reopened.GetPatch("3"));
            Assert.Equal("2", reopened.FirstPatchId);
        }

        [Fact]
        public void A_patch_as_large_as_the_file_is_not_kept()
        {
            var pool = new PatchPool(folder, builder);
            pool.PutFile(new MemoryStream(Version(0, 100)));
            // Version(1, 1000) replaces every byte, so the delta is at least as large as the file;
            // it is still applied to the file but is not stored.
            var delta = Delta(Version(0, 100), Version(1, 1000));
            Wait((completed, error) => pool.PutPatch(delta, "Patch1.zip", completed, error));
            Assert.Equal(Version(1, 1000), File.ReadAllBytes(pool.CompleteFilePath));
            Assert.Empty(pool.PatchInfos);
        }

        /// <summary>
        /// Hands on to xdelta and notes the files each applied patch reads and writes.
        /// </summary>
        private class NotingBuilder : IPatchBuilder
        {
            public readonly List<string> Files = new List<string>();
            private readonly XdeltaPatchBuilder builder = new XdeltaPatchBuilder("xdelta3");

            public void CreateDeltaFromFiles(string sourcePath1, string sourcePath2, string deltaPath, Action onCompleted, Action<Exception> onError) =>
                builder.CreateDeltaFromFiles(sourcePath1, sourcePath2, deltaPath, onCompleted, onError);

            public void AddDeltaToFile(string sourcePath, string deltaPath, string targetPath, Action onCompleted, Action<Exception> onError)
            {
                // Noting both the delta and target paths lets the test check afterwards that
                // neither file remains.
                Files.AddRange(new[] { deltaPath, targetPath });
                builder.AddDeltaToFile(sourcePath, deltaPath, targetPath, onCompleted, onError);
            }
        }

        [Fact]
        public void A_patch_that_fails_is_reported_and_no_temporary_file_stays()
        {
            var noting = new NotingBuilder();
            var pool = new PatchPool(folder, noting);
            pool.PutFile(new MemoryStream(Version(0, 100)));
            var delta = Delta(Version(0, 100), Version(1, 100));
            Wait((completed, error) => pool.PutPatch(delta, "Patch1.zip", completed, error));

            // Bytes that are no delta: the overload without callbacks throws, and the pool stays.
            Assert.Throws<ApplicationException>(() => pool.PutPatch(new MemoryStream(new byte[10]), "Patch2.zip"));
            Assert.Equal(Version(1, 100), File.ReadAllBytes(pool.CompleteFilePath));
            Assert.Equal("1", pool.LastPatchId);
            // Four paths: two for the good Patch1 and two for the failed Patch2.
            Assert.Equal(4, noting.Files.Count);
            Assert.All(noting.Files, path => Assert.False(File.Exists(path)));
        }

        [Fact]
        public void Patch_info_rules()
        {
            // The id is the text between "Patch" and ".zip", here 17.
            Assert.Equal("17", new PatchInfo(Path.Combine(folder, "Patch17.zip")).PatchId);
            Assert.Equal("Patch*.zip", PatchInfo.FileMask);
            Assert.Throws<InvalidOperationException>(() => new PatchInfo("Patch1.dat"));
            // The extension check is case-sensitive.
            Assert.Throws<InvalidOperationException>(() => new PatchInfo("Patch1.ZIP"));
            var other = new PatchInfo("Other1.zip");
            // A name with another prefix still constructs; only reading PatchId throws.
            Assert.Throws<InvalidOperationException>(() => other.PatchId);
        }

        [Fact]
        public void Xdelta_output_of_any_length_is_read()
        {
            // An encoder that writes more than a pipe holds to each output before it fails.
            var encoder = Path.Combine(folder, "encoder");
            // The script writes 200000 'o' to stdout and 200000 'e' to stderr, then exits with
            // code 2; this needs /bin/sh and chmod.
            File.WriteAllText(encoder, "#!/bin/sh\nhead -c 200000 /dev/zero | tr '\\0' o\nhead -c 200000 /dev/zero | tr '\\0' e >&2\nexit 2\n");
            Process.Start("chmod", "+x " + encoder).WaitForExit();
            var error = Assert.Throws<ApplicationException>(() => Wait((completed, failed) => new XdeltaPatchBuilder(encoder).AddDeltaToFile("a", "b", "c", completed, failed)));
            // The error text comes from stderr, read in full and carried as the inner exception's
            // message.
            Assert.Contains(new string('e', 200000), error.InnerException.Message);
        }

        [Fact]
        public void Xdelta_arguments_are_quoted()
        {
            // QuoteArgument is private and static, so it is reached by reflection.
            Func<string, object> quote = value => TestSupport.CallPrivate(typeof(XdeltaPatchBuilder), "QuoteArgument", value);
            Assert.Equal("\"\"", quote(null));
            Assert.Equal("\"a b\"", quote("a b"));
            Assert.Equal("\"a\\\"b\"", quote("a\"b"));
            // A backslash before a quote is doubled and then one more is added: a\"b becomes
            // "a\\\"b", i.e. three backslashes before the escaped quote.
            Assert.Equal("\"a\\\\\\\"b\"", quote("a\\\"b"));
            // A trailing backslash is doubled so that it does not escape the closing quote, while
            // inner backslashes stay single.
            Assert.Equal("\"C:\\dir\\\\\"", quote("C:\\dir\\"));
            Assert.Equal("\"C:\\a b\\c\"", quote("C:\\a b\\c"));
        }
    }
}
