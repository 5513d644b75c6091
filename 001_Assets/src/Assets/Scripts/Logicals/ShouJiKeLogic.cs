/*
 * Runs a tap-the-manhole-cover minigame in which hidden avatars peek out and sometimes jump out
 * and walk away. A tap, real or issued by an idle timer, picks a random avatar that is not already
 * walking and plays a short peek on both the avatar and the cover. A second tap during that peek
 * speeds up both animations and ensures the avatar goes back down. Without that tap, a random roll
 * may start the big jump-out, in which the avatar walks to a finish point on its own coroutine.
 * m_status gates which taps count, m_walkingList tracks the avatars still walking, and success
 * fireworks fire when the big cover clip ends while every avatar is walking.
 */
using Cyvezo;
using Cyvezo.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Cyvezo.NGUI;
using Assets.Scripts.Logicals;
using DG.Tweening;
using Assets.Scripts.Sys;


/**
 * 工作流：
 * 1 初始化，查找所有avatar对象
 * 2 监听点击
 * 3 点击时，随机选择一个没有在播放的下一个角色
 */


namespace Assets.Scripts.Logicals
{
    public class ShouJiKeLogic : MonoAbstract
    {
        public string m_coverGoName;//井盖对象名称
        public string m_jumpOutPosName;//探出去位置的对象名称
        public string m_finishWalkPosName;//走到这里表示走到终点的对象名称
        public List<string> m_avatarGoNameList = new List<string>();//avatar名称列表
        public string m_coverSmallAniStateName;// 井盖小动画名称
        public AnimationClip m_coverSmallClip;
        public string m_coverBigAniStateName;// 并盖大动画名称
        public AnimationClip m_coverBigClip;
        /// <summary>
        /// Compared with a uniform roll in [0, 1] using &lt;=, so 0.1 turns roughly one in ten
        /// untapped peeks into a big jump-out, and 1 turns every one.
        /// </summary>
        public float m_bigPlayProbability = 0.1f;//播放大动画的概率
        /// <summary>
        /// Together with the max below, bounds a uniform random delay in real seconds before an
        /// automatic tap; 2 and 5 mean 2 to 5 seconds after each re-arm.
        /// </summary>
        public float m_showTipMinIntervalWhenNoClick = 2;//无点击时提示的最小间隔
        public float m_showTipMaxIntervalWhenNoClick = 5;//无点击时提示的最大间隔
        /// <summary>
        /// Applied to both the cover and the avatar animators, but the small-peek wait still lasts
        /// the clip's full length, so a faster animation only finishes earlier inside that window.
        /// </summary>
        public float m_aniSpeedWhenBack = 1;//点击时动画加速到几倍速
        public ParticleSystem m_coverEffectWhenBack;
        public ParticleSystem m_successEffect;
        /// <summary>
        /// Null accepts a tap that starts a peek, Step1 turns a tap into a speed-up, and Step2
        /// ignores taps until the big cover clip has ended.
        /// </summary>
        public enum Status
        {
            Null,//正常状态
            Step1,//小探触发
            Step2,//大探触发
        }

        private List<ShouJiKe_Avatar> m_avatarList;//avatar集合
        private Animator m_coverAnimator;
        private Transform m_jumpOutPosRef;
        private Transform m_finishWalkPosRef;
        /// <summary>
        /// Avatars are added here when the big jump-out starts and removed by the walk-finish
        /// callback; entries are excluded from the random pick, and a full list means the game is
        /// won.
        /// </summary>
        private List<ShouJiKe_Avatar> m_walkingList;//正在向前走的avatar
        /// <summary>
        /// Scratch list that is cleared and refilled on every tap that starts a peek.
        /// </summary>
        private List<ShouJiKe_Avatar> m_listForRandom;
        /// <summary>
        /// Absolute realtimeSinceStartup deadline, so Time.timeScale does not affect it.
        /// </summary>
        private float m_nextTimeToTip;//下一次点击遮罩时间，超过这个时间则点击

        private ShouJiKe_Avatar m_currentAvatar;
        private Status m_status;
        private bool m_clickedInStep1;
        private AudioSource m_clickAudio;

        protected override void onAwake()
        {
            base.onAwake();
        }

        protected override void onStart()
        {
            base.onStart();
            Init();
        }

        protected override void onEnable()
        {
            base.onEnable();
            // Re-arms on enable so that an old deadline does not fire an automatic tap right away.
            CalNextTipTime();
        }

        protected override void onDisable()
        {
            // Hides every avatar and returns the cover to idle. It relies on the lists and
            // animator that Init sets up in onStart.
            _Reset();
            base.onDisable();
        }

