/*
 * Runs the world map game on top of ProductGame. When AR initialization succeeds, it enters
 * entertainment time tracking, pushes the scanning UI with the prefab paths for scanning, results
 * and photo confirmation, and loads the click and photo sounds. UnInit undoes these steps.
 * m_entered records whether the scanning UI was pushed, and the pop and the leave call run only
 * when it was.
 */
using Cyvezo.Common;
using Common.Assets;
using Cyvezo.NGUI;

using Assets.Scripts.Sys;
using Assets.Scripts.UI;

using Assets.Scripts.Logicals.ARplay;
using Assets.Scripts.Logicals.Games.UI;
using Assets.Scripts.Logicals.Games.Worldmap;
using Assets.Scripts.Logicals.Games.Worldmap.UI;

namespace Assets.Scripts.Logicals.Games.Worldmap
{
    internal class WorldmapGame : ProductGame
    {
        /// <summary>
        /// True from OnARInitSuccess until UnInit. Without a successful AR init, UnInit leaves the
        /// UI stack and time tracking untouched.
        /// </summary>
        private bool m_entered;

        public override string Name
        {
            get { return "worldmap"; }
        }

        public override void Init(object param)
        {
            base.Init(param);
        }

        public override void UnInit()
        {
            base.UnInit();

            if (m_entered)
            {
                m_entered = false;
                NGUIManager.Instance.Pop();//关闭主界面
                TimeRestrictionModule.Instance.OnLeaveEntertainment();
            }
            // Both sounds are unloaded whether or not they were loaded; they match the two Load
            // calls in OnARInitSuccess.
            PlayUISoundModule.Instance.Unload(PlayUISoundModule.SoundType.TakePhoto); //卸载UI音效
            PlayUISoundModule.Instance.Unload(PlayUISoundModule.SoundType.Click);//卸载按钮音效
        }

        protected override ARComponent CreateARComponent(string filename)
        {
            return new WorldmapAR(filename);
        }

        protected override void OnARInitSuccess()
        {
            TimeRestrictionModule.Instance.OnEnterEntertainment();
            m_entered = true;

            UIRes res = new UIRes();
            res.scanning = "Prefabs/UI/WorldMap/WorldMapScanUI";
            res.result = "Prefabs/UI/WorldMap/WroldMapScanResultUI";
            // resultUIType names WorldmapScanResultUI, the class that adds the pronunciation
            // buttons, next to its prefab path.
            res.resultUIType = typeof(WorldmapScanResultUI);
            res.photoConfirm = "Prefabs/UI/WorldMap/PhotoConfirmUI";
            WorldmapScanUI ui = NGUIManager.Instance.Push<WorldmapScanUI>(res.scanning, res);//构造主界面
            // The scanning UI gets its base address right after being pushed.
            ui.SetUrl("http://www.cards.example/cards/");

            PlayUISoundModule.Instance.Load(PlayUISoundModule.SoundType.Click);
            PlayUISoundModule.Instance.Load(PlayUISoundModule.SoundType.TakePhoto);
        }
    }
}
