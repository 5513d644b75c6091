/*
 * Shows one product as a tile whose icons and state widgets follow the product's state, tracks its
 * download progress and moves it along a DOTween path. Init stores the product, loads its three
 * icons from a JSON resource description and calls Refresh. OnDownloadStart runs a coroutine that
 * polls the download task every frame, sets the icon's fill from its progress and maps its state
 * code to a status label. MoveTo runs a coroutine that lerps the tile between two path percentages
 * and fades the name icon, raising OnMoving each frame and OnMoveFinish at the end. Only one move
 * runs at a time. Clicks raise OnSelect unless the product is downloading.
 */
using Assets.Scripts.Defines;
using Assets.Scripts.Logicals.Products;
using Assets.Scripts.Logicals.Products.Model;
using SolroRel.ABSystem;
using SolroRel.Core;
using SolroRel.Updater;
using DG.Tweening;
using Newtonsoft.Json;
using Cyvezo.Common;
using Cyvezo.NGUI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Assets.Scripts.Logicals.Hub.UI
{
    public class ProductItemUI : UIView
    {
        /// <summary>
        /// Receives the move's interpolation factor, from 0 at the start of a move to 1 at its end.
        /// </summary>
        public delegate void OnMovingDelegate(float progress);

        private struct Names 
        {
            public const string STATUS_LABEL = "label_state";
            public const string PRODUCT_ICON = "_icon";
            public const string ICON_DISABLED = "_icon_disabled";
            public const string NAME_ICON = "_name";
            public const string UNDOWNLOAD = "_undownloaded";
            public const string DOWNLOADED = "_downloaded";
        }

        //事件
        /// <summary>.
        /// 选择了
        /// </summary>
        public event Action<ProductItemUI> OnSelect;
        /// <summary>
        /// 移动中
        /// </summary>
        public event OnMovingDelegate OnMoving;
        /// <summary>
        /// 移动完成
        /// </summary>
        public event Action<ProductItemUI> OnMoveFinish;

        //data
        const int MAX_STATELENGTH = 20;

        UITexture m_productIcon;
        UITexture m_disabledIcon;
        UITexture m_nameIcon;
        UIWidget  m_downloadedRoot;
        UIWidget  m_undownloadedRoot;

        UILabel _stateLabel;

        Product _product;

        //移动状态变量
        Coroutine m_movingCoroutine = null;

        protected override void onAwake()
        {
            base.onAwake();


            this._stateLabel = GetNode<UILabel>(Names.STATUS_LABEL);
            if (this._stateLabel != null)
            {
                this._stateLabel.text = string.Empty;
            }

            m_productIcon = GetNode<UITexture>(Names.PRODUCT_ICON); //icon
            if(m_productIcon != null)
            {
                // Starts with the texture at "Hub/DevelopingProduct" and a horizontal fill of 0.
                // While the icon is of Filled type, nothing of it is drawn until SetProgress
                // raises the fill.
                m_productIcon.mainTexture = Singleton<global::Common.Assets.AssetLoader>.Instance.LoadTexture("Hub/DevelopingProduct", false);
                m_productIcon.fillDirection = UIBasicSprite.FillDirection.Horizontal;
                m_productIcon.fillAmount = 0;
            }

            m_disabledIcon = GetNode<UITexture>(Names.ICON_DISABLED);
            if(m_disabledIcon != null)
            {
            }

            m_nameIcon = GetNode<UITexture>(Names.NAME_ICON);
            if(m_nameIcon != null)
            {
            }

            // A missing state root is only logged and the tile keeps going, but Refresh
            // dereferences both roots and will then throw.
            m_undownloadedRoot = GetNode<UIWidget>(Names.UNDOWNLOAD);
            if (m_undownloadedRoot == null)
            {
                CyvezoDebug.LogError("ProductItemUI can't find _undownloaded UIWidget compont");
            }

            m_downloadedRoot = GetNode<UIWidget>(Names.DOWNLOADED);
            if (m_downloadedRoot == null)
            {
                CyvezoDebug.LogError("ProductItemUI can't find _downloaded UIWidget compont");
            }

            // The click handler sits on the tile's own GameObject, so a click anywhere on the tile
            // selects it.
            AddClickHandler(base.gameObject, OnProductClick);

            Show(true);
        }

        protected override void onUpdate()
        {
        }

        public Product Product
        {
            get
            {
                return _product;
            }
        }

        public void Init(Product product)
        {
            _product = product;
            SetIcons();
            Refresh();
        }

        /// <summary>
        /// Snaps the name icon fully visible or hidden. Moving fades it between these same two
        /// values from whatever alpha it has.
        /// </summary>
        public void SetCenterTarget(bool isCenterTarget)
        {
            m_nameIcon.alpha = isCenterTarget ? 1 : 0;
        }

        /// <summary>
        /// Downloading resets the fill to empty and horizontal so that progress redraws from 0.
        /// Downloaded switches to Simple, so fill no longer clips the icon. Undownloaded shows only
        /// the disabled icon.
        /// </summary>
        public void Refresh()
        {
            switch(_product.State)
            {
                case ProductState.Developing:
                    m_undownloadedRoot.cachedGameObject.SetActive(false);
                    m_downloadedRoot.cachedGameObject.SetActive(false);
                    m_disabledIcon.gameObject.SetActive(false);
                    m_productIcon.gameObject.SetActive(true);
                    break;
                case ProductState.Undownloaded:
                    m_undownloadedRoot.cachedGameObject.SetActive(true);
                    m_downloadedRoot.cachedGameObject.SetActive(false);
                    m_disabledIcon.gameObject.SetActive(true);
                    m_productIcon.gameObject.SetActive(false);
                    m_productIcon.type = UIBasicSprite.Type.Filled;
                    break;
                case ProductState.Downloading:
                    m_undownloadedRoot.cachedGameObject.SetActive(false);
                    m_downloadedRoot.cachedGameObject.SetActive(false);
                    m_disabledIcon.cachedGameObject.SetActive(true);
                    m_productIcon.gameObject.SetActive(true);
                    m_productIcon.type = UIBasicSprite.Type.Filled;
                    m_productIcon.fillDirection = UIBasicSprite.FillDirection.Horizontal;
                    m_productIcon.fillAmount = 0;
                    break;
                case ProductState.Downloaded:
                    m_undownloadedRoot.cachedGameObject.SetActive(false);
                    m_downloadedRoot.cachedGameObject.SetActive(true);
                    m_disabledIcon.gameObject.SetActive(false);
                    m_productIcon.gameObject.SetActive(true);
                    m_productIcon.type = UIBasicSprite.Type.Simple;
                    break;
            }
        }

        public void OnDownloadStart()
        {
            // The coroutine handle is not kept, so calling this twice runs two monitors on the
            // same task.
            StartCoroutine(MonitorDownload());
        }

        private IEnumerator MonitorDownload()
        {
            ITask downloadTask = _product.GetDownloadTask();
            string status = string.Empty;
            short code;
            string msg;
            // The loop polls once per frame while the task is TS_PENDING. The returned code is
            // cast to BTUpdater.STATE for the label, and a code that matches no case keeps the
            // previous status text.
            while (downloadTask.GetState(out code, out msg) == TaskStatus.TS_PENDING)
            {
                SetProgress(downloadTask.Progress);

                if (_stateLabel != null)
                {
                    BTUpdater.STATE s = (BTUpdater.STATE)code;

                    switch (s)
                    {
                        case BTUpdater.STATE.CHECK:
                            status = "检查中...";
                            break;
                        case BTUpdater.STATE.WAIT_FILE_LIST:
                            status = "下载文件列表...";
                            break;
                        case BTUpdater.STATE.DOWNLOADFILES:
                            status = "文件下载中...";
                            break;
                        case BTUpdater.STATE.UNZIP:
                            status = "解压中...";
                            break;
                        case BTUpdater.STATE.ANALYZE:
                            status = "分析中...";
                            break;
                        case BTUpdater.STATE.OPERATION:
                            status = "正在完成...";
                            break;
                    }

                    _stateLabel.text = status;
                }

                // Yielding a plain value makes Unity resume the coroutine on the next frame.
                yield return 1;
            }

            // Once the task leaves the pending state, the status text is cleared.
            if (_stateLabel != null)
            {
                _stateLabel.text = string.Empty;
            }
        }

        private void SetIcons()
        {
            // A product in development keeps the default texture and has no resource JSON to read.
            if(_product.State == ProductState.Developing)
            {
                return;
            }

            // UIResPath holds JSON with nameIcon, normalIcon and disabledIcon paths. Each one is
            // joined to the product root directory and then mapped through GetBundleName.
            ProductUIResData resData = JsonConvert.DeserializeObject<ProductUIResData>(_product.UIResPath);

            string productDir = ProductManager.GetProductRootDir();
            resData.nameIcon = FileVars.GetBundleName(Path.Combine(productDir, resData.nameIcon));
            resData.normalIcon = FileVars.GetBundleName(Path.Combine(productDir, resData.normalIcon));
            resData.disabledIcon = FileVars.GetBundleName(Path.Combine(productDir, resData.disabledIcon));

            // The three loads complete asynchronously and in any order, and a texture that fails
            // to load leaves that widget's current texture in place.
            LoadTexture(resData.nameIcon, (Texture tex) =>
            {
                if(tex != null)
                {
                    m_nameIcon.mainTexture = tex;
                }
            });
            LoadTexture(resData.normalIcon, (Texture tex) => 
            {
                if (tex != null)
                {
                    m_productIcon.mainTexture = tex; 
                    m_productIcon.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
                    // Keeps the texture's aspect ratio with width capped at 400. For example, a
                    // 512x256 texture gives a ratio of 2 and a width of 400, so the height follows
                    // at 200.
                    m_productIcon.aspectRatio = (float)tex.width / (float)tex.height;
                    m_productIcon.width = tex.width < 400 ? tex.width : 400;
                }
            });
            LoadTexture(resData.disabledIcon, (Texture tex) =>
            {
                if (tex != null)
                {
                    m_disabledIcon.mainTexture = tex;
                    m_disabledIcon.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
                    m_disabledIcon.aspectRatio = (float)tex.width / (float)tex.height;
                    m_disabledIcon.width = tex.width < 400 ? tex.width : 400;
                }
            });
        }

        /// <summary>
        /// Wraps AssetLoader2.Load so that a missing asset or one that is not a Texture is logged
        /// and reported as null, and callbacks only need a null check.
        /// </summary>
        private void LoadTexture(string path, Action<Texture> callback)
        {
            Singleton<AssetLoader2>.Instance.Load(path, new AssetLoader2.OnLoadCompleted((UnityEngine.Object asset) =>
                {
                    if(asset == null)
                    {
                        Assets.Scripts.Debugs.Log.Assets.PrintError("ProductItemUI 加载贴图失败:path={0}", path);
                        callback(null);
                        return;
                    }

                    Texture tex = asset as Texture;
                    if(tex == null)
                    {
                        Assets.Scripts.Debugs.Log.Assets.PrintError("ProductItemUI 加载贴图失败:不是一个Texutre类型。path={0}", path);
                        callback(null);
                        return;
                    }

                    callback(tex);
                    return;
                })
            );
        }

        void SetProgress(float progress)
        {
            m_productIcon.fillAmount = progress;
        }

        private void OnProductClick(GameObject go)
        {
            // Clicks are ignored while the product downloads, so no selection can open a detail
            // view mid-download.
            if(_product.State == ProductState.Downloading)
            {
                return;
            }

            Log("产品图标:{0} OnClick", _product.Name);

            if(OnSelect != null)
            {
                OnSelect(this);
            }
        }


        /// <summary>
        /// Jumps straight to the point at this percentage of the path's tween, with no animation
        /// and no events.
        /// </summary>
        public void SetPosition(DOTweenPath path, float percentage)
        {
            Tween t = path.GetTween();
            Vector3 pos = t.PathGetPoint(percentage);

            Trans.position = pos;
        }

        public void MoveTo(DOTweenPath path, float time, float fromPercentage, float toPercentage, bool movingToCenter)
        {
            // A move still running is stopped, and its OnMoveFinish is raised here because the
            // stopped coroutine never reaches its own. Listeners therefore get one finish for each
            // move that was started.
            if (m_movingCoroutine != null)
            {
                StopCoroutine(m_movingCoroutine);
                m_movingCoroutine = null;

                if (OnMoveFinish != null)
                {
                    OnMoveFinish(this);
                }
            }

            m_movingCoroutine = StartCoroutine(Moving(path, time, fromPercentage, toPercentage, movingToCenter));
        }

        private IEnumerator Moving(DOTweenPath path, float time, float fromPercentage, float toPercentage, bool movingToCenter)
        {
            // The starting alpha is captured once, so the fade runs from the icon's current alpha
            // toward 1 or 0, not from a fixed value.
            float percentage = fromPercentage;
            Tween tween = path.GetTween();

            float t = 0.0f;
            float factor = 0.0f;
            float alpha = m_nameIcon.alpha;

            while (true)
            {
                //更新factor
                factor = time > 0.0f ? t / time : 1.0f;
                // factor is t/time, clamped to 1, or 1 when time is 0 or negative. For example,
                // with time 0.5 after 0.25s, factor is 0.5 and the percentage lies halfway between
                // from and to.
                if (factor > 1.0f)
                {
                    factor = 1.0f;
                }

                //计算百分比
                percentage = Mathf.Lerp(fromPercentage, toPercentage, factor);

                Vector3 pos = tween.PathGetPoint(percentage);
                Trans.position = pos;

                m_nameIcon.alpha = movingToCenter ? Mathf.Lerp(alpha, 1.0f, factor) : Mathf.Lerp(alpha, 0.0f, factor);

                if (OnMoving != null)
                {
                    OnMoving(factor);
                }

                // Breaks only after a frame where t reaches time, so the final clamped position is
                // always applied; time 0 gives a single frame at the target.
                if (t >= time)
                {
                    break;
                }

                yield return 1;

                // t advances only after the yield, so the first frame is drawn at factor 0,
                // exactly at fromPercentage.
                t += Time.deltaTime;
            }

            // The last loop pass already reported factor 1, so listeners receive 1 twice at the
            // end of a move.
            if (OnMoving != null)
            {
                OnMoving(1.0f);
            }

            if (OnMoveFinish != null)
            {
                OnMoveFinish(this);
            }

            // The handle is cleared so that a later MoveTo does not raise OnMoveFinish a second
            // time for this completed move.
            m_movingCoroutine = null;
        }
    }

}
