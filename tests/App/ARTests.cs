// The AR layer from the program's start: the test AR game, the scan loop and detached mode
// through the card product, and an AR start-up that fails on a missing dataset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Assets.Scripts;
using Assets.Scripts.Logicals.Games;
using Cyvezo.ARFramework;
using Cyvezo.Common;
using UnityEngine;
using Xunit;

namespace Tests.App
{
    public class ARTests
    {
        /// <summary>Records the tracking events every handler broadcasts, as "FOUND card_lion", "SEP card_lion True"…</summary>
        sealed class Tracking : IDisposable
        {
            public readonly List<string> Events = new List<string>();
            readonly Action<TrackableEventHandlerAbstract> m_found, m_lost, m_ready;
            readonly Action<TrackableEventHandlerAbstract, bool> m_sep;
            static string Name(TrackableEventHandlerAbstract t) { return t.name.Replace("(Clone)", ""); }

            public Tracking()
            {
                m_found = t => Events.Add("FOUND " + Name(t));
                m_lost = t => Events.Add("LOST " + Name(t));
                m_ready = t => Events.Add("READY " + Name(t));
                m_sep = (t, on) => Events.Add("SEP " + Name(t) + " " + on);
                EventDispatcher.AddEventListener("EVT_TRACKING_FOUND", m_found);
                EventDispatcher.AddEventListener("EVT_TRACKING_LOST", m_lost);
                EventDispatcher.AddEventListener("EVT_TRACKING_RES_READY", m_ready);
                EventDispatcher.AddEventListener("EVENT_SEPERATION_MODE", m_sep);
            }

            public void Dispose()
            {
                EventDispatcher.RemoveEventListener("EVT_TRACKING_FOUND", m_found);
                EventDispatcher.RemoveEventListener("EVT_TRACKING_LOST", m_lost);
                EventDispatcher.RemoveEventListener("EVT_TRACKING_RES_READY", m_ready);
                EventDispatcher.RemoveEventListener("EVENT_SEPERATION_MODE", m_sep);
            }
        }

        static bool InGame() { return SceneMgr.Instance.GetMode() == SceneMgr.Mode.Game && SceneMgr.Instance.IsSceneLoaded(); }

        /// <summary>New user: trial of the card product until its scan screen shows.</summary>
        static AppHarness InCardGame(AppHarness app)
        {
            Steps.Trial(app.Start(), "10000");
            Assert.True(app.Until(() => app.Node("CardScanUI(Clone)") != null), "card scan screen");
            return app;
        }

        static string Model(string target) { return target + "(Clone)/Result/" + target + "_model(Clone)/_ModelRoot_"; }

        [Fact]
        public void TestARGameFromTheHubLoadsToFullShowsItsPanelAndBackReturnsToTheHub()
        {
            using (var app = new AppHarness().Start())
            {
                Assert.True(app.Until(StartupTests.InHub), "hub");
                float bar = 0;   // the loading bar's mark: y 0 = 0 %, y 100 = 100 %
                Assert.True(app.Until(() => app.Node("HubUI(Clone)/_TestARGameEntryBtn") != null), "test button");
                app.Do("tap HubUI(Clone)/_TestARGameEntryBtn");
                Assert.True(app.Until(() =>
                {
                    var mark = app.Node("_bar/_progress");
                    if (mark != null) bar = Math.Max(bar, mark.transform.localPosition.y);
                    return InGame() && app.Node("TestARPanel(Clone)/_backBtn") != null && mark == null;   // until the loading screen has faded out
                }), "test AR panel");
                Assert.True(bar > 90, "bar " + bar);   // past the 80 % step: the 100 % step ran (the screen fades out 0.1 s later, at 93 %)
                Assert.True(ARManager.Instance.Sdk.IsTrackActive(), "AR camera tracking");
                app.Do("tap TestARPanel(Clone)/_backBtn");
                Assert.True(app.Until(StartupTests.InHub), "back in the hub");
                Assert.False(ARManager.Instance.Sdk.IsTrackActive(), "AR camera stopped");
            }
        }

        [Fact]
        public void ShowingACardFindsItLoadsItsModelAndRaisesFoundThenReadyAndHidingRaisesLost()
        {
            using (var app = new AppHarness())
            using (var tracking = new Tracking())
            {
                InCardGame(app);
                foreach (var card in new[] { "card_lion", "card_bus", "card_earth" })
                {
                    tracking.Events.Clear();
                    app.Do("show " + card);
                    Assert.Equal("FOUND " + card, tracking.Events.FirstOrDefault(e => !e.StartsWith("SEP")));
                    Assert.True(app.Until(() => tracking.Events.Contains("READY " + card), 10), card + " ready: " + string.Join(", ", tracking.Events));
                    Assert.NotNull(app.Node(Model(card)));
                    app.Do("hide " + card);
                    Assert.Contains("LOST " + card, tracking.Events);
                }
            }
        }

