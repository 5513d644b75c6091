// The debug entries of the first commit, each opened as its scene of the host's table and
// used as a user would (IMGUI buttons tapped by caption). Uses tested elsewhere (the activation
// refusal, CSV reading, the AR entries) are not repeated here.
using System;
using System.IO;
using Assets.Scripts.Sys.Net;
using Cyvezo.Common;
using UnityEngine;
using Xunit;

namespace Tests.App
{
    public class DebugEntryTests
    {
        /// <summary>Services the debug entries start and nothing ends (no app entry tears them down).</summary>
        static readonly Type[] Services = { typeof(ApplicationBase), typeof(Common.Assets.AssetLoader), typeof(SolroRel.Core.Downloader),
            typeof(SolroRel.ABSystem.AssetBundleManager), typeof(Cyvezo.NGUI.AlertModule), typeof(Cyvezo.NGUI.NGUIManager),
            typeof(Cyvezo.Common.Platform.PlatformSettings), typeof(StickerRecorder), typeof(Assets.Scripts.Sys.AudioRecorder),
            typeof(Assets.Scripts.Logicals.ARplay.ARCamera), typeof(Cyvezo.ARFramework.ARManager), typeof(Assets.Scripts.UI.LoadingPicModule) };

        internal static void EndServices()
        {
            foreach (var t in Services) typeof(Singleton<>).MakeGenericType(t).GetMethod("DestroyInstance").Invoke(null, null);
            Cyvezo.ARFramework.ARUtils.EnableTapToFocus = false;
        }

        /// <summary>Opens a debug entry's scene for the job (before: set-up ahead of the start); then ends it and drops its services.</summary>
        internal static void InScene(string name, Action<AppHarness> job, Action<AppHarness> before = null)
        {
            EndServices(); // a service another test left behind would still write to that test's folders
            var app = new AppHarness();
            try
            {
                if (before != null) before(app);
                job(app.Start(name));
            }
            finally { EndServices(); app.Dispose(); }
        }

        static bool Shows(AppHarness app, string caption) { return app.Do("look").Contains("[" + caption + "]"); }

        static UserAPI Users { get { return Singleton<NetManager>.Instance.UserApi; } }

        [Fact]
        public void TestWebAPILogsInChangesTheNicknameRefreshBringsTheServersNameAndLogsInAgainAfterLogout()
        {
            InScene("TestWebAPI", app =>
            {
                Assert.True(app.Until(() => app.Node("RegisterUI(Clone)/Mobile") != null), "login view at start");
                Steps.LogIn(app, "13800000612");
                Assert.True(app.Until(() => Shows(app, "更改昵称")));
                app.Do("tap 更改昵称");
                Assert.True(app.Until(() => Users.User.NickName == "小明"));
                string users = Path.Combine(AppHarness.ServerData, "users.json");
                Assert.Contains("\"小明\"", File.ReadAllText(users));
                using (AppHarness.EditServer("users.json", File.ReadAllText(users).Replace("\"小明\"", "\"小红\"")))
                {
                    app.Do("tap 刷新信息");
                    Assert.True(app.Until(() => app.Logged("ALERT 刷新成功!")));
                    Assert.Equal("小红", Users.User.NickName);
                }

                app.Do("tap 登出当前账户");
                Assert.True(app.Until(() => Shows(app, "第一步：打开登录窗")), "login button after logout");
                app.Do("tap 第一步：打开登录窗");
                Assert.True(app.Until(() => app.Node("RegisterUI(Clone)/Mobile") != null), "login view again");
                Assert.True(app.Until(() => Singleton<NetManager>.Instance.AuthApi.LeftSecondsToSendSms <= 0, 70), "SMS cool-down");
                Steps.LogIn(app, "13800000612");
            });
        }

