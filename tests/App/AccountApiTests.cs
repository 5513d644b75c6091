// The error paths of the account APIs: each refusal of the activation, the server down for
// every request, the nickname the server refuses. The login's wrong SMS code is in LoginTests.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Assets.Scripts.Sys.Net;
using Cyvezo.Common;
using Newtonsoft.Json.Linq;
using Xunit;
using static Tests.App.LoginTests;
using static Tests.App.Steps;

namespace Tests.App
{
    public class AccountApiTests
    {
        static UserAPI Users { get { return Singleton<NetManager>.Instance.UserApi; } }

        /// <summary>Answers every request with the refusal code of the moment (the server stand-in always answers 1).</summary>
        sealed class ActivationServer : IDisposable
        {
            public volatile int Code, Requests;
            readonly HttpListener m_listener = new HttpListener();
            public readonly string Url;

            public ActivationServer()
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
                probe.Stop();
                m_listener.Prefixes.Add(Url);
                m_listener.Start();
                new Thread(Serve) { IsBackground = true }.Start();
            }

            void Serve()
            {
                for (HttpListenerContext ctx; ; )
                {
                    try { ctx = m_listener.GetContext(); } catch (Exception) { return; }
                    Requests++;
                    byte[] body = Encoding.UTF8.GetBytes(new JObject { ["resultCode"] = Code, ["resultMsg"] = "forced", ["resultMap"] = new JObject() }.ToString());
                    ctx.Response.ContentType = "application/json";
                    ctx.Response.OutputStream.Write(body, 0, body.Length);
                    ctx.Response.Close();
                }
            }

            public void Dispose() { m_listener.Close(); }
        }

        static void Activate(AppHarness app)
        {
            Play(app, "10000");
            Assert.True(app.Until(() => app.Node("ActiveProduct_0_PopupUI(Clone)/ActiveBtn") != null), "activation popup");
            Tap(app, "ActiveProduct_0_PopupUI(Clone)/ActiveBtn");
        }

        static string Refusal(AppHarness app)
        {
            Assert.True(app.Until(() => app.Node("RequestActiveUI(Clone)/Fail/OkBtn") != null), "refusal");
            string text = Label(app, "RequestActiveUI(Clone)/Fail/Text");
            Tap(app, "RequestActiveUI(Clone)/Fail/OkBtn");
            return text;
        }

        [Fact]
        public void EachActivationRefusalShowsItsText()
        {
            string[] texts = { null, "激活码无效", "激活码已被使用", "此激活码与当前要激活的产品不符", "当前产品已激活，无法重复激活", "激活码无效" };
            string original = null;
            using (var server = new ActivationServer())
            using (var app = new AppHarness())
            {
                try
                {
                    InHub(app, "10000");                                         // the server address is set; the method table is built at the first request of a start
                    original = Protocol.Methods.Product_Active;
                    Protocol.Methods.Product_Active = server.Url + "activation/activate";
                    app.Restart();
                    Play(app, "10000");
                    Steps.LogIn(app, "13800000511");
                    Tap(app, "ActiveProduct_0_PopupUI(Clone)/CloseBtn");
                    app.Do("wait 1");
                    app.Do("camera " + QrImage(app.Scope.Dir, "ACT-1"));
                    for (int code = 1; code <= 5; code++)
                    {
                        server.Code = code;
                        Activate(app);
                        Assert.Equal(texts[code], Refusal(app));
                        Assert.Equal(code, server.Requests);
                        Assert.False(Users.IsProductActive("10000"));
                    }
                }
                finally
                {
                    if (original != null) Protocol.Methods.Product_Active = original;
                }
            }
        }

        [Fact]
        public void WithTheServerDownSmsLoginActivationRefreshAndNicknameFailWithTheirMessages()
        {
            const string mobile = "13800000512";
            using (var app = new AppHarness())
            {
                InHub(app, "10000");
                Play(app, "10000");
                Assert.True(app.Until(() => app.Node("RegisterUI(Clone)/Mobile") != null), "login view");
                app.Do("type RegisterUI(Clone)/Mobile " + mobile);
                using (AppHarness.StopServer())
                {
                    Tap(app, "RegisterUI(Clone)/SendSmsBtn");
                    Assert.True(app.Until(() => app.Logged("ALERT 短信发送失败!请求失败")));
                    Assert.Null(app.Node("RegisterUI(Clone)/SmsCode"));
                    Tap(app, "RegisterUI(Clone)/SendSmsBtn");                    // a failed send holds the next one back too
                    Assert.True(app.Logged("才可以发送短信验证码哦~"));
                }
                app.Do("wait 60");
                SendSms(app, mobile);

                app.Do("type RegisterUI(Clone)/SmsCode " + Steps.SmsCode(mobile));
                using (AppHarness.StopServer())
                {
                    Tap(app, "RegisterUI(Clone)/LogonBtn");
                    Assert.True(app.Until(() => app.Logged("登录请求失败:NetworkUnavailable")));
                    app.Do("wait 0.1");
                    Assert.True(app.Logged("ALERT 登录失败:"));
                    Assert.False(Auth.HasLogon);
                }
                app.Do("wait 60");                                               // the restarted server stand-in has forgotten its codes
                SendSms(app, mobile);
                app.Do("type RegisterUI(Clone)/SmsCode " + Steps.SmsCode(mobile));
                Tap(app, "RegisterUI(Clone)/LogonBtn");
                Assert.True(app.Until(() => app.Node("ActiveProduct_0_PopupUI(Clone)/CloseBtn") != null), "logged in");
                Tap(app, "ActiveProduct_0_PopupUI(Clone)/CloseBtn");
                app.Do("wait 1");

                app.Do("camera " + QrImage(app.Scope.Dir, "ACT-1"));
                string name = Users.User.NickName;
                using (AppHarness.StopServer())
                {
                    Activate(app);
                    Assert.Equal("请求失败:NetworkUnavailable", Refusal(app));
                    Users.RefreshAllData();
                    Assert.True(app.Until(() => app.Logged("ALERT 刷新失败!网络不可用。")));
                    Users.UpdateNickName("小明");
                    Assert.True(app.Until(() => app.Logged("更新用户昵称请求失败:NetworkUnavailable")));
                    Assert.Equal(name, Users.User.NickName);
                }
            }
        }

        [Fact]
        public void ANicknameTheServerRefusesKeepsTheOldOneAndAnAcceptedOneIsKeptForTheNextStart()
        {
            using (var app = new AppHarness())
            {
                InHub(app, "10000");
                Play(app, "10000");
                Steps.LogIn(app, "13800000513");
                Users.UpdateNickName(new string('x', 17));
                Assert.True(app.Until(() => app.Logged("更新用户昵称回调失败")));
                Assert.Equal("138****0513", Users.User.NickName);

                Users.UpdateNickName("小明");
                Assert.True(app.Until(() => Users.User.NickName == "小明"));
                app.Restart();
                Assert.True(app.Until(() => app.Node("ProductItem_10000") != null));
                Assert.Equal("小明", Users.User.NickName);
                Users.RefreshAllData();
                Assert.True(app.Until(() => app.Logged("ALERT 刷新成功!")));
                Assert.Equal("小明", Users.User.NickName);
            }
        }
    }
}
