/*
 * Arranges one item per product along a DOTween path and lets the user step through them by swipe,
 * arrow key or tap. onStart builds the items from ProductManager, restores the saved index from
 * PlayerPrefs, and SetIndex places the selected item at path position 0 with its neighbours at the
 * other PERCENTAGE_ARRAY slots. MoveTo tweens every item one slot along the path and blocks
 * further moves through m_acceptSlide until the new selection reports its move finished. Product
 * and download events from EventDispatcher refresh the matching item or show an alert, and tapping
 * the selected item opens a detail panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Cyvezo.Common;
using Cyvezo.NGUI;
using Common.Assets;
using Assets.Scripts.Logicals.Products;
using Assets.Scripts.Logicals.Products.Model;
using DG.Tweening;

namespace Assets.Scripts.Logicals.Hub.UI
{
    public class Hub3DUIPanel : UIPanelMonoAbstract
    {
        /// <summary>
        /// Child node names looked up with GetNode; if one does not match a node in this panel's
        /// hierarchy, the lookup finds nothing and onAwake logs an error.
        /// </summary>
        private class Names
        {
            public const string Path = "_path";
            public const string ProductRoot = "_ProductRoot";
        }

        /// <summary>
        /// 在轨道上的总的UI数量
        /// </summary>
        private const int UI_COUNT = 5;

        /// <summary>
        /// 产品组件的显示轨道上的期望深度值
        /// </summary>
        private const int BASE_PRODUCTUI_DEPTH = 2;

        /// <summary>
        /// 滑动屏幕的百分比，只有滑动超过此百分比才被认定为有效滑动，小于此百分比不做应答
        /// </summary>
        private const float SLIDE_SCREEN_PERCENTAGE = 0.1f;

        /// <summary>
        /// Created on the first tap of the selected item and reused for every later product.
        /// </summary>
        private ProductDetailUIPanel _detailPanel;

        private GameObject m_productRoot;
        /// <summary>
        /// Keyed by product code so that events carrying a code reach their item; _AddProduct also
        /// uses it to reject a second product with the same code.
        /// </summary>
        private Dictionary<string, ProductItemUI> m_productUIDic = new Dictionary<string, ProductItemUI>();
        /// <summary>
        /// Follows the order of ProductManager.Products; a position in this list is the index that
        /// SetIndex, MoveTo and the saved preference refer to.
        /// </summary>
        private List<ProductItemUI> m_productUIList = new List<ProductItemUI>();

        /// <summary>
        /// Every item is placed and tweened on this path by percentage, and its length and duration
        /// give m_timeToMove.
        /// </summary>
        private DOTweenPath m_path;

        /// <summary>
        /// 曲线上各产品组件展示位置的静态百分比数组
        /// 注意数组的最后一项，最后一个产品项出现在屏幕最右边之外然后开启滑动动画
        /// </summary>
        private static float[] PERCENTAGE_ARRAY = new float[] { 0f, 0.14f, 0.40f, 0.60f, 0.86f, 1.00f };

        /// <summary>
        /// List index of the item at slot 0; item i is at slot (i - m_currentIndex) wrapped into
        /// 0..4.
        /// </summary>
        private int m_currentIndex = 0;
        /// <summary>
        /// Set in onStart when no usable saved index exists, so the default layout is applied on
        /// the next onUpdate.
        /// </summary>
        private bool m_needResetUI = false;
        /// <summary>
        /// Tween duration passed to every item's MoveTo; computed once in onStart.
        /// </summary>
        private float m_timeToMove;
        /// <summary>
        /// False while a slide runs; MoveTo clears it and only ui_OnMoveFinish sets it again.
        /// </summary>
        private bool m_acceptSlide = true;
        /// <summary>
        /// Finger whose touch began last; an end or cancel from any other finger is ignored.
        /// </summary>
        private int m_lastTouchFingerId = -99;
        /// <summary>
        /// Where that touch began, compared with where it ends in Pan.
        /// </summary>
        private Vector2 m_lastTouchStartPosition;

        private Hub3DUIPanel()
        {
            m_3d = true;
            this.debug = true;
        }

        protected override void onAwake()
        {
            base.onAwake();

            // Without the product root there is no parent for the items, so onAwake stops here and
            // the path is not looked up.
            var productRoot = GetNode(Names.ProductRoot);
            if (productRoot != null)
            {
                this.m_productRoot = productRoot.gameObject;
            }
            else
            {
                LogError("未找到ProductRoot，其名为 {0}", Names.ProductRoot);
                return;
            }

            this.m_path = GetNode<DOTweenPath>(Names.Path);
        }

        protected override void onStart()
        {
            base.onStart();


            var duration = this.m_path.duration;
            var endPercentage = Hub3DUIPanel.PERCENTAGE_ARRAY[0];
            var startPercentage = Hub3DUIPanel.PERCENTAGE_ARRAY[1];
            var tween = this.m_path.GetTween();
            var totalLength = TweenExtensions.PathLength(tween);
            var pathPercentageLength = Mathf.Abs(startPercentage - endPercentage);
            // Uses the gap between the first two slots, 0.14 - 0 = 0.14: a path length of 10 and a
            // duration of 2 give 10 * 0.14 / 2 = 0.7, and that one value is used for every
            // one-slot move.
            this.m_timeToMove = totalLength * pathPercentageLength / duration;


            //创建所有产品组件
            foreach (var product in ProductManager.Instance.Products)
            {
                // Items are created in product order, so their list index is their order around
                // the path.
                _AddProduct(product);
            }

            //首先设为前一次打开的产品（默认为0），再进行导航
            int prefProductIndex = -1;
            // PlayerPrefs gives -1 when nothing was saved, and a saved index can exceed the list
            // when there are fewer items now; both cases defer to ResetUI.
            LoadPrefs(out prefProductIndex);
            if (prefProductIndex == -1 || prefProductIndex >= m_productUIList.Count || prefProductIndex < 0)
            {
                m_needResetUI = true;
            }
            else
            {
                this.SetIndex(prefProductIndex);
            }
        }

        protected override void onDestroy()
        {
            base.onDestroy();
        }

        protected override void onEnable()
        {
            base.onEnable();
            // Paired with Unsubscribe in onDisable, so each enable adds the listeners only once.
            this.Subscribe();
        }

        protected override void onDisable()
        {
            base.onDisable();
            this.Unsubscribe();
        }

        protected override void onUpdate()
        {
            base.onUpdate();

            // Runs once for each time the flag is set; onStart sets it when the saved index is
            // missing or out of range.
            if (m_needResetUI)
            {
                m_needResetUI = false;
                this.ResetUI();
            }

            // Input is polled every frame, even during an animation; MoveTo then rejects the
            // request.
            this.Pan();
        }


        /// <summary>
        /// 负责创建一个产品组件并添到UI显示中
        /// </summary>
        private void _AddProduct(Product product)
        {
            // Only the first product with a given code gets an item; later ones are logged and
            // skipped.
            if (m_productUIDic.ContainsKey(product.Code))
            {
                LogError("已经存在productCode = {0} 的ui组件", product.Code);
                return;
            }


            ProductItemUI productUI = null;

            // If loading fails nothing is added, so the lists can hold fewer items than there are
            // products.
            GameObject productItem =
                AssetLoader.Instance.LoadResourceGo("UI/Hub/ProductItem", true);

            if (productItem != null)
            {
                // 以产品编号命名，使各产品项的节点路径不同
                productItem.name = "ProductItem_" + product.Code;
                productUI = productItem.AddComponent<ProductItemUI>();
                productUI.debug = debug;

                NGUIManager.SetParent(productUI.gameObject, this.m_productRoot);

                productUI.Init(product);
                // Taps on the item go to OnSelectProduct, which chooses between sliding and
                // opening the details.
                productUI.OnSelect += OnSelectProduct;

                m_productUIList.Add(productUI);
                m_productUIDic.Add(product.Code, productUI);
            }
        }

        /// <summary>
        /// The handlers receive either a product code or an error argument object.
        /// </summary>
        private void Subscribe()
        {
            EventDispatcher.AddEventListener<string>("PRODUCT_UPDATED", OnProductUpdated);
            EventDispatcher.AddEventListener<ProductOpError>("PRODUCT_OP_ERROR", OnProductOpError);
            EventDispatcher.AddEventListener<string>("PRODUCT_STARTDOWNLOAD", OnProductStartDownload);
            EventDispatcher.AddEventListener<string>("PRODUCT_DOWNLOADED", OnProductDownloaded);
            EventDispatcher.AddEventListener<ProductDownloadErrorArgs>("PRODUCT_DOWNLOAD_ERROR", OnProductDownloadError);
        }

        private void Unsubscribe()
        {
            EventDispatcher.RemoveEventListener<string>("PRODUCT_UPDATED", OnProductUpdated);
            EventDispatcher.RemoveEventListener<ProductOpError>("PRODUCT_OP_ERROR", OnProductOpError);
            EventDispatcher.RemoveEventListener<string>("PRODUCT_STARTDOWNLOAD", OnProductStartDownload);
            EventDispatcher.RemoveEventListener<string>("PRODUCT_DOWNLOADED", OnProductDownloaded);
            EventDispatcher.RemoveEventListener<ProductDownloadErrorArgs>("PRODUCT_DOWNLOAD_ERROR", OnProductDownloadError);
        }

        /// <summary>
        /// With fewer than UI_COUNT products the middle one is selected: 4 products give
        /// FloorToInt(3 / 2f) = 1. With 0 products SetIndex has nothing to place.
        /// </summary>
        private void ResetUI()
        {

            var targetIndex = 0;

            if (m_productUIList.Count > 0 && m_productUIList.Count < UI_COUNT)
            {
                targetIndex = Mathf.FloorToInt((m_productUIList.Count - 1) / 2f);
            }

            this.SetIndex(targetIndex);
        }

        /// <summary>
        /// Places items without animation: the selection at slot 0, up to four items to its left at
        /// slots 4, 3, 2, 1 and up to four to its right at slots 1, 2, 3, 4. With 5 items and index
        /// 2: item 1 goes to 0.86, item 0 to 0.60, item 3 to 0.14 and item 4 to 0.40. Items farther
        /// away are not repositioned.
        /// </summary>
        private void SetIndex(int targetIndex)
        {
            // 没有产品时无可布局
            if (targetIndex < 0 || targetIndex >= m_productUIList.Count)
            {
                return;
            }

            this.m_currentIndex = targetIndex;


            // Saved on every layout, including the restore in onStart and the default from
            // ResetUI.
            this.SavePrefs();

            ProductItemUI handlingItem = null;

            //第一个应该出现在正中间的“静态”位置
            handlingItem = this.m_productUIList[m_currentIndex];
            handlingItem.SetPosition(this.m_path, PERCENTAGE_ARRAY[0]);
            // Only the item at slot 0 is marked as the centre target; all placed neighbours are
            // unmarked.
            handlingItem.SetCenterTarget(true);
            handlingItem.ZOrder = GetZOrder(0);

            //设置选中项左边的
            int leftItemArrayIndex = m_currentIndex - 1;
            // Like the right loop, the left loop places at most four items (slots 4 to 1).
            int percentageArrayIndex = 4;
            while (leftItemArrayIndex >= 0 && percentageArrayIndex > 0)
            {
                float percentage = PERCENTAGE_ARRAY[percentageArrayIndex];

                handlingItem = this.m_productUIList[leftItemArrayIndex];
                handlingItem.SetPosition(this.m_path, percentage);
                handlingItem.SetCenterTarget(false);
                handlingItem.ZOrder = GetZOrder(percentageArrayIndex);

                --leftItemArrayIndex;
                --percentageArrayIndex;
            }

            //设置选中项右边的
            int rightItemArrayIndex = m_currentIndex + 1;
            percentageArrayIndex = 1;
            // Right neighbours take slots in rising order: current + 1 at slot 1 (0.14), current +
            // 2 at slot 2 (0.40).
            while (rightItemArrayIndex < m_productUIList.Count && percentageArrayIndex < UI_COUNT)
            {
                float percentage = PERCENTAGE_ARRAY[percentageArrayIndex];

                handlingItem = this.m_productUIList[rightItemArrayIndex];
                handlingItem.SetPosition(this.m_path, percentage);
                handlingItem.SetCenterTarget(false);
                handlingItem.ZOrder = GetZOrder(percentageArrayIndex);

                ++rightItemArrayIndex;
                ++percentageArrayIndex;
            }
        }

        private void Pan()
        {
            // Only single-touch input is read; while two fingers are down, no swipe is tracked.
            if (Input.touchCount == 1)
            {
                Touch touch = Input.GetTouch(0);
                if (touch.phase == TouchPhase.Began)
                {
                    m_lastTouchStartPosition = touch.position;
                    m_lastTouchFingerId = touch.fingerId;
                }
                else if (touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended)
                {
                    // Ignores the end of a touch from a finger other than the one whose start was
                    // recorded.
                    if (touch.fingerId == m_lastTouchFingerId)
                    {
                        Vector2 delta = touch.position - m_lastTouchStartPosition;
                        // Only horizontal travel counts, as a fraction of screen width: 150 px on
                        // a 1080 px screen gives 0.139, above 0.1, so SelectRight runs; 80 px
                        // gives 0.074 and nothing happens.
                        delta.x = delta.x / (Screen.width*1f);
                        if (delta.x > SLIDE_SCREEN_PERCENTAGE)
                        {
                            this.SelectRight();
                        }
                        else if (delta.x < -SLIDE_SCREEN_PERCENTAGE)
                        {
                            this.SelectLeft();
                        }
                    }
                }
            }


            //判断方向是否可以滑动
            if (Input.GetKeyDown(KeyCode.RightArrow))
            {
                this.SelectRight();
            }
            else if (Input.GetKeyDown(KeyCode.LeftArrow))
            {
                this.SelectLeft();
            }
        }

        private void SelectRight()
        {
            // Next list index; MoveTo ignores it at the last item.
            this.MoveTo(this.m_currentIndex + 1);
        }

        private void SelectLeft()
        {
            // Previous list index; MoveTo ignores it at index 0.
            this.MoveTo(this.m_currentIndex - 1);
        }


        /// <summary>
        /// 布局整个UI轨道框架
        /// </summary>
        private void MoveTo(int index)
        {
            if (!this.m_acceptSlide)
            {
                this.Log("当前不接受滑动请求，等待动画完成");
                return;
            }

            // Out-of-range targets return before m_acceptSlide is cleared, so a swipe past either
            // end does not lock the panel.
            if (index < 0 || index >= m_productUIList.Count)
            {
                return;
            }

            // Current minus target: SelectRight gives -1 and each item's slot drops by one;
            // SelectLeft gives +1 and each slot rises by one.
            int indexChangedDelta = (m_currentIndex - index);

            //限制了幅度选取
            if (Mathf.Abs(indexChangedDelta) > 1)
            {
                LogError("不支持动画幅度超过1");
                return;
            }

            //开始滑动并关闭滑动接受
            this.m_acceptSlide = false;

            // Trace with 5 items, current 2, SelectRight (index 3, delta -1): item 0 goes from
            // slot 3 to 2, item 1 from 4 to 3, item 2 from 0 to 4, item 3 from 1 to 0, item 4 from
            // 2 to 1.
            int fromPosIndex = 0;
            int toPosIndex = 0;

            //从当前到目标需要经过的项的连续性经过
            for (int i = 0; i < this.m_productUIList.Count; i++)
            {
                // C# % keeps the sign of the dividend: -2 % 5 is -2, and adding 5 before the
                // second % maps it to slot 3.
                int currentIndex = i - m_currentIndex;

                //先得到每项当前所在曲线depth
                fromPosIndex = ((currentIndex % UI_COUNT) + UI_COUNT) % UI_COUNT;

                // The centre item wraps from slot 0 to slot 4 and then starts from 1.00 (slot 5),
                // so it tweens from 1.00 to 0.86 instead of from 0 to 0.86. In the other
                // direction, the item at slot 4 that is heading for slot 0 is sent to 1.00
                // instead, tweening from 0.86 to 1.00.
                toPosIndex = fromPosIndex + indexChangedDelta;
                if (toPosIndex < 0)
                {
                    toPosIndex += UI_COUNT;
                }
                else if (toPosIndex >= UI_COUNT)
                {
                    toPosIndex -= UI_COUNT;
                }

                //如果动画方向为 -1，则把fromPos适配到正确
                if (indexChangedDelta < 0)
                {
                    //如果fromIndex是改变depth之前的位置 0
                    if (fromPosIndex == 0)
                    {
                        //从较远出发
                        fromPosIndex = PERCENTAGE_ARRAY.Length - 1;
                    }
                }
                else if (indexChangedDelta > 0)
                {
                    //如果fromIndex是改变depth之前的位置 4
                    if (fromPosIndex == (UI_COUNT - 1))
                    {
                        //从较远出发
                        toPosIndex = PERCENTAGE_ARRAY.Length - 1;
                    }
                }

                var item = m_productUIList[i];
                // Slot 5 has the same z-order as slot 0, so an item sent to 1.00 is ordered like
                // the centre item.
                item.ZOrder = GetZOrder(toPosIndex);

                //启动动画
                if (i == index)
                {
                    // Only the new selection's finish turns sliding back on; the tweens of the
                    // other items do not touch m_acceptSlide.
                    item.OnMoveFinish += ui_OnMoveFinish;
                }
                // The last argument marks the new selection; every item tweens for m_timeToMove
                // whatever its slot distance, so 0.14 to 0 and 0.86 to 1.00 take the same time.
                item.MoveTo(this.m_path, this.m_timeToMove, PERCENTAGE_ARRAY[fromPosIndex], PERCENTAGE_ARRAY[toPosIndex], (index == i));
            }

            //重新计算当前选中index
            m_currentIndex = index;

            //保存
            this.SavePrefs();
        }

        void ui_OnMoveFinish(ProductItemUI target)
        {
            // Removes itself, so the handler fires once per move even when the same item is the
            // target of later moves.
            target.OnMoveFinish -= ui_OnMoveFinish;
            this.m_acceptSlide = true;
            Log("滑动动画完成，重新接受滑动请求");
        }

        /// <summary>
        /// Maps a slot to a z-order: 4 for the centre (0) and the end point (5), 3 for slots 1 and
        /// 4, 2 for slots 2 and 3, and 0 for any other value.
        /// </summary>
        private int GetZOrder(int curvePosIndex)
        {
            switch (curvePosIndex)
            {
                case 0:
                case 5:
                    return 4;
                case 1:
                case 4:
                    return 3;
                case 2:
                case 3:
                    return 2;
                default:
                    return 0;
            }
        }

        private void OnSelectProduct(ProductItemUI target)
        {
            Log("点击了产品:" + target.Product.Name);

            int offset = m_productUIList.IndexOf(target);
            if (offset != m_currentIndex)
            {
                // A tap farther away than one step moves only one step: with current 1, a tap on
                // item 3 gives delta 2, clamped to 1, so MoveTo(2) runs.
                int deltaIndex = offset - m_currentIndex;
                if (deltaIndex > 1)
                {
                    deltaIndex = 1;
                }
                else if (deltaIndex < -1)
                {
                    deltaIndex = -1;
                }
                offset = deltaIndex + m_currentIndex;

                //点击了其他ui，滑动过去
                MoveTo(offset);
            }
            else
            {
                //检查下载状态，如果正在下载，屏蔽下载提示界面
                if (target.Product.State == ProductState.Downloading)
                {
                    return;
                }

                //点击了当前项,打开产品详情界面
                ShowDetailPanel(target.Product);
            }
        }

        /// <summary>
        /// 打开详情界面
        /// </summary>
        private void ShowDetailPanel(Product product)
        {
            // Loaded and built once; later taps call Init on the same panel with a new product.
            if (_detailPanel == null)
            {
                var detailPanelGo = AssetLoader.Instance.LoadResourceGo("UI/Hub/ProductDetail", true);
                if (detailPanelGo != null)
                {
                    _detailPanel = detailPanelGo.AddComponent<ProductDetailUIPanel>();
                    _detailPanel.debug = this.debug;
                }
            }

            if (_detailPanel != null)
            {
                _detailPanel.Init(product);
                _detailPanel.Show(true);
            }
        }

        /// <summary>
        /// 当前显示的产品
        /// </summary>
        public ProductItemUI Current
        {
            // Null if the product list is empty.
            get
            {
                return m_productUIList.Count > 0 ? m_productUIList[m_currentIndex] : null;
            }
        }

        /// <summary>
        /// 产品数据有更新，刷新界面
        /// </summary>
        private void OnProductUpdated(string productCode)
        {
            // The product is looked up only to get the name for the log line.
            var product = ProductManager.Instance.GetProduct(productCode);
            string name = product.Name;

            Log("发现产品‘{0}’数据有更新，进行ui更新", name);

            ProductItemUI itemUI = null;
            if (m_productUIDic.TryGetValue(productCode, out itemUI))
            {
                itemUI.Refresh();
            }
        }

        /// <summary>
        /// 有产品操作错误
        /// </summary>
        private void OnProductOpError(ProductOpError err)
        {
            var product = ProductManager.Instance.GetProduct(err.ProductCode);
            string name = product.Name;

            AlertModule.Instance.SetPosition(AlertModule.ScreenPosition.Center, 50f);
            AlertModule.Instance.Show(string.Format("产品'{0}'发生错误:{1}", name, err.Error), 3f);
        }

        /// <summary>
        /// 开始下载产品
        /// </summary>
        private void OnProductStartDownload(string productCode)
        {
            var product = ProductManager.Instance.GetProduct(productCode);
            string name = product.Name;

            Log("产品‘{0}’开始下载", name);

            ProductItemUI itemUI = null;
            if (m_productUIDic.TryGetValue(productCode, out itemUI))
            {
                itemUI.OnDownloadStart();
            }
        }

        /// <summary>
        /// 下载产品完成
        /// </summary>
        private void OnProductDownloaded(string productCode)
        {
            var product = ProductManager.Instance.GetProduct(productCode);
            string name = product.Name;

            Log("发现产品‘{0}’下载成功", name);

            AlertModule.Instance.SetPosition(AlertModule.ScreenPosition.Center, 50f);
            // Shown before the item refresh, so the alert appears even when no item exists for the
            // code.
            AlertModule.Instance.Show(string.Format("产品'{0}' 更新成功!!", name), 5f);

            ProductItemUI itemUI = null;
            if (m_productUIDic.TryGetValue(productCode, out itemUI))
            {
                itemUI.Refresh();
            }
        }

        /// <summary>
        /// 下载发生错误
        /// </summary>
        private void OnProductDownloadError(ProductDownloadErrorArgs args)
        {
            AlertModule.Instance.SetPosition(AlertModule.ScreenPosition.Center, 50f);
            // Takes the name from args.TargetProduct instead of a ProductManager lookup by code.
            AlertModule.Instance.Show(string.Format("产品'{0}'下载错误:{1}", args.TargetProduct.Name, args.Error), 5f);
        }



        #region 保存显示的产品

        private void SavePrefs()
        {
            // Stores a list position, not a product code, so on the next start it selects whatever
            // product is at that position.
            PlayerPrefs.SetInt("_HUB_SELECTEDINDEX_", m_currentIndex);
        }

        private void LoadPrefs(out int index)
        {
            // -1 is returned when the key has never been saved, which onStart treats as having no
            // saved choice.
            index = PlayerPrefs.GetInt("_HUB_SELECTEDINDEX_", -1);
        }

        #endregion
    }
}
