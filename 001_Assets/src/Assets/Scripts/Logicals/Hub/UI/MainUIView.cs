/*
 * The main menu panel. It shows the app version, wires the menu buttons to the MainUIModule
 * singleton, and exits the app when the Android return button is pressed. The play button has a
 * locked and an unlocked form, which LockPlayBtn toggles. Both forms route to CheckPlay. CheckPlay
 * either prompts for login, opens one of the two activation dialogs, or enters the AR game.
 */
using UnityEngine;
using Cyvezo.NGUI;
using Cyvezo.Common;
using Cyvezo.Mobile;
using Assets.Scripts.Sys.Net;
using Assets.Scripts.Logicals.OnlineConfig;

namespace Assets.Scripts.Logicals.Hub.UI
{
    /// <summary>
    /// 主界面UI
    /// </summary>
    public class MainUIView : UIPanelMonoAbstract
    {
        public GameObject m_playBtnGo, m_lockedPlayBtnGo, m_version,
            m_infoBtnGo,m_shoujikeBtnGo,m_huoshanhuibenBtnGo;

        private UILabel m_versionLabel;

        /// <summary>
        /// Set per instance in the inspector, defaulting to 10000. It is the product whose
        /// activation gates the play button.
        /// </summary>
        public string m_playBtn_ProductCode = "10000";

        protected override void onAwake()
        {
            base.onAwake();
            m_versionLabel = m_version.GetComponent<UILabel>();
            AddClickHandler(m_playBtnGo, PlayBtnClick);
            AddClickHandler(m_lockedPlayBtnGo, LockedPlayBtnClick);
            AddClickHandler(m_infoBtnGo, InfoBtnClick);
            AddClickHandler(m_shoujikeBtnGo, ShoujikeBtnClick);
            AddClickHandler(m_huoshanhuibenBtnGo, HuoShanHuiBenClick);

            // The panel starts locked. MainUIModule unlocks it once user data shows the product is
            // active.
            LockPlayBtn(true);

            string version = $"version: {Application.version}";
            m_versionLabel.text = version;
        }

        protected override void onDestroy()
        {
            base.onDestroy();
        }

        protected override void onUpdate()
        {
            base.onUpdate();
            // Checked every frame, so the Android return button exits the application from this
            // screen.
            if (AndroidHelper.ReturnBtnClicked)
            {
                ApplicationBase.Instance.Exit();
            }
        }

        /// <summary>
        /// Exactly one of the two play button objects is active at a time.
        /// </summary>
        public void LockPlayBtn(bool locked)
        {
            if (locked)
            {
                m_lockedPlayBtnGo.SetActive(true);
                m_playBtnGo.SetActive(false);
            }
            else
            {
                m_lockedPlayBtnGo.SetActive(false);
                m_playBtnGo.SetActive(true);
            }
        }

        #region 控制按钮点击监听
        /// <summary>
        /// 【Play】按钮
        /// </summary>
        /// <param name="go"></param>
        private void PlayBtnClick(GameObject go)
        {
            CheckPlay();
        }

        private void LockedPlayBtnClick(GameObject go)
        {
            CheckPlay();
        }

        /// <summary>
        /// 【UI概要】按钮
        /// </summary>
        /// <param name="go"></param>
        private void InfoBtnClick(GameObject go)
        {
            MainUIModule.Instance.ShowInfoUI(true);
        }

        private void ShoujikeBtnClick(GameObject go)
        {
            MainUIModule.Instance.OnShouJiKeClick();
        }
        private void HuoShanHuiBenClick(GameObject go)
        {
            MainUIModule.Instance.OnHuoShanHuiBenClick();
        }

        /// <summary>
        /// A try version replaces the product code with -1 and skips every login and activation
        /// check. Otherwise, a missing session opens the login canvas, unless the online review
        /// lock is active. An inactive product then opens one of two activation dialogs, depending
        /// on whether an activation code with uses left exists. Only an active product reaches
        /// EnterARGame.
        /// </summary>
        private void CheckPlay()
        {
            string productCode = m_playBtn_ProductCode;

            if (ApplicationMgr.IsTryVersion())
            {
                productCode = "-1";
            }
            else
            {
                NetManager net = NetManager.Instance;
                // During review the login prompt is skipped, and a user who is not logged in goes
                // straight on to the activation check.
                if (!net.AuthApi.HasLogon && !OnlineConfigs.ReviewLock.InReview())
                {
                    LogWarning("Play按钮点击：未登录，显示登录框");
                    net.AuthApi.ShowLoginCanvas(null);
                    return;
                }
                if (net.UserApi == null)
                {
                    LogError("Play按钮点击：UserApi==null");
                    return;
                }
                if (!net.UserApi.IsProductActive(productCode))
                {
                    //检查激活码情况，有剩余可用激活码的话直接进入游戏
                    var vali=net.UserApi.FindAvailableActiveCodeByProduct(productCode);
                    if (vali == null)
                    {
                        Log("Play按钮点击:产品未激活或激活码用完，显示激活确认面板");
                        ActiveProduct_0_PopupUI popupUI = MainUIModule.Instance.GetActiveProduct_0_PopupUI();
                        popupUI.Show(true);
                    }
                    else
                    {
                        Log(string.Format("Play按钮点击:激活码还有{0}次可用，显示有剩余次数的激活面板", vali.LeftActiveCount));
                        ActiveProduct_0_HasCodeUI hasCodeUI= MainUIModule.Instance.GetActiveProduct_0_HasCodeUI();
                        // The has-code dialog receives the product code, the code's remaining
                        // activation count and the code value before it is shown.
                        hasCodeUI.Init(productCode,vali.LeftActiveCount,vali.value);
                        hasCodeUI.Show(true);
                    }
                    return;
                }
            }

            //一切合法，可以进入游戏
            MainUIModule.Instance.EnterARGame(productCode);
        }
        #endregion
    }
}
