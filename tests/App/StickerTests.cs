// The sticker game (product 10003) from the program's start: scan, read aloud, record, delete,
// photo; and StickerRecorder's store (db.bytes + one clip file a sticker) on its own.
using System;
using System.IO;
using System.Linq;
using Assets.Scripts.Defines;
using Cyvezo.Common;
using UnityEngine;
using Xunit;

namespace Tests.App
{
    public class StickerTests : IDisposable
    {
        // StickerRecorder keeps the record folder it opened; it outlives EngineHost.Reset, so each test starts a new one.
        public StickerTests() { Singleton<StickerRecorder>.DestroyInstance(); }
        public void Dispose() { Singleton<StickerRecorder>.DestroyInstance(); }

        static string RecordDir { get { return StickerVars.MicRecordDir; } }
        static string[] RecordFiles { get { return Directory.Exists(RecordDir) ? Directory.GetFiles(RecordDir).Select(Path.GetFileName).OrderBy(f => f).ToArray() : new string[0]; } }
        static int Mark(AppHarness app) { lock (app.Log) return app.Log.Count; }
        static bool Since(AppHarness app, int mark, string text) { lock (app.Log) return app.Log.Skip(mark).Any(l => l.Contains(text)); }

        /// <summary>No game exception was logged (the stand-in logs one as "TypeName: message" and goes on, as Unity does).</summary>
        static void NoException(AppHarness app) { lock (app.Log) Assert.DoesNotContain(app.Log, l => System.Text.RegularExpressions.Regex.IsMatch(l, @"^\w*Exception: ")); }

        static AppHarness InGame()
        {
            var app = new AppHarness().Start();
            try
            {
                Steps.Trial(app, "10003");
                Assert.True(app.Until(() => app.Node("StickerScanUI(Clone)/back_btn") != null), "scan screen");
                return app;
            }
            catch { app.Dispose(); throw; }
        }

        static void Show(AppHarness app, string sticker)
        {
            app.Do("show " + sticker);
            Assert.True(app.Until(() => app.Node("StickerScanResultUI(Clone)/take_pic_btn") != null), "result screen of " + sticker);
        }

        /// <summary>A mono 16-bit WAV: 1 s of a constant level of 0.5 at 8 kHz (the microphone records at 16 kHz).</summary>
        static string Wav(string dir)
        {
            string path = Path.Combine(dir, "voice.wav");
            int n = 8000;
            Directory.CreateDirectory(dir);
            using (var w = new BinaryWriter(File.Create(path)))
            {
                w.Write("RIFF".ToCharArray()); w.Write(36 + n * 2); w.Write("WAVEfmt ".ToCharArray()); w.Write(16);
                w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(16000); w.Write((short)2); w.Write((short)16);
                w.Write("data".ToCharArray()); w.Write(n * 2);
                for (int i = 0; i < n; i++) w.Write((short)16384);
            }
            return path;
        }

        [Fact]
        public void ShowingAStickerMarksTheFrameAndShowsItsKindAndAnotherGoesBackThroughTheScanScreen()
        {
            using (var app = InGame())
            {
                var scan = app.Node("StickerScanUI(Clone)").transform;
                Assert.True(scan.Find("scan_outer_border_normal").gameObject.activeSelf && !scan.Find("scan_outer_border_success").gameObject.activeSelf);
                Show(app, "air-conditioner");
                Assert.True(scan.Find("scan_outer_border_success").gameObject.activeSelf && !scan.Find("scan_outer_border_normal").gameObject.activeSelf, "frame marked");
                Assert.Null(app.Node("StickerScanUI(Clone)/back_btn"));
                Assert.NotNull(app.Node("air-conditioner(Clone)/Result/air-conditioner_model(Clone)"));
                Assert.NotNull(app.Node("StickerScanResultUI(Clone)/speak_btn"));      // cognition: speak + record, no delete yet
                Assert.NotNull(app.Node("StickerScanResultUI(Clone)/record_btn"));
                Assert.Null(app.Node("StickerScanResultUI(Clone)/record_over_btn"));

                app.Do("hide air-conditioner");
                app.Do("show habit_drink_water");
                Assert.NotNull(app.Node("StickerScanUI(Clone)/back_btn"));
                Assert.Null(app.Node("StickerScanResultUI(Clone)"));
                Show(app, "habit_drink_water");
                Assert.Null(app.Node("StickerScanResultUI(Clone)/speak_btn"));         // habit: none of them
                Assert.Null(app.Node("StickerScanResultUI(Clone)/record_btn"));
                Assert.NotNull(app.Node("habit_drink_water(Clone)/Result"));
                Assert.Single(UnityEngine.Object.FindObjectsOfType<GameObject>().Where(g => g.name == "StickerScanResultUI(Clone)"));
                NoException(app);
            }
        }

