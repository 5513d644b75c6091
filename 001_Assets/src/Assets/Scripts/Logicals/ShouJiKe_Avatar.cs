/*
 * Drives one avatar's animator, found among its children, through the idle, small-peek, big
 * jump-out and walk states on request from the cover logic. PlayBig waits out the big clip, places
 * the animator's transform at the jump-out point and moves it every frame straight toward the
 * finish. When it arrives, it invokes the callback, resets and hides itself. A collider on the
 * animator object is disabled at wake.
 */
using DG.Tweening;
using Cyvezo;
using Cyvezo.Common;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//需要的设定：
// idle动画、预备动画、探出动画、行走动画
namespace Assets.Scripts.Logicals
{
    public class ShouJiKe_Avatar : MonoAbstract
    {
        public string m_idleAniStateName;//维持动画名称
        public string m_smallAniStateName;//小探出动画状态
        public string m_bigAniStateName;//大探出动画状态
        public AnimationClip m_bigClip;
        public string m_walkAniStateName;//walk循环动画名称
        public float m_finishWalkDistance = 0.1f;//离终点多近时算走到终点
        public float m_walkSpeed;//走路速度
        public string m_successAniStateName;//成功之后播放的动画
        /// <summary>
        /// Receives the avatar that finished walking, so one handler can serve every avatar.
        /// </summary>
        public delegate void BigPlayFinishMoveDelegate(ShouJiKe_Avatar sender);

        Animator m_animator;
        Transform m_animatorTrans;

        protected override void onAwake()
        {
            base.onAwake();
            m_animator = GetComponentInChildren<Animator>();
            m_animatorTrans = m_animator.transform;
            Collider collider = m_animatorTrans.GetComponent<Collider>();
            if (collider != null)
            {
                collider.enabled = false;
            }
        }

        protected override void onStart()
        {
            base.onStart();
        }

        /// <summary>
        /// Activates the object first so the idle crossfade applies. It then moves the animator
        /// child back to the parent's origin, undoing the walk.
        /// </summary>
        public void _Reset()
        {
            gameObject.SetActive(true);
            m_animator.speed = 1;
            m_animator.CrossFade(m_idleAniStateName,0);
            m_animatorTrans.localPosition = Vector3.zero;
        }

        public void SetAnimatorSpeed(float speed)
        {
            m_animator.speed = speed;
        }

        public void PlayBig(Transform jumpOutPosRef,Transform moveFinishPosRef,BigPlayFinishMoveDelegate finishMoveCallback)
        {
            m_animator.Play(m_bigAniStateName);
            StartCoroutine(WaitBigFinish(jumpOutPosRef,moveFinishPosRef,finishMoveCallback));
        }

        public void Show(bool show)
        {
            gameObject.SetActive(show);
        }

        public void PlaySmall()
        {
            m_animator.Play(m_smallAniStateName);
        }

        public void PlaySuccess()
        {
            StopAllCoroutines();
            m_animator.CrossFade(m_successAniStateName, 0.1f);
        }

        /// <summary>
        /// yield return 1 waits one frame, so the walk state starts before the transform is moved
        /// to the jump-out point.
        /// </summary>
        IEnumerator WaitBigFinish(Transform jumpOutPosRef, Transform moveFinishPosRef, BigPlayFinishMoveDelegate finishMoveCallback)
        {
            yield return new WaitForSeconds(m_bigClip.length);
            m_animator.Play(m_walkAniStateName);

            yield return 1;

            m_animatorTrans.position = jumpOutPosRef.position;
            while (true)
            {
                // Progress is the z coordinate in the finish transform's local space: negative
                // means short of it, and zero or more means at or past it.
                Vector3 pos = moveFinishPosRef.InverseTransformPoint(m_animatorTrans.position);
                float distance = pos.z;

                //在目标点后
                if (distance >= 0)
                {
                    // The callback runs before _Reset and Show(false), so the logic removes the
                    // avatar from its walking list while it is still active.
                    if (finishMoveCallback != null)
                    {
                        finishMoveCallback(this);
                    }
                    _Reset();
                    Show(false);
                    yield break;
                }
                else
                {
                    distance *= -1;
                }

                //在附近
                if (distance <= m_finishWalkDistance)
                {
                    if (finishMoveCallback != null)
                    {
                        finishMoveCallback(this);
                    }
                    _Reset();
                    Show(false);
                    yield break;
                }

                // The direction comes from the two reference points, not from the current
                // position, so the path is a fixed straight line. A walkSpeed of 2 at 60 fps moves
                // about 0.033 units per frame.
                Vector3 dir = (moveFinishPosRef.position - jumpOutPosRef.position).normalized;
                m_animatorTrans.position += dir * m_walkSpeed * Time.deltaTime;
                yield return 1;
            }
        }
    }
}
