// The world map game (WorldmapGame on ProductGame, the generic UI/ScanUI, UI/ScanResultUI and
// UI/PhotoConfirmPanel) from the program's start as a new user: download the world map product (10006),
// log in at the gate, take the trial, then scan, narrate and take photos.
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Logicals.ARplay;
using Assets.Scripts.Logicals.Games;
using Cyvezo.Common;
using UnityEngine;
using Xunit;

namespace Tests.App
{
    public class WorldmapTests
    {
        static IARComponent AR { get { var g = GameUtils.GetCurrentGame<IARGame>(); return g == null ? null : g.AR; } }
        static GameObject Res { get { return AR.Current.ResultObject.ResGo; } }
        static AudioSource Voice(string node) { return Res.transform.FindRecursively(node).GetComponent<AudioSource>(); }
        static bool CameraOn { get { return (bool)typeof(Vuforia.CameraDevice).GetProperty("IsStarted", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Vuforia.CameraDevice.Instance); } }
        static string Alert(AppHarness app) { var n = app.Node("Alert(Clone)/_label"); return n == null ? null : n.GetComponent<UILabel>().text; }
        static int Count(AppHarness app, string text) { lock (app.Log) return app.Log.Count(l => l == text); }

        /// <summary>Start → hub → download 10006 → play → log in → trial → the scan screen.</summary>
        static AppHarness InScan(AppHarness app)
        {
            Steps.Trial(app, "10006");
            Assert.True(app.Until(() => app.Node("WorldMapScanUI(Clone)") != null), "scan screen");
            return app;
        }

        static void ShowResult(AppHarness app, string target)
        {
            app.Do("show " + target);
            Assert.True(app.Until(() => app.Node("WroldMapScanResultUI(Clone)") != null), "result screen for " + target);
            Assert.Equal(target + "(Clone)", AR.Current.name);
        }

        [Fact]
        public void ScanShowsTheScanScreenWithItsLinkAndATargetBringsTheResultScreen()
        {
            using (var app = new AppHarness())
            {
                InScan(app.Start());
                Assert.Equal("worldmap", GameUtils.GetCurrentGame<Game>().Name);
                foreach (var node in new[] { "_backBtn", "_helpBtn", "_btn_url" })
                    Assert.NotNull(app.Node("WorldMapScanUI(Clone)/" + node));
                Assert.Null(app.Node("WorldMapScanUI(Clone)/_helpContainer"));
                Assert.Equal("http://www.cards.example/cards/", app.Node("WorldMapScanUI(Clone)/_btn_url/_label_url").GetComponent<UILabel>().text);
                app.Do("tap WorldMapScanUI(Clone)/_btn_url");
                Assert.True(app.Logged("OpenURL http://www.cards.example/cards/"));
                app.Do("tap WorldMapScanUI(Clone)/_helpBtn");
                Assert.NotNull(app.Node("WorldMapScanUI(Clone)/_helpContainer"));
                app.Do("tap WorldMapScanUI(Clone)/_helpContainer/_helpMask");
                Assert.Null(app.Node("WorldMapScanUI(Clone)/_helpContainer"));

                ShowResult(app, "map_china");
                Assert.Null(app.Node("WorldMapScanUI(Clone)"));
                Assert.True(Res.activeInHierarchy && Res.transform.FindRecursively("GreatWall") != null, "the landmark shows");
                foreach (var node in new[] { "_backBtn", "_helpBtn", "_camReverseBtn", "_takePicBtn", "_btn_english", "_btn_chinese" })
                    Assert.NotNull(app.Node("WroldMapScanResultUI(Clone)/" + node));
                Assert.False(app.Node("WroldMapScanResultUI(Clone)/_resetBtn").GetComponent<UIButton>().isEnabled);
                Assert.False(app.Logged("Exception"));
            }
        }

