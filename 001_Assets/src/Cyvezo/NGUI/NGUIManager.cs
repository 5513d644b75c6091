/*
 * The window stack of the NGUI screens and the owner of the two UI roots. Push creates a panel from
 * its Resources prefab (UIPanelMonoAbstract.Create), shows it on top and, when its WinData.Mode is
 * HideOther, hides the windows shown below it: a Normal window hides them (Show(false)), a Popup
 * makes them invisible (panel alpha 0: NGUI neither draws nor hits them) and leaves them enabled, so
 * they go on listening to the events raised while the popup is open. A window on top that hid itself
 * is hidden by the HideOther window it then opens, and comes back with the others when that closes
 * (the AR screens hide for the screenshot, then open the photo screen). Pop closes the top window and
 * shows again the ones it had hidden (after ResetWindow); windows above it that hid themselves (a
 * login popup hides itself once logged in) are closed with it. Navigate goes back to a window of the
 * type if the stack holds one, otherwise pushes it. The 2D and 3D roots (each with a Camera + UICamera) are made on first
 * use and kept across scenes (DontDestroyOnLoad), so scenes need no UI root of their own. What a
 * scene puts under them dies with the scene, as under a scene's own UI root, unless it is marked
 * with KeepAcrossScenes (the loading screen, the alert).
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Cyvezo.Common;

namespace Cyvezo.NGUI
{
    public class NGUIManager : Singleton<NGUIManager>
    {
        private class Window
        {
            public UIPanelMonoAbstract panel;
            // 被此窗口隐藏的窗口，关闭时恢复显示
            public List<UIPanelMonoAbstract> hidden = new List<UIPanelMonoAbstract>();
            // 被此弹窗隐去(透明)的窗口及其原透明度
            public Dictionary<UIPanelMonoAbstract, float> faded = new Dictionary<UIPanelMonoAbstract, float>();
        }

        private readonly List<Window> m_stack = new List<Window>();

        private static GameObject s_root2D;
        private static GameObject s_root3D;
        // 当前场景放到根节点下的对象，场景卸载时销毁
        private static readonly List<GameObject> s_sceneObjects = new List<GameObject>();
        private static GameObject s_sceneWatcher;

        private NGUIManager()
        {
        }

        #region 窗口栈
        public T Push<T>(string path) where T : UIPanelMonoAbstract
        {
            return Open(UIPanelMonoAbstract.Create<T>(path), path);
        }

        public T Push<T>(string path, object param) where T : UIPanelMonoAbstract
        {
            return Open(UIPanelMonoAbstract.Create<T>(path, param), path);
        }

        public UIPanelMonoAbstract Push(string path, Type type, object param)
        {
            return Open(UIPanelMonoAbstract.Create(path, type, param), path);
        }

        public T Navigate<T>(string path) where T : UIPanelMonoAbstract
        {
            return Navigate<T>(path, null, false);
        }

        public T Navigate<T>(string path, object param) where T : UIPanelMonoAbstract
        {
            return Navigate<T>(path, param, true);
        }

        /// <summary>
        /// 关闭最上层的窗口，恢复被它隐藏的窗口
        /// </summary>
        public void Pop()
        {
            Purge();
            // 自己隐藏了的窗口视为已关闭，随下面的窗口一起关闭
            while (m_stack.Count > 1 && HidItself(m_stack[m_stack.Count - 1].panel))
            {
                Close(m_stack[m_stack.Count - 1]);
            }
            if (m_stack.Count == 0)
            {
                LogWarning("Pop(): 窗口栈为空");
                return;
            }
            Close(m_stack[m_stack.Count - 1]);
        }

        private void Close(Window top)
        {
            m_stack.Remove(top);
            Log("Pop {0}", top.panel.name);
            top.panel.Show(false);
            UnityEngine.Object.Destroy(top.panel.gameObject);
            foreach (var pair in top.faded)
            {
                if (pair.Key != null)
                {
                    pair.Key.Panel.alpha = pair.Value;
                }
            }
            foreach (var panel in top.hidden)
            {
                if (panel != null)
                {
                    panel.ResetWindow();
                    panel.Show(true);
                }
            }
        }

        // 窗口自己隐藏了(不是被栈中的窗口隐藏)
        private bool HidItself(UIPanelMonoAbstract panel)
        {
            return panel.HiddenSelf && !m_stack.Exists(w => w.hidden.Contains(panel));
        }

        private T Navigate<T>(string path, object param, bool withParam) where T : UIPanelMonoAbstract
        {
            Purge();
            int index = m_stack.FindLastIndex(w => w.panel is T);
            if (index < 0)
            {
                return withParam ? Push<T>(path, param) : Push<T>(path);
            }
            while (m_stack.Count > index + 1)
            {
                Close(m_stack[m_stack.Count - 1]);
            }
            T panel = (T)m_stack[index].panel;
            if (panel.HiddenSelf)
            {
                panel.ResetWindow();
                panel.Show(true);
            }
            return panel;
        }

        private T Open<T>(T panel, string path) where T : UIPanelMonoAbstract
        {
            if (panel == null)
            {
                LogError("打开窗口失败，预制体不存在或类型不符: {0}", path);
                return null;
            }
            Purge();
            var window = new Window { panel = panel };
            if (panel.WinData.Mode == UIWindowShowMode.HideOther)
            {
                foreach (var below in m_stack)
                {
                    if (below == m_stack[m_stack.Count - 1] && HidItself(below.panel))
                    {
                        window.hidden.Add(below.panel);
                    }
                    else if (below.panel.HiddenSelf || m_stack.Exists(w => w.faded.ContainsKey(below.panel)))
                    {
                        continue;
                    }
                    else if (panel.WinData.Type == UIWindowType.Popup)
                    {
                        window.faded.Add(below.panel, below.panel.Panel.alpha);
                        below.panel.Panel.alpha = 0f;
                    }
                    else
                    {
                        below.panel.Show(false);
                        window.hidden.Add(below.panel);
                    }
                }
            }
            m_stack.Add(window);
            Log("Push {0} (mode={1}, type={2})", path, panel.WinData.Mode, panel.WinData.Type);
            panel.Show(true);
            return panel;
        }

        // 去掉已被销毁的窗口(如随场景销毁)
        private void Purge()
        {
            m_stack.RemoveAll(w => w.panel == null);
        }
        #endregion

        #region 根节点
        public static void SetParent(GameObject go, GameObject parent)
        {
            go.transform.SetParent(parent != null ? parent.transform : null, false);
        }

        public static void SetParentTo2DRoot(GameObject go)
        {
            SetParent(go, GetRoot(false));
            AddSceneObject(go);
        }

        public static void SetParentTo3DRoot(GameObject go)
        {
            SetParent(go, GetRoot(true));
            AddSceneObject(go);
        }

        /// <summary>
        /// 放在根节点下的对象默认随场景销毁，此对象则在场景切换时保留
        /// </summary>
        public static void KeepAcrossScenes(GameObject go)
        {
            s_sceneObjects.Remove(go);
        }

        private static GameObject GetRoot(bool is3D)
        {
            GameObject root = is3D ? s_root3D : s_root2D;
            if (root == null)
            {
                root = new GameObject(is3D ? "UI Root (3D)" : "UI Root");
                UnityEngine.Object.DontDestroyOnLoad(root);
                var camGo = new GameObject("Camera");
                camGo.transform.SetParent(root.transform, false);
                var cam = camGo.AddComponent<Camera>();
                cam.orthographic = !is3D;
                cam.depth = is3D ? 1 : 2;
                if (is3D)
                {
                    camGo.transform.localPosition = new Vector3(0, 1, -10);
                }
                camGo.AddComponent<UICamera>();
                if (is3D) s_root3D = root; else s_root2D = root;
            }
            return root;
        }

        private static void AddSceneObject(GameObject go)
        {
            s_sceneObjects.RemoveAll(o => o == null);
            if (!s_sceneObjects.Contains(go))
            {
                s_sceneObjects.Add(go);
            }
            if (s_sceneWatcher == null)
            {
                s_sceneWatcher = new GameObject("[NGUIManager.Scene]");
                s_sceneWatcher.AddComponent<SceneWatcher>();
            }
        }

        // 场景卸载：销毁该场景放到根节点下的对象，清空窗口栈
        private static void OnSceneUnloaded()
        {
            s_sceneWatcher = null;
            var objects = s_sceneObjects.ToArray();
            s_sceneObjects.Clear();
            foreach (var go in objects)
            {
                if (go != null)
                {
                    go.SetActive(false);
                    UnityEngine.Object.Destroy(go);
                }
            }
            if (HasInstance)
            {
                Instance.Purge();
                Instance.m_stack.Clear();
            }
        }

        /// <summary>
        /// 场景中的标记对象：随场景销毁，通知NGUIManager
        /// </summary>
        private class SceneWatcher : MonoBehaviour
        {
            void OnDestroy()
            {
                if (s_sceneWatcher == gameObject || s_sceneWatcher == null)
                {
                    OnSceneUnloaded();
                }
            }
        }
        #endregion
    }
}
