/*
 * Sharing test scene. Start gives the social manager a logger named Social and initializes it with
 * a null parameter, then stores a base URL. OnGUI draws two large buttons, one for sharing a link
 * and one for sharing an image.
 */
using Cyvezo.Common;
using Assets.Scripts.Sys;
using UnityEngine;

namespace Scripts.UMeng
{
    public class Example : MonoBehaviour
    {
        public Texture2D texture;

        private string m_url;

        void Start()
        {
            Cyvezo.Common.Logger logger = new Cyvezo.Common.Logger("Social");
            SocialManager.Instance.SetLogger(logger);
            SocialManager.Instance.Init(null);
            m_url = "http://download.example/download/";
        }

        void OnGUI()
        {
            if (GUI.Button(new Rect(150, 100, 500, 100), "分享链接"))
            {
                string[] strArr = new string[] { "分享链接-微信Title", "分享链接-朋友圈Title" };
            }

            if (GUI.Button(new Rect(150, 300, 500, 100), "分享图片"))
            {
            }
        }

    }
}