        [Fact]
        public void TestDownloaderSavesWithoutCheckRefusesAWrongMd5AndChecksTheBatch()
        {
            InScene("TestDownloader", app =>
            {
                string saved = Application.persistentDataPath;
                Assert.True(app.Until(() => Shows(app, "开始下载一个")));
                using (AppHarness.EditServer("files/a.txt", "changed a\n"))
                using (AppHarness.EditServer("files/b.txt", "changed b\n"))
                {
                    app.Do("tap 开始下载一个");
                    Assert.True(app.Until(() => app.Logged("files/a.txt done")));
                    Assert.Equal("changed a\n", File.ReadAllText(Path.Combine(saved, "a.txt")));
                    app.Do("tap 开始下载一个(md5check)");
                    Assert.True(app.Until(() => app.Logged("files/b.txt done")));
                    Assert.True(app.Logged("error:文件校验或写入错误"));
                    Assert.False(File.Exists(Path.Combine(saved, "b.txt")));
                }
                app.Do("tap 全部请求下载(md5check)");
                Assert.True(app.Until(() => app.Logged("taskList: done")));
                Assert.False(app.Logged("taskList错误"));
                Assert.Equal("TestDownloader sample file a\n", File.ReadAllText(Path.Combine(saved, "a.txt")));
                app.Do("tap GetMd5");
                Assert.True(app.Logged("c.txt,md5=f55c5a2a431ca047b682de2478bb6344"));
            });
        }

        [Fact]
        public void AssetBundleEntriesLoadABundleAfterItsDependencyAndFailWithoutIt()
        {
            InScene("TestLoad", app => Assert.True(app.Until(() => app.Node("Sphere") != null), "TestLoad's sphere"));
            InScene("TestABSystem", app =>
            {
                Assert.True(app.Until(() => app.Logged("加载完成")));
                Assert.NotNull(app.Node("AnglerfishResRoot"));
                Singleton<SolroRel.ABSystem.AssetBundleManager>.Instance.LoadDependencyFile(Path.Combine(Application.streamingAssetsPath, "AssetBundles", "dep.all"), null);
                Assert.True(app.Logged("test:_requestRemain = 1") && !app.Logged("test:_requestRemain = 2"), "the one request slot is given back once");
            });
            string dep = Path.Combine(Application.streamingAssetsPath, "AssetBundles", "assets._materials.sample.mat.ab");
            File.Move(dep, dep + ".away");
            try
            {
                InScene("TestABSystem", app =>
                {
                    Assert.True(app.Until(() => app.Logged("加载失败")));
                    Assert.Null(app.Node("AnglerfishResRoot"));
                });
            }
            finally { File.Move(dep + ".away", dep); }
        }

        [Fact]
        public void TestResourceLoadInstantiatesTheAlertPrefabByItsUnifiedPath()
        {
            InScene("TestResourceLoad", app =>
            {
                Assert.True(app.Until(() => app.Node("Alert(Clone)") != null), "alert instance");
                Assert.False(app.Logged("加载失败"));
            });
        }

        [Fact]
        public void TestAlertShowsTheToastAtTheTopTheBottomAndAboveTheCentre()
        {
            InScene("TestAlert", app =>
            {
                Assert.True(app.Until(() => Shows(app, "弹出up")));
                float half = Screen.height / 2f;
                foreach (var (caption, y) in new[] { ("弹出up", half), ("弹出bottom", -half), ("弹出center", 100f) })
                {
                    app.Do("tap " + caption);
                    app.Until(() => false, 0.2f);
                    var alert = app.Node("Alert(Clone)");
                    Assert.NotNull(alert);
                    Assert.Equal(y, alert.transform.localPosition.y);
                }
                app.Do("tap 喝喝");
                Assert.True(app.Until(() => app.Logged("ALERT 标注为\"未激活\"的审核专用账号")));
                Assert.True(app.Until(() => app.Node("Alert(Clone)") == null, 4), "hidden after 3 s");
            });
        }

        [Fact]
        public void PlatformSettingsTestDestroysTheSettingsTheEntrySetUp()
        {
            InScene("PlatformSettingsTest", app =>
            {
                Assert.True(app.Until(() => Shows(app, "Destroy")));
                Assert.True(Singleton<Cyvezo.Common.Platform.PlatformSettings>.HasInstance);
                app.Do("tap Destroy");
                Assert.False(Singleton<Cyvezo.Common.Platform.PlatformSettings>.HasInstance);
            });
        }

