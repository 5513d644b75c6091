/*
 * Wires a contact-us window's send-message, close and mask controls, looking each one up by child
 * node name in onAwake and skipping any that are missing. Close and mask both call Pop on the
 * NGUIManager singleton.
 */
using Cyvezo.Common;
using Cyvezo.NGUI;
using System;
using UnityEngine;

namespace Assets.Scripts.Logicals.Hub.UI
{
    public class ContactUsUIPanel : UIPanelMonoAbstract
    {
        /// <summary>
        /// These names must match the prefab's child nodes exactly; a mismatch leaves that control
        /// unwired.
        /// </summary>
        private struct Names 
        {
            public const string SEND_MESSAGE_BUTTON = "_send_msg_btn";
            public const string CLOSE_BUTTON        = "_close_btn";
            public const string MASK                = "_mask";
        }

        Transform _sendMessageButton;
        Transform _closeButton;
        Transform _mask;

        protected override void onAwake()
        {
            base.onAwake();

            _sendMessageButton = GetNode(Names.SEND_MESSAGE_BUTTON);
            if (_sendMessageButton != null)
            {
                AddClickHandler(_sendMessageButton.gameObject, OnClickSendMessageButton);
            }

            _closeButton = GetNode(Names.CLOSE_BUTTON);
            if (_closeButton != null)
            {
                AddClickHandler(_closeButton.gameObject, OnClickCloseButton);
            }

            _mask = GetNode(Names.MASK);
            // Unity's Object-to-bool conversion is false for null and for destroyed objects, so
            // this check covers both cases.
            if(_mask)
            {
                AddClickHandler(_mask.gameObject, OnClickMask);
            }

        }

        protected override void OnInit()
        {
            base.OnInit();
            WinData.Mode = UIWindowShowMode.DoNothing;
            WinData.Type = UIWindowType.Normal;
        }

        protected override void OnInitWithParam(object param)
        {
            base.OnInitWithParam(param);
        }

        protected void OnClickSendMessageButton(GameObject go)
        {
        }

        protected void OnClickCloseButton(GameObject go)
        {
            Cyvezo.Common.Singleton<NGUIManager>.Instance.Pop();
        }

        protected void OnClickMask(GameObject go)
        {
            Cyvezo.Common.Singleton<NGUIManager>.Instance.Pop();
        }

    }
}
