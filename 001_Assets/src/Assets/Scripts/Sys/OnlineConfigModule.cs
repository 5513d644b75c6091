/*
 * Fetches string key/value settings from a remote service and serves them to the game through one
 * singleton. OnInit creates the service and the OnlineConfigs holder, and Update asks the service
 * to refresh, with OnUpdatedCallback as the reply handler. On success, the reply dictionary
 * replaces the stored one, the module marks itself ready, OnlineConfigs is initialized and
 * OnUpdateSuccess fires. On failure, the error is logged, OnUpdateFail fires and the stored values
 * stay as they were. Until the first success, TryGet reports false and the indexer returns null.
 */
using Assets.Scripts.Sys.OnlineConfig;
using SolroRel.Net;
using SolroRel.Net.HttpRpc;
using Protocol.OnlineConfig;
using Cyvezo.Common;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Sys
{
    public class OnlineConfigModule : Singleton<OnlineConfigModule>
    {
        #region 事件系统
        /// <summary>
        /// 更新失败事件
        /// </summary>
        public delegate void UpdateFailHandler(string error);
        #endregion

        #region 字段
        private OnlineConfigService m_service;

        /// <summary>
        /// The reply dictionary from the last successful update; null until then.
        /// </summary>
        private Dictionary<string, string> m_dic;

        private OnlineConfigs m_configs;
        #endregion

        #region 字段
        private string m_requestPath;
        /// <summary>
        /// Set by the first successful update and never cleared in this class.
        /// </summary>
        private bool m_inited;
        #endregion


        #region Override
        protected override void OnInit(object param)
        {
            base.OnInit(param);
            m_service = new OnlineConfigService();
            m_configs = new OnlineConfigs();
        }

        protected override void OnUnInit()
        {
            m_service = null;
            base.OnUnInit();
        }

        protected override void OnDestroyInstance()
        {
            OnUpdateSuccess = null;
            OnUpdateFail = null;
            m_service = null;
            base.OnDestroyInstance();
        }
        #endregion

        #region 公共开放的接口
        
        /// <summary>
        /// 更新完成回调
        /// </summary>
        public event Action OnUpdateSuccess;

        /// <summary>
        /// 更新失败回调
        /// </summary>
        public event UpdateFailHandler OnUpdateFail;

        /// <summary>
        /// 更新配置
        /// </summary>
        public void Update()
        {
            // Needs OnInit to have run first: m_service is null before it and again after
            // OnUnInit.
            m_service.Update(OnUpdatedCallback);
        }
        
        /// <summary>
        /// 获取配置值
        /// </summary>
        public string this[string key]
        {
            get
            {
                if (!m_inited)
                    return null;
                // After a successful update, a key absent from the dictionary makes this throw
                // KeyNotFoundException; TryGet avoids that.
                return m_dic[key];
            }
        }

        /// <summary>
        /// 尝试获取配置
        /// </summary>
        /// <param name="key">配置名称</param>
        /// <param name="val">配置值</param>
        public bool TryGet(string key, out string val)
        {
            if(!m_inited)
            {
                val = null;
                return false;
            }
            return m_dic.TryGetValue(key, out val);
        }

        /// <summary>
        /// 获得Logger
        /// </summary>
        public static Cyvezo.Common.Logger Logger
        {
            get { return Singleton<OnlineConfigModule>.Instance.m_logger; }
        }
        #endregion

        #region 内部方法
        private void OnUpdatedCallback(bool success,string error, Dictionary<string, string> responseData)
        {
            if (!success)
            {
                LogError("更新失败:{0}",error);
                if (OnUpdateFail != null)
                    OnUpdateFail(error);
                return;
            }

            // State is set before m_configs.Init runs and before OnUpdateSuccess fires, so TryGet
            // calls made from either already see the new values.
            m_inited = true;
            m_dic = responseData;

            this.LogDebug("更新成功");

            //初始化OnlineConfigs的相关类
            m_configs.Init();

            Log("是否在审核状态={0}", OnlineConfigs.ReviewLock.InReview());

            if (OnUpdateSuccess != null)
                OnUpdateSuccess();
        }

        private void Save(string content)
        {
        }
        #endregion
    }
}
