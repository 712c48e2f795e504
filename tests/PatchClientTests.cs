using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using PatchClient;
using PatchServiceStandIn;
using Xunit;
using Zalrenix.Patching;
using Zalrenix.Patching.Xdelta;

namespace Tests
{
    /// <summary>
    /// Runs PatchClient's Program from the test's copy of PatchClient.exe, with PatchClient.ini beside
    /// it and the xdelta program in the current folder, as the README starts it.
    /// </summary>
    public class PatchClientTests : IDisposable
    {
        /// <summary>
        /// Program is looked up by name in the assembly holding IniFile, so that its private Run,
        /// ParseArgs and LoadOptionsFromIniFile and its non-public nested Options can be reached by
        /// reflection.
        /// </summary>
        private static readonly Type ProgramType = typeof(IniFile).Assembly.GetType("PatchClient.Program");
        private readonly string iniPath = Path.Combine(TestSupport.BaseDirectory, "PatchClient.ini");
        private readonly string folder = TestSupport.NewTempFolder();
        private readonly string url = "http://127.0.0.1:" + TestSupport.FreePort();
        private readonly PatchService service;

        public PatchClientTests()
        {
            // The current folder is set to the base directory so the program finds the xdelta
            // program there.
            Directory.SetCurrentDirectory(TestSupport.BaseDirectory);
            // An HttpListener prefix must end with '/', so one is added here; url itself keeps no
            // trailing slash for the clients.
            service = new PatchService(url + "/", Path.Combine(folder, "pools"));
            service.Start();
        }

        public void Dispose()
        {
            service.Stop();
            File.Delete(iniPath);
            CloseTraceLogs();
        }

        private static void CloseTraceLogs()
        {
            // ToList takes a snapshot first, so removing listeners doesn't change the collection
            // being walked. Closing each one releases the log file.
            foreach (var listener in Trace.Listeners.OfType<TextWriterTraceListener>().ToList())
            {
                Trace.Listeners.Remove(listener);
                listener.Close();
            }
        }

        /// <summary>
        /// Mono's WinForms hands every completion to the first thread that made a window, and a
        /// window's request hung when another thread had opened the connections to the stand-in.
        /// So the windows of all tests, and the pools they use, are made on one thread, as in the
        /// program. A run that never ends, or waits on an error message box, fails the test
        /// instead of stopping the test run.
        /// </summary>
        private static readonly BlockingCollection<Action> WindowWork = StartWindowThread();

        private static BlockingCollection<Action> StartWindowThread()
        {
            var work = new BlockingCollection<Action>();
            // The single consumer runs queued actions one at a time, in the order they were added.
            // Because it is a background thread, it doesn't keep the test process alive.
            new Thread(() => { foreach (var action in work.GetConsumingEnumerable()) action(); }) { IsBackground = true }.Start();
            return work;
        }

        private static T OnWindowThread<T>(Func<T> function)
        {
            var result = new TaskCompletionSource<T>();
            WindowWork.Add(() =>
            {
                try { result.SetResult(function()); }
                catch (Exception e) { result.SetException(e); }
            });
            // If the wait times out, the assertion fails while the stuck action keeps the window
            // thread busy. If the function threw, Wait rethrows its exception wrapped in an
            // AggregateException.
            Assert.True(result.Task.Wait(60000));
            return result.Task.Result;
        }

        /// <summary>
        /// Run's answer is the program's exit code. Here CreatePatch answers the new id, a failed
        /// download -1, a full update 0 or 1.
        /// </summary>
        private static int Run(params string[] args) => (int)TestSupport.CallPrivate(ProgramType, "Run", (object)args);

        private static object NewOptions() => Activator.CreateInstance(ProgramType.GetNestedType("Options", BindingFlags.NonPublic));

        private static object Option(object options, string name) => options.GetType().GetProperty(name).GetValue(options);

        /// <summary>
        /// A pool on the stand-in with patches 1 and 2 (versions 1 to 3 of the file); a missing
        /// patch is left out of the pool.
        /// </summary>
        private string CreatePool(int missingPatch = 0)
        {
            var files = Enumerable.Range(1, 3).Select(v => Path.Combine(folder, $"v{v}.txt")).ToArray();
            for (var v = 0; v < 3; v++)
                File.WriteAllText(files[v], PatchWorkerTests.Version(v + 1));
            // Version 1 is uploaded without a patch builder. Then patch 1 (version 1 to 2) and
            // patch 2 (version 2 to 3) are built with xdelta3.
            new PatchWorker(url, "demo", null) { SourcePath = files[0] }.PerformOperationBlocking(PatchWorker.Operation.UploadFile);
            for (var id = 1; id <= 2; id++)
                new PatchWorker(url, "demo", new XdeltaPatchBuilder("xdelta3")) { SourcePath = files[id - 1], TargetPath = files[id] }.PerformOperationBlocking(PatchWorker.Operation.CreatePatch);
            if (missingPatch > 0)
                File.Delete(Path.Combine(folder, "pools", "demo", $"Patch{missingPatch}.zip"));
            // The target starts as a copy of version 1, the state the patches apply to.
            var target = Path.Combine(folder, "target.txt");
            File.Copy(files[0], target);
            return target;
        }