        [Fact]
        public void SpeakPlaysTheWordThenWaitsTwoSecondsForTheChildsVoice()
        {
            using (var app = InGame())
            {
                Show(app, "air-conditioner");
                int mark = Mark(app);
                app.Do("tap StickerScanResultUI(Clone)/speak_btn");
                Assert.True(app.Until(() => Since(app, mark, "PLAY air-conditioner_word")), "word");
                Assert.True(app.Until(() => app.Node("WaitUserSoundUI(Clone)") != null), "waits for the voice");
                Assert.True(app.Until(() => app.Node("WaitUserSoundUI(Clone)") == null, 2.5f), "wait ends after 2 s");
                Assert.True(Since(app, mark, "_read/FSM event GOT VOICE"));
                Assert.NotNull(app.Node("StickerScanResultUI(Clone)/speak_btn"));
                NoException(app);
            }
        }

        [Fact]
        public void RecordRightAfterSpeakStopsTheWordAndItsWaitForTheChildsVoice()
        {
            using (var app = InGame())
            {
                Show(app, "air-conditioner");
                int mark = Mark(app);
                app.Do("tap StickerScanResultUI(Clone)/speak_btn");
                app.Do("tap StickerScanResultUI(Clone)/record_btn");
                Assert.False(app.Until(() => app.Node("WaitUserSoundUI(Clone)") != null, 8), "no wait for the voice during the recording");
                Assert.False(Since(app, mark, "PLAY air-conditioner_word"));
                NoException(app);
            }
        }

