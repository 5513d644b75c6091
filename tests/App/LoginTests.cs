// Login, activation popups, trial, settings, rest time and the account popups, from the
// program's start against the server stand-in.
using System;
using System.IO;
using System.Text.RegularExpressions;
using Assets.Scripts;
using Assets.Scripts.Logicals.Games;
using Assets.Scripts.Sys;
using Assets.Scripts.Sys.Net;
using Cyvezo.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using static Tests.App.Steps;

namespace Tests.App
{
    public class LoginTests
    {
        internal static AuthenticationAPI Auth { get { return Singleton<NetManager>.Instance.AuthApi; } }
        internal static int Mark(AppHarness app) { lock (app.Log) return app.Log.Count; }
        internal static bool Since(AppHarness app, int mark, string text) { lock (app.Log) return app.Log.FindIndex(mark, l => l.Contains(text)) >= 0; }
        internal static string Label(AppHarness app, string path) { var go = app.Node(path); return go == null ? null : go.GetComponent<UILabel>().text; }

        internal static void Tap(AppHarness app, string path)
        {
            Assert.Equal("", app.Do("tap " + path));
        }

        /// <summary>Starts the program with the products already downloaded and answers the first-run question.</summary>
        internal static AppHarness InHub(AppHarness app, params string[] downloaded)
        {
            foreach (var code in downloaded)
                AppHarness.Copy(Path.Combine(AppHarness.ServerData, "products", code), Path.Combine(Application.persistentDataPath, "res/products", code));
            app.Start();
            Assert.True(app.Until(() => app.Node("CheckFirstPanel(Clone)/No") != null && app.Node("ProductItem_10000") != null), "hub");
            Tap(app, "CheckFirstPanel(Clone)/No");
            return app;
        }

        internal static void Play(AppHarness app, string code)
        {
            Steps.OpenProduct(app, code);
            Tap(app, "ProductDetail(Clone)/_play");
        }

        /// <summary>A PNG of the QR code of the text, as the camera would see it.</summary>
        internal static string QrImage(string dir, string text)
        {
            var m = new ZXing.QrCode.QRCodeWriter().encode(text, ZXing.BarcodeFormat.QR_CODE, 200, 200);
            var px = new byte[m.Width * m.Height];
            for (int y = 0; y < m.Height; y++)
                for (int x = 0; x < m.Width; x++) px[y * m.Width + x] = m[x, y] ? (byte)0 : (byte)255;
            string path = Path.Combine(dir, "qr.png");
            Directory.CreateDirectory(dir);
            using (var fs = File.Create(path)) new StbImageWriteSharp.ImageWriter().WritePng(px, m.Width, m.Height, StbImageWriteSharp.ColorComponents.Grey, fs);
            return path;
        }

        static int Seconds(AppHarness app)
        {
            return int.Parse(Regex.Match(Label(app, "RegisterUI(Clone)/SendSmsBtn/LeftSeconds"), @"^\((\d+)秒\)$").Groups[1].Value);
        }

