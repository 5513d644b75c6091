/*
 * Message box popup pushed through NGUIManager: the param is the message text; the left and right
 * buttons get their callbacks (and optionally a sprite of an atlas) from the caller, who pops the
 * box in them. The close button pops the box and then runs the close callback.
 */
using System;
using UnityEngine;
using Cyvezo.Common;

namespace Cyvezo.NGUI
{
    public class UIMessageBox : UIPanelMonoAbstract
    {
        private class Names
        {
            public const string MESSAGE = "Message";
            public const string TITLE = "Title";
            public const string RIGHT_BTN = "RightBtn";
            public const string LEFT_BTN = "LeftBtn";
            public const string CLOSE = "Close";
        }

        protected UILabel _lbMsg;
        protected UISprite _spriteLButton;
        protected UISprite _spriteRButton;
        protected UISprite _btnClose;

        private Action _onCloseCallback;

        protected override void onAwake()
        {
            base.onAwake();

            _lbMsg = GetNode<UILabel>(Names.MESSAGE);
            if (_lbMsg != null)
            {
                _lbMsg.text = string.Empty;
            }

            _spriteLButton = GetNode<UISprite>(Names.LEFT_BTN);
            _spriteRButton = GetNode<UISprite>(Names.RIGHT_BTN);

            _btnClose = GetNode<UISprite>(Names.CLOSE);
            if (_btnClose != null)
            {
                AddClickHandler(_btnClose.gameObject, OnCloseBtnClick);
            }
        }

        protected override void OnInit()
        {
            base.OnInit();
            WinData.Mode = UIWindowShowMode.DoNothing;
            WinData.Type = UIWindowType.Popup;
        }

        protected override void OnInitWithParam(object param)
        {
            base.OnInitWithParam(param);
            if (_lbMsg != null)
            {
                _lbMsg.text = param as string ?? string.Empty;
            }
        }

        public virtual void SetLeftBtnCallBack(UIAtlas atlas, string spriteName, UIEventListener.VoidDelegate callBack)
        {
            SetButton(_spriteLButton, atlas, spriteName, callBack);
        }

        public virtual void SetRightBtnCallBack(UIAtlas atlas, string spriteName, UIEventListener.VoidDelegate callBack)
        {
            SetButton(_spriteRButton, atlas, spriteName, callBack);
        }

        public void SetCloseCallback(Action callback)
        {
            _onCloseCallback = callback;
        }

        private void SetButton(UISprite button, UIAtlas atlas, string spriteName, UIEventListener.VoidDelegate callBack)
        {
            if (button == null)
            {
                LogError("按钮节点不存在，无法设置回调");
                return;
            }
            // 只有同时给出图集和图片名才替换按钮图片
            if (atlas != null && !string.IsNullOrEmpty(spriteName))
            {
                button.atlas = atlas;
                button.spriteName = spriteName;
            }
            NGUITools.SetActive(button.gameObject, true);
            UIEventListener.Get(button.gameObject).onClick = callBack;
        }

        private void OnCloseBtnClick(GameObject go)
        {
            Singleton<NGUIManager>.Instance.Pop();

            if (_onCloseCallback != null)
            {
                _onCloseCallback();
            }
        }
    }
}
