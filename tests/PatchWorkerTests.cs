using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Ionic.Zip;
using PatchServiceStandIn;
using Xunit;
using Zalrenix.Patching;
using Zalrenix.Patching.Xdelta;

namespace Tests
{
    /// <summary>
    /// Runs PatchWorker's operations with the real XdeltaPatchBuilder against the patch service
    /// stand-in; the local files sit in a folder whose name holds a space.
    /// </summary>
    public class PatchWorkerTests : IClassFixture<PatchWorkerTests.Service>
    {
        /// <summary>
        /// Shared through IClassFixture, so one service instance serves every test in the class and
        /// is stopped once after they finish.
        /// </summary>
        public class Service : IDisposable
        {
            public readonly string Url = "http://127.0.0.1:" + TestSupport.FreePort();
            public readonly string PoolsPath = TestSupport.NewTempFolder();
            private readonly PatchService service;

            public Service()
            {
                // The service is given the URL with a trailing slash, while workers get Url
                // without it.
                service = new PatchService(Url + "/", PoolsPath);
                service.Start();
            }

            public void Dispose() => service.Stop();
        }

        private readonly Service service;
        /// <summary>
        /// xUnit builds a new instance for each test, so each test works in a pool no other test
        /// uses, and that pool starts empty.
        /// </summary>
        private readonly string pool = "pool" + Guid.NewGuid().ToString("N");
        private readonly string folder = Path.Combine(TestSupport.NewTempFolder(), "patch files");

        public PatchWorkerTests(Service service)
        {
            this.service = service;
            Directory.CreateDirectory(folder);
        }

        public static string Version(int number) =>
            string.Concat(Enumerable.Range(0, 200).Select(i => $"line {i} of version {(i % 7 == number ? number : 0)}\n"));

        private string LocalFile(string name, int version)
        {
            var path = Path.Combine(folder, name);
            File.WriteAllText(path, Version(version));
            return path;
        }

        private PatchWorker Worker(int patchId = 0, string source = null, string target = null, string patch = null) =>
            new PatchWorker(service.Url, pool, new XdeltaPatchBuilder("xdelta3"))
            {
                PatchId = patchId,
                SourcePath = source,
                TargetPath = target,
                PatchPath = patch
            };

        /// <summary>
        /// Opens the archive the service stored in this test's pool and returns the text of its
        /// only entry. Single fails on zero or several entries, and the entry must be named after
        /// the archive with .dat, so Patch1.zip holds Patch1.dat.
        /// </summary>
        private string ZipEntryText(string fileName)
        {
            using (var zip = ZipFile.Read(Path.Combine(service.PoolsPath, pool, fileName)))
            using (var reader = new StreamReader(zip.Entries.Single().OpenReader()))
            {
                Assert.Equal(Path.ChangeExtension(fileName, ".dat"), zip.Entries.Single().FileName);
                return reader.ReadToEnd();
            }
        }

        [Fact]
        public void Reads_patch_ids_from_the_pool()
        {
            // A pool that does not exist yet answers 0 for first and last, and 1 for next.
            Assert.Equal(0, Worker().GetFirstPatchId());
            Assert.Equal(0, Worker().GetLastPatchId());
            Assert.Equal(1, Worker().GetNextPatchId());

            // The pool folder is filled directly on disk, and the archives are left empty because
            // only their names carry ids.
            var poolPath = Directory.CreateDirectory(Path.Combine(service.PoolsPath, pool)).FullName;
            foreach (var id in new[] { 9, 10, 2 })
                File.WriteAllText(Path.Combine(poolPath, $"Patch{id}.zip"), "");
            // Ids are compared as numbers. As text, Patch10 would sort before Patch2, yet first is
            // 2, last is 10, and next is last plus one, 11.
            Assert.Equal(2, Worker().GetFirstPatchId());
            Assert.Equal(10, Worker().GetLastPatchId());
            Assert.Equal(11, Worker().GetNextPatchId());
        }

        [Fact]
        public void Uploads_and_downloads_the_complete_file()
        {
            Worker(source: LocalFile("v1.txt", 1)).PerformOperationBlocking(PatchWorker.Operation.UploadFile);
            Assert.Equal(Version(1), ZipEntryText("Complete.zip"));

            var downloaded = Path.Combine(folder, "downloaded.txt");
            Worker(target: downloaded).PerformOperationBlocking(PatchWorker.Operation.DownloadFile);
            Assert.Equal(Version(1), File.ReadAllText(downloaded));
        }

        /// <summary>
        /// The context of a thread that is blocked: what is posted to it does not run.
        /// </summary>
        private class BlockedThreadContext : SynchronizationContext
        {
            /// <summary>
            /// Drops every callback, so anything waiting for work posted to this context never
            /// finishes.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state)
            {
            }
        }

