// The paint game (product 10002) from the program's start as a new user (download, trial): the menu
// scene and its music, the AR scanning panel, the capture of a painting once it is wholly in view and tilted
// at most 30 degrees, its coloured model, story voice and photo, the story mode with its chapters, and a
// painting saved earlier worn by the menu and story models in the next run (PaintAvatar).
using System.IO;
using System.Linq;
using Assets.Scripts.Defines;
using Assets.Scripts.Logicals.Games.Paint;
using Cyvezo.Common;
using UnityEngine;
using Xunit;

namespace Tests.App
{
    public class PaintTests : System.IDisposable
    {
        // PaintVars fixes the record folder at its first use in the process (Unity's persistent folder never
        // changes); each test is a new user, so the paintings of earlier tests in this process are removed.
        public PaintTests() { Dispose(); }
        public void Dispose() { if (Directory.Exists(PaintVars.RecordDir)) Directory.Delete(PaintVars.RecordDir, true); }

        static void Shows(AppHarness app, string node, float seconds = 20)
        {
            Assert.True(app.Until(() => app.Node(node) != null, seconds), node + "\n" + app.Do("look") + string.Join("\n", app.Log.TakeLast(30)));
        }

        static AudioSource Music(AppHarness app) { return app.Node("UI_3dScene/_BGM").GetComponent<AudioSource>(); }
        static Texture Worn(AppHarness app, string body) { return app.Node(body).GetComponent<Renderer>().materials[0].mainTexture; }
        static PaintTEH Handler(string target) { return Object.FindObjectsOfType<PaintTEH>().First(t => t.TrackableName == target); }

        static AppHarness InMenu(AppHarness app)
        {
            Steps.Trial(app, "10002");
            Shows(app, "PaintUI(Clone)/scan_btn");
            Assert.True(app.Until(() => app.Node("UI_3dScene") != null && Music(app).isPlaying), "menu scene with its music");
            return app;
        }

        static void Scan(AppHarness app)
        {
            app.Do("tap PaintUI(Clone)/scan_btn");
            Shows(app, "PaintScanningUI(Clone)");
            app.Do("camera " + Path.Combine(EngineHost.ProjectRoot, "host/samples/paint_rabbit.png"));
        }

        /// <summary>The rabbit painting faces the camera: it is captured, the result panel comes up.</summary>
        static void Capture(AppHarness app)
        {
            app.Do("show paint_rabbit");
            Shows(app, "PaintARUI(Clone)/take_pic_btn");
        }

        [Fact]
        public void MenuShowsItsSceneWithMusicAndScanOpensTheScanningPanel()
        {
            using (var app = InMenu(new AppHarness().Start()))
            {
                Assert.True(app.Logged("PLAY MenuBGM"));
                Assert.Null(Worn(app, "RabbitBody"));                          // nothing painted yet
                var music = Music(app);
                app.Do("tap PaintUI(Clone)/scan_btn");
                Shows(app, "PaintScanningUI(Clone)");
                Assert.Null(app.Node("UI_3dScene"));
                Assert.False(music.isPlaying);
                Assert.True(Cyvezo.ARFramework.ARManager.Instance.Sdk.IsTrackActive());
                app.Do("tap PaintScanningUI(Clone)/help_btn");
                Assert.NotNull(app.Node("help_container"));
                app.Do("tap lock_texture");
                Assert.Null(app.Node("help_container"));
                app.Do("tap PaintScanningUI(Clone)/back_btn");
                Shows(app, "PaintUI(Clone)/scan_btn");
                Assert.True(app.Until(() => app.Node("UI_3dScene") != null && music.isPlaying, 5), "menu and music back");
                Assert.False(app.Logged("Exception"));
            }
        }

        [Fact]
        public void BackTappedRightAfterScanLeavesForTheHubWithoutStartingAR()
        {
            using (var app = InMenu(new AppHarness().Start()))
            {
                app.Do("tap PaintUI(Clone)/scan_btn");
                app.Do("tap PaintUI(Clone)/back_btn");                                  // within the second before AR starts
                Assert.True(app.Until(StartupTests.InHub), "hub");
                app.Do("wait 3");
                Assert.False(app.Logged("AR配置文件加载成功"));
            }
        }

