/*
 * Toasts: Show puts a text on the alert prefab (PrefabPath, a Resources_Go name loaded through the
 * AssetLoader) for some seconds; a new toast replaces the one on screen. The position is one of the
 * screen positions plus an offset in pixels towards the screen's centre (upwards for Center), or the
 * position of a reference transform. Each toast is also written to the log as "ALERT <text>". The
 * alert is kept across scenes under the 2D UI root.
 */
using System.Collections;
using UnityEngine;
using Common.Assets;
using Cyvezo.Common;

namespace Cyvezo.NGUI
{
    public class AlertModule : Singleton<AlertModule>
    {
        public enum ScreenPosition
        {
            Up,
            Center,
            Bottom
        }

        private const string LABEL = "_label";

        /// <summary>
        /// 提示框预制体(Resources_Go)，在Init之前设置
        /// </summary>
        public string PrefabPath = "UI/Alert";

        private GameObject m_alertGo;
        private UILabel m_label;
        private Coroutine m_hideCoroutine;

        private ScreenPosition m_position = ScreenPosition.Center;
        private float m_offset = 0;
        private Transform m_ref;

        private AlertModule()
        {
        }

        protected override void OnInit(object param)
        {
            base.OnInit(param);
            GetAlert();
        }

        protected override void OnUnInit()
        {
            base.OnUnInit();
            if (m_alertGo != null)
            {
                Object.Destroy(m_alertGo);
            }
            m_alertGo = null;
            m_label = null;
            m_hideCoroutine = null;
        }

        public void SetPosition(ScreenPosition position, float offset)
        {
            m_position = position;
            m_offset = offset;
            m_ref = null;
        }

        /// <summary>
        /// 提示显示在参照物的位置(参照物为null时恢复屏幕位置)
        /// </summary>
        public void SetPositionRef(Transform reference)
        {
            m_ref = reference;
        }

        public void Show(string text, float seconds)
        {
            UnityEngine.Debug.Log("ALERT " + text);

            GameObject go = GetAlert();
            if (go == null)
            {
                return;
            }
            if (m_label != null)
            {
                m_label.text = text;
            }
            go.transform.localPosition = GetLocalPosition(go.transform);
            go.SetActive(true);

            if (m_hideCoroutine != null)
            {
                StopCoroutine(m_hideCoroutine);
            }
            m_hideCoroutine = StartCoroutine(WaitHide(go, seconds));
        }

        private IEnumerator WaitHide(GameObject go, float seconds)
        {
            yield return new WaitForSeconds(seconds);
            m_hideCoroutine = null;
            if (go != null)
            {
                go.SetActive(false);
            }
        }

        private Vector3 GetLocalPosition(Transform alert)
        {
            if (m_ref != null)
            {
                return alert.parent != null ? alert.parent.InverseTransformPoint(m_ref.position) : m_ref.position;
            }
            float half = Screen.height / 2f;
            switch (m_position)
            {
                case ScreenPosition.Up:
                    return new Vector3(0, half - m_offset, 0);
                case ScreenPosition.Bottom:
                    return new Vector3(0, m_offset - half, 0);
                default:
                    return new Vector3(0, m_offset, 0);
            }
        }

        // 提示框在首次使用时加载(被销毁后重新加载)
        private GameObject GetAlert()
        {
            if (m_alertGo == null)
            {
                m_alertGo = Singleton<AssetLoader>.Instance.LoadResourceGo(PrefabPath, true);
                if (m_alertGo == null)
                {
                    LogError("提示框预制体加载失败: {0}", PrefabPath);
                    return null;
                }
                NGUIManager.SetParentTo2DRoot(m_alertGo);
                NGUIManager.KeepAcrossScenes(m_alertGo);
                var labelTrans = m_alertGo.transform.FindRecursively(LABEL);
                m_label = labelTrans != null ? labelTrans.GetComponent<UILabel>() : null;
                m_alertGo.SetActive(false);
            }
            return m_alertGo;
        }
    }
}
