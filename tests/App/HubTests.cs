// The hub, from the program's start: the product carousel and its index rules, download,
// delete, the first-run intro and the back key.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Scripts.Logicals.Hub.UI;
using Assets.Scripts.Logicals.Products;
using Assets.Scripts.Logicals.Products.Model;
using Assets.Scripts.Sys;
using DG.Tweening;
using UnityEngine;
using Xunit;

namespace Tests.App
{
    public class HubTests
    {
        static Hub3DUIPanel Carousel { get { return Object.FindObjectOfType<Hub3DUIPanel>(); } }
        static string Centre { get { return Carousel.Current == null ? null : Carousel.Current.name; } }
        static string ProductDir(string code) { return Path.Combine(Application.persistentDataPath, "res/products", code); }
        static string Description { get { return Path.Combine(Application.persistentDataPath, "res/products/product_description.bytes"); } }

        static AppHarness InHub(AppHarness app)
        {
            Assert.True(app.Until(() => StartupTests.InHub() && Carousel != null && app.Node("ProductItem_10000") != null), "hub with its carousel");
            return app;
        }

        /// <summary>The product as a download left it on this device (before the program starts).</summary>
        static void AlreadyDownloaded(string code)
        {
            AppHarness.Copy(Path.Combine(AppHarness.ServerData, "products", code), ProductDir(code));
        }

        static string Shown(AppHarness app, string code)
        {
            return app.Node("ProductItem_" + code + "/_downloaded") != null ? "downloaded" : app.Node("ProductItem_" + code + "/_undownloaded") != null ? "not downloaded" : "developing";
        }

        static bool At(AppHarness app, string code, int slot)
        {
            float[] slots = { 0f, 0.14f, 0.40f, 0.60f, 0.86f };
            var point = app.Node("Hub3DUI(Clone)/_path").GetComponent<DOTweenPath>().GetTween().PathGetPoint(slots[slot]);
            return Vector3.Distance(point, app.Node("ProductItem_" + code).transform.position) < 1e-3f;
        }

        [Fact]
        public void BrowseShowsOneItemPerProductWithItsStateAndKeysAndSwipesMoveTheKeptSelection()
        {
            using (var app = new AppHarness())
            {
                AlreadyDownloaded("10000");
                InHub(app.Start());
                var codes = ProductManager.Instance.Products.Select(p => p.Code).ToList();
                Assert.Equal(new[] { "10000", "10002", "10003", "10004", "10005", "10006" }, codes);
                Assert.Equal(codes.Count, app.Node("Hub3DUI(Clone)/_ProductRoot").transform.childCount);
                Assert.Equal(new[] { "downloaded", "not downloaded", "not downloaded", "not downloaded", "not downloaded", "not downloaded" }, codes.Select(c => Shown(app, c)));

                Assert.Equal("ProductItem_10000", Centre);
                app.Do("key RightArrow"); app.Do("wait 1");
                Assert.Equal("ProductItem_10002", Centre);
                app.Do("key LeftArrow"); app.Do("wait 1");
                Assert.Equal("ProductItem_10000", Centre);
                app.Do("drag 300 360 700 360 5"); app.Do("wait 1");
                Assert.Equal("ProductItem_10002", Centre);
                app.Do("drag 660 360 700 360 5"); app.Do("wait 1");   // a short swipe moves nothing
                Assert.Equal("ProductItem_10002", Centre);

                File.WriteAllText(Description, File.ReadAllText(Description).Replace("}\",,worldmap", "}\",是,worldmap"));
                InHub(app.Restart());
                Assert.Equal("ProductItem_10002", Centre);
                Assert.Equal(ProductState.Developing, ProductManager.Instance.GetProduct("10006").State);
                Assert.Equal("developing", Shown(app, "10006"));
                Assert.Equal("downloaded", Shown(app, "10000"));
            }
        }

        [Fact]
        public void CarouselWrapsItemsRoundFiveSlotsStopsAtTheEndsCentresFewerThanFiveAndBearsNone()
        {
            using (var app = new AppHarness())
            {
                InHub(app.Start());
                Assert.True(At(app, "10000", 0) && At(app, "10002", 1) && At(app, "10003", 2) && At(app, "10004", 3) && At(app, "10005", 4));
                app.Do("key LeftArrow"); app.Do("wait 1");
                Assert.Equal("ProductItem_10000", Centre);                          // no wrap before the first
                app.Do("key RightArrow"); app.Do("wait 1");
                Assert.True(At(app, "10000", 4) && At(app, "10002", 0) && At(app, "10006", 4), "the left neighbour wraps to the last slot");
                for (int i = 0; i < 5; i++) { app.Do("key RightArrow"); app.Do("wait 1"); }
                Assert.Equal("ProductItem_10006", Centre);                          // no wrap after the last

                var rows = File.ReadAllLines(Description);
                File.WriteAllLines(Description, rows.Take(5));                      // header + 4 products; the saved index 5 is beyond them
                InHub(app.Restart());
                Assert.Equal("ProductItem_10002", Centre);
                Assert.True(At(app, "10000", 4) && At(app, "10002", 0) && At(app, "10003", 1) && At(app, "10004", 2));

                File.WriteAllLines(Description, rows.Take(1));
                app.Restart();
                Assert.True(app.Until(() => Carousel != null && app.Node("HubUI(Clone)") != null));
                app.Do("key RightArrow"); app.Do("drag 700 360 300 360 5"); app.Do("wait 1");
                Assert.Null(Carousel.Current);
                Assert.Equal(0, app.Node("Hub3DUI(Clone)/_ProductRoot").transform.childCount);
                Assert.False(app.Logged("Exception:"));
            }
        }

