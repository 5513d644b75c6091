/*
 * Shows one product's title and description in a popup, with download, play and delete buttons
 * that are shown, hidden or enabled according to the product's state. After the panel is created,
 * Init must be called with a product. Refresh then uses _product and every cached control without
 * null checks. Download hides the panel and starts the product's download. Play asks the current
 * scene, as a HubScene, to enter the game by product code. Delete opens a confirmation box whose
 * left button deletes the product and shows an alert, while the right button only closes the box.
 */
using Assets.Scripts.Logicals.Products;
using Assets.Scripts.Logicals.Products.Model;
using Cyvezo.Common;
using Cyvezo.NGUI;
using System;
using UnityEngine;

namespace Assets.Scripts.Logicals.Hub.UI
{
    class ProductDetailUIPanel : UIPanelMonoAbstract
    {
        private struct Names 
        {
            public const string BTN_DOWNLOAD    = "_downloadBtn";
            /// <summary>
            /// GetNode needs an exact match, non-ASCII characters included, or the cancel button is
            /// never wired.
            /// </summary>
            public const string BTN_CANCEL      = "_取消";
            public const string LABEL_CONTENT   = "_description";
            public const string BTN_PLAY        = "_play";
            public const string LABEL_TITLE     = "_title";
            public const string MASK            = "_mask";
            public const string ICON_LOADING    = "_loading";
            public const string BTN_DEL         = "btn_del";
        }

        UIButton _downloadBtn;
        UIButton _cancelBtn;

        UILabel  _descLabel;
        UIButton _playBtn;
        UIButton _btn_del;
        UILabel  _titleLabel;

        Product _product;

        GameObject _loadingIcon;

        protected override void onAwake()
        {
            base.onAwake();

            // This one variable is reused for the loading icon and then the mask, because neither
            // Transform is kept.
            Transform trans = null;

            _downloadBtn = GetNode<UIButton>(Names.BTN_DOWNLOAD);
            if (_downloadBtn != null)
            {
                AddClickHandler(_downloadBtn.gameObject, OnDownLoadBtnClick);
            }
            _cancelBtn = GetNode<UIButton>(Names.BTN_CANCEL);
            if (_cancelBtn != null)
            {
                AddClickHandler(_cancelBtn.gameObject, OnCancelBtnClick);
            }

            trans = GetNode(Names.ICON_LOADING);
            if (trans != null)
            {
                _loadingIcon = trans.gameObject;
            }

            // The description and title labels are not null-checked here, but Refresh writes to
            // both of them directly.
            _descLabel = GetNode<UILabel>(Names.LABEL_CONTENT);

            _playBtn = GetNode<UIButton>(Names.BTN_PLAY);
            if(_playBtn != null)
            {
                AddClickHandler(_playBtn.gameObject, OnPlayBtnClick);
            }

            _btn_del = GetNode<UIButton>(Names.BTN_DEL);
            if(_btn_del != null)
            {
                AddClickHandler(_btn_del.gameObject, OnDelBtnClick);
            }

            _titleLabel = GetNode<UILabel>(Names.LABEL_TITLE);

            trans = GetNode(Names.MASK);
            if (trans != null)
            {
                AddClickHandler(trans.gameObject, OnMaskClick);
            }
        }

        protected override void OnInit()
        {
            base.OnInit();
            WinData.Mode = UIWindowShowMode.DoNothing;
            WinData.Type = UIWindowType.Popup;
        }

        /// <summary>
        /// Call this only after onAwake has run, because Refresh depends on the controls cached
        /// there.
        /// </summary>
        public void Init(Product product)
        {
            _product = product;

            Refresh();
        }

        private void Refresh()
        {
            //更新文本
            _titleLabel.text = _product.Name;
            string desc = _product.Description;
            // Adds the two-space indent only once. For example, "Hello" becomes "  Hello", while "
            // Hello" stays as it is. Description must not be null, because StartsWith is called on
            // it.
            if(!desc.StartsWith("  "))
            {
                desc = "  " + desc;
            }
            _descLabel.text = desc;
            _loadingIcon.SetActive(false);

            switch (_product.State)
            {
                // A product in development shows play and delete but disabled, and hides download.
                case ProductState.Developing:
                    _downloadBtn.gameObject.SetActive(false);

                    _playBtn.isEnabled = false;
                    _btn_del.isEnabled = false;

                    ShowPlayBtns(true);
                    break;
                case ProductState.Undownloaded:
                    _downloadBtn.gameObject.SetActive(true);
                    ShowPlayBtns(false);
                    break;
                // The loading icon is shown and every action button is hidden. The state is also
                // logged as an error, because this panel is not expected to open for a product
                // that is downloading.
                case ProductState.Downloading:
                    _loadingIcon.SetActive(true);
                    _downloadBtn.gameObject.SetActive(false);
                    ShowPlayBtns(false);
                    LogError("正在下载中的产品，不应该显示细节面板");
                    break;
                case ProductState.Downloaded:
                    _downloadBtn.gameObject.SetActive(false);
                    _playBtn.isEnabled = true;
                    _btn_del.isEnabled = true;
                    ShowPlayBtns(true);
                    break;
            }
        }

        /// <summary>
        /// Play and delete are always shown or hidden together.
        /// </summary>
        void ShowPlayBtns(bool show)
        {
            _playBtn.gameObject.SetActive(show);
            _btn_del.gameObject.SetActive(show);
        }

        void OnMaskClick(GameObject go)
        {
            Show(false);
        }

        void OnCancelBtnClick(GameObject go)
        {
            Show(false);
        }

        void OnDownLoadBtnClick(GameObject go)
        {
            // The panel is hidden before the download starts, so it no longer covers the item
            // whose progress is shown.
            Show(false);
            _product.StartDownload();
        }

        void OnPlayBtnClick(GameObject go)
        {
            // The as cast yields null when the current scene is not a HubScene, and the next line
            // would then throw, so play works only in the hub scene.
            HubScene hubscene = Singleton<SceneMgr>.Instance.Current as HubScene;

            hubscene.EnterGame(_product.Code);

            Show(false);
        }

        void OnDelBtnClick(GameObject go)
        {
            string strText = "提示：删除资源后需要重新下载才能使用本产品";

            UIMessageBox box = Singleton<NGUIManager>.Instance.Push<UIMessageBox>("Prefabs/UI/Hub/DelProductConfirm", strText);

            // Confirm pops the message box first, then deletes the product and hides this panel.
            // Last, it shows a centered alert, passing 50 and 3 as given.
            box.SetLeftBtnCallBack(null, null, (go2) =>
            {
                Singleton<NGUIManager>.Instance.Pop();

                _product.Delete();

                Show(false);

                Singleton<AlertModule>.Instance.SetPosition(AlertModule.ScreenPosition.Center, 50);
                Singleton<AlertModule>.Instance.Show("删除成功", 3);
            });

            // Cancel only pops the message box and leaves the product and this panel unchanged.
            box.SetRightBtnCallBack(null, null, (go2) =>
            {
                Singleton<NGUIManager>.Instance.Pop();
            });
        }
    }

}