        [Fact]
        public void ALostReadyCardStaysDetachedWhereDragPinchAndDoubleTapMoveScaleAndResetItUntilACardIsFound()
        {
            using (var app = new AppHarness())
            using (var tracking = new Tracking())
            {
                InCardGame(app);
                app.Do("show card_lion");
                Assert.True(app.Until(() => tracking.Events.Contains("READY card_lion"), 10), "lion ready");
                app.Do("hide card_lion");
                Assert.Contains("SEP card_lion True", tracking.Events);
                app.Do("wait 1");
                var model = app.Node(Model("card_lion"));
                Assert.NotNull(model);
                Transform centre = model.transform;
                Vector3 p0 = centre.position, s0 = centre.localScale;

                app.Do("drag " + Model("card_lion") + " 120 40"); app.Do("wait 1");
                Assert.True((centre.position - p0).magnitude > 0.5f, "drag moves the model");
                app.Do("pinch 640 360 100 400"); app.Do("wait 1");
                Assert.True(centre.localScale.x > s0.x * 1.3f, "pinch scales it up");
                app.Do("doubletap 640 360"); app.Do("wait 2");
                Assert.True((centre.position - p0).magnitude < 0.1f && Mathf.Abs(centre.localScale.x - s0.x) < 0.05f, "double tap resets it");

                tracking.Events.Clear();
                app.Do("show card_bus");
                Assert.Equal("SEP card_lion False", tracking.Events.FirstOrDefault());
                Assert.Null(app.Node(Model("card_lion")));
            }
        }

        [Fact]
        public void WithoutACameraEachARGameFailsToTheHubAndWithTheCameraBackTheCardGameStarts()
        {
            using (var app = new AppHarness().Start())
            {
                app.Do("camera off");
                Assert.True(app.Until(() => app.Node("CheckFirstPanel(Clone)/No") != null), "intro question");
                app.Do("tap CheckFirstPanel(Clone)/No");
                Assert.True(app.Until(() => app.Node("HubUI(Clone)/_TestARGameEntryBtn") != null), "test button");
                app.Do("tap HubUI(Clone)/_TestARGameEntryBtn");
                Assert.True(app.Until(() => app.Logged("ALERT AR初始化失败，返回主界面") && StartupTests.InHub()), "test AR game back in the hub");

                Steps.TrialFromHub(app, "10000");   // the AR camera's second start-up, in the same run
                Assert.True(app.Until(() => app.Node("ARInitErrorUI(Clone)/Back") != null), "AR error screen");
                Assert.True(app.Until(() => app.Logged("ALERT AR摄像头启动失败，返回主界面") && StartupTests.InHub()), "card game back in the hub");
                Assert.True(app.Logged("ARCompoent:Vuforia初始化失败"));

                app.Do("camera none");
                Steps.OpenProduct(app, "10000");
                app.Do("tap _play");
                Assert.True(app.Until(() => app.Node("TryBtn") != null), "activation popup");
                app.Do("tap TryBtn");
                Assert.True(app.Until(() => app.Node("CardScanUI(Clone)") != null), "card scan screen");
                Assert.True(ARManager.Instance.Sdk.IsTrackActive(), "AR camera tracking");
                Assert.False(app.Logged("Exception"));
            }
        }

        [Fact]
        public void LeavingTheCardGameWhileItsDatabaseLoadsStopsTheLoadAndLeavesTapToFocusOffInTheHub()
        {
            using (var app = new AppHarness())
            {
                Steps.Trial(app.Start(), "10000");
                Assert.True(app.Until(() => app.Logged("开始加载组")), "database loading");
                GameUtils.ExitGame();   // the loading screen has no back button
                Assert.True(app.Until(StartupTests.InHub), "back in the hub");
                app.Do("wait 6");
                Assert.False(ARUtils.EnableTapToFocus);
                Assert.False(app.Logged("Exception"));
            }
        }

        [Fact]
        public void AProductWhoseDatasetIsMissingFailsToStartItsARWithAToastAndReturnsToTheHub()
        {
            // A missing dataset brings no AR error UI (ARInitErrorUI): the card game ends in a toast and ExitGame.
            string dir = "products/10000/", ardb = File.ReadAllText(Path.Combine(AppHarness.ServerData, dir + "ardb.bytes")).Replace("QCAR/Cards", "QCAR/Missing");
            string resinfo = File.ReadAllText(Path.Combine(AppHarness.ServerData, dir + "resinfo.bytes"));
            resinfo = System.Text.RegularExpressions.Regex.Replace(resinfo, @"ardb\.bytes,\w+", "ardb.bytes," + GameServer.Packages.Md5(Encoding.UTF8.GetBytes(ardb)));
            using (AppHarness.EditServer(dir + "ardb.bytes", ardb))
            using (AppHarness.EditServer(dir + "resinfo.bytes", resinfo))
            using (var app = new AppHarness().Start())
            {
                Steps.Trial(app, "10000");
                Assert.True(app.Until(StartupTests.InHub), "back in the hub");
                Assert.True(app.Logged("ALERT AR摄像头启动失败，返回主界面"));
            }
        }
    }
}
