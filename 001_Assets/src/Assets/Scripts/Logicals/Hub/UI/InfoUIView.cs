/*
 * Slides an account summary panel in and out with a TweenPosition, showing the user's nickname and
 * masked mobile number, with refresh and logout buttons. A four-value status tracks the tween:
 * OnShow moves to Showing or Hiding, and the finish callbacks move it to Shown or Hidden. Repeated
 * requests in the same direction are ignored. The game object is deactivated only after the hide
 * tween finishes, so the slide-out stays visible. The refresh button is throttled to once per 60
 * seconds. Logging out or clicking the mask hides the panel.
 */
using UnityEngine;
using Cyvezo.NGUI;
using Assets.Scripts.Sys.Net.Model;
using Assets.Scripts.Sys.Net;
using Cyvezo.Common;

namespace Assets.Scripts.Logicals.Hub.UI
{
    /// <summary>
    /// UI概要面板：方便查看当前版本，登出帐号等
    /// </summary>
    public class InfoUIView : Cyvezo.NGUI.UIPanelMonoAbstract
    {
        public GameObject m_mobileGo;
        public GameObject m_nickNameGo;
        public Transform m_aniRoot;
        public GameObject m_clickToHideMask;
        public GameObject m_refreshBtnGo;
        public GameObject m_logoutBtnGo;
        public AnimationCurve m_showCurve;
        public AnimationCurve m_hideCurve;
        public GameObject m_bgForWidthCalculation;

        [Header("动画参数等")]
        public float m_showDuration = 1f;
        public float m_aniDeltaX = 2f;

        /// <summary>
        /// Starts as Hidden in onAwake, and the tween is disabled there, so nothing animates until
        /// a show request arrives.
        /// </summary>
        private Status m_status;
        private TweenPosition m_tweenPos;
        private UILabel m_mobileLabel;
        private UILabel m_nickNameLabel;
        private UIButton m_refreshBtn;

        /// <summary>
        /// Starting at float.MinValue makes the first interval in RefreshClick huge, so the first
        /// refresh is never throttled.
        /// </summary>
        private float m_last_refreshTime = float.MinValue;
        protected override void onAwake()
        {
            base.onAwake();
            m_status = Status.Hidden;
            m_mobileLabel = m_mobileGo.GetComponent<UILabel>();
            m_nickNameLabel = m_nickNameGo.GetComponent<UILabel>();
            m_refreshBtn = m_refreshBtnGo.GetComponent<UIButton>();
            m_refreshBtn.isEnabled = true;
            AddClickHandler(m_logoutBtnGo, LogoutBtnClick);
            AddClickHandler(m_clickToHideMask, HideMaskClick);
            AddClickHandler(m_refreshBtnGo, RefreshClick);

            m_tweenPos = m_aniRoot.GetComponent<TweenPosition>();
            m_tweenPos.duration = m_showDuration;

            if (m_bgForWidthCalculation != null)
            {
                //由于面板上的所有可控制件中，有一部分位置是右对齐的，当面板向左右移动时，他们也会偏移。
                //此处我们做动画可以粗暴地直接向右边移动一个背景的宽度为目标，即可完全移动见不到面板。

                UIWidget wgt = m_bgForWidthCalculation.GetComponent<UIWidget>();

                // With a background 400 wide and m_aniDeltaX of 2, the tween target x becomes 402;
                // the extra delta pushes the panel slightly past its own width.
                m_tweenPos.to.x = wgt.width + m_aniDeltaX;
                Log($"移动的宽度={m_tweenPos.to.x}");
            }

            m_tweenPos.enabled = false;
            Show(false);
        }

        protected override void OnShow(bool show)
        {
            if (show)
            {
                // The object is activated before the guard, so a show request also reactivates a
                // panel that is already Shown or Showing.
                gameObject.SetActive(true);
                if (m_status == Status.Shown || m_status==Status.Showing)
                {
                    return;
                }
                // NGUI's SetOnFinished replaces the previous finish callback, so a show that
                // interrupts a hide drops OnHideTweenFinish, and the object is not deactivated
                // afterwards.
                m_tweenPos.SetOnFinished(OnShowTweenFinish);
                m_tweenPos.animationCurve = m_showCurve;
                m_tweenPos.PlayForward();
                m_status = Status.Showing;
            }
            else
            {
                if (m_status == Status.Hidden || m_status == Status.Hiding)
                {
                    return;
                }
                // Show plays the tween forward with the show curve, and hide plays the same tween
                // in reverse with the hide curve.
                m_tweenPos.SetOnFinished(OnHideTweenFinish);
                m_tweenPos.animationCurve = m_hideCurve;
                m_tweenPos.PlayReverse();
                m_status = Status.Hiding;
            }
        }

        public void Refresh(User user)
        {
            string nickName = user.NickName;
            // A null or empty nickname is replaced with a "nickname not set" placeholder.
            if (string.IsNullOrEmpty(nickName))
            {
                nickName = "未设置昵称";
            }

            m_nickNameLabel.text = nickName;

            SetMobile(user.Mobile);
        }

        /// <summary>
        /// Keeps the first three and last four characters and masks the middle with four asterisks,
        /// so 12345678901 becomes 123****8901. Substring throws if the string has fewer than four
        /// characters.
        /// </summary>
        private void SetMobile(string mobile)
        {
            string start = mobile.Substring(0, 3);
            string end = mobile.Substring(mobile.Length - 4);
            string number = $"{start}****{end}";

            m_mobileLabel.text = number;
        }

        private void OnShowTweenFinish()
        {
            Log($"显示完毕");
            m_status = Status.Shown;
        }

        private void OnHideTweenFinish()
        {
            Log($"隐藏完毕");
            gameObject.SetActive(false);
            m_status = Status.Hidden;
        }

        private void RefreshClick(GameObject go)
        {
            float interval = Time.time - m_last_refreshTime;
            // Time.time is in seconds, so a second click within a minute only shows a centred
            // two-second alert and sends no request. The timestamp is updated only when a request
            // is actually sent.
            if (interval < 60)
            {
                AlertModule.Instance.SetPosition(AlertModule.ScreenPosition.Center, 50);
                AlertModule.Instance.Show($"刷新太频繁，请休息一会儿再试", 2f);
                return;
            }
            NetManager.Instance.UserApi.RefreshAllData();
            m_last_refreshTime = Time.time;

        }

        private void HideMaskClick(GameObject go)
        {
            Log("Mask click");
            Show(false);
        }

        private void LogoutBtnClick(GameObject go)
        {
            NetManager.Instance.AuthApi.Logout();
            Show(false);
        }

        private enum Status
        {
            Showing,
            Shown,
            Hiding,
            Hidden
        }
    }
}