        [Fact]
        public void DownloadOfTheCentreProductGoesThroughTheUpdaterStagesAndLeavesItsFiles()
        {
            using (var app = new AppHarness())
            {
                InHub(app.Start());
                var product = ProductManager.Instance.GetProduct("10000");
                app.Do("tap ProductItem_10000");
                app.Do("tap ProductDetail(Clone)/_downloadBtn");
                Assert.Equal(ProductState.Downloading, product.State);
                var label = app.Node("ProductItem_10000/label_state").GetComponent<UILabel>();
                var icon = app.Node("ProductItem_10000/_icon").GetComponent<UITexture>();
                var stages = new List<string>();
                var fills = new List<float>();
                Assert.True(app.Until(() =>
                {
                    if (label.text != "" && (stages.Count == 0 || stages.Last() != label.text)) stages.Add(label.text);
                    fills.Add(icon.fillAmount);
                    return product.State != ProductState.Downloading;
                }));
                string[] order = { "检查中...", "下载文件列表...", "文件下载中...", "解压中...", "分析中...", "正在完成..." };
                Assert.Equal(stages.OrderBy(s => System.Array.IndexOf(order, s)), stages);
                Assert.True(stages.Count >= 3 && stages[0] == order[0] && stages.Contains(order[2]), string.Join(" ", stages));
                Assert.Equal(fills.OrderBy(f => f), fills);
                Assert.Equal(1f, product.GetDownloadTask().Progress);
                app.Do("wait 0.2");

                Assert.Equal(ProductState.Downloaded, product.State);
                Assert.Equal("downloaded", Shown(app, "10000"));
                Assert.Equal("", label.text);
                string server = Path.Combine(AppHarness.ServerData, "products/10000");
                foreach (var file in Directory.GetFiles(server, "*", SearchOption.AllDirectories))
                    Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(Path.Combine(ProductDir("10000"), Path.GetRelativePath(server, file))));
            }
        }

        [Fact]
        public void DownloadWithTheServerStoppedFailsWithTheErrorToast()
        {
            using (var app = new AppHarness())
            {
                InHub(app.Start());
                using (AppHarness.StopServer())
                {
                    app.Do("tap ProductItem_10000");
                    app.Do("tap ProductDetail(Clone)/_downloadBtn");
                    var product = ProductManager.Instance.GetProduct("10000");
                    Assert.True(app.Until(() => product.State != ProductState.Downloading));
                    Assert.Equal("产品'探索卡'下载错误:下载失败", app.Node("Alert(Clone)/_label").GetComponent<UILabel>().text);
                    Assert.Equal(ProductState.Undownloaded, product.State);
                    Assert.Equal("not downloaded", Shown(app, "10000"));
                }
            }
        }

        [Fact]
        public void DeleteAfterConfirmRemovesTheFolderAndCancelKeepsIt()
        {
            using (var app = new AppHarness())
            {
                AlreadyDownloaded("10000");
                InHub(app.Start());
                var product = ProductManager.Instance.GetProduct("10000");
                Assert.Equal(ProductState.Downloaded, product.State);
                app.Do("tap ProductItem_10000");
                app.Do("tap ProductDetail(Clone)/btn_del");
                Assert.Equal("提示：删除资源后需要重新下载才能使用本产品", app.Node("DelProductConfirm(Clone)/Message").GetComponent<UILabel>().text);
                app.Do("tap DelProductConfirm(Clone)/RightBtn");
                Assert.Null(app.Node("DelProductConfirm(Clone)"));
                Assert.True(Directory.Exists(ProductDir("10000")) && product.State == ProductState.Downloaded, "cancel keeps it");

                app.Do("tap ProductDetail(Clone)/btn_del");
                app.Do("tap DelProductConfirm(Clone)/LeftBtn");
                Assert.False(Directory.Exists(ProductDir("10000")));
                Assert.Equal(ProductState.Undownloaded, product.State);
                Assert.Equal("not downloaded", Shown(app, "10000"));
                Assert.Null(app.Node("DelProductConfirm(Clone)"));
                Assert.Null(app.Node("ProductDetail(Clone)"));
            }
        }

        [Theory]
        [InlineData("Yes", true)]
        [InlineData("No", false)]
        public void FirstRunShowsTheIntroOnceAndStoresTheChoice(string answer, bool movie)
        {
            using (var app = new AppHarness())
            {
                InHub(app.Start());
                Assert.NotNull(app.Node("CheckFirstPanel(Clone)"));
                app.Do("tap CheckFirstPanel(Clone)/" + answer);
                app.Do("wait 1");
                Assert.Null(app.Node("CheckFirstPanel(Clone)"));
                Assert.True(Options.Instance.GetBool(Option.INTRO));
                Assert.Equal(movie, app.Logged("PlayFullScreenMovie Movie/introduces.mp4"));

                InHub(app.Restart());
                app.Do("wait 1");
                Assert.Null(app.Node("CheckFirstPanel(Clone)"));
            }
        }

        [Fact]
        public void BackKeyOnTheHubQuitsTheProgram()
        {
            using (var app = new AppHarness())
            {
                InHub(app.Start());
                Assert.False(EngineHost.QuitRequested);
                app.Do("key Escape");
                app.Do("wait 0.2");
                Assert.True(EngineHost.QuitRequested);
            }
        }
    }
}
