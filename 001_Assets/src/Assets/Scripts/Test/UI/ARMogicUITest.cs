/*
 * Helpers that push a sticker panel onto the NGUIManager stack by prefab path and then show it.
 * The recording panel receives a msg dictionary, the scan panel a bare string, and the
 * wait-for-sound panel no argument.
 */
using Assets.Scripts.Logicals.Games.Sticker.UI;

using Cyvezo.Common;
using Cyvezo.NGUI;


using UnityEngine;

using Assets.Scripts.Defines;

namespace Assets.Scripts.Test.UI
{
    class ARMogicUITest : MonoBehaviour
    {
        // Use this for initialization
        void Awake()
        {
        }

        void CreateARMogic()
        {
            // Pushes and shows the panel; the string is passed to Push as the panel's "msg".
            RecordingUIPanel panel = Singleton<NGUIManager>.Instance.Push<RecordingUIPanel>("Prefabs/UI/Sticker/RecordingUI", new System.Collections.Generic.Dictionary<string, string> { { "msg", "cool~" } });
            panel.Show();
        }

        void CreateStickScan()
        {
            // Unlike CreateARMogic, this passes the text to Push as a bare string rather than as a
            // dictionary.
            StickerScanUIPanel panel = Singleton<NGUIManager>.Instance.Push<StickerScanUIPanel>("Prefabs/UI/Sticker/StickerScanUI", "cool~");
            panel.Show();
        }

        public void CreateStickScanResult()
        {
            WaitUserSoundPanel panel = Singleton<NGUIManager>.Instance.Push<WaitUserSoundPanel>("Prefabs/UI/Sticker/WaitUserSoundUI");
            panel.Show();
        }
    }
}