        [Fact]
        public void PlayLoggedOutOpensTheLoginWhichChecksTheNumberSendsTheSmsCountsDownRefusesAWrongCodeAndLogsInToTheActivationCheckForGood()
        {
            const string mobile = "13800000501";
            using (var app = new AppHarness())
            {
                InHub(app, "10000");
                Play(app, "10000");
                Assert.True(app.Until(() => app.Node("RegisterUI(Clone)/Mobile") != null), "login view");
                app.Do("type RegisterUI(Clone)/Mobile 1380000050");
                Tap(app, "RegisterUI(Clone)/SendSmsBtn");
                Assert.True(app.Logged("ALERT 手机号码格式错误"));
                Assert.Null(app.Node("RegisterUI(Clone)/SmsCode"));

                SendSms(app, mobile);
                Assert.False(app.Node("RegisterUI(Clone)/SendSmsBtn").GetComponent<UIButton>().isEnabled);
                int left = Seconds(app);
                Assert.InRange(left, 55, 60);
                app.Do("wait 10");
                Assert.InRange(Seconds(app), left - 11, left - 9);

                string code = Steps.SmsCode(mobile);
                app.Do("type RegisterUI(Clone)/SmsCode " + ((int.Parse(code) + 1) % 10000).ToString("D4"));
                Tap(app, "RegisterUI(Clone)/LogonBtn");
                Assert.True(app.Until(() => app.Logged("ALERT 登录失败:错误的短信验证码")));
                Assert.False(Auth.HasLogon);
                int mark = Mark(app);
                app.Do("type RegisterUI(Clone)/SmsCode -123");                 // four characters, but signed
                Tap(app, "RegisterUI(Clone)/LogonBtn");
                Assert.True(Since(app, mark, "ALERT 短信验证码格式错误"));

                app.Do("type RegisterUI(Clone)/SmsCode " + code);
                Tap(app, "RegisterUI(Clone)/LogonBtn");
                Assert.True(app.Until(() => Auth.HasLogon && app.Node("ActiveProduct_0_PopupUI(Clone)/TryBtn") != null), "logged in, on to the activation popup");
                Assert.True(app.Logged("ALERT 登录成功!"));
                Assert.Null(app.Node("RegisterUI(Clone)"));

                app.Restart();
                Assert.True(app.Until(() => app.Node("ProductItem_10000") != null));
                Assert.True(Auth.HasLogon);
                Assert.Equal(mobile, Singleton<NetManager>.Instance.UserApi.User.Mobile);
                Play(app, "10000");
                Assert.True(app.Until(() => app.Node("ActiveProduct_0_PopupUI(Clone)/TryBtn") != null), "activation popup at once");
                Assert.Null(app.Node("RegisterUI(Clone)"));
            }
        }

        [Fact]
        public void ActivationPopupScansTheQrImageAndShowsTheRefusalAndAnOwnedCodeWithUsesLeftGetsTheHasCodePopup()
        {
            const string mobile = "13800000502";
            Func<string, int, int, GameServer.ActivationCodeData> owned = (product, max, used) => new GameServer.ActivationCodeData { id = max, code = "OWNED-" + product, maxNum = max, currentNum = used, xyProductId = 1, productCode = product };
            var rec = new GameServer.UserRecord { user = new GameServer.UserData { id = 1, mobile = mobile, name = "seeded" } };
            rec.ownedActivationCodes.Add(owned("10003", 2, 2));   // used up
            rec.ownedActivationCodes.Add(owned("10000", 3, 1));
            using (AppHarness.EditServer("users.json", JsonConvert.SerializeObject(new[] { rec })))
            using (var app = new AppHarness())
            {
                InHub(app, "10000", "10003");
                Play(app, "10003");
                Steps.LogIn(app, mobile);
                Assert.True(app.Until(() => app.Node("ActiveProduct_0_PopupUI(Clone)/ActiveBtn") != null), "popup of a product whose code is used up");
                Tap(app, "ActiveProduct_0_PopupUI(Clone)/ActiveBtn");             // the camera sees nothing: the scan is canceled
                app.Do("wait 2");
                Assert.Null(app.Node("ActiveProduct_0_PopupUI(Clone)"));
                Assert.Null(app.Node("RequestActiveUI(Clone)"));

                app.Do("camera " + QrImage(app.Scope.Dir, "ACT-1234-5678"));
                Play(app, "10003");
                Assert.True(app.Until(() => app.Node("ActiveProduct_0_PopupUI(Clone)/ActiveBtn") != null));
                Tap(app, "ActiveProduct_0_PopupUI(Clone)/ActiveBtn");
                Assert.True(app.Until(() => app.Node("RequestActiveUI(Clone)/Fail/OkBtn") != null), "refusal");
                Assert.Equal("激活码无效", Label(app, "RequestActiveUI(Clone)/Fail/Text"));
                Assert.True(app.Logged("activation code 'ACT-1234-5678' is not valid for '10003'"));
                Tap(app, "RequestActiveUI(Clone)/Fail/OkBtn");
                Assert.Null(app.Node("RequestActiveUI(Clone)"));

                Play(app, "10000");
                Assert.True(app.Until(() => app.Node("ActiveProduct_0_HasCodeUI(Clone)/OkBtn") != null), "has-code popup");
                Assert.Null(app.Node("ActiveProduct_0_PopupUI(Clone)"));
                Assert.Contains("[f44444]2[-]", Label(app, "ActiveProduct_0_HasCodeUI(Clone)/Text"));
                Tap(app, "ActiveProduct_0_HasCodeUI(Clone)/OkBtn");
                Assert.True(app.Until(() => app.Node("RequestActiveUI(Clone)/Fail/OkBtn") != null), "refusal");
                Assert.Equal("激活码无效", Label(app, "RequestActiveUI(Clone)/Fail/Text"));
                Assert.True(app.Logged("activation code 'OWNED-10000' is not valid for '10000'"));
            }
        }

