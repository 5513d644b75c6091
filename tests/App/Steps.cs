// Steps a user takes on the way to a game, shared by the app tests: the SMS codes the server
// stand-in prints, logging in, downloading a product, and the trial from the activation popup.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Cyvezo.Common;
using Assets.Scripts.Sys.Net;
using UnityEngine;
using Xunit;

namespace Tests.App
{
    public static class Steps
    {
        static readonly Dictionary<string, string> s_sms = new Dictionary<string, string>();

        /// <summary>Keeps the codes of the server stand-in's "SMS mobile code" lines (it prints them on the console).</summary>
        sealed class SmsTap : TextWriter
        {
            readonly TextWriter m_inner;
            readonly StringBuilder m_line = new StringBuilder();
            public SmsTap(TextWriter inner) { m_inner = inner; }
            public override Encoding Encoding { get { return m_inner.Encoding; } }
            public override void Write(char value)
            {
                m_inner.Write(value);
                if (value != '\n') { m_line.Append(value); return; }
                var m = Regex.Match(m_line.ToString(), @"^SMS (\d+) (\d+)");
                if (m.Success) lock (s_sms) s_sms[m.Groups[1].Value] = m.Groups[2].Value;
                m_line.Clear();
            }
        }

        static Steps()
        {
            Console.SetOut(TextWriter.Synchronized(new SmsTap(Console.Out)));
        }

        public static string SmsCode(string mobile)
        {
            lock (s_sms) { string code; return s_sms.TryGetValue(mobile, out code) ? code : null; }
        }

        /// <summary>In the login view: types the mobile, sends the SMS and waits for its success and the code field.</summary>
        public static void SendSms(AppHarness app, string mobile)
        {
            lock (s_sms) s_sms.Remove(mobile);
            int mark;
            lock (app.Log) mark = app.Log.Count;
            Assert.True(app.Until(() => app.Node("RegisterUI(Clone)/Mobile") != null), "login view");
            app.Do("type RegisterUI(Clone)/Mobile " + mobile);
            Assert.Equal("", app.Do("tap RegisterUI(Clone)/SendSmsBtn"));
            Func<bool> sent = () => { lock (app.Log) return app.Log.FindIndex(mark, l => l.Contains("ALERT 短信发送成功!")) >= 0; };
            Assert.True(app.Until(() => sent() && SmsCode(mobile) != null && app.Node("RegisterUI(Clone)/SmsCode") != null), "SMS sent");
        }

        /// <summary>Fills the login view: mobile, send, the code the server printed, log on.</summary>
        public static void LogIn(AppHarness app, string mobile = "13800138000")
        {
            SendSms(app, mobile);
            app.Do("type RegisterUI(Clone)/SmsCode " + SmsCode(mobile));
            app.Do("tap LogonBtn");
            Assert.True(app.Until(() => Singleton<NetManager>.Instance.AuthApi.HasLogon), "logged on");
        }

        /// <summary>Taps the product's carousel item until its detail panel opens.</summary>
        public static void OpenProduct(AppHarness app, string code)
        {
            Assert.True(app.Until(() => app.Node("ProductItem_" + code) != null), "hub items");
            for (int i = 0; i < 8 && app.Node("ProductDetail(Clone)") == null; i++)
            {
                app.Do("tap ProductItem_" + code);
                app.Until(() => false, 1);
            }
            Assert.NotNull(app.Node("ProductDetail(Clone)"));
        }

        /// <summary>From the hub: downloads the product and waits until its files stand in the persistent folder.</summary>
        public static void Download(AppHarness app, string code)
        {
            OpenProduct(app, code);
            app.Do("tap _downloadBtn");
            string resinfo = Path.Combine(Application.persistentDataPath, "res", "products", code, "resinfo.bytes");
            Assert.True(app.Until(() => File.Exists(resinfo) && app.Node("ProductItem_" + code + "/_downloaded") != null, 60), "downloaded");
        }

        /// <summary>From the hub: download, play, log in, trial: the product's game starts.</summary>
        public static void Trial(AppHarness app, string code)
        {
            Assert.True(app.Until(() => app.Node("CheckFirstPanel(Clone)/No") != null), "intro question");
            app.Do("tap CheckFirstPanel(Clone)/No");
            TrialFromHub(app, code);
        }

        /// <summary>From the hub past its intro question: download, play, log in, trial.</summary>
        public static void TrialFromHub(AppHarness app, string code)
        {
            Download(app, code);
            if (app.Node("ProductDetail(Clone)") == null) OpenProduct(app, code);
            app.Do("tap _play");
            if (!Singleton<NetManager>.Instance.AuthApi.HasLogon) LogIn(app);
            Assert.True(app.Until(() => app.Node("TryBtn") != null), "activation popup");
            app.Do("tap TryBtn");
            Assert.True(app.Until(() => Singleton<Assets.Scripts.SceneMgr>.Instance.GetMode() == Assets.Scripts.SceneMgr.Mode.Game), "game scene");
        }
    }
}
