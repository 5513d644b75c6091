/*
 * Shows the signed-in user's nickname and account in a window with close, logout and
 * background-mask controls. onAwake looks each control up by child node name and wires a click
 * handler only to the ones it finds. It then fills the two labels from the user API when the auth
 * API reports a logon, and leaves them empty otherwise. Close and mask each call Pop once on the
 * NGUIManager singleton. Logout calls Pop twice and then calls Logout on the auth API.
 */
using Assets.Scripts.Sys.Net;
using Cyvezo.NGUI;
using System;
using UnityEngine;

namespace Assets.Scripts.Logicals.Hub.UI
{
    public class AccountInfoUIPanel : UIPanelMonoAbstract
    {
        /// <summary>
        /// Child node names passed to GetNode; each must match the prefab hierarchy, or that
        /// control stays null and gets no handler.
        /// </summary>
        private struct Names 
        {
            public const string CLOSE_BUTTON    = "_close_btn";
            public const string EXIT_BUTTON     = "_exit_btn";
            public const string MASK            = "_mask";
            public const string NICKNAME_LABEL  = "_name";
            public const string ACCOUNT_LABEL   = "_account";
        }

        Transform _closeButton;
        Transform _exitButton;
        Transform _mask;
        UILabel   _nameLabel;
        UILabel   _accountLabel;

        protected override void onAwake()
        {
            base.onAwake();

            _closeButton = GetNode(Names.CLOSE_BUTTON);
            if (_closeButton != null)
            {
                AddClickHandler(_closeButton.gameObject, OnClickCloseButton);
            }

            _exitButton = GetNode(Names.EXIT_BUTTON);
            if(_exitButton != null)
            {
                AddClickHandler(_exitButton.gameObject, OnClickLogoutButton);
            }

            _mask = GetNode(Names.MASK);
            if (_mask != null)
            {
                AddClickHandler(_mask.gameObject, OnClickMask);
            }

            //refresh
            string nickname = string.Empty;
            string account = string.Empty;
            if (NetManager.Instance.AuthApi.HasLogon)
            {
                // The label named _account receives the user's Mobile value.
                account = NetManager.Instance.UserApi.User.Mobile;
                nickname = NetManager.Instance.UserApi.User.NickName;
            }
            _nameLabel = GetNode<UILabel>(Names.NICKNAME_LABEL);
            if(_nameLabel != null)
            {
                _nameLabel.text = nickname;
            }
            _accountLabel = GetNode<UILabel>(Names.ACCOUNT_LABEL);
            if(_accountLabel != null)
            {
                _accountLabel.text = account;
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

        /// <summary>
        /// The two Pop calls come before Logout, so both window changes are requested before the
        /// logout call starts.
        /// </summary>
        void OnClickLogoutButton(GameObject go)
        {
            //close all
            Cyvezo.Common.Singleton<NGUIManager>.Instance.Pop();
            Cyvezo.Common.Singleton<NGUIManager>.Instance.Pop();

            //logout
            Cyvezo.Common.Singleton<NetManager>.Instance.AuthApi.Logout();
        }

        void OnClickCloseButton(GameObject go)
        {
            Cyvezo.Common.Singleton<NGUIManager>.Instance.Pop();
        }

        void OnClickMask(GameObject go)
        {
            Cyvezo.Common.Singleton<NGUIManager>.Instance.Pop();
        }
    }
}