        [Fact]
        public void Extracts_uploads_downloads_and_applies_a_patch()
        {
            var patch = Path.Combine(folder, "patch.dat");
            // Creates the v1-to-v2 patch at the local patch path and uploads it as Patch1; the
            // stored entry must match the local file's text.
            Worker(1, LocalFile("v1.txt", 1), LocalFile("v2.txt", 2), patch).PerformOperationBlocking(PatchWorker.Operation.ExtractAndUploadPatch);
            Assert.Equal(File.ReadAllText(patch), ZipEntryText("Patch1.zip"));

            // In place: the target itself is patched. Called as from a window's thread, whose posted
            // work waits while the call blocks it.
            var inPlace = LocalFile("in place.txt", 1);
            Exception error = null;
            // Runs on its own thread so the context set there affects only this call. The
            // exception is recorded rather than thrown, since an unhandled exception on a plain
            // thread would end the test process.
            var windowThread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new BlockedThreadContext());
                // No source is given, so the target itself is patched, and Patch1 turns its
                // version 1 text into version 2.
                error = Record.Exception(() => Worker(1, target: inPlace).DownloadAndApplyPatch());
            });
            windowThread.Start();
            // The time limit turns a hang into a failed assertion instead of a stuck run, and
            // error is read only after Join returns.
            Assert.True(windowThread.Join(60000));
            Assert.Null(error);
            Assert.Equal(Version(2), File.ReadAllText(inPlace));

            // To another file: the source stays as it was.
            var downloadedPatch = Path.Combine(folder, "downloaded patch.dat");
            // DownloadPatch only saves Patch1 locally; ApplyPatch then uses that file with a
            // separate source and target.
            Worker(1, patch: downloadedPatch).PerformOperationBlocking(PatchWorker.Operation.DownloadPatch);
            var other = Path.Combine(folder, "other.txt");
            Worker(source: LocalFile("source.txt", 1), target: other, patch: downloadedPatch).PerformOperationBlocking(PatchWorker.Operation.ApplyPatch);
            Assert.Equal(Version(2), File.ReadAllText(other));
            Assert.Equal(Version(1), File.ReadAllText(Path.Combine(folder, "source.txt")));
        }

        [Fact]
        public void Create_operations_answer_the_new_patch_id()
        {
            Worker(source: LocalFile("v1.txt", 1)).PerformOperationBlocking(PatchWorker.Operation.UploadFile);
            var v1 = Path.Combine(folder, "v1.txt");
            var v2 = LocalFile("v2.txt", 2);
            var v3 = LocalFile("v3.txt", 3);

            // CreatePatch uploads the patch only.
            Assert.Equal(1, Worker(source: v1, target: v2).PerformOperationBlocking(PatchWorker.Operation.CreatePatch));
            Assert.Equal(Version(1), ZipEntryText("Complete.zip"));

            // CreateFullPatch also makes the new file the complete file.
            Assert.Equal(2, Worker(source: v2, target: v3).PerformOperationBlocking(PatchWorker.Operation.CreateFullPatch));
            Assert.Equal(Version(3), ZipEntryText("Complete.zip"));

            // CreateDeltaPatch writes the next patch locally and uploads nothing.
            var delta = Worker(source: v3, target: v1);
            // Id 3 follows Patch2, yet the listing below shows no Patch3. PatchPath was never set,
            // and after the call it names a non-empty local file.
            Assert.Equal(3, delta.PerformOperationBlocking(PatchWorker.Operation.CreateDeltaPatch));
            Assert.True(new FileInfo(delta.PatchPath).Length > 0);
            Assert.Equal(new[] { "Complete.zip", "Patch1.zip", "Patch2.zip" }, Directory.GetFiles(Path.Combine(service.PoolsPath, pool)).Select(Path.GetFileName).OrderBy(x => x));

            // Each uploaded patch turns its source into its target.
            var patched = LocalFile("patched.txt", 1);
            // Applying Patch1 and then Patch2 takes version 1 through 2 to 3.
            Worker(1, target: patched).DownloadAndApplyPatch();
            Worker(2, target: patched).DownloadAndApplyPatch();
            Assert.Equal(Version(3), File.ReadAllText(patched));
        }

        [Fact]
        public void Errors_reach_the_error_handler()
        {
            Exception unreachableError = null, missingError = null;
            // Nothing listens on a freshly found port, so the call fails; because a handler is
            // given, the blocking call returns 0 instead of throwing.
            var unreachable = new PatchWorker("http://127.0.0.1:" + TestSupport.FreePort(), pool, new XdeltaPatchBuilder("xdelta3"));
            Assert.Equal(0, unreachable.PerformOperationBlocking(PatchWorker.Operation.GetLastPatchId, e => unreachableError = e));
            Assert.NotNull(unreachableError);

            // A download that fails reports the service's answer and keeps the file that was there.
            var target = LocalFile("target.txt", 1);
            Exception downloadError = null;
            // This test's pool has no Complete.zip, so the download fails with a WebException and
            // the old target is left as it was.
            Worker(target: target).PerformOperationBlocking(PatchWorker.Operation.DownloadFile, e => downloadError = e);
            Assert.IsType<WebException>(downloadError);
            Assert.Equal(Version(1), File.ReadAllText(target));

            // Patch 5 does not exist in this pool.
            Worker(5, target: target).PerformOperationBlocking(PatchWorker.Operation.DownloadAndApplyPatch, e => missingError = e);
            Assert.NotNull(missingError);
            Assert.Equal(Version(1), File.ReadAllText(target));

            // Without a handler of the caller's own the error is thrown, even with ErrorOccurred handled.
            var noSource = Worker(source: Path.Combine(folder, "missing.txt"), target: target, patch: Path.Combine(folder, "p.dat"));
            var reported = 0;
            noSource.ErrorOccurred += (s, e) => reported++;
            // The source file does not exist, so ExtractPatch throws an ApplicationException while
            // the subscribed counter stays at 0.
            Assert.IsType<ApplicationException>(Record.Exception(() => noSource.PerformOperationBlocking(PatchWorker.Operation.ExtractPatch)));
            Assert.Equal(0, reported);
        }
    }
}
