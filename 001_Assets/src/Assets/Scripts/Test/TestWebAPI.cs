/*
 * A login and account test panel driven by a three-value state. onAwake pushes m_domain into
 * SystemVars.HttpRpcDomain. onStart then initializes logging, assets and an ApplicationMgr, and
 * calls reset to choose the state. The state is Logon if AuthApi already has a login. Otherwise it
 * is WaitLoginResult, with the login canvas shown and a one-shot OnLogon handler subscribed. In
 * Logon, OnGUI offers logout, activation of PRODUCT_CODE with m_activeCode, a nickname change and
 * a data refresh. In None it offers only a button that reopens the login canvas, and in
 * WaitLoginResult it draws nothing.
 */
using Assets.Scripts.Defines;
using Assets.Scripts.Sys.Net;
using SolroRel.Utils;
using Common;
using Cyvezo.Common;
using DG.Tweening;
using System;
using UnityEngine;

namespace Assets.Scripts.Test
{
    class TestWebAPI : MainThread
    {
        private const string PRODUCT_CODE = "10000";

        enum State
        {
            None,
            WaitLoginResult,
            Logon,
        }

        private State m_state;

        /// <summary>
        /// Read only once, in onAwake, so it must be set in the inspector before play starts.
        /// </summary>
        public string m_domain = String.Empty;
        public string m_mobile = String.Empty;
        public string m_activeCode = String.Empty;
        public string m_newNickName = String.Empty;
        private string m_smsCode = String.Empty;

        protected override void onAwake()
        {
            base.onAwake();
            m_state = State.None;
            // Set in onAwake, so the domain is in place before onStart creates the ApplicationMgr.
            SystemVars.HttpRpcDomain = m_domain;
        }

        protected override void onStart()
        {
            base.onStart();
            AppEntry.InitLogAndAssets();
            ApplicationMgr mgr = new ApplicationMgr(ApplicationMode.CPC, 0, ApplicationMgr.Version.Normal);
            mgr.Init(null);
            reset();
        }

        void OnGUI()
        {
            if (m_state == State.Logon)
            {
                if(GUILayout.Button("登出当前账户"))
                {
                    Singleton<NetManager>.Instance.AuthApi.Logout();
                    // Moves to None and subscribes the handler again, so the next successful login
                    // returns the panel to Logon.
                    m_state = State.None;
                    Singleton<NetManager>.Instance.AuthApi.OnLogon += m_authAPI_OnLogon;
                }

                // 进行激活了，
                if (!Singleton<NetManager>.Instance.UserApi.IsProductActive(PRODUCT_CODE))
                {
                    if (GUILayout.Button("激活测试"))
                    {
                        Singleton<NetManager>.Instance.UserApi.ActiveProduct(PRODUCT_CODE, m_activeCode, activeProductCallback);
                    }
                }
                else
                {
                    GUILayout.Label("已激活状态了");
                }

                if(GUILayout.Button("更改昵称"))
                {
                    Singleton<NetManager>.Instance.UserApi.UpdateNickName(m_newNickName);
                }

                if(GUILayout.Button("刷新信息"))
                {
                    Singleton<NetManager>.Instance.UserApi.RefreshAllData();
                }
            }
            else if(m_state == State.None)
            {
                if (GUILayout.Button("第一步：打开登录窗"))
                {
                    Singleton<NetManager>.Instance.AuthApi.ShowLoginCanvas(null);
                }
            }
        }

        /// <summary>
        /// Clears the SMS code and then chooses the state from whether AuthApi already has a login.
        /// </summary>
        private void reset()
        {
            m_smsCode = string.Empty;
            m_state = State.None;

            // 如果已经登录了
            if (Singleton<NetManager>.Instance.AuthApi.HasLogon)
            {
                // 展示各种功能
                m_state = State.Logon;
            }
            else
            {
                m_state = State.WaitLoginResult;

                // 监听登录结束，调到下一状态
                Singleton<NetManager>.Instance.AuthApi.OnLogon += m_authAPI_OnLogon;

                // 不是登录的状态，默认显示
                Singleton<NetManager>.Instance.AuthApi.ShowLoginCanvas(null);
            }
        }

        /// <summary>
        /// Moves to Logon and unsubscribes itself, so each subscription fires once. reset and the
        /// logout button are the places that subscribe it again.
        /// </summary>
        private void m_authAPI_OnLogon()
        {
            m_state = State.Logon;

            // 通知一次就消失了
            Singleton<NetManager>.Instance.AuthApi.OnLogon -= m_authAPI_OnLogon;
        }

        private void activeProductCallback(bool success, string error)
        {
        }
    }
}