        private void WriteIni(string target)
        {
            // PatchId=0 means a full update must apply patches 1 and 2. The log goes into the test
            // folder so ReadLog can find it.
            File.WriteAllText(iniPath, $"[Options]\r\nEnableLogging=True\r\nLogPath={Path.Combine(folder, "client.log")}\r\nServiceUrl={url}\r\nPoolName=demo\r\nPatchId=0\r\nTargetPath={target}\r\n");
        }

        private string ReadLog()
        {
            // The program's listeners are closed first, so the log is written out and the file is
            // released for reading.
            CloseTraceLogs();
            return File.ReadAllText(Path.Combine(folder, "client.log"));
        }

        [Fact]
        public void Operation_from_the_command_line_answers_its_result()
        {
            OnWindowThread(() => CreatePool());
            var source = Path.Combine(folder, "v3.txt");
            var target = Path.Combine(folder, "v4.txt");
            File.WriteAllText(target, PatchWorkerTests.Version(4));

            // The pool already holds patches 1 and 2, so a patch from version 3 to 4 gets id 3,
            // which Run returns.
            Assert.Equal(3, OnWindowThread(() => Run("/o=CreatePatch", "/u=" + url, "/f=demo", "/s=" + source, "/t=" + target)));
            Assert.True(File.Exists(Path.Combine(folder, "pools", "demo", "Patch3.zip")));
            // No patch 9 exists in the pool, so the download fails and Run answers -1.
            Assert.Equal(-1, OnWindowThread(() => Run("/o=DownloadPatch", "/u=" + url, "/f=demo", "/i=9", "/p=" + Path.Combine(folder, "patch9.zip"))));
        }

        /// <summary>
        /// Opens the window on the worker, runs the operation picked in it as often as asked, and
        /// answers the Patch Id box once Run is usable again after the last run.
        /// </summary>
        private static string RunInWindow(PatchWorker worker, PatchWorker.Operation operation, int runs = 1) => OnWindowThread(() =>
        {
            var form = new PatchWorkerForm(worker);
            // Searches only the form's direct children. Single throws unless exactly one control
            // has the name.
            Control Find(string name) => form.Controls.Find(name, false).Single();
            var runButton = (Button)Find("runButton");
            var text = "";
            ((ComboBox)Find("operationComboBox")).SelectedItem = operation;
            // The first click comes from Shown. The timer makes every later click.
            form.Shown += (s, e) => runButton.PerformClick();
            // A timer clicks again and closes the form, so that these come from the form's own loop
            // as a user's do: closed inside a DoEvents of the form, Mono's loop loses the quit
            // message and Application.Run never returns.
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            // The timer stops on its first tick, so each re-enabling of Run gives exactly one
            // action. With runs 40, the first click is followed by 39 timer clicks, and the box is
            // read after the last run.
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                if (--runs > 0)
                    runButton.PerformClick();
                else
                {
                    text = Find("patchIdTextBox").Text;
                    form.Close();
                }
            };
            // Run becomes enabled again when an operation ends, which starts the timer for the
            // next step.
            runButton.EnabledChanged += (s, e) => { if (runButton.Enabled) timer.Start(); };

            Application.Run(form);
            return text;
        });

        [Fact]
        public void Window_runs_the_picked_operation_and_shows_the_new_id()
        {
            OnWindowThread(() => CreatePool());
            var worker = new PatchWorker(url, "demo", new XdeltaPatchBuilder("xdelta3")) { SourcePath = Path.Combine(folder, "v2.txt"), TargetPath = Path.Combine(folder, "v3.txt") };
            // Delta patch from version 2 to 3 on a pool with patches 1 and 2, so the window shows
            // 3 and the worker keeps 3.
            Assert.Equal("3", RunInWindow(worker, PatchWorker.Operation.CreateDeltaPatch));
            Assert.Equal(3, worker.PatchId);

            // The service's answers come in while the window's thread waits for them.
            RunInWindow(worker, PatchWorker.Operation.GetNextPatchId, 40);

            // A large download, whose many progress events come in while the window runs its events.
            var large = new byte[30000000];
            // A fixed seed makes the 30,000,000 bytes the same on every run.
            new Random(1).NextBytes(large);
            File.WriteAllBytes(Path.Combine(folder, "large.bin"), large);
            var download = new PatchWorker(url, "large", null) { SourcePath = Path.Combine(folder, "large.bin"), TargetPath = Path.Combine(folder, "large copy.bin") };
            // The upload into pool "large" is made on the window thread, since the window later
            // uses that pool.
            OnWindowThread(() => download.PerformOperationBlocking(PatchWorker.Operation.UploadFile));
            RunInWindow(download, PatchWorker.Operation.DownloadFile);
            Assert.Equal(large, File.ReadAllBytes(download.TargetPath));
        }