        protected override void onUpdate()
        {
            base.onUpdate();
            // The deadline is only checked in Null. If it passes during a peek, the coroutines
            // that end Step1 or Step2 re-arm it before it is looked at again.
            if (m_status == Status.Null && Time.realtimeSinceStartup > m_nextTimeToTip)
            {
                Log("长时间无点击，自动点击一次");
                // Re-armed here: with every avatar out the tap picks nobody, and nothing else re-arms it.
                CalNextTipTime();
                // The sender is never read, so an automatic tap behaves exactly like a real one,
                // click sound included.
                OnCoverClick(null);
            }
        }

        /// <summary>
        /// Collects the avatars in the order of the name list, skipping any missing name with a
        /// warning. It then finds the cover, which supplies both the animator and the click target.
        /// </summary>
        private void Init()
        {
            m_status = Status.Null;
            m_clickedInStep1 = false;

            m_avatarList = new List<ShouJiKe_Avatar>();
            m_walkingList = new List<ShouJiKe_Avatar>();
            m_listForRandom = new List<ShouJiKe_Avatar>();

            Transform tempTrans = null;
            foreach (string name in m_avatarGoNameList)
            {
                tempTrans = Trans.FindRecursively(name);
                if (tempTrans == null)
                {
                    LogWarning("未找到名为{0}的avatar", name);
                    continue;
                }

                ShouJiKe_Avatar avatar = tempTrans.GetComponent<ShouJiKe_Avatar>();
                if (avatar == null)
                {
                    LogWarning("未找到名为{0}的ShouJiKe_Avatar组件", name);
                    continue;
                }

                m_avatarList.Add(avatar);
            }

            tempTrans = Trans.FindRecursively(m_coverGoName);
            if (tempTrans == null)
            {
                LogWarning("未找到井盖的对象");
            }
            else
            {
                m_coverAnimator = tempTrans.GetComponent<Animator>();
                var uieventlistener = UIEventListener.Get(tempTrans.gameObject);
                uieventlistener.onClick += OnCoverClick;
            }

            m_jumpOutPosRef = Trans.FindRecursively(m_jumpOutPosName);
            m_finishWalkPosRef = Trans.FindRecursively(m_finishWalkPosName);
            // These lookups use fixed child names and overwrite whatever was assigned to the
            // effect fields in the inspector.
            m_coverEffectWhenBack = Trans.FindRecursively("_CoverEffect_").GetComponent <ParticleSystem>();
            m_successEffect = Trans.FindRecursively("_SuccessFireworks_").GetComponent<ParticleSystem>();
            m_clickAudio = Trans.FindRecursively("_Click_").GetComponent<AudioSource>();
        }

        /// <summary>
        /// avatar._Reset activates each avatar before it is hidden again, so each one ends at idle
        /// at its local origin. Deactivating it also ends any walk coroutine, so no late finish
        /// callback arrives.
        /// </summary>
        private void _Reset()
        {
            m_currentAvatar = null;
            m_status = Status.Null;
            m_clickedInStep1 = false;
            m_walkingList.Clear();
            foreach (var avatar in m_avatarList)
            {
                avatar._Reset();
                avatar.gameObject.SetActive(false);
            }

            m_coverAnimator.speed = 1;
            m_coverAnimator.CrossFade("待机", 0.1f);
        }

        void OnCoverClick(GameObject go)
        {
            // The sound plays on every tap, including taps that are then ignored in Step2 or when
            // no avatar is free.
            Singleton<SoundManager>.Instance.Play(m_clickAudio);
            switch (m_status)
            {
                case Status.Null:
                    // Every avatar is out walking, so there is nobody left to pick.
                    if (m_avatarList.Count == m_walkingList.Count)
                    {
                        return;
                    }

                    m_listForRandom.Clear();
                    foreach (var avatar in m_avatarList)
                    {
                        if (m_walkingList.Contains(avatar))
                        {
                            continue;
                        }

                        m_listForRandom.Add(avatar);
                    }
                    // The integer Range excludes its max. With 3 avatars and 1 walking, there are
                    // 2 candidates and the index is 0 or 1.
                    int index = UnityEngine.Random.Range(0, m_listForRandom.Count);
                    m_currentAvatar = m_listForRandom[index];
                    m_currentAvatar.Show(true);
                    m_currentAvatar.PlaySmall();
                    m_coverAnimator.Play(m_coverSmallAniStateName);
                    // The coroutine sets Step1 synchronously before its first yield, so a second
                    // tap right after this one is already treated as a speed-up.
                    StartCoroutine(WaitCoverSmallFinish());
                    break;
                case Status.Step1:
                    // Read after the peek wait; a tap during the peek rules out the big jump-out
                    // roll.
                    m_clickedInStep1 = true;
                    m_coverAnimator.speed = m_aniSpeedWhenBack;
                    m_currentAvatar.SetAnimatorSpeed(m_aniSpeedWhenBack);
                    m_coverEffectWhenBack.gameObject.SetActive(true);
                    m_coverEffectWhenBack.Play(true);
                    Log("加速");
                    break;
                case Status.Step2:
                    break;
            }
        }