        [Fact]
        public void CaptureWaitsForTheConditionsThenShowsTheColouredModelPlaysItsVoiceSharesAndSavesAPhotoAndBackGoesToMenuAndHub()
        {
            using (var app = InMenu(new AppHarness().Start()))
            {
                Scan(app);
                var rabbit = Handler("paint_rabbit");
                rabbit.transform.localEulerAngles = new Vector3(-55, 0, 0);         // tilted 35 degrees: no capture
                app.Do("show paint_rabbit");
                app.Do("wait 3");
                Assert.Null(app.Node("PaintARUI(Clone)"));
                rabbit.transform.localEulerAngles = new Vector3(-90, 0, 0);         // facing the camera, but partly out of view
                rabbit.transform.localPosition = new Vector3(250, 0, 300);
                app.Do("wait 3");
                Assert.Null(app.Node("PaintARUI(Clone)"));
                rabbit.transform.localPosition = new Vector3(0, 0, 300);
                Shows(app, "PaintARUI(Clone)/take_pic_btn");

                var model = rabbit.ResultObject.ResGo;
                Assert.True(model.activeInHierarchy);
                var mats = model.GetComponentsInChildren<Renderer>(true).SelectMany(r => r.sharedMaterials).ToList();
                Assert.NotEmpty(mats);
                Assert.All(mats, m => Assert.Equal(640, m.mainTexture.width));      // coloured with the camera picture
                app.Do("tap tell_story_btn");
                Assert.True(app.Logged("PLAY Story_paint_rabbit"));
                Assert.True(model.transform.FindRecursively("(Vo)Story").GetComponent<AudioSource>().isPlaying);

                app.Do("tap take_pic_btn");
                Shows(app, "PaintTakePicCompletelyUI(Clone)/share_btn", 5);
                app.Do("tap PaintTakePicCompletelyUI(Clone)/share_btn");               // shared, then saved as the code does after a share
                Assert.True(app.Logged("ALERT 分享成功！"));
                Assert.Single(Directory.GetFiles(Path.Combine(Application.persistentDataPath, "Shared", "Session"), "*.png"));
                string gallery = Path.Combine(Application.persistentDataPath, "Gallery");
                Assert.True(app.Until(() => app.Logged("ALERT 保存相册成功") && Directory.Exists(gallery), 5), "photo saved");
                var photo = new Texture2D(2, 2);
                Assert.True(photo.LoadImage(File.ReadAllBytes(Directory.GetFiles(gallery, "*.png").Single())));
                Assert.Equal((Screen.width, Screen.height), (photo.width, photo.height));
                Shows(app, "PaintARUI(Clone)/back_btn", 5);

                app.Do("hide paint_rabbit");
                app.Do("tap PaintARUI(Clone)/back_btn");
                Shows(app, "PaintUI(Clone)/back_btn");
                Assert.True(app.Until(() => app.Node("UI_3dScene") != null && Music(app).isPlaying, 5), "menu and music back");
                app.Do("tap PaintUI(Clone)/back_btn");
                Assert.True(app.Until(() => StartupTests.InHub() && app.Node("ProductItem_10002") != null), "hub");
                Assert.False(app.Logged("Exception"));
            }
        }

