// The updater's error paths (SolroRel's BTUpdater against the server stand-in, inside the
// started program) and the states of the built-in copy (BuiltinAssetsCopy on plain folders).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using Assets.Scripts.Defines;
using Cyvezo.Common;
using SolroRel.Core;
using SolroRel.Net.HttpRpc;
using SolroRel.Operations;
using SolroRel.Updater;
using SolroRel.Updater.Model;
using Tests.App;
using UnityEngine;
using Xunit;

namespace Tests.Updater
{
    public class UpdaterTests
    {
        static byte[] Bytes(string text) { return Encoding.UTF8.GetBytes(text); }
        static string Md5(byte[] bytes) { return GameServer.Packages.Md5(bytes); }
        static readonly string InfoA = "1.2.0,1\na.txt," + Md5(Bytes("A")) + "\n";

        internal static byte[] Zip(string entry, string text)
        {
            var mem = new MemoryStream();
            using (var zip = new ZipArchive(mem, ZipArchiveMode.Create, true))
            using (var w = new StreamWriter(zip.CreateEntry(entry).Open())) w.Write(text);
            return mem.ToArray();
        }

        static ITask Wait(ITask task)
        {
            Assert.True(EngineScope.RunUntil(() => task.Status != TaskStatus.TS_PENDING, 20, 2), "task ended");
            return task;
        }

