// The start-up of the program up to the hub, and the app update.
using System.IO;
using System.Linq;
using System.Text;
using Assets.Scripts;
using Cyvezo.Common;
using UnityEngine;
using Xunit;

namespace Tests.App
{
    public class StartupTests
    {
        internal static bool InHub()
        {
            return Singleton<SceneMgr>.HasInstance && SceneMgr.Instance.Current != null && SceneMgr.Instance.Current.GetType().Name == "HubScene";
        }

        [Fact]
        public void StartUpCopiesBuiltinsChecksUpdatesAndOpensTheHubAndTheSecondStartSkipsTheCopy()
        {
            using (var app = new AppHarness().Start())
            {
                Assert.True(app.Until(() => app.Node("StartupLoadingUI(Clone)") != null), "loading UI shown after the splash");
                Assert.True(app.Until(InHub), "hub reached");
                Assert.True(app.Logged("检查更新成功，结果=US_NOT_CHANGE"));
                Assert.True(app.Logged("OnlineConfig完毕"));
                Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "resinfo.bytes")));
                Assert.Equal(6, Assets.Scripts.Logicals.Products.ProductManager.Instance.Products.Count());
                Assert.True(app.Until(() => app.Node("ProductItem_10000") != null));
                Assert.Contains("ProductItem_10000", app.Do("look"));

                app.Restart();
                Assert.True(app.Until(InHub), "hub reached again");
                Assert.True(app.Logged("内置资源已拷贝过"));
            }
        }

        [Fact]
        public void WithTheServerStoppedStartUpGoesOnPastTheOnlineConfigAndStopsAtTheUpdateCheck()
        {
            using (AppHarness.StopServer())
            using (var app = new AppHarness().Start())
            {
                Assert.True(app.Until(() => app.Logged("检查更新失败:GetServerVersionError")));
                Assert.True(app.Logged("OnlineConfig更新发生错误"));
                Assert.True(app.Logged("资源拷贝：完成!!!"));
                app.Until(() => false, 1);
                Assert.Contains("发生致命错误:检查更新：发生异常", app.Node("Alert(Clone)/_label").GetComponent<UILabel>().text);
                Assert.False(InHub());
            }
        }

        [Fact]
        public void AppUpdateDownloadsAndAppliesTheNewerResourcesAndGoesOnToTheHub()
        {
            string extra = "res/update_note.txt", rows = File.ReadAllText(Path.Combine(AppHarness.ServerData, "app/resinfo.bytes"));
            rows = rows.Replace("1.2.0,1", "1.2.0,2").TrimEnd() + "\n" + extra + "," + GameServer.Packages.Md5(Encoding.UTF8.GetBytes("new")) + "\n";
            using (AppHarness.EditServer("app/" + extra, "new"))
            using (AppHarness.EditServer("app/resinfo.bytes", rows))
            using (var app = new AppHarness().Start())
            {
                Assert.True(app.Until(InHub), "hub reached after the update");
                Assert.True(app.Logged("====App更新检查：更新成功!===="));
                Assert.StartsWith("1.2.0,2", File.ReadAllText(Path.Combine(Application.persistentDataPath, "resinfo.bytes")));
                Assert.Equal("new", File.ReadAllText(Path.Combine(Application.persistentDataPath, extra)));
            }
        }

        [Fact]
        public void AppUpdateWithAWrongMd5ShowsTheFatalErrorAndStops()
        {
            using (AppHarness.EditServer("app/file_list.bytes", "app.zip,0123456789abcdef0123456789abcdef\n"))
            using (AppHarness.EditServer("app/resinfo.bytes", File.ReadAllText(Path.Combine(AppHarness.ServerData, "app/resinfo.bytes")).Replace("1.2.0,1", "1.2.0,2")))
            using (var app = new AppHarness().Start())
            {
                Assert.True(app.Until(() => app.Logged("更新失败,error=ResourceFileDownloadError")));
                app.Until(() => false, 1);
                Assert.Contains("发生致命错误:检查更新：发生异常", app.Node("Alert(Clone)/_label").GetComponent<UILabel>().text);
                Assert.False(InHub());
                Assert.StartsWith("1.2.0,1", File.ReadAllText(Path.Combine(Application.persistentDataPath, "resinfo.bytes")));
            }
        }
    }
}