        [Fact]
        public void TmpLauncherOpensTheTwoDScreenAndThePaintScanAndExitReturnsToItsButtons()
        {
            InScene("TmpForScene2DandFenlelix", app =>
            {
                foreach (var (caption, root) in new[] { ("场景", "Scene2DTest"), ("扫描", "PaintTest(Clone)") })
                {
                    Assert.True(app.Until(() => Shows(app, caption)));
                    app.Do("tap " + caption);
                    Assert.True(app.Until(() => app.Node(root) != null && Shows(app, "退出")), root);
                    app.Do("tap 退出");
                    Assert.True(app.Until(() => app.Node(root) == null && Shows(app, "场景")), "back from " + root);
                    Assert.Equal("empty", Application.loadedLevelName);
                }
            });
        }

        [Fact]
        public void AccountUITestButtonOpensTheLoginPanelWhoseLogonSendsTheLoginAndWhoseForgotPasswordOpensTheRegisterPanelThatLogsInAndClosesItself()
        {
            const string mobile = "13800000613";
            InScene("AccountUITest", app =>
            {
                Assert.True(app.Until(() => app.Node("TestBtn") != null));
                Assert.Equal("", app.Do("tap TestBtn"));
                Assert.NotNull(app.Node("LoginUI(Clone)/Mobile"));
                app.Do("type LoginUI(Clone)/Mobile " + mobile);
                app.Do("type LoginUI(Clone)/SmsCode 0042");
                Assert.Equal("", app.Do("tap LoginUI(Clone)/LogonBtn"));
                Assert.True(app.Logged("ALERT 登录请求中..."));
                Assert.True(app.Until(() => app.Logged("ALERT 登录失败:错误的短信验证码")), "the server's answer reaches the panel");
                Assert.Null(app.Node("RegisterUIPanel(Clone)"));

                app.Do("tap LoginUI(Clone)/ForgetPswBtn");
                app.Do("type Forget_PasswordUI(Clone)/Mobile " + mobile);
                app.Do("tap Forget_PasswordUI(Clone)/LogonBtn");
                app.Do("type RegisterUIPanel(Clone)/Mobile " + mobile);
                app.Do("tap RegisterUIPanel(Clone)/SendSmsBtn");
                Assert.True(app.Until(() => Steps.SmsCode(mobile) != null && app.Node("RegisterUIPanel(Clone)/SmsCode") != null), "SMS sent");
                app.Do("type RegisterUIPanel(Clone)/SmsCode " + Steps.SmsCode(mobile));
                app.Do("tap RegisterUIPanel(Clone)/LogonBtn");
                Assert.True(app.Until(() => Singleton<NetManager>.Instance.AuthApi.HasLogon && app.Node("RegisterUIPanel(Clone)") == null), "logged in, the popup hid itself");
                Assert.Equal("", app.Do("tap Forget_PasswordUI(Clone)/CancelBtn"));   // one tap closes the popup below it
                Assert.Null(app.Node("Forget_PasswordUI(Clone)"));
                Assert.NotNull(app.Node("LoginUI(Clone)/Mobile"));
            });
        }

        [Fact]
        public void ARMogicUITestButtonsOpenTheRecordingPanelWithItsMessageTheScanScreenAndTheWaitForVoicePopup()
        {
            InScene("ARMogicUITest", app =>
            {
                Assert.True(app.Until(() => app.Node("CreateARMogicBtn") != null));
                app.Do("tap CreateARMogicBtn");
                Assert.Equal("点击播放按钮进入<cool~>的录音", LoginTests.Label(app, "RecordingUI(Clone)/Message"));
                app.Do("tap CreateStickScanBtn");
                Assert.NotNull(app.Node("StickerScanUI(Clone)/back_btn"));
                app.Do("tap CreateStickScanResultBtn");
                Assert.NotNull(app.Node("WaitUserSoundUI(Clone)/Message"));
            });
        }
    }
}
