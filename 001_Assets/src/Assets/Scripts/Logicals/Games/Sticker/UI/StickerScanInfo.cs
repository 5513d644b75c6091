/*
 * Carries a scanned target's names, sticker type and handler into StickerScanResultUIPanel.
 */
using UnityEngine;

namespace Assets.Scripts.Logicals.Games.Sticker.UI
{
    public class StickerScanInfo
    {
        public string trackableName;
        public string screenName;
        public StickerType type;
        public StickerTEH current;
    }
}
