/*
 * Holds fixed resource paths for the paint feature's UI prefabs and panels, plus a tip-box prefab
 * getter that forwards to a built-in one-by-one box prefab.
 */
namespace Assets.Scripts.Defines
{
    using UnityEngine;

    public class PaintRes
    {
        private const string ROOTPATH = "Paint/";
        private const string UI_PATH_ROOT = "UI/Paint/";

        /// <summary>
        /// This is an expression-bodied getter, so each read returns whatever
        /// BuiltinResources.Box_1x1_Prefab currently holds rather than a cached copy.
        /// </summary>
        public static GameObject TipBoxPrefab =>
            BuiltinResources.Box_1x1_Prefab;

        public const string UI_MAIN = "UI/Paint/Main";

        /// <summary>
        /// These seven prefab paths all sit under the "Prefabs/UI/Paint/" folder.
        /// </summary>
        public const string PATH_PAINT_UI = "Prefabs/UI/Paint/PaintUI";
        public const string PATH_PAINT_TELL_STORY_UI = "Prefabs/UI/Paint/PaintTellStoryUI";
        public const string PATH_PAINT_SCANNING_UI = "Prefabs/UI/Paint/PaintScanningUI";
        public const string PATH_PAINT_SCANNING_HELP_UI = "Prefabs/UI/Paint/PaintScanningHelpUI";
        public const string PATH_PAINT_AR_UI = "Prefabs/UI/Paint/PaintARUI";
        public const string PATH_PAINT_AR_HELP_UI = "Prefabs/UI/Paint/PaintARHelpUI";
        public const string PATH_PAINT_TAKE_PIC_COMPLETELY_UI = "Prefabs/UI/Paint/PaintTakePicCompletelyUI";

        public const string UI_SCENE01_MODEL = "UI_3dScene";
        public const string UI_CAMERA_FADE_PANEL = "UI/Paint/CamFadePanel";
    }
}
