using UnityEngine;

using Cyvezo.Common;
using Cyvezo.Common.Utilities;
using Cyvezo.NGUI;
using Cyvezo.ARFramework;

using Assets.Scripts.Logicals.Games;
using Assets.Scripts.Logicals.Games.UI;

namespace Assets.Scripts.Logicals.Games.Worldmap.UI
{
    /// <summary>
    /// 显示扫描界面的UI
    /// </summary>
    public class WorldmapScanUI : ScanUI
    {
    }
}
