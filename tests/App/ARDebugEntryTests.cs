// The AR, paint, sticker and story debug entries of the first commit, each opened as its scene of the
// host's table (host/Scenes.cs) and used as that scene's user would: IMGUI buttons tapped by caption, targets shown
// and hidden, screen touches, the microphone.
using System;
using System.IO;
using System.Linq;
using Assets.Scripts.Logicals.ARplay;
using Assets.Scripts.Sys;
using Cyvezo.ARFramework;
using Cyvezo.Common;
using UnityEngine;
using Vuforia;
using Xunit;
using static Tests.App.DebugEntryTests;

namespace Tests.App
{
    public class ARDebugEntryTests
    {
        static int LogCount(AppHarness app, string text) { lock (app.Log) return app.Log.Count(l => l.Contains(text)); }

        [Fact]
        public void SingleARTargetTestButtonsFindTheHandlerWithItsSceneModelAndLoseItAgain()
        {
            InScene("SingleARTargetTest", app =>
            {
                var teh = UnityEngine.Object.FindObjectOfType<TrackableEventHandlerAbstract>();
                app.Do("tap 设置为发现");
                Assert.True(teh.IsTrackingFound && teh.IsResReady);
                Assert.NotNull(app.Node("Result/Model/_ModelRoot_/Avatar"));
                app.Do("wait 0.1");
                Assert.Contains("[设置为丢失]", app.Do("look"));
                app.Do("tap 设置为丢失");
                Assert.False(teh.IsTrackingFound);
                Assert.Null(app.Node("Result"));
                app.Do("wait 0.1");
                Assert.Contains("[设置为发现]", app.Do("look"));
            });
        }

        [Fact]
        public void StickerTestLoadsItsStreamingAssetsDatasetTracksTheStickerAndKeepsItDetachedWhenLost()
        {
            InScene("StickerTest", app =>
            {
                Assert.True(app.Until(() => TrackerManager.Instance.GetTracker<ObjectTracker>()?.GetActiveDataSets().Any(d => d.Path == "QCAR/Sticker_part1.xml") == true, 2));
                Assert.Null(app.Node("Result/Model"));
                app.Do("show air-conditioner");
                Assert.True(app.Until(() => app.Node("Result/Model/_ModelRoot_/Avatar") != null, 3));
                app.Do("hide air-conditioner");
                Assert.True(app.Logged("进入脱离模式：air-conditioner"));
                Assert.NotNull(app.Node("Result/Model/_ModelRoot_/Avatar"));
            });
        }

        [Fact]
        public void PaintTestWithoutCameraQualifiesAtOnceShowsTheSceneModelAndKeepsItDetachedWhenLost()
        {
            InScene("PaintTestNoCam", app =>
            {
                app.Do("tap SetFound");
                Assert.True(app.Until(() => app.Node("Result/Model/_ModelRoot_/Rabbit") != null, 3));
                app.Do("wait 0.1");
                app.Do("tap SetLost");
                Assert.True(app.Logged("进入脱离模式：paint_rabbit"));
                Assert.NotNull(app.Node("Result/Model/_ModelRoot_/Rabbit"));
            });
        }

        [Fact]
        public void TestTrackableWritesTheFoundTargetsNameAndAMarkWhenItIsLost()
        {
            InScene("TestTrackable", app =>
            {
                var text = app.Node("Canvas(Clone)/Text").GetComponent<UnityEngine.UI.Text>();
                app.Do("wait 0.2");
                app.Do("show air-conditioner");
                Assert.Equal("air-conditioner", text.text);
                Assert.False(ARUtils.EnableTapToFocus);
                app.Do("hide air-conditioner");
                Assert.Equal("-0-", text.text);
                Assert.True(ARUtils.EnableTapToFocus);
            });
        }

        [Fact]
        public void TestARDatasetSceneFocusesOnATouchOnlyWhileNoTargetIsTracked()
        {
            InScene("TestARDatasetScene", app =>
            {
                app.Do("wait 0.2");
                app.Do("touch 640 360");
                app.Do("wait 0.1");
                Assert.Equal(1, LogCount(app, "触发式聚焦成功"));
                app.Do("show air-conditioner");
                app.Do("touch 640 360");
                app.Do("wait 0.1");
                Assert.Equal(1, LogCount(app, "触发式聚焦成功"));
            });
        }

        [Fact]
        public void StoryBoardTestPlaysTheStoryOfItsIdInTheScene()
        {
            InScene("StoryBoardTest", app =>
            {
                Assert.True(app.Until(() => app.Logged("ANIM Rabbit Wave"), 20));
                Assert.True(app.Logged("PLAY N10001_1") && app.Logged("ANIM Rabbit Walk") && app.Logged("PLAY N10001_2"));
                Assert.InRange(app.Node("Rabbit").transform.position.x, -0.9f, 0f);     // walked from -4 to near 0
            });
        }