        [Fact]
        public void PlayingAgainWhileTheClosedActivationPopupStillHidesShowsItForGood()
        {
            using (var app = new AppHarness())
            {
                InHub(app, "10000");
                Play(app, "10000");
                Steps.LogIn(app);
                Assert.True(app.Until(() => app.Node("ActiveProduct_0_PopupUI(Clone)/TryBtn") != null));
                app.Do("wait 1.5");
                Tap(app, "ActiveProduct_0_PopupUI(Clone)/CloseBtn");
                Tap(app, "ProductItem_10000");                                   // within the one-second hide clip
                Tap(app, "ProductDetail(Clone)/_play");
                app.Do("wait 1.5");
                Assert.NotNull(app.Node("ActiveProduct_0_PopupUI(Clone)/TryBtn"));
            }
        }

        [Fact]
        public void TrialStartsTheGameTheProductNamesAndAnUnregisteredGameReportsTheFailure()
        {
            using (var app = new AppHarness())
            {
                Steps.Trial(app.Start(), "10000");
                Assert.IsType<Assets.Scripts.Logicals.Games.Game_Card.CardGame>(GameUtils.GetCurrentGame());

                string description = Path.Combine(Application.persistentDataPath, "res/products/product_description.bytes");
                File.WriteAllText(description, File.ReadAllText(description).Replace(",,card,", ",,nogame,"));
                app.Restart();
                Play(app, "10000");
                Assert.True(app.Until(() => app.Node("ActiveProduct_0_PopupUI(Clone)/TryBtn") != null));
                Tap(app, "ActiveProduct_0_PopupUI(Clone)/TryBtn");
                app.Do("wait 1");
                Assert.True(app.Logged("ALERT 游戏启动失败!"));
                Assert.Equal(SceneMgr.Mode.Hub, Singleton<SceneMgr>.Instance.GetMode());
            }
        }

