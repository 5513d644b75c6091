/*
 * Finds a sticker result's Chinese and English pronunciation audio sources by node name once
 * resources load, and plays either one through the SoundManager on request.
 */
using Assets.Scripts.Logicals.ARplay;
using Assets.Scripts.Sys;
using Assets.Scripts.UI;
using SolroRel.ABSystem;
using Cyvezo.ARFramework;
using Cyvezo.Common;
using Cyvezo.NGUI;
using UnityEngine;

namespace Assets.Scripts.Logicals.Games.Sticker.ResultObjects
{
    /// <summary>
    /// 行为习惯类结果
    /// </summary>
    [AddComponentMenu("Games/魔法贴纸/行为习惯类结果")]
    public class Sticker_HabitResultObj : TrackableResultObject
    {
        #region  名称定义
        private class Names
        {
           public const string cn = "_中文发音";
           public const string en = "_英文发音";

        }
        #endregion

       
        private AudioSource m_cn;
        private AudioSource m_en;

        #region 生命周期函数

        protected override void _ResLoaded()
        {
            // Runs after the base handling so the loaded resource can be searched; a missing node
            // leaves its field null.
            base._ResLoaded();
            m_cn = this.SearchNode<AudioSource>(Names.cn);
            m_en = this.SearchNode<AudioSource>(Names.en);
        }

        public void PlayEn()
        {
            // Each play call goes through the shared SoundManager rather than playing the source
            // directly.
            Singleton<SoundManager>.Instance.Play(m_en);
        }

        public void PlayCn()
        {
            Singleton<SoundManager>.Instance.Play(m_cn);
        }

        #endregion
    }
}
