/*
 * Shows a card link in a label and opens that link in the system browser when its button is
 * tapped. The label lookup in _Init is guarded by m_inited, so it runs once whether Init comes
 * before or after onAwake, and onAwake also shows the view.
 */
using UnityEngine;
using Cyvezo.NGUI;
using Cyvezo.ARFramework;
using UnityEngine.UI;
using Assets.Scripts.Logicals.Games.Game_Card;

namespace Assets.Scripts.Logicals.ARplay.UI
{
    /// <summary>
    /// 卡片游戏 领取卡片功能提示UI表现
    /// </summary>
    public class GetCardTipsUI : UIView
    {
        public GameObject m_cardUrlBtnGo;
        public GameObject m_urlLabelGo;

        string m_cardUrl;
        UILabel m_urlLabel;
        bool m_inited;

        protected override void onAwake()
        {
            base.onAwake();
            AddClickHandler(m_cardUrlBtnGo, OnCardUrlClick);
            _Init();

            Show(true);
        }

        public void Init(string cardUrl)
        {
            _Init();

            m_cardUrl = cardUrl;
            m_urlLabel.text = m_cardUrl;
        }

        void _Init()
        {
            // Init may arrive before onAwake; this flag keeps the component lookup from running
            // twice.
            if (m_inited) { return; }
            m_inited = true;
            if (m_urlLabelGo != null)
            {
                m_urlLabel = m_urlLabelGo.GetComponent<UILabel>();
                if (m_urlLabel == null)
                {
                    LogWarning("目标Go {0} 上没有UILabel组件", m_urlLabelGo.gameObject);
                }
            }
        }

        void OnCardUrlClick(GameObject go)
        {
            Application.OpenURL(m_cardUrl);
        }
    }

}
