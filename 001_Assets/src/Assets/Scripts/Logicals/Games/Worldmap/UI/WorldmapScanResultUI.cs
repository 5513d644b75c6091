/*
 * Extends the shared scan result UI with two pronunciation buttons. onAwake binds each button only
 * if its node exists. A click looks up the WorldmapResultLogic component on the current result
 * object and asks it to play Chinese or English. Nothing happens when either the result object or
 * the component is absent.
 */
using UnityEngine;

using Cyvezo.ARFramework;
using Assets.Scripts.Logicals.Games.UI;
using Assets.Scripts.Logicals.Games.Worldmap;

namespace Assets.Scripts.Logicals.Games.Worldmap.UI
{
    /// <summary>
    /// 显示扫描结果的UI
    /// </summary>
    public class WorldmapScanResultUI : ScanResultUI
    {
        public class Names
        {
            /// <summary>
            /// Child names expected in the result prefab; a button whose name does not match stays
            /// unbound.
            /// </summary>
            public const string BTN_ENGLISH = "_btn_english";
            public const string BTN_CHINESE = "_btn_chinese";
        }

        protected override void onAwake()
        {
            base.onAwake();

            //英文发音按钮
            var node = GetNode(Names.BTN_ENGLISH);
            if (node != null)
            {
                AddClickHandler(node.gameObject, OnEnglishBtnClick);
            }

            //中文发音按钮
            node = GetNode(Names.BTN_CHINESE);
            if (node != null)
            {
                AddClickHandler(node.gameObject, OnChineseBtnClick);
            }
        }

        protected override void Refresh()
        {
            base.Refresh();
        }

        #region 按钮事件
        private void OnChineseBtnClick(GameObject go)
        {
            // ResultObject is read from the base ScanResultUI at click time, so the audio follows
            // whichever result is current when the button is tapped.
            TrackableResultObject resultObject = ResultObject;
            if (resultObject != null)
            {
                WorldmapResultLogic logic = resultObject.GetComponent<WorldmapResultLogic>();
                if (logic != null)
                {
                    logic.PlayChinese();
                }
            }
        }

        private void OnEnglishBtnClick(GameObject go)
        {
            TrackableResultObject resultObject = ResultObject;
            if (resultObject != null)
            {
                WorldmapResultLogic logic = resultObject.GetComponent<WorldmapResultLogic>();
                if (logic != null)
                {
                    logic.PlayEnglish();
                }
            }
        }
        #endregion
    }
}