        [Fact]
        public void Full_update_applies_every_new_patch_and_saves_the_id()
        {
            var target = CreatePool();
            WriteIni(target);

            // With patches 1 and 2 applied in turn, the target becomes version 3 and exit code 0
            // is returned.
            Assert.Equal(0, Run("/full"));
            Assert.Equal(PatchWorkerTests.Version(3), File.ReadAllText(target));
            // The last applied id is written back to the ini file.
            Assert.Equal(2, new IniFile(iniPath).ReadInteger("Options", "PatchId", -1));
            Assert.Contains("Successfully applied 2 patch(es)", ReadLog());
        }

        [Fact]
        public void Full_update_that_fails_exits_with_1_and_keeps_the_id()
        {
            var target = CreatePool(missingPatch: 1);
            WriteIni(target);

            // Patch 1 is missing, so nothing is applied: the exit code is 1, the target stays at
            // version 1, and PatchId stays 0.
            Assert.Equal(1, Run("/full"));
            Assert.Equal(PatchWorkerTests.Version(1), File.ReadAllText(target));
            Assert.Equal(0, new IniFile(iniPath).ReadInteger("Options", "PatchId", -1));
            var log = ReadLog();
            // The log holds exactly one error line and no success message.
            Assert.Single(log.Split('\n'), l => l.Contains("*** ERROR"));
            Assert.DoesNotContain("Successfully", log);
        }

        [Fact]
        public void Parses_short_and_long_switches()
        {
            var options = NewOptions();
            // Covers short and long switch names in mixed case. The value after the first '='
            // keeps its spaces and semicolons. "plain" is accepted without error, and /full sets
            // FullUpdate.
            TestSupport.CallPrivate(ProgramType, "ParseArgs", new[] { "/o=createpatch", "/file=demo", "/s=a b.txt", "/target=b", "/P=c", "/id=7", "/url=http://x/y", "/l=log", "/x=1;2;3;4", "plain", "/full" }, options);
            Assert.Equal(PatchWorker.Operation.CreatePatch, Option(options, "Operation"));
            Assert.Equal("demo", Option(options, "PoolName"));
            Assert.Equal("a b.txt", Option(options, "SourcePath"));
            Assert.Equal("b", Option(options, "TargetPath"));
            Assert.Equal("c", Option(options, "PatchPath"));
            Assert.Equal(7, Option(options, "PatchId"));
            Assert.Equal("http://x/y", Option(options, "ServiceUrl"));
            Assert.Equal("log", Option(options, "LogPath"));
            Assert.Equal("1;2;3;4", Option(options, "InfoTexts"));
            Assert.Equal(true, Option(options, "FullUpdate"));

            // An unknown switch throws ArgumentException.
            Assert.Throws<ArgumentException>(() => TestSupport.CallPrivate(ProgramType, "ParseArgs", new[] { "/unknown=1" }, NewOptions()));
        }

        [Fact]
        public void A_locked_service_url_from_the_ini_file_stays()
        {
            // Section and key names in lower case with '\n' line endings. LockServiceUrl keeps the
            // ini file's URL over /u=, while /i=6 still replaces PatchId 5.
            File.WriteAllText(iniPath, "[options]\nLockServiceUrl=true\nserviceurl=http://locked\nPatchId=5\n");
            var options = NewOptions();
            TestSupport.CallPrivate(ProgramType, "LoadOptionsFromIniFile", options);
            TestSupport.CallPrivate(ProgramType, "ParseArgs", new[] { "/u=http://other", "/i=6" }, options);
            Assert.Equal("http://locked", Option(options, "ServiceUrl"));
            Assert.Equal(6, Option(options, "PatchId"));
        }

        [Fact]
        public void Ini_file_rules()
        {
            var ini = new IniFile(Path.Combine(folder, "new.ini"));
            // The file doesn't exist yet, so the reads answer the given defaults.
            Assert.Equal(3, ini.ReadInteger("Options", "PatchId", 3));
            Assert.Equal("none", ini.ReadString("Options", "PoolName", "none"));

            // The write succeeds, but "x12" isn't an integer, so ReadInteger falls back to the
            // default 3.
            Assert.True(ini.WriteKey("Options", "PatchId", "x12"));
            ini.WriteString("Other", "PoolName", "demo");
            ini.WriteBoolean("Options", "EnableLogging", true);
            Assert.Equal(3, ini.ReadInteger("Options", "PatchId", 3));
            // Section and key names match regardless of case, so this overwrites the same PatchId
            // entry, and 42 is read back.
            ini.WriteInteger("OPTIONS", "patchid", 42);
            Assert.Equal(42, ini.ReadInteger("Options", "PatchId", 3));
            Assert.True(ini.ReadBoolean("options", "enablelogging", false));
            // Keys belong to their section: PoolName written under Other isn't found under
            // Options.
            Assert.Equal("demo", ini.ReadString("Other", "PoolName", "none"));
            Assert.Equal("none", ini.ReadString("Options", "PoolName", "none"));

            File.WriteAllText(ini.FileName, "[Options]\nEnableLogging=1\n");
            // A value of "1" isn't read as true, so ReadBoolean answers false here.
            Assert.False(ini.ReadBoolean("Options", "EnableLogging", false));
        }
    }
}
