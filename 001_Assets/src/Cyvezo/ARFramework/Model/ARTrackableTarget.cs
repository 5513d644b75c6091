/*
 * Describes one trackable target: its unique trackable name, a display name and the file path of
 * its tracking prefab.
 */
namespace Cyvezo.ARFramework.Model
{
	public class ARTrackableTarget
	{
        /// <summary>
        /// 应用中的名字.目前用于PaintAvatar的记录（文件名或texture的key)
        /// </summary>
        public string ScreenName { get; set; }
        /// <summary>
        /// ARTrackable的名称,要求唯一
        /// </summary>
        public string TrackableName { get; set; }
        public string PrefabFilePath { get; set; }
	}
}