        [Fact]
        public void StoryPlaysTheChaptersWithMovesAnimationsCaptionsSoundsAndFadesAndPreviousNextSwitchChapters()
        {
            using (var app = InMenu(new AppHarness().Start()))
            {
                bool panelFade = false, cameraFade = false;
                var anims = new System.Collections.Generic.HashSet<string>();
                System.Func<System.Func<bool>, float, bool> watch = (cond, seconds) => app.Until(() =>
                {
                    var f = app.Node("_CamFadePanel");
                    panelFade |= f != null && f.GetComponent<UIPanel>().alpha > 0.9f && app.Node("Story_10001") != null;   // covered before the swap
                    cameraFade |= Object.FindObjectsOfType<UITexture>().Any(t => t.name.StartsWith("CamFadePanel") && t.gameObject.activeInHierarchy && t.color.a > 0.5f);
                    foreach (var actor in new[] { "Rabbit", "Bear", "AppleTree" })
                    {
                        var a = app.Node(actor) == null ? null : app.Node(actor).GetComponent<Animator>();
                        foreach (var state in new[] { "Wave", "Talk", "Shake" })
                            if (a != null && a.GetCurrentAnimatorStateInfo(0).IsName(state)) anims.Add(actor + ":" + state);
                    }
                    return cond();
                }, seconds);
                System.Func<string> caption = () => app.Node("story_content_text") == null ? null : app.Node("story_content_text").GetComponent<UILabel>().text;

                app.Do("tap PaintUI(Clone)/tell_story_btn");
                Assert.True(watch(() => app.Node("Story_10001") != null, 20), "chapter 10001");
                Assert.True(watch(() => caption() == "在一片大森林里，住着一只爱画画的小兔子。", 5), "caption from the strings table");
                Assert.True(app.Logged("PLAY N10001_1"));
                Assert.True(watch(() => anims.Contains("Rabbit:Wave"), 20), "rabbit waved");
                Assert.True(app.Node("Rabbit").transform.position.x > -1f, "the rabbit walked");
                Assert.Null(app.Node("UI_3dScene"));

                panelFade = false;
                app.Do("tap next_btn");
                Assert.True(watch(() => app.Node("Story_10002") != null && app.Node("Story_10001") == null, 10), "next: chapter 10002");
                Assert.True(watch(() => caption() == "小兔子：小熊，早上好！我们一起去玩吧！" && app.Logged("PLAY V10002_1"), 10), "talk caption and voice");
                Assert.True(watch(() => anims.Contains("Bear:Talk"), 10), "the bear talked");
                Assert.True(panelFade, "the chapter swap fades");
                app.Do("tap pre_btn");
                Assert.True(watch(() => app.Node("Story_10001") != null && app.Node("Story_10002") == null, 10), "previous: chapter 10001");
                app.Do("wait 3");
                app.Do("tap next_btn");
                app.Do("tap next_btn");                                                  // during the fade: ignored
                app.Do("wait 8");
                Assert.Equal(new[] { "Story_10002" }, Object.FindObjectsOfType<Transform>().Select(t => t.name).Where(n => n.StartsWith("Story_")));

                for (int n = 10002; n <= 10006; n++)                                 // through to the last chapter
                    Assert.True(Enumerable.Range(0, 6).Any(k => { app.Do("wait 2"); app.Do("tap next_btn"); return watch(() => app.Node("Story_" + n) != null, 5); }), "chapter " + n);
                watch(() => false, 30);
                Assert.True(cameraFade, "FadeCamera of the storyboard");
                Assert.Contains("AppleTree:Shake", anims);
                Assert.True(new[] { "N10003_2", "V10004_2", "N10005_2", "N10006_3" }.All(c => app.Logged("PLAY " + c)));
                Assert.False(app.Node("next_btn").GetComponent<UIButton>().isEnabled);

                app.Do("tap exit_btn");
                Shows(app, "PaintUI(Clone)/scan_btn", 5);
                Assert.Null(app.Node("Story_10006"));
                Assert.NotNull(app.Node("UI_3dScene"));                                // the menu's model was hidden while the story played
                Assert.False(app.Logged("Exception"));
            }
        }

        [Fact]
        public void APaintingSavedEarlierIsWornByItsMenuAndStoryModelsInTheNextRun()
        {
            using (var app = InMenu(new AppHarness().Start()))
            {
                Assert.Null(Worn(app, "RabbitBody"));
                Scan(app);
                Capture(app);
                app.Do("hide paint_rabbit");
                app.Do("tap PaintARUI(Clone)/back_btn");
                Shows(app, "PaintUI(Clone)/scan_btn");

                app.Restart();
                Steps.OpenProduct(app, "10002");
                app.Do("tap _play");
                Assert.True(app.Until(() => app.Node("TryBtn") != null), "activation popup");
                app.Do("tap TryBtn");
                Shows(app, "PaintUI(Clone)/tell_story_btn");
                Assert.True(app.Until(() => Worn(app, "RabbitBody") != null, 5), "menu rabbit painted");
                Assert.Equal(640, Worn(app, "RabbitBody").width);
                Assert.Null(Worn(app, "BearBody"));                               // never painted
                app.Do("tap PaintUI(Clone)/tell_story_btn");
                Shows(app, "Story_10001");
                Assert.True(app.Until(() => Worn(app, "RabbitBody") != null, 5), "story rabbit painted");
                Assert.Equal(640, Worn(app, "RabbitBody").width);
                Assert.False(app.Logged("Exception"));
            }
        }
    }
}
