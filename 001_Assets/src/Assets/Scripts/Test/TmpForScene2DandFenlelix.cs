/*
 * A launcher that DontDestroyOnLoad keeps alive across scene loads. While m_in is false it draws a
 * centred 300 by 300 area with two buttons, which load tmp_fenlelixScene or tmp_fenlelix. Once a
 * scene is loaded, only an exit button is drawn. ExitPrevScene loads the empty scene, destroys the
 * MainThread instance's object and the NGUIManager singleton, and clears m_in.
 */
using Common;
using Cyvezo.Common;
using UnityEngine;
using Cyvezo.NGUI;

namespace Assets.Scripts.Test
{
    class TmpForScene2DandFenlelix : MonoAbstract
    {
        private bool m_in;
        private string m_currentInScene;

        protected override void onAwake()
        {
            base.onAwake();
            DontDestroyOnLoad(this.gameObject);
            
        }

        protected override void onStart()
        {
            base.onStart();
        }

        private void OnGUI()
        {
            // width holds Screen.height and height holds Screen.width. The area's x is therefore
            // computed from height and its y from width. On a 1920 by 1080 screen, x =
            // (1920-300)/2 = 810 and y = (1080-300)/2 = 390.
            int width = Screen.height;
            int height = Screen.width;

            if (!m_in)
            {
                // 屏幕上显示
                float width2 = 300;
                float height2 = 300;
                GUILayout.BeginArea(new Rect((height - width2) / 2, (width - height2) / 2, width2, height2));

                if (GUILayout.Button("场景", GUILayout.Height(150)))
                {
                    m_currentInScene = "tmp_fenlelixScene";
                    Application.LoadLevel(m_currentInScene);
                    m_in = true;
                }
                else if (GUILayout.Button("扫描", GUILayout.Height(150)))
                {
                    m_currentInScene = "tmp_fenlelix";
                    Application.LoadLevel(m_currentInScene);
                    m_in = true;
                }


                GUILayout.EndArea();
                
            }
            else
            {
                if (GUILayout.Button("退出", GUILayout.Width(100), GUILayout.Height(100)))
                {
                    ExitPrevScene();
                }
            }
        }

        private void ExitPrevScene()
        {
            Application.LoadLevel("empty");

            // The as cast yields null when the instance is not a MonoAbstract, and the null check
            // then skips the Destroy.
            MonoAbstract mgr = MainThread.Instance as MonoAbstract;
            if( mgr != null)
            {
                Destroy(mgr.gameObject);
            }
            m_in = false;
            Singleton<NGUIManager>.DestroyInstance();
        }
    }
}
