// The host's part of the engine: opens the first scene, runs frames and carries out typed commands
// (tap, type, key, show/hide, camera, mic, touches, wait, look, quit) on the running program.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;

namespace Host
{
    public class Runner
    {
        /// <summary>Sleep one frame time per frame, so the program runs in real time.</summary>
        public bool RealTime = true;
        public TextWriter Out = Console.Out;

        public void Start(string scene)
        {
            EngineHost.SceneLoader = Scenes.Load;
            Application.LoadLevel(scene);
            Frame();
        }

        public void Frame()
        {
            EngineHost.Step();
            if (RealTime) Thread.Sleep((int)(EngineHost.FrameTime * 1000));
        }

        public void Wait(float seconds)
        {
            for (float t = 0; t < seconds && !EngineHost.QuitRequested; t += EngineHost.FrameTime) Frame();
        }

        /// <summary>Carries out one command line; false once the program should end.</summary>
        public bool Execute(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) return true;
            int sp = line.IndexOf(' ');
            string cmd = sp < 0 ? line : line.Substring(0, sp);
            string arg = sp < 0 ? "" : line.Substring(sp + 1).Trim();
            switch (cmd)
            {
                case "tap": Tap(arg); break;
                case "type": TypeText(arg); break;
                case "key": EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true)); break;
                case "show": Report(Vuforia.HostTracking.Show(arg), "show " + arg); break;
                case "hide": Report(Vuforia.HostTracking.Hide(arg), "hide " + arg); break;
                case "camera":
                    EngineHost.HasCamera = arg != "off";
                    EngineHost.CameraImagePath = arg == "off" ? null : FileArg(arg);
                    break;
                case "mic": EngineHost.MicrophoneWavPath = FileArg(arg); break;
                case "touch": EngineHost.Tap(Point(arg, 0)); break;
                case "doubletap": EngineHost.DoubleTap(Point(arg, 0)); break;
                case "drag": Drag(arg); break;
                case "pinch":
                {
                    var n = Nums(arg);
                    EngineHost.Pinch(new Vector2(n[0], n[1]), n[2], n[3], n.Length > 4 ? (int)n[4] : 10);
                    break;
                }
                case "wait": Wait(float.Parse(arg, CultureInfo.InvariantCulture)); return !EngineHost.QuitRequested;
                case "look": Out.Write(Look()); break;
                case "quit": Application.Quit(); return false;
                default: Out.WriteLine("? unknown command: " + cmd); break;
            }
            Frame();
            return !EngineHost.QuitRequested;
        }

        void Report(bool ok, string what)
        {
            if (!ok) Out.WriteLine("? " + what + ": no such active target");
        }

        static string FileArg(string arg)
        {
            return string.IsNullOrEmpty(arg) || arg == "none" ? null : Path.GetFullPath(arg);
        }

        static float[] Nums(string arg)
        {
            return arg.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
        }

        static Vector2 Point(string arg, int index)
        {
            var n = Nums(arg);
            return new Vector2(n[index], n[index + 1]);
        }

        /// <summary>
        /// An active node by its full path from a scene root, or the one active node whose path
        /// ends with the given path.
        /// </summary>
        public GameObject Find(string path)
        {
            var go = EngineHost.FindByPath(path);
            if (go != null) return go;
            var matches = EndingWith(path).ToList();
            if (matches.Count > 1)
            {
                // Several: the one most recently created wins, as it lies on top.
                Out.WriteLine("? " + path + " is ambiguous: " + string.Join(", ", matches.Select(EngineHost.PathOf)) + "; using the last");
            }
            return matches.LastOrDefault();
        }

        void Tap(string path)
        {
            var go = Find(path);
            if (go != null) UICamera.HostTap(go);
            else if (EngineHost.GuiCaptions.Contains(path)) EngineHost.TapGuiCaption(path);
            else Out.WriteLine("? no active node or button: " + path);
        }

        /// <summary>"drag x1 y1 x2 y2 [frames]" moves raw touches; "drag <node path> dx dy" drags a UI node or collider.</summary>
        void Drag(string arg)
        {
            float x;
            if (float.TryParse(arg.Split(' ')[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x))
            {
                var n = Nums(arg);
                EngineHost.Drag(Point(arg, 0), Point(arg, 2), n.Length > 4 ? (int)n[4] : 10);
                return;
            }
            var parts = arg.Split(' ');
            string path = string.Join(" ", parts, 0, parts.Length - 2);
            var go = Find(path);
            if (go == null) Out.WriteLine("? no active node: " + path);
            else UICamera.HostDrag(go, Point(string.Join(" ", parts, parts.Length - 2, 2), 0));
        }

        /// <summary>"type <node path> <text>": node paths may hold spaces, so the longest leading part naming an input wins;
        /// "type #n <text>" types into the n-th IMGUI text field.</summary>
        void TypeText(string arg)
        {
            int sp0 = arg.IndexOf(' '), field;
            if (arg.StartsWith("#") && sp0 > 0 && int.TryParse(arg.Substring(1, sp0 - 1), out field))
            {
                EngineHost.TypeGuiField(field, arg.Substring(sp0 + 1));
                return;
            }
            for (int sp = arg.LastIndexOf(' '); sp > 0; sp = arg.LastIndexOf(' ', sp - 1))
            {
                var go = EngineHost.FindByPath(arg.Substring(0, sp)) ?? EndingWith(arg.Substring(0, sp)).LastOrDefault();
                var input = go != null ? go.GetComponent<UIInput>() : null;
                if (input == null) continue;
                input.value = arg.Substring(sp + 1);
                return;
            }
            Out.WriteLine("? no active input in: " + arg);
        }

        /// <summary>The active nodes whose path ends with the given path.</summary>
        static IEnumerable<GameObject> EndingWith(string path)
        {
            return ActiveNodes().Where(g => ("/" + EngineHost.PathOf(g)).EndsWith("/" + path.Trim('/')));
        }

        static IEnumerable<GameObject> ActiveNodes()
        {
            var stack = new Stack<Transform>(EngineHost.GetRootObjects().Where(r => r.activeInHierarchy).Select(r => r.transform).Reverse());
            while (stack.Count > 0)
            {
                var t = stack.Pop();
                var panel = t.GetComponent<UIPanel>();
                if (panel != null && panel.alpha <= 0f) continue;   // an invisible panel is neither seen nor hit
                yield return t.gameObject;
                for (int i = t.childCount - 1; i >= 0; i--)
                    if (t.GetChild(i).gameObject.activeSelf) stack.Push(t.GetChild(i));
            }
        }

        /// <summary>The active panels with their labels, inputs and buttons, then the IMGUI buttons.</summary>
        public string Look()
        {
            var sb = new StringBuilder();
            foreach (var go in ActiveNodes())
            {
                string path = EngineHost.PathOf(go);
                if (go.GetComponent<UIPanel>() != null) sb.AppendLine("panel  " + path);
                var label = go.GetComponent<UILabel>();
                if (label != null && !string.IsNullOrEmpty(label.text)) sb.AppendLine("  label  " + path + " \"" + label.text + "\"");
                var input = go.GetComponent<UIInput>();
                if (input != null) sb.AppendLine("  input  " + path + " \"" + input.value + "\"");
                var button = go.GetComponent<UIButton>();
                var listener = go.GetComponent<UIEventListener>();
                if (button != null) sb.AppendLine("  button " + path + (button.isEnabled ? "" : " (disabled)"));
                else if (listener != null && (listener.onClick != null || listener.onDoubleClick != null)) sb.AppendLine("  button " + path);
            }
            foreach (var caption in EngineHost.GuiCaptions) sb.AppendLine("gui    [" + caption + "]");
            foreach (var text in EngineHost.GuiTexts) sb.AppendLine("gui    " + text);
            return sb.ToString();
        }
    }
}