        [Fact]
        public void LanguageButtonsPlayTheTargetsEnglishAndChineseNarrationOneAtATime()
        {
            using (var app = new AppHarness())
            {
                ShowResult(InScan(app.Start()), "map_china");
                AudioSource en = Voice("english"), cn = Voice("chinese");
                Assert.False(en.isPlaying || cn.isPlaying);
                app.Do("tap _btn_english");
                Assert.True(en.isPlaying && !cn.isPlaying);
                Assert.True(app.Logged("PLAY china_en"));
                app.Do("wait 0.3");
                app.Do("tap _btn_english");                       // a tap while it plays does not restart it
                Assert.Equal(1, Count(app, "PLAY china_en"));
                app.Do("tap _btn_chinese");                       // one language stops the other
                Assert.True(cn.isPlaying && !en.isPlaying);
                Assert.True(app.Logged("PLAY china_cn"));
                app.Do("wait 1.5");
                Assert.False(en.isPlaying || cn.isPlaying);       // played once, no loop

                // another map: back to the scan screen (reset while detached), scan it, its own narration
                app.Do("hide map_china");
                Assert.True(app.Node("_resetBtn").GetComponent<UIButton>().isEnabled);
                app.Do("tap _resetBtn");
                Assert.True(app.Until(() => app.Node("WorldMapScanUI(Clone)") != null));
                ShowResult(app, "map_egypt");
                app.Do("tap _btn_chinese");
                Assert.True(Voice("chinese").isPlaying);
                Assert.True(app.Logged("PLAY egypt_cn"));
                app.Do("tap _btn_english");
                Assert.True(app.Logged("PLAY egypt_en"));
                Assert.False(app.Logged("Exception"));
            }
        }

        [Fact]
        public void PhotoSharesAndSavesThenGoesBackToScanAndToTheHub()
        {
            using (var app = new AppHarness())
            {
                ShowResult(InScan(app.Start()), "map_china");
                app.Do("hide map_china");                                     // detached: the landmark stays, reset is on
                Assert.True(app.Node("_resetBtn").GetComponent<UIButton>().isEnabled);
                app.Do("tap _takePicBtn");
                Assert.True(app.Until(() => app.Node("PhotoConfirmUI(Clone)/pic_texture") != null), "photo shown");
                var tex = (Texture2D)app.Node("PhotoConfirmUI(Clone)/pic_texture").GetComponent<UITexture>().mainTexture;
                Assert.Equal(Screen.width, tex.width);
                Assert.Null(app.Node("WroldMapScanResultUI(Clone)"));
                Assert.False(CameraOn);

                app.Do("tap PhotoConfirmUI(Clone)/share_btn");               // shared, then saved as the code does after a share
                Assert.True(app.Logged("ALERT 分享成功！"));
                Assert.Single(Directory.GetFiles(Path.Combine(Application.persistentDataPath, "Shared", "Session"), "*.png"));
                string gallery = Path.Combine(Application.persistentDataPath, "Gallery");
                Assert.True(app.Until(() => Alert(app) == "保存相册成功！"), "saved toast");
                Assert.Single(Directory.GetFiles(gallery, "*.png"));
                Assert.True(app.Until(() => app.Node("WroldMapScanResultUI(Clone)") != null), "back on the result screen");
                Assert.Null(app.Node("PhotoConfirmUI(Clone)"));
                Assert.True(CameraOn);
                Assert.True(Drags(app), "after the save the detached landmark moves with a drag again");

                app.Do("tap _takePicBtn");
                Assert.True(app.Until(() => app.Node("PhotoConfirmUI(Clone)/pic_texture") != null));
                app.Do("tap PhotoConfirmUI(Clone)/exit_btn");
                Assert.NotNull(app.Node("WroldMapScanResultUI(Clone)"));
                Assert.True(CameraOn);
                Assert.True(Drags(app), "after the exit too");
                Assert.Single(Directory.GetFiles(gallery, "*.png"));

                app.Do("tap _resetBtn");                                      // reset goes back to the scan screen
                Assert.True(app.Until(() => app.Node("WorldMapScanUI(Clone)") != null), "scan screen again");
                Assert.Null(app.Node("WroldMapScanResultUI(Clone)"));
                app.Do("tap WorldMapScanUI(Clone)/_backBtn");
                Assert.True(app.Until(() => StartupTests.InHub() && app.Node("ProductItem_10006") != null), "back in the hub");
                Assert.Null(GameUtils.GetCurrentGame<Game>());
                Assert.False(app.Logged("Exception"));
            }
        }

        static bool Drags(AppHarness app)
        {
            var center = AR.Current.ResultObject.Center;
            Vector3 before = center.position;
            UICamera.HostDrag(center.gameObject, new Vector2(120, 40));
            app.Do("wait 1");
            return (center.position - before).magnitude > 0.5f;
        }
    }
}