        [Fact]
        public void RecorderTestRecordsThirtySecondsSavesThemAndTheNextRunPlaysTheSavedClip()
        {
            InScene("RecorderTest", app =>
            {
                app.Do("mic " + Wav(app.Scope.Dir));                               // given while it records: heard from then on
                Assert.True(app.Until(() => app.Logged("finished"), 35));
                var player = app.Node("Player").GetComponent<AudioSource>();
                Assert.True(player.isPlaying);
                Assert.Equal(30f, player.clip.length, 1);
                Assert.NotNull(Singleton<StickerRecorder>.Instance.GetData("test"));

                EndServices();
                EngineHost.Quit();
                EngineHost.Reset();
                app.Start("RecorderTestPlay");
                app.Do("wait 0.1");
                player = app.Node("Player").GetComponent<AudioSource>();
                Assert.True(player.isPlaying);
                Assert.Equal(30f, player.clip.length, 1);
                var data = new float[player.clip.samples];
                player.clip.GetData(data, 0);
                Assert.Equal(0f, data[0]);                          // before the WAV was given: silence
                Assert.Equal(0.5f, data[data.Length / 60], 2);      // then a second of its sound
                Assert.Equal(0f, data[data.Length / 2]);
            });
        }

        [Fact]
        public void CheckAnimationClipLogsEveryClipOfTheControllerWithItsEvents()
        {
            InScene("CheckAnimationClip", app =>
            {
                string[] lines;
                lock (app.Log) lines = app.Log.Where(l => l.StartsWith("[CheckAnimationClip]")).ToArray();
                Assert.Equal(new[] { "bus_drive", "bus_honk", "bus_jump" }, lines.Where(l => l.Contains("clip:name=")).Select(l => l.Split('=')[1].Split(',')[0]));
                int honk = Array.FindIndex(lines, l => l.Contains("clip:name=bus_honk"));
                Assert.EndsWith("evt: func = _ReceiveEvt,str = Horn,time = 0.1", lines[honk + 1]);
                Assert.EndsWith("evt: func = _ReceiveEvt,str = Sign,time = 0.8", lines[honk + 2]);
            });
        }

        [Fact]
        public void PaintUITestPlayForwardCrossFadesTheTwoStoryPicturesInTurnAndAtlasTestPointsTheReferenceAtlasAtTheReal()
        {
            InScene("PaintUITest", app =>
            {
                UISprite pic = app.Node("contentSprite").GetComponent<UISprite>(), pic2 = app.Node("contentSprite2").GetComponent<UISprite>();
                app.Do("tap PlayForwardBtn");
                app.Do("wait 1.2");
                float a = pic.alpha;
                Assert.Equal(1f - a, pic2.alpha);
                Assert.True(a == 0f || a == 1f);
                app.Do("tap PlayForwardBtn");
                app.Do("wait 1.2");
                Assert.Equal(1f - a, pic.alpha);
                Assert.Equal(a, pic2.alpha);
                Assert.Equal(new[] { "涂涂乐-讲故事几面-故事内容1-1", "涂涂乐-讲故事几面-故事内容1-2" }, new[] { pic.spriteName, pic2.spriteName }.OrderBy(n => n));

                app.Do("tap AtlasTestBtn");
                Assert.Same(app.Node("Atlas").GetComponent<UIAtlas>(), app.Node("RefAtlas").GetComponent<UIAtlas>().replacement);
            });
        }

        [Fact]
        public void WordsPlayShowsStartThenSwapsStartAndPause()
        {
            InScene("WordsPlay", app =>
            {
                Assert.NotNull(app.Node("Start"));
                Assert.Null(app.Node("Pause"));
                app.Do("tap Start");
                Assert.Null(app.Node("Start"));
                Assert.NotNull(app.Node("Pause"));
                app.Do("tap Pause");
                Assert.NotNull(app.Node("Start"));
                Assert.Null(app.Node("Pause"));
            });
        }

        /// <summary>A mono 16-bit WAV: 1 s of a constant level of 0.5 at 8 kHz.</summary>
        static string Wav(string dir)
        {
            string path = Path.Combine(dir, "voice.wav");
            Directory.CreateDirectory(dir);
            using (var w = new BinaryWriter(File.Create(path)))
            {
                w.Write("RIFF".ToCharArray()); w.Write(36 + 16000); w.Write("WAVEfmt ".ToCharArray()); w.Write(16);
                w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(16000); w.Write((short)2); w.Write((short)16);
                w.Write("data".ToCharArray()); w.Write(16000);
                for (int i = 0; i < 8000; i++) w.Write((short)16384);
            }
            return path;
        }
    }
}
