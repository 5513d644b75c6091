/*
 * Main menu of the paint game: back exits the game, scan starts AR, and tell story pushes the
 * story panel. On init it loads a background 3D scene bundle asynchronously. If that scene has a
 * _BGM child with an AudioSource, the panel plays it as music. The model and music follow the
 * panel's lifetime: shown and played on enable, hidden and stopped on disable, and destroyed with
 * the panel.
 */
using UnityEngine;
using System.Collections;
using Cyvezo.NGUI;
using Cyvezo.Common;
using Cyvezo.ARFramework;
using Assets.Scripts.Sys;
using Assets.Scripts.Sys.Sounds;
using Assets.Scripts.UI;

namespace Assets.Scripts.Logicals.Games.Paint.UI
{
    class PaintUIPanel : UIPanelMonoAbstract
    {
        const string BACK_BUTTON = "back_btn";
        const string SCAN_BUTTON = "scan_btn";
        const string TELL_STORY_BUTTON = "tell_story_btn";
        const string BGM_GO = "_BGM";

        GameObject m_modelGo;
        AudioSource m_bgm;

        protected override void onAwake()
        {
            base.onAwake();

            // A missing button is logged and left without a handler, and setup carries on.
            var backBtn = GetNode(BACK_BUTTON);
            if(backBtn == null)
            {
                CyvezoDebug.LogError("PaintUIPanel can't find back button");
            }
            else
            {
                AddClickHandler(backBtn.gameObject, OnClickBackButton);
            }

            var scanBtn = GetNode(SCAN_BUTTON);
            if (scanBtn == null)
            {
                CyvezoDebug.LogError("PaintUIPanel can't find scan button");
            }
            else
            {
                AddClickHandler(scanBtn.gameObject, OnClickScanButton);
            }

            var tellStoryBtn = GetNode(TELL_STORY_BUTTON);
            if (tellStoryBtn == null)
            {
                CyvezoDebug.LogError("PaintUIPanel can't find tell story button");
            }
            else
            {
                AddClickHandler(tellStoryBtn.gameObject, OnClickTellStoryButton);
            }
        }

        protected override void OnInit()
        {
            base.OnInit();

            var game = GameUtils.GetCurrentGame<PaintGame>();

            string modelResPath = Assets.Scripts.Defines.FileVars.GetBundleName(game.Product.GetAbsolutePath("UI_3dScene"));

            // The model loads asynchronously; if the panel is disabled before it arrives, the
            // model stays hidden and its music waits until the panel is enabled again.
            Cyvezo.Common.Singleton<SolroRel.ABSystem.AssetLoader2>.Instance.Load(modelResPath, 
                (Object asset) =>
                {
                    if( asset == null)
                    {
                        LogError("无法加载背景的模型资源:path={0}", modelResPath);
                        return;
                    }

                    var go = asset as GameObject;
                    if( go == null )
                    {
                        LogError("加载的背景模型资源不是一个GameObject类型:path={0}", modelResPath);
                        return;
                    }

                    // Unity's equality treats a destroyed panel as null, so a model that arrives
                    // after the panel is gone is destroyed instead of kept.
                    if (this == null)
                    {
                        Object.Destroy(go);
                        return;
                    }

                    m_modelGo = go;
                    m_modelGo.name = m_modelGo.name.Replace("(Clone)", string.Empty);
                    if (!isActiveAndEnabled)
                    {
                        m_modelGo.SetActive(false);
                    }
                    // The music source is searched at any depth under the model and is started now
                    // only if the panel is active; otherwise onEnable starts it.
                    var bgm = m_modelGo.transform.FindRecursively(BGM_GO);
                    if (bgm != null)
                    {
                        m_bgm = bgm.GetComponent<AudioSource>();
                        if (isActiveAndEnabled)
                        {
                            Singleton<SoundManager>.Instance.Play(m_bgm);
                        }
                    }

                });
        }

        protected override void onEnable()
        {
            base.onEnable();
            // Both checks cover an enable before the asynchronous load has finished, when neither
            // field is set yet.
            if(m_modelGo != null)
            {
                m_modelGo.SetActive(true);
            }

            if(m_bgm != null)
            {
                SoundUtils.Play(m_bgm);
            }
        }

        protected override void onDisable()
        {
            base.onDisable();
            if(m_modelGo != null)
            {
                m_modelGo.SetActive(false);
            }

            SoundUtils.Stop(m_bgm);
        }

        protected override void onDestroy()
        {
            if(m_modelGo != null)
            {
                // The panel owns the loaded model and destroys it along with itself.
                Destroy(m_modelGo);
                m_modelGo = null;
            }

            base.onDestroy();
        }

        void OnClickBackButton(GameObject go)
        {
            CyvezoDebug.Log("PaintUIPanel OnClickBackButton");
            GameUtils.ExitGame();
        }

        void OnClickScanButton(GameObject go)
        {
            CyvezoDebug.Log("PaintUIPanel OnClickScanButton");

            // Requires a current PaintGame, since the result is used without a null check.
            GameUtils.GetCurrentGame<PaintGame>().StartAR();
        }

        void OnClickTellStoryButton(GameObject go)
        {
            CyvezoDebug.Log("PaintUIPanel OnClickTellStoryButton");
            NGUIManager.Instance.Push<PaintTellStoryUIPanel>("Prefabs/UI/Paint/PaintTellStoryUI");

            // The background model is hidden when the story opens and shown again on enable.
            if (m_modelGo != null)
            {
                m_modelGo.SetActive(false);
            }
            SoundUtils.Stop(m_bgm);
        }

        private IEnumerator WaitToARMode()
        {
            // Shows the loading screen, waits one second, then starts AR on the current PaintGame.
            Singleton<LoadingScreenModule>.Instance.ShowLoading();
            yield return new WaitForSeconds(1f);
            GameUtils.GetCurrentGame<PaintGame>().StartAR();
        }
    }
}