        [Fact]
        public void RecordTakesTheMicrophoneUntilStopOr30SecondsSavesItAndTheStickerPlaysItNextTime()
        {
            using (var app = InGame())
            {
                Show(app, "air-conditioner");
                app.Do("mic " + Wav(app.Scope.Dir));
                app.Do("tap StickerScanResultUI(Clone)/record_btn");
                Assert.Contains("<空调>", app.Node("RecordingUI(Clone)/Message").GetComponent<UILabel>().text);
                app.Do("tap RecordingUI(Clone)/RightBtn");
                app.Do("wait 2");
                Assert.Equal(28f / 30, app.Node("RecordingUI(Clone)/cd").GetComponent<UISprite>().fillAmount, 2);
                app.Do("tap RecordingUI(Clone)/LeftBtn");
                Assert.True(app.Until(() => app.Node("ListeningMessageBoxUI(Clone)/LeftBtn") != null), "playback box");
                Assert.Null(app.Node("RecordingUI(Clone)"));
                Assert.Null(app.Node("StickerScanResultUI(Clone)/record_btn"));        // hidden below the box
                int mark = Mark(app);
                app.Do("tap ListeningMessageBoxUI(Clone)/RightBtn");
                Assert.True(Since(app, mark, "PLAY record"));
                Assert.InRange(app.Node("ListeningMessageBoxUI(Clone)").GetComponent<AudioSource>().clip.length, 1.95f, 2.2f);

                mark = Mark(app);
                app.Do("tap ListeningMessageBoxUI(Clone)/LeftBtn");
                Assert.True(Since(app, mark, "ALERT 保存成功"));
                var record = Singleton<StickerRecorder>.Instance.GetData("air-conditioner");
                Assert.Equal(new[] { "db.bytes", record.FileName }.OrderBy(f => f), RecordFiles);
                Assert.Contains("air-conditioner", File.ReadAllText(Path.Combine(RecordDir, "db.bytes")));
                var bytes = File.ReadAllBytes(Path.Combine(RecordDir, record.FileName));
                Assert.Equal(record.Samples * 4, bytes.Length);
                Assert.InRange(record.Samples, 31200, 35200);
                Assert.Equal(0.5f, BitConverter.ToSingle(bytes, 4 * 8000), 2);            // what the microphone heard: 1 s of sound, then silence
                Assert.Equal(0f, BitConverter.ToSingle(bytes, 4 * 24000));
                Assert.NotNull(app.Node("StickerScanResultUI(Clone)/record_over_btn"));
                Assert.True(app.Until(() => Since(app, mark, "PLAY test") && app.Node("ListeningAgainBoxUI(Clone)/LeftBtn") != null), "plays the saved clip, asks to listen again");
                app.Do("tap ListeningAgainBoxUI(Clone)/RightBtn");

                app.Do("hide air-conditioner");
                mark = Mark(app);
                app.Do("show air-conditioner");
                Assert.True(app.Until(() => Since(app, mark, "PLAY test") && app.Node("ListeningAgainBoxUI(Clone)/LeftBtn") != null), "next time: plays it, listen-again box");
                Assert.False(Since(app, mark, "PLAY air-conditioner_education"));
                app.Do("tap ListeningAgainBoxUI(Clone)/RightBtn");

                app.Do("tap StickerScanResultUI(Clone)/record_btn");                    // without stop the recording ends at 30 s
                app.Do("tap RecordingUI(Clone)/RightBtn");
                app.Do("wait 29.5");
                Assert.NotNull(app.Node("RecordingUI(Clone)/LeftBtn"));
                Assert.True(app.Until(() => app.Node("ListeningMessageBoxUI(Clone)/Close") != null, 1), "ends by itself at 30 s");
                app.Do("tap ListeningMessageBoxUI(Clone)/RightBtn");
                Assert.Equal(30f, app.Node("ListeningMessageBoxUI(Clone)").GetComponent<AudioSource>().clip.length, 3);
                app.Do("tap ListeningMessageBoxUI(Clone)/Close");                       // closing drops it
                Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(RecordDir, record.FileName)));
                NoException(app);
            }
        }

        [Fact]
        public void DeleteAsksThenRemovesTheRecord()
        {
            using (var app = InGame())
            {
                var clip = AudioClip.Create("voice", 8000, 1, 16000, false);
                clip.SetData(Enumerable.Repeat(0.25f, 8000).ToArray(), 0);
                Assert.True(Singleton<StickerRecorder>.Instance.SaveRecord(clip, "air-conditioner"));
                Show(app, "air-conditioner");
                Assert.True(app.Until(() => app.Node("ListeningAgainBoxUI(Clone)/RightBtn") != null), "stored record plays");
                app.Do("tap ListeningAgainBoxUI(Clone)/RightBtn");

                app.Do("tap StickerScanResultUI(Clone)/record_over_btn");
                Assert.NotNull(app.Node("RecordConfirmUI(Clone)/RightBtn"));
                Assert.Equal(2, RecordFiles.Length);
                int mark = Mark(app);
                app.Do("tap RecordConfirmUI(Clone)/RightBtn");
                Assert.True(Since(app, mark, "ALERT 删除成功"));
                Assert.Null(app.Node("RecordConfirmUI(Clone)"));
                Assert.Equal(2, RecordFiles.Length);                                   // the entry goes, its clip file stays
                Assert.Equal("[]", File.ReadAllText(Path.Combine(RecordDir, "db.bytes")));
                Assert.Null(app.Node("StickerScanResultUI(Clone)/record_over_btn"));
                Assert.NotNull(app.Node("StickerScanResultUI(Clone)/record_btn"));

                app.Do("hide air-conditioner");
                mark = Mark(app);
                app.Do("show air-conditioner");
                Assert.True(app.Until(() => Since(app, mark, "PLAY air-conditioner_education")), "no record: the education voice");
                Assert.False(Since(app, mark, "PLAY test"));
                NoException(app);
            }
        }

        [Fact]
        public void PhotoShowsTheShotTheCameraWaitsMeanwhileAndSaveStoresItInTheGallery()
        {
            using (var app = InGame())
            {
                Show(app, "air-conditioner");
                app.Do("tap StickerScanResultUI(Clone)/take_pic_btn");
                Assert.True(app.Until(() => app.Node("PaintTakePicCompletelyUI(Clone)/exit_btn") != null), "photo screen");
                Assert.Null(app.Node("StickerScanResultUI(Clone)"));
                app.Do("hide air-conditioner");                                        // the camera is stopped: nothing is scanned meanwhile
                app.Do("show habit_drink_water");
                app.Do("wait 2");
                Assert.NotNull(app.Node("PaintTakePicCompletelyUI(Clone)/exit_btn"));
                app.Do("tap PaintTakePicCompletelyUI(Clone)/exit_btn");
                Assert.Null(app.Node("PaintTakePicCompletelyUI(Clone)"));
                Assert.True(app.Until(() => app.Node("habit_drink_water(Clone)/Result") != null && app.Node("StickerScanResultUI(Clone)/take_pic_btn") != null
                    && app.Node("StickerScanResultUI(Clone)/speak_btn") == null), "camera on again: the habit sticker is scanned");

                app.Do("tap StickerScanResultUI(Clone)/take_pic_btn");
                Assert.True(app.Until(() => app.Node("PaintTakePicCompletelyUI(Clone)/save_btn") != null), "photo screen again");
                int mark = Mark(app);
                app.Do("tap PaintTakePicCompletelyUI(Clone)/save_btn");
                Assert.True(app.Until(() => Since(app, mark, "ALERT 保存相册成功")), "saved");
                Assert.Single(Directory.GetFiles(Path.Combine(Application.persistentDataPath, "Gallery"), "*.png"));
                Assert.Null(app.Node("PaintTakePicCompletelyUI(Clone)"));
                Assert.NotNull(app.Node("StickerScanResultUI(Clone)/take_pic_btn"));
                NoException(app);
            }
        }

        [Fact]
        public void RecorderSavesLoadsOverwritesAndDeletesOneRecordASticker()
        {
            using (var scope = new EngineScope())
            {
                var clip = AudioClip.Create("a", 3, 2, 16000, false);
                clip.SetData(new[] { 0.1f, -0.2f, 0.3f, -0.4f, 0.5f, -0.6f }, 0);
                var rec = Singleton<StickerRecorder>.Instance;
                Assert.False(rec.HasRecord("bookshelf"));
                Assert.True(rec.SaveRecord(clip, "bookshelf"));                    // the record folder does not exist yet
                Singleton<StickerRecorder>.DestroyInstance();

                rec = Singleton<StickerRecorder>.Instance;                        // a new session loads db.bytes
                var data = rec.GetData("bookshelf");
                Assert.Equal((3, 2), (data.Samples, data.Channels));
                Assert.Null(rec.GetData("air-conditioner"));
                var back = rec.GetRecordClip("bookshelf");
                var samples = new float[6];
                back.GetData(samples, 0);
                Assert.Equal(new[] { 0.1f, -0.2f, 0.3f, -0.4f, 0.5f, -0.6f }, samples);
                Assert.Equal(16000, back.frequency);

                var shorter = AudioClip.Create("b", 1, 1, 16000, false);         // saving again keeps one record and its file, truncated
                shorter.SetData(new[] { 0.9f }, 0);
                Assert.True(rec.SaveRecord(shorter, "bookshelf"));
                Assert.Equal(new[] { "db.bytes", data.FileName }.OrderBy(f => f), RecordFiles);
                Assert.Equal(4, new FileInfo(Path.Combine(RecordDir, data.FileName)).Length);
                Assert.Single(Newtonsoft.Json.Linq.JArray.Parse(File.ReadAllText(Path.Combine(RecordDir, "db.bytes"))));

                rec.DelRecord("bookshelf");
                rec.DelRecord("air-conditioner");                                 // none: nothing happens
                Assert.False(rec.HasRecord("bookshelf"));
                Assert.Equal(new[] { "db.bytes", data.FileName }.OrderBy(f => f), RecordFiles);   // the entry goes, its clip file stays
                Assert.True(rec.SaveRecord(shorter, "air-conditioner"));
                File.Delete(Path.Combine(RecordDir, rec.GetData("air-conditioner").FileName));   // a lost clip file reads as no clip
                Assert.Null(rec.GetRecordClip("air-conditioner"));
                Singleton<StickerRecorder>.DestroyInstance();
                Assert.False(Singleton<StickerRecorder>.Instance.HasRecord("bookshelf"));
                Assert.True(Singleton<StickerRecorder>.Instance.HasRecord("air-conditioner"));
            }
        }
    }
}
