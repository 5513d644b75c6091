/*
 * Holds shared constants for the paint feature: data file names, angle and border tuning values,
 * shader names and tip colours. It also builds two persistent storage directories once, when the
 * class is first used.
 */
namespace Assets.Scripts.Defines
{
    using System.IO;
    using UnityEngine;

    public class PaintVars
    {
        private const string PERSISTENT_DIRECTORY = "fenlelix/";
        private const string RECORD_DIR = "record/";
        public const string RECORD_DBF_NAME = "color_record.bytes";
        public const string ARDBFileName = "ardb.bytes";
        public const string STORY_DBFILENAME = "story.bytes";
        public const float AcceptableAngleToPickTexture = 30f;
        public const float TipBox_Y = 1f;
        public const float SAFE_BORDER_WIDTH_PERCENTAGE = 0.05f;
        public const float SHADER_BRIGHTNESS = 1.2f;
        public const float EPSILON = 0.8f;
        /// <summary>
        /// 0x1388 is 5000 in decimal.
        /// </summary>
        public const int CAMERA_FADE_PANEL_DEPTH = 0x1388;
        public const string PAINT_SHADER_PREFIX = "Custom/CameraTargetPatch";
        public const string EMPTY_PAINT_SHADER = "Mobile/Bumped Specular";
        /// <summary>
        /// The Color32 converts to Color by dividing each channel by 255, so alpha 0x93 (147)
        /// becomes about 0.58.
        /// </summary>
        public static readonly UnityEngine.Color TIP_ERROR_COLOR = new Color32(0xff, 0, 0, 0x93);
        /// <summary>
        /// Alpha 0x77 (119) converts to about 0.47, so this tip is a little more transparent than
        /// the error colour.
        /// </summary>
        public static readonly UnityEngine.Color TIP_OK_COLOR = new Color32(0, 0xff, 0, 0x77);
        /// <summary>
        /// Static initializers run in text order. This field must stay above s_recordDir, because
        /// that field combines its value.
        /// </summary>
        private static string s_persistentDirecotry = Path.Combine(FileVars.PersistentDataPath, "fenlelix/");
        private static string s_recordDir = Path.Combine(s_persistentDirecotry, "record/");

        public static string PersistentDirecotry =>
            s_persistentDirecotry;

        public static string RecordDir =>
            s_recordDir;
    }
}