        private void CalNextTipTime()
        {
            m_nextTimeToTip = Time.realtimeSinceStartup + UnityEngine.Random.Range(m_showTipMinIntervalWhenNoClick, m_showTipMaxIntervalWhenNoClick);
        }

        /// <summary>
        /// Waits out the small cover clip, then restores normal speed. If there was no tap, it may
        /// escalate to the big jump-out; otherwise it hides the avatar, returns to Null and re-arms
        /// the idle timer.
        /// </summary>
        IEnumerator WaitCoverSmallFinish()
        {
            m_status = Status.Step1;
            m_clickedInStep1 = false;

            yield return new WaitForSeconds(m_coverSmallClip.length);

            m_currentAvatar.SetAnimatorSpeed(1);
            m_coverAnimator.speed = 1;

            if (!m_clickedInStep1)
            {
                float rand = UnityEngine.Random.Range(0f, 1f);
                if (rand <= m_bigPlayProbability)
                {
                    Log("随机到大探啦");
                    // Added before PlayBig starts, so later taps cannot pick this avatar while it
                    // is out.
                    m_walkingList.Add(m_currentAvatar);
                    m_currentAvatar.PlayBig(m_jumpOutPosRef, m_finishWalkPosRef, OnAvatarPlayBigFinish);
                    m_coverAnimator.Play(m_coverBigAniStateName);
                    StartCoroutine(WaitCoverBigFinish());
                    m_status = Status.Step2;
                    yield break;
                }
            }

            m_status = Status.Null;
            m_currentAvatar.Show(false);
            m_currentAvatar = null;
            CalNextTipTime();
        }

        /// <summary>
        /// Only the cover timing ends here; the avatar keeps walking on its own coroutine. With 3
        /// avatars, if two are still walking plus this one, the count is 3 == 3 and the fireworks
        /// play.
        /// </summary>
        IEnumerator WaitCoverBigFinish()
        {
            yield return new WaitForSeconds(m_coverBigClip.length);

            m_currentAvatar = null;

            if (m_walkingList.Count == m_avatarList.Count)
            {
                LogError("胜利");
                ShowSuccessEffect(true);
            }
            m_status = Status.Null;
            CalNextTipTime();
        }

        /// <summary>
        /// Called from the avatar's walk coroutine when it reaches the finish, which frees it for
        /// later picks.
        /// </summary>
        private void OnAvatarPlayBigFinish(ShouJiKe_Avatar avatar)
        {
            m_walkingList.Remove(avatar);
            Log("avatar {0} 走到终点，移除", avatar.name);
        }

        /// <summary>
        /// Seconds the fireworks stay visible before they are hidden automatically.
        /// </summary>
        public float m_successEffectDuration = 4;
        Coroutine m_coroutine_waitToDisableSuccessEffect; 
        IEnumerator WaitToDisableSuccessEffect()
        {
            yield return new WaitForSeconds(m_successEffectDuration);
            ShowSuccessEffect(false);
        }

        /// <summary>
        /// Showing while the effect is already active first runs the hide path, which cancels the
        /// pending disable, so the timer restarts from zero. Hiding stops that timer, stops the
        /// particles and deactivates the object.
        /// </summary>
        void ShowSuccessEffect(bool show)
        {
            if (show)
            {
                if (m_successEffect.gameObject.activeSelf)
                {
                    ShowSuccessEffect(false);
                }
                m_successEffect.gameObject.SetActive(true);
                m_successEffect.Play(true);
                m_coroutine_waitToDisableSuccessEffect = StartCoroutine(WaitToDisableSuccessEffect());
            }
            else
            {
                if (m_coroutine_waitToDisableSuccessEffect != null)
                {
                    StopCoroutine(m_coroutine_waitToDisableSuccessEffect);
                    m_coroutine_waitToDisableSuccessEffect = null;
                }
                m_successEffect.Stop(true);
                m_successEffect.gameObject.SetActive(false);
            }
        }
    }
}
