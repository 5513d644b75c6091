/*
 * A confirmation popup for a recording, with left, right and close buttons. Callers set each
 * button's click handler, and the setter also activates that button. onAwake clears the message
 * text and logs each button node it cannot find, but skips a missing message node without logging.
 * OnInit marks the window as a popup with mode DoNothing.
 */
using SolroRel.ABSystem;
using System;
using Cyvezo.Common;
using Cyvezo.NGUI;

namespace Assets.Scripts.Logicals.Games.Sticker.UI
{
    class RecordConfirmUIPanel : UIPanelMonoAbstract
    {
        /// <summary>
        /// These child names are passed to GetNode and must match the node names in the panel's
        /// hierarchy.
        /// </summary>
        class Names
        {
            public const string MESSAGE = "Message";
            public const string TITLE = "Title";
            public const string RIGHT_BTN = "RightBtn";
            public const string LEFT_BTN = "LeftBtn";
            public const string CLOSE = "Close";
        }

        protected UILabel _lbMsg;
        private UISprite _spriteLButton;
        private UISprite _spriteRButton;
        protected UISprite _btnClose;

        protected override void onAwake()
        {
            base.onAwake();

            _lbMsg = this.GetNode<UILabel>(Names.MESSAGE);

            if (_lbMsg != null)
            {
                // The message is left empty, and none of the methods here fill it in.
                _lbMsg.text = string.Empty;
            }

            _spriteLButton = this.GetNode<UISprite>(Names.LEFT_BTN);
            if (_spriteLButton == null) CyvezoDebug.LogError("UIMessageBox can't find LeftBtn node");

            _spriteRButton = this.GetNode<UISprite>(Names.RIGHT_BTN);
            if (_spriteRButton == null) CyvezoDebug.LogError("UIMessageBox can't find RightBtn node");

            _btnClose = this.GetNode<UISprite>(Names.CLOSE);
            if (_btnClose == null) CyvezoDebug.LogError("UIMessageBox can't find closeBtn node");

        }

        protected override void OnInit()
        {
            base.OnInit();
            this.WinData.Mode = UIWindowShowMode.DoNothing;
            this.WinData.Type = UIWindowType.Popup;
        }

        protected override void OnInitWithParam(object param)
        {
            base.OnInitWithParam(param);
        }

        /// <summary>
        /// The close node must have been found in onAwake or this throws; the new handler replaces
        /// any earlier one.
        /// </summary>
        public void SetCloseCallBack(UIEventListener.VoidDelegate callBack)
        {
            NGUITools.SetActive(_btnClose.gameObject, true);
            UIEventListener.Get(_btnClose.gameObject).onClick = callBack;
        }


        /// <summary>
        /// Same rule for the left button: the node must exist, and each call replaces the previous
        /// handler.
        /// </summary>
        public void SetLeftBtnCallBack( UIEventListener.VoidDelegate callBack)
        {
            NGUITools.SetActive(_spriteLButton.gameObject, true);
            UIEventListener.Get(_spriteLButton.gameObject).onClick = callBack;
        }

        /// <summary>
        /// Same rule for the right button: the node must exist, and each call replaces the previous
        /// handler.
        /// </summary>
        public void SetRightBtnCallBack( UIEventListener.VoidDelegate callBack)
        {
            NGUITools.SetActive(_spriteRButton.gameObject, true);
            UIEventListener.Get(_spriteRButton.gameObject).onClick = callBack;
        }

    }
}
