using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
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
        private static readonly Type ProgramType = typeof(IniFile).Assembly.GetType("PatchClient.Program");
        private readonly string iniPath = Path.Combine(TestSupport.BaseDirectory, "PatchClient.ini");
        private readonly string folder = TestSupport.NewTempFolder();
        private readonly string url = "http://127.0.0.1:" + TestSupport.FreePort();
        private readonly PatchService service;

        public PatchClientTests()
        {
            Directory.SetCurrentDirectory(TestSupport.BaseDirectory);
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
            foreach (var listener in Trace.Listeners.OfType<TextWriterTraceListener>().ToList())
            {
                Trace.Listeners.Remove(listener);
                listener.Close();
            }
        }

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
            new PatchWorker(url, "demo", null) { SourcePath = files[0] }.PerformOperationBlocking(PatchWorker.Operation.UploadFile);
            for (var id = 1; id <= 2; id++)
                new PatchWorker(url, "demo", new XdeltaPatchBuilder("xdelta3")) { SourcePath = files[id - 1], TargetPath = files[id] }.PerformOperationBlocking(PatchWorker.Operation.CreatePatch);
            if (missingPatch > 0)
                File.Delete(Path.Combine(folder, "pools", "demo", $"Patch{missingPatch}.zip"));
            var target = Path.Combine(folder, "target.txt");
            File.Copy(files[0], target);
            return target;
        }

        private void WriteIni(string target)
        {
            File.WriteAllText(iniPath, $"[Options]\r\nEnableLogging=True\r\nLogPath={Path.Combine(folder, "client.log")}\r\nServiceUrl={url}\r\nPoolName=demo\r\nPatchId=0\r\nTargetPath={target}\r\n");
        }

        private string ReadLog()
        {
            CloseTraceLogs();
            return File.ReadAllText(Path.Combine(folder, "client.log"));
        }

        [Fact]
        public void Full_update_applies_every_new_patch_and_saves_the_id()
        {
            var target = CreatePool();
            WriteIni(target);

            Assert.Equal(0, Run("/full"));
            Assert.Equal(PatchWorkerTests.Version(3), File.ReadAllText(target));
            Assert.Equal(2, new IniFile(iniPath).ReadInteger("Options", "PatchId", -1));
            Assert.Contains("Successfully applied 2 patch(es)", ReadLog());
        }

        [Fact]
        public void Full_update_that_fails_exits_with_1_and_keeps_the_id()
        {
            var target = CreatePool(missingPatch: 1);
            WriteIni(target);

            Assert.Equal(1, Run("/full"));
            Assert.Equal(PatchWorkerTests.Version(1), File.ReadAllText(target));
            Assert.Equal(0, new IniFile(iniPath).ReadInteger("Options", "PatchId", -1));
            var log = ReadLog();
            Assert.Single(log.Split('\n'), l => l.Contains("*** ERROR"));
            Assert.DoesNotContain("Successfully", log);
        }

        [Fact]
        public void Parses_short_and_long_switches()
        {
            var options = NewOptions();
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

            Assert.Throws<ArgumentException>(() => TestSupport.CallPrivate(ProgramType, "ParseArgs", new[] { "/unknown=1" }, NewOptions()));
        }

        [Fact]
        public void A_locked_service_url_from_the_ini_file_stays()
        {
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
            Assert.Equal(3, ini.ReadInteger("Options", "PatchId", 3));
            Assert.Equal("none", ini.ReadString("Options", "PoolName", "none"));

            Assert.True(ini.WriteKey("Options", "PatchId", "x12"));
            ini.WriteString("Other", "PoolName", "demo");
            ini.WriteBoolean("Options", "EnableLogging", true);
            Assert.Equal(3, ini.ReadInteger("Options", "PatchId", 3));
            ini.WriteInteger("OPTIONS", "patchid", 42);
            Assert.Equal(42, ini.ReadInteger("Options", "PatchId", 3));
            Assert.True(ini.ReadBoolean("options", "enablelogging", false));
            Assert.Equal("demo", ini.ReadString("Other", "PoolName", "none"));
            Assert.Equal("none", ini.ReadString("Options", "PoolName", "none"));

            File.WriteAllText(ini.FileName, "[Options]\nEnableLogging=1\n");
            Assert.False(ini.ReadBoolean("Options", "EnableLogging", false));
        }
    }
}