        /// <summary>A product package on the server (files: path, content pairs), checked and updated into a fresh local folder.</summary>
        static UpdateError CheckAndUpdate(string code, object[] files, Action afterCheck = null, Action<string> prepareLocal = null)
        {
            string pkg = Path.Combine(AppHarness.ServerData, "products", code), local = Path.Combine(Application.persistentDataPath, "local_" + code);
            for (int i = 0; i < files.Length; i += 2)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(pkg, (string)files[i])));
                File.WriteAllBytes(Path.Combine(pkg, (string)files[i]), files[i + 1] as byte[] ?? Bytes((string)files[i + 1]));
            }
            Directory.CreateDirectory(local);
            if (prepareLocal != null) prepareLocal(local);
            try
            {
                var updater = new BTUpdater("UpdaterTests_" + code, ResInfoFile.Create(Path.Combine(local, "resinfo.bytes"), "1.2.0", -1), 7,
                    new BTUpdateAnalyzer(), Singleton<HttpRpcManager>.Instance, Singleton<SolroRel.Core.Downloader>.Instance, null,
                    Assets.Scripts.Debugs.Log.Application) { CDN = SystemVars.CDN, RpcData = code, FileDownloadRetryCount = 0 };
                var check = (ITask<UpdateState>)Wait(updater.CheckUpdate());
                if (check.Status == TaskStatus.TS_FAILED) return (UpdateError)check.ErrorCode;
                Assert.Equal(UpdateState.US_UPDATE, check.Result);
                if (afterCheck != null) afterCheck();
                var update = Wait(updater.Update());
                Assert.False(File.Exists(Path.Combine(local, "resinfo.bytes")), "a failed update leaves the local package as it was");
                return update.Status == TaskStatus.TS_FINISHED ? UpdateError.Ok : (UpdateError)update.ErrorCode;
            }
            finally { if (Directory.Exists(pkg)) Directory.Delete(pkg, true); }
        }

        [Fact]
        public void CheckFailsWithGetServerVersionErrorForAnUnknownPackageAndWithTheServerDown()
        {
            using (var app = new AppHarness().Start())
            {
                Assert.True(app.Until(StartupTests.InHub));
                Assert.Equal(UpdateError.GetServerVersionError, CheckAndUpdate("zz_nopackage", new object[0]));
                using (AppHarness.StopServer())
                    Assert.Equal(UpdateError.GetServerVersionError, CheckAndUpdate("zz_down", new object[] { "resinfo.bytes", InfoA, "a.txt", "A" }));
            }
        }

        [Fact]
        public void UpdateStopsWithTheErrorOfTheStageThatFails()
        {
            using (var app = new AppHarness().Start())
            {
                Assert.True(app.Until(StartupTests.InHub));
                // the file list changes between the check (which gave its md5) and the update
                string listPath = Path.Combine(AppHarness.ServerData, "products/zz_list/file_list.bytes");
                Assert.Equal(UpdateError.ListFile_DownloadError, CheckAndUpdate("zz_list", new object[] { "resinfo.bytes", InfoA, "a.txt", "A" },
                    () => File.WriteAllText(listPath, "zz_list.zip,0123456789abcdef0123456789abcdef\n")));
                Assert.Equal(UpdateError.ListFile_ReadError, CheckAndUpdate("zz_outside", new object[] { "resinfo.bytes", InfoA, "file_list.bytes", "../escape.zip," + Md5(Bytes("x")) + "\n" }));
                Assert.Equal(UpdateError.UnzipError, CheckAndUpdate("zz_broken", new object[] { "resinfo.bytes", InfoA, "broken.zip", "not a zip", "file_list.bytes", "broken.zip," + Md5(Bytes("not a zip")) + "\n" }));
                byte[] noInfo = Zip("a.txt", "A");
                Assert.Equal(UpdateError.ResInfoFile_ReadError, CheckAndUpdate("zz_noinfo", new object[] { "resinfo.bytes", InfoA, "noinfo.zip", noInfo, "file_list.bytes", "noinfo.zip," + Md5(noInfo) + "\n" }));
                Assert.Equal(UpdateError.ResInfoFile_AnalyzeError, CheckAndUpdate("zz_missing", new object[] { "resinfo.bytes", InfoA + "missing.txt," + Md5(Bytes("M")) + "\n", "a.txt", "A" }));
                Assert.Equal(UpdateError.OperationError, CheckAndUpdate("zz_inway", new object[] { "resinfo.bytes", InfoA, "a.txt", "A" }, null,
                    local => Directory.CreateDirectory(Path.Combine(local, "a.txt"))));
                Assert.True(File.Exists(SolroRel.Core.OperationMgr.RecordFolder + "UpdaterTests_zz_inway_pending_operations.txt"));   // the aborted batch's journal, in the folder the app set
            }
        }

        /// <summary>An update step that only writes "do name" / "undo name" to a shared list; it fails when told to.</summary>
        sealed class Step : IOperation
        {
            readonly List<string> m_log; readonly string m_name; readonly bool m_fails;
            public Step(List<string> log, string name, bool fails = false) { m_log = log; m_name = name; m_fails = fails; }
            public string Command { get { return "Step"; } }
            public string[] ArgsOfCommand { get { return new[] { m_name }; } }
            public void OnCreate(string[] args) { }
            public OperationResult Execute()
            {
                m_log.Add("do " + m_name);
                return m_fails ? new OperationResult(OperationState.OS_ABORT, "fails") : OperationResult.Succeeded;
            }
            public OperationResult Undo() { m_log.Add("undo " + m_name); return OperationResult.Succeeded; }
            public OperationResult OnCompleted() { return OperationResult.Succeeded; }
        }

        [Fact]
        public void AFailedStepRollsBackTheDoneStepsLastFirst()
        {
            string folder = OperationMgr.RecordFolder;
            using (var scope = new EngineScope())
            {
                OperationMgr.RecordFolder = Directory.CreateDirectory(Path.Combine(scope.Dir, "operations")).FullName + "/";
                var log = new List<string>();
                var ret = OperationMgr.Instance.ExecuteSync(new List<IOperation> { new Step(log, "a"), new Step(log, "b"), new Step(log, "c", true) }, "t");
                OperationMgr.RecordFolder = folder;
                Assert.Equal(OperationState.OS_ABORT, ret.Status);
                Assert.Equal(new[] { "do a", "do b", "do c", "undo b", "undo a" }, log);
            }
        }
    }

    public class BuiltinAssetsCopyTests
    {
        static BuiltinAssetsCopy.Error Copy(string src, string dst, string version, string list = "file_list.bytes")
        {
            // The copy's last log line reaches the main thread through Loom's queue: wait for it here, so that it is
            // not delivered into a later test.
            string last = null;
            Application.LogCallback onLog = (text, stack, type) => last = text;
            Application.logMessageReceived += onLog;
            try
            {
                var loom = Loom.Instance;
                var task = new BuiltinAssetsCopy(src, list, dst, version, null) { TempDirectory = Path.Combine(Application.temporaryCachePath, "copy") }.Start();
                Assert.True(EngineScope.RunUntil(() => task.Status != TaskStatus.TS_PENDING && last != null
                    && (task.Status == TaskStatus.TS_FINISHED ? last.StartsWith("内置资源") : last.StartsWith("BuiltinAssetsCopy错误"))));
                return task.Status == TaskStatus.TS_FINISHED ? BuiltinAssetsCopy.Error.Ok : (BuiltinAssetsCopy.Error)task.ErrorCode;
            }
            finally { Application.logMessageReceived -= onLog; }
        }

        static string Folder(string name, params string[] files)
        {
            string dir = Path.Combine(Application.persistentDataPath, name);
            Directory.CreateDirectory(dir);
            for (int i = 0; i < files.Length; i += 2)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(dir, files[i])));
                File.WriteAllText(Path.Combine(dir, files[i]), files[i + 1]);
            }
            return dir;
        }

        static string Row(string path, string content) { return path + "," + GameServer.Packages.Md5(Encoding.UTF8.GetBytes(content)) + "\n"; }

        [Fact]
        public void CopiesAndUnzipsOncePerVersionByItsTag()
        {
            using (new EngineScope())
            {
                byte[] pack = UpdaterTests.Zip("inner/b.txt", "B");
                string src = Folder("src", "a.txt", "A", "file_list.bytes", Row("a.txt", "A") + "pack.zip," + GameServer.Packages.Md5(pack) + "\n");
                File.WriteAllBytes(Path.Combine(src, "pack.zip"), pack);
                string dst = Path.Combine(Application.persistentDataPath, "dst");

                Assert.Equal(BuiltinAssetsCopy.Error.Ok, Copy(src, dst, "1.2.0"));
                Assert.Equal("A", File.ReadAllText(Path.Combine(dst, "a.txt")));
                Assert.Equal("B", File.ReadAllText(Path.Combine(dst, "inner/b.txt")));
                Assert.False(File.Exists(Path.Combine(dst, "pack.zip")));
                Assert.Equal("1.2.0", File.ReadAllText(Path.Combine(dst, BuiltinAssetsCopy.TAG_FILE_NAME)));
                Assert.False(Directory.Exists(Path.Combine(Application.temporaryCachePath, "copy")), "temporary folder removed");

                File.Delete(Path.Combine(dst, "a.txt"));
                Assert.Equal(BuiltinAssetsCopy.Error.Ok, Copy(src, dst, "1.2.0"));
                Assert.False(File.Exists(Path.Combine(dst, "a.txt")), "same version: skipped");

                Assert.Equal(BuiltinAssetsCopy.Error.Ok, Copy(src, dst, "1.3.0"));
                Assert.True(File.Exists(Path.Combine(dst, "a.txt")), "other version: copied again");
                Assert.Equal("1.3.0", File.ReadAllText(Path.Combine(dst, BuiltinAssetsCopy.TAG_FILE_NAME)));
            }
        }

        [Fact]
        public void EachStepFailsWithItsError()
        {
            using (new EngineScope())
            {
                string ok = Folder("ok", "a.txt", "A", "file_list.bytes", Row("a.txt", "A")), root = Application.persistentDataPath;
                Assert.Equal(BuiltinAssetsCopy.Error.FileListReadError, Copy(ok, Path.Combine(root, "d1"), "1", "no_list.bytes"));
                Assert.Equal(BuiltinAssetsCopy.Error.FileCopyError, Copy(Folder("md5", "a.txt", "changed", "file_list.bytes", Row("a.txt", "A")), Path.Combine(root, "d3"), "1"));
                Assert.Equal(BuiltinAssetsCopy.Error.UnzipError, Copy(Folder("zip", "p.zip", "not a zip", "file_list.bytes", Row("p.zip", "not a zip")), Path.Combine(root, "d4"), "1"));
                Directory.CreateDirectory(Path.Combine(root, "d5", BuiltinAssetsCopy.TAG_FILE_NAME));   // a folder where the tag goes
                Assert.Equal(BuiltinAssetsCopy.Error.CreateTagError, Copy(ok, Path.Combine(root, "d5"), "1"));
            }
        }
    }
}