        [Fact]
        public void SettingsAskTheParentQuestionThenShowAccountInfoThatLogsOutAndContactUs()
        {
            string[] shapes = { "triangle", "quads", "circle" };
            using (var app = new AppHarness())
            {
                InHub(app, "10000");
                Play(app, "10000");
                Steps.LogIn(app, "13800000504");
                Assert.True(app.Until(() => app.Node("ActiveProduct_0_PopupUI(Clone)/CloseBtn") != null));
                Tap(app, "ActiveProduct_0_PopupUI(Clone)/CloseBtn");
                app.Do("wait 1");

                Tap(app, "HubUI(Clone)/_SettingBtn");
                Func<int> asked = () => Array.FindIndex(shapes, s => app.Node("ParentProvingPanel(Clone)/_question_" + s) != null);
                int question = asked();
                Assert.True(question >= 0, "parent question");
                Tap(app, "ParentProvingPanel(Clone)/_" + shapes[(question + 1) % 3] + "_btn");
                Assert.NotEqual(question, asked());
                question = asked();
                Assert.True(question >= 0 && app.Node("SettingsPanel(Clone)") == null, "a new question");
                Tap(app, "ParentProvingPanel(Clone)/_" + shapes[question] + "_btn");
                Assert.Null(app.Node("ParentProvingPanel(Clone)"));
                Assert.NotNull(app.Node("SettingsPanel(Clone)"));

                Tap(app, "SettingsPanel(Clone)/_contact_us_btn");
                Assert.NotNull(app.Node("ContactUsUI(Clone)"));
                Tap(app, "ContactUsUI(Clone)/_close_btn");
                Assert.Null(app.Node("ContactUsUI(Clone)"));

                Tap(app, "SettingsPanel(Clone)/_account_info_btn");
                Assert.Equal("138****0504", Label(app, "AccountInfoUI(Clone)/_name"));
                Assert.Equal("13800000504", Label(app, "AccountInfoUI(Clone)/_account"));
                Tap(app, "AccountInfoUI(Clone)/_exit_btn");
                app.Do("wait 1");
                Assert.True(app.Logged("ALERT 登出成功"));
                Assert.False(Auth.HasLogon);
                Assert.False(PlayerPrefs.HasKey("_AUTH_"));
                Assert.Null(app.Node("AccountInfoUI(Clone)"));
                Assert.Null(app.Node("SettingsPanel(Clone)"));
                Assert.NotNull(app.Node("RegisterUI(Clone)/Mobile"));
            }
        }

        [Fact]
        public void PlayTimeSpentInGamesStartsTheRestInWhichThePlayGateAndStartGameRefuseUntilItIsOver()
        {
            using (var app = new AppHarness())
            {
                app.Start();
                Assert.True(app.Until(() => Singleton<Options>.HasInstance));
                Options.Instance.Set(Option.EYE_REST_INTERVAL, 1);
                Steps.Trial(app, "10003");
                var rest = Singleton<TimeRestrictionModule>.Instance;
                Assert.True(app.Until(() => app.Node("StickerScanUI(Clone)/back_btn") != null), "sticker game");
                app.Do("wait 40");
                Tap(app, "StickerScanUI(Clone)/back_btn");
                Assert.True(app.Until(StartupTests.InHub));
                float left = rest.LeftPlaySeconds;
                Assert.InRange(left, 10f, 25f);
                app.Do("wait 30");                                               // the hub's time is not counted
                Assert.Equal(left, rest.LeftPlaySeconds);
                Assert.False(rest.GetIsInRestState());

                Play(app, "10003");
                Assert.True(app.Until(() => app.Node("ActiveProduct_0_PopupUI(Clone)/TryBtn") != null));
                Tap(app, "ActiveProduct_0_PopupUI(Clone)/TryBtn");
                Assert.True(app.Until(() => app.Node("StickerScanUI(Clone)/back_btn") != null), "sticker game again");
                Assert.True(app.Until(() => rest.GetIsInRestState(), 30), "rest once the minute is spent");
                Tap(app, "StickerScanUI(Clone)/back_btn");
                Assert.True(app.Until(StartupTests.InHub));

                int mark = Mark(app);
                Play(app, "10003");
                app.Do("wait 1");
                Assert.True(Since(app, mark, "还在休息状态，不能进入游戏"));
                Assert.Null(app.Node("ActiveProduct_0_PopupUI(Clone)"));
                Assert.False(GameUtils.StartGame("sticker", "10003"));
                Assert.Equal(GameStartError.CustomizedConditionFail, GameUtils.StartError);

                EngineHost.Quit();                                               // the rest is kept; five minutes later it is over
                EngineHost.Reset();
                var saved = JObject.Parse(PlayerPrefs.GetString("_TimeRestriction_"));
                Assert.True((bool)saved["rest"]);
                saved["r"] = DateTime.Now.AddMinutes(-6);
                PlayerPrefs.SetString("_TimeRestriction_", saved.ToString());
                app.Start();
                Play(app, "10003");
                Assert.True(app.Until(() => app.Node("ActiveProduct_0_PopupUI(Clone)/TryBtn") != null), "the play gate opens again");
            }
        }

