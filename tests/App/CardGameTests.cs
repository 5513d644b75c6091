// The card games (card 10000, papadian 10004, card to paint 10005) from the program's start: scan,
// result with its model and narrations, photo with share and save, back to the scan screen and the hub; the
// capture rules of card to paint (whole card inside the screen margin, tilted at most 30 degrees).
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Tests.App
{
    public class CardGameTests
    {
        static string Persistent(string path) { return Path.Combine(Application.persistentDataPath, path); }
        static string RecordDir { get { return Persistent("cardtopaint/record"); } }
        static string Samples(string name) { return Path.Combine(EngineHost.ProjectRoot, "host/samples", name); }

        static void Shows(AppHarness app, string node, float seconds = 10)
        {
            Assert.True(app.Until(() => app.Node(node) != null, seconds), node);
        }

        static void Narrates(AppHarness app, string clip)
        {
            foreach (var b in new[] { "EnglishBtn:_en", "ChineseBtn:_cn", "PoetryBtn:_poem" })
            {
                app.Do("tap " + b.Split(':')[0]);
                Assert.True(app.Logged("PLAY " + clip + b.Split(':')[1]), clip + b.Split(':')[1]);
            }
        }

        /// <summary>Photo button, then on the confirm screen share: the screenshot is shared to the first platform
        /// (the share stand-in's folder) and, as after a share the code saves it, lands in the gallery folder as a
        /// picture of the screen; the confirm screen closes.</summary>
        static void PhotoSharedAndSaved(AppHarness app, string photoBtn, string confirm)
        {
            app.Do("tap " + photoBtn);
            Shows(app, confirm + "/pic_texture", 5);
            app.Do("tap share_btn");
            Assert.True(app.Logged("ALERT 分享成功！"));
            Assert.Equal("豌豆星球", File.ReadAllText(Persistent("Shared/Session/share_1.txt")));
            Assert.True(new Texture2D(2, 2).LoadImage(File.ReadAllBytes(Persistent("Shared/Session/share_1.png"))));
            string file = Persistent("Gallery/Screenshot_1.png");
            Assert.True(app.Until(() => File.Exists(file) && app.Logged("ALERT 保存相册成功"), 5), "saved to the gallery");
            var tex = new Texture2D(2, 2);
            Assert.True(tex.LoadImage(File.ReadAllBytes(file)));
            Assert.Equal((Screen.width, Screen.height), (tex.width, tex.height));
            Assert.True(app.Until(() => app.Node(confirm) == null, 3), "confirm screen closed");
        }

        /// <summary>Card game loop on a narrated card: result with the model and the three narrations, photo,
        /// then the card leaves, reset brings the scan screen back.</summary>
        static void NarratedCard(AppHarness app, string card, string model, string clip)
        {
            app.Do("show " + card);
            Shows(app, "CardScanResultUI(Clone)");
            Assert.NotNull(app.Node(card + "(Clone)/Result/" + card + "_model(Clone)/_ModelRoot_/" + model));
            Assert.True(app.Logged("PLAY " + clip + "_bgm"));
            Narrates(app, clip);
            PhotoSharedAndSaved(app, "_takePicBtn", "PhotoConfirmUI(Clone)");
            Assert.NotNull(app.Node("CardScanResultUI(Clone)"));
            app.Do("hide " + card); app.Do("wait 1");
            app.Do("tap _resetBtn"); app.Do("wait 1");
            Assert.Null(app.Node("CardScanResultUI(Clone)"));
            Assert.NotNull(app.Node("CardScanUI(Clone)/_backBtn"));
        }

        static void BackToHub(AppHarness app, string backBtn)
        {
            app.Do("tap " + backBtn);
            Assert.True(app.Until(() => StartupTests.InHub() && app.Node("HubUI(Clone)") != null, 20), "hub");
            Assert.DoesNotContain(app.Log, l => l.Contains("Exception"));
        }

        [Fact]
        public void CardScanShowsTheModelNarratesTakesASavedPhotoAndBackGoesToTheScanScreenAndTheHub()
        {
            using (var app = new AppHarness())
            {
                Steps.Trial(app.Start(), "10000");
                Shows(app, "CardScanUI(Clone)/_GetCardTipsUI/UrlBtn", 20);
                NarratedCard(app, "card_lion", "Lion", "lion");

                app.Do("show card_bus");                                             // a card without narrations
                Shows(app, "CardScanResultUI(Clone)");
                Assert.True(app.Logged("PLAY bus_bgm"));
                Assert.Null(app.Node("EnglishBtn"));
                app.Do("hide card_bus"); app.Do("wait 1");
                app.Do("tap _resetBtn"); app.Do("wait 1");
                BackToHub(app, "CardScanUI(Clone)/_backBtn");
            }
        }

        [Fact]
        public void PapaDianScanShowsTheModelNarratesTakesASavedPhotoAndBackGoesToTheScanScreenAndTheHub()
        {
            using (var app = new AppHarness())
            {
                Steps.Trial(app.Start(), "10004");
                Shows(app, "CardScanUI(Clone)/_GetCardTipsUI/UrlBtn", 20);
                NarratedCard(app, "pp_huqiu", "Pagoda", "huqiu");
                BackToHub(app, "CardScanUI(Clone)/_backBtn");
            }
        }

        static JArray Records() { return JArray.Parse(File.ReadAllText(Path.Combine(RecordDir, "color_record.bytes"))); }
        static int Jpgs() { return Directory.Exists(RecordDir) ? Directory.GetFiles(RecordDir, "*.jpg").Length : 0; }
        static string Hue(Texture2D tex)
        {
            var c = (Color32)tex.GetPixel(tex.width / 2, tex.height / 2);
            return c.r > c.g + 60 && c.r > c.b + 60 ? "red" : c.b > c.r + 60 && c.b > c.g + 60 ? "blue" : "other";
        }
        static string Jpg(string target)
        {
            var jpg = new Texture2D(2, 2);
            jpg.LoadImage(File.ReadAllBytes(Path.Combine(RecordDir, (string)Records().Single(r => (string)r["trackableName"] == target)["texturePath"])));
            return Hue(jpg);
        }
        /// <summary>Colour at the middle of the captured jpg and of the texture the model's paint material shows.</summary>
        static string Colours(AppHarness app, string target, string avatar)
        {
            var shown = app.Node(avatar).GetComponent<Renderer>().sharedMaterial.mainTexture as Texture2D;
            return Jpg(target) + " " + (shown == null ? "none" : Hue(shown));
        }
        static string TipBox(AppHarness app, string target)
        {
            var box = app.Node(target + "(Clone)/Box_1x1(Clone)");
            if (box == null) return "none";
            var c = box.GetComponent<Renderer>().sharedMaterial.color;
            return c.r > 0.9f && c.g < 0.1f && c.b < 0.1f ? "red" : "other";
        }

        [Fact]
        public void CardToPaintCapturesTheCardColoursRecoloursInRealtimeTakesASavedPhotoAndSkipsACardOutsideTheMargin()
        {
            using (var app = new AppHarness())
            {
                Steps.Trial(app.Start(), "10005");
                Shows(app, "ScanningPanel(Clone)", 20);
                app.Do("camera " + Samples("camera_red_fish.png"));
                app.Do("show paint_bird"); app.Do("wait 3");                        // its right edge lies beyond the margin
                Assert.Null(app.Node("ResultPanel(Clone)"));
                Assert.Equal(0, Jpgs());
                app.Do("hide paint_bird"); app.Do("wait 1");

                app.Do("show paint_fish");
                Shows(app, "ResultPanel(Clone)");
                Assert.Equal(new[] { "paint_fish" }, Records().Select(r => (string)r["trackableName"]));
                Assert.Equal(1, Jpgs());
                Assert.Equal("red red", Colours(app, "paint_fish", "Fish"));
                Narrates(app, "fish");

                app.Do("tap btn_capture");                                           // realtime re-colour on
                app.Do("camera " + Samples("camera_blue_fish.png")); app.Do("wait 2");
                Assert.Equal("blue blue", Colours(app, "paint_fish", "Fish"));
                app.Do("tap btn_capture");                                           // and off
                app.Do("camera " + Samples("camera_red_fish.png")); app.Do("wait 2");
                Assert.Equal("blue blue", Colours(app, "paint_fish", "Fish"));
                Assert.Equal(1, Jpgs());

                PhotoSharedAndSaved(app, "take_pic_btn", "PhotoConfirmPanel(Clone)");
                Assert.NotNull(app.Node("ResultPanel(Clone)"));
                app.Do("hide paint_fish"); app.Do("wait 1");
                app.Do("tap reset_btn"); app.Do("wait 1");
                Shows(app, "ScanningPanel(Clone)", 1);
                BackToHub(app, "back_btn");
            }
        }

        [Fact]
        public void CardToPaintCapturesOnlyAWholeCardInsideTheMarginTiltedAtMost30DegreesWhileItIsTracked()
        {
            using (var app = new AppHarness())
            {
                Steps.Trial(app.Start(), "10005");
                Shows(app, "ScanningPanel(Clone)", 20);
                app.Do("camera " + Samples("camera_red_fish.png"));
                var tree = app.Node("paint_tree(Clone)").transform;                // 400 in front of the camera, tilted 45°
                app.Do("show paint_tree"); app.Do("wait 2");
                Assert.Equal("red", TipBox(app, "paint_tree"));
                tree.localEulerAngles = new Vector3(-58, 0, 0); app.Do("wait 2");   // 32°
                Assert.Equal(0, Jpgs());
                app.Do("hide paint_tree");
                Assert.Equal("none", TipBox(app, "paint_tree"));
                tree.localEulerAngles = new Vector3(-62, 0, 0); app.Do("wait 2");   // 28°, but out of view: no capture
                Assert.Equal(0, Jpgs());
                app.Do("show paint_tree");
                Shows(app, "ResultPanel(Clone)");
                Assert.Equal("red", Jpg("paint_tree"));

                app.Do("tap btn_capture");                                           // realtime re-colour ends with tracking
                app.Do("hide paint_tree"); app.Do("wait 1");
                app.Do("camera " + Samples("camera_blue_fish.png")); app.Do("wait 2");
                Assert.Equal("red", Jpg("paint_tree"));
                app.Do("tap reset_btn"); app.Do("wait 1");
                Shows(app, "ScanningPanel(Clone)", 1);

                var bird = app.Node("paint_bird(Clone)").transform;                // 200 x 150; the 5 % margin ends 64/36 px from the edges
                bird.localPosition = new Vector3(260, 140, 400);                     // right edge inside, top edge above the margin
                app.Do("show paint_bird"); app.Do("wait 2");
                Assert.Null(app.Node("ResultPanel(Clone)"));
                bird.localPosition = new Vector3(260, 120, 400);                     // wholly inside while still tracked
                Shows(app, "ResultPanel(Clone)");
                Assert.Equal("blue", Jpg("paint_bird"));
                Assert.Equal(2, Jpgs());
            }
        }
    }
}
