/*
 * Sets up the hub screen's buttons in onAwake: the settings button pushes the parent-proving
 * panel, and two test buttons start games through GameUtils. Each node is looked up by name and
 * gets a click handler only when it is found, so a missing button is skipped without an error.
 * Every frame, onUpdate exits the application when AndroidHelper reports that the return button
 * was clicked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Cyvezo.Common;
using Cyvezo.NGUI;
using Cyvezo.Mobile;
using Assets.Scripts.Logicals.Games;

namespace Assets.Scripts.Logicals.Hub.UI
{
    class HubUIPanel:UIPanelMonoAbstract
    {
        class Names
        {
            public const string settingBtnGo = "_SettingBtn";
            public const string paintBtnGo = "_PaintBtn"; 
            public const string exploreCardBtnGo = "_ExploreCardBtn";
            public const string productBar = "bar_show";
            public const string TestARGameEntryBtn = "_TestARGameEntryBtn";
            public const string TestTieZhiBtn = "_testTieZhiBtn";
        }

        public HubUIPanel() : base()
        {
        }

        private Transform _productBar;

        /// <summary>
        /// Keyed by name; the shown methods never read or write it.
        /// </summary>
        private Dictionary<string, Transform> _dic = new Dictionary<string, Transform>();
        /// <summary>
        /// Keyed by product code; OnShowBarTip shows one entry and hides the rest.
        /// </summary>
        private Dictionary<string, Transform> _barDic = new Dictionary<string, Transform>();
        protected override void onAwake()
        {
            base.onAwake();

            Transform t = GetNode(Names.settingBtnGo);
            if (t != null)
            {
                AddClickHandler(t.gameObject, OnSettingBtnClick);
            }

            //获取产品bar父节点
            _productBar = GetNode(Names.productBar);

            t = GetNode(Names.TestARGameEntryBtn);
            if (t != null)
            {
                AddClickHandler(t.gameObject, OnTestARGameClick);
            }

            t = GetNode(Names.TestTieZhiBtn);
            if (t != null)
            {
                AddClickHandler(t.gameObject, OnTestTieZhiClick);
            }

        }



        /// <summary>
        /// Subscribes before the base call, and onDisable unsubscribes before its base call, so
        /// both run on the same side of the base logic.
        /// </summary>
        protected override void onEnable()
        {
            this.Subscribe();
            base.onEnable();
        }
        protected override void onDisable()
        {
            this.UnSubscribe();
            base.onDisable();
        }



        protected override void onUpdate()
        {
            base.onUpdate();

            // Polled every frame while this panel updates, so the exit follows the first frame
            // that reports the click.
            if (AndroidHelper.ReturnBtnClicked)
            {
                ApplicationBase.Instance.Exit();
            }
        }
        protected override void onDestroy()
        {
            base.onDestroy();
        }

        private void Subscribe()
        {
        }

        private void UnSubscribe()
        {
        }

        private void OnSettingBtnClick(GameObject go)
        {
            // Settings are not opened directly: this pushes the parent-proving panel, which pushes
            // SettingsPanel only after a correct answer.
            NGUIManager.Instance.Push<ParentProvingUIPanel>("Prefabs/UI/Hub/ParentProvingPanel");
        }

        private void OnTestARGameClick(GameObject go)
        {
            GameUtils.StartGame("testAR");
        }

        private void OnTestTieZhiClick(GameObject go)
        {
            // Unlike the AR test, the sticker game is started with a second argument.
            GameUtils.StartGame("sticker", "10003");
        }

        /// <summary>
        /// Shows the bar whose key equals productCode and hides every other bar; when no key
        /// matches, all bars end up hidden.
        /// </summary>
        private void OnShowBarTip(string productCode)
        {
            foreach (var barKey in _barDic.Keys)
            {
                if (barKey == productCode)
                {
                    _barDic[productCode].gameObject.SetActive(true);
                }
                else
                {
                    _barDic[barKey].gameObject.SetActive(false);
                }
            }
        }
    }
}