        [Fact]
        public void RestReachedInAGameIsKeptWhenTheProgramQuitsThere()
        {
            using (var app = new AppHarness())
            {
                app.Start();
                Assert.True(app.Until(() => Singleton<Options>.HasInstance));
                Options.Instance.Set(Option.EYE_REST_INTERVAL, 1);
                Steps.Trial(app, "10003");
                Assert.True(app.Until(() => Singleton<TimeRestrictionModule>.Instance.GetIsInRestState(), 90), "rest while still in the game");

                app.Restart();
                Play(app, "10003");
                app.Do("wait 1");
                Assert.True(app.Logged("还在休息状态，不能进入游戏"));
            }
        }

        [Fact]
        public void AccountPopupsPushedAsAccountUITestDoesCheckTheNumberAndTheRegisterPopupSendsTheSmsAndLogsIn()
        {
            const string mobile = "13800000506";
            using (var app = new AppHarness())
            {
                InHub(app);
                var test = new GameObject("AccountUITest").AddComponent(Type.GetType("Assets.Scripts.Test.UI.AccountUITest, Game", true));
                test.GetType().GetMethod("Test").Invoke(test, null);
                app.Do("wait 0.1");
                Assert.NotNull(app.Node("LoginUI(Clone)/Mobile"));
                app.Do("type LoginUI(Clone)/Mobile 1234");
                Tap(app, "LoginUI(Clone)/LogonBtn");
                Assert.True(app.Logged("ALERT 手机号码格式错误"));
                app.Do("type LoginUI(Clone)/Mobile " + mobile);
                app.Do("type LoginUI(Clone)/SmsCode 12");
                Tap(app, "LoginUI(Clone)/LogonBtn");
                Assert.True(app.Logged("ALERT 短信验证码格式错误"));

                Tap(app, "LoginUI(Clone)/ForgetPswBtn");
                int mark = Mark(app);
                app.Do("type Forget_PasswordUI(Clone)/Mobile abc");
                Tap(app, "Forget_PasswordUI(Clone)/LogonBtn");
                Assert.True(Since(app, mark, "ALERT 手机号码格式错误"));
                Tap(app, "Forget_PasswordUI(Clone)/CancelBtn");
                Assert.Null(app.Node("Forget_PasswordUI(Clone)"));
                Assert.NotNull(app.Node("LoginUI(Clone)"));

                Tap(app, "LoginUI(Clone)/RegisterBtn");
                mark = Mark(app);
                app.Do("type RegisterUIPanel(Clone)/Mobile 1390013");
                Tap(app, "RegisterUIPanel(Clone)/SendSmsBtn");
                Assert.True(Since(app, mark, "ALERT 手机号码格式错误"));
                app.Do("type RegisterUIPanel(Clone)/Mobile " + mobile);
                Tap(app, "RegisterUIPanel(Clone)/SendSmsBtn");
                Assert.True(app.Until(() => Steps.SmsCode(mobile) != null && app.Node("RegisterUIPanel(Clone)/SmsCode") != null), "SMS sent");
                Assert.True(app.Logged("ALERT 短信发送成功!"));
                Assert.False(app.Node("RegisterUIPanel(Clone)/SendSmsBtn").GetComponent<UIButton>().isEnabled);
                app.Do("type RegisterUIPanel(Clone)/SmsCode " + Steps.SmsCode(mobile));
                Tap(app, "RegisterUIPanel(Clone)/LogonBtn");
                Assert.True(app.Until(() => Auth.HasLogon), "logged in");
                Assert.True(app.Logged("ALERT 登录成功!"));
            }
        }
    }
}
