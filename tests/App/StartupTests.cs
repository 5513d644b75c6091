// Issue 3: the start-up of the program up to the hub, and the app update.
using System.IO;
using System.Linq;
using Assets.Scripts;
using Cyvezo.Common;
using UnityEngine;
using Xunit;

namespace Tests.App
{
    public class StartupTests
    {
        static bool InHub()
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
    }
}
