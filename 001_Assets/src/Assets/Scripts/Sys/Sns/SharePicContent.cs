using UnityEngine;

namespace Assets.Scripts.Sys.Sns
{
    /// <summary>
    /// 分享图片时附带的内容
    /// </summary>
    public class SharePicContent
    {
        public string title;
        public Texture2D texture;
    }
}
