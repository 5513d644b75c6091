// The scene table: what the Unity scenes of the app held, as root components created in order.
// A scene is loaded by the engine stand-in through EngineHost.SceneLoader.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    public static class Scenes
    {
        /// <summary>
        /// Scene name -> root objects created in order: a component type (full name) on a new object,
        /// or "prefab:" and a Resources path for an instance of that prefab.
        /// </summary>
        public static readonly Dictionary<string, string[]> Table = new Dictionary<string, string[]>
        {
            { "Startup", new[] { "Assets.Scripts.AppEntry", "Assets.Scripts.Logicals.StartupScene.StartupScene", "prefab:Prefabs/UI/SplashScreen" } },
            { "Hub", new[] { "Assets.Scripts.Logicals.Hub.HubScene" } },
            { "Game", new[] { "Assets.Scripts.Logicals.Games.GameScene" } },
            // Debug entries of the first commit that run without scene content set in an editor, each its own scene.
            { "ScanTest", new[] { "Assets.Scripts.Test.Scan.ScanTestEntry" } },
            { "TimeRestrictionTest", new[] { "Assets.Scripts.Test.TimeRestrictionTest.TimeRestrictionTestEntry" } },
            { "TestAlert", new[] { "Assets.Scripts.Test.UI.TestAlert" } },
            { "TestFilePath", new[] { "Assets.Scripts.Test.TestFilePath" } },
            { "PlatformSettingsTest", new[] { "Assets.Scripts.Test.Test" } },
            { "AnimatorEventTest", new[] { "Assets.Scripts.Test.AnimatorEventTestEntry" } },
            { "Scene2DTest", new[] { "Assets.Scripts.Logicals.ARplay.Test.Scene2DTest" } },
        };

        /// <summary>The project's layers (Unity's user layers start at 8).</summary>
        static readonly string[] Layers = { "UI_2D", "UI_3D", "Avatar", "Object" };

        public static bool Load(string name)
        {
            Array.Copy(Layers, 0, EngineHost.LayerNames, 8, Layers.Length);
            string[] roots;
            if (!Table.TryGetValue(name, out roots)) return false;
            foreach (var root in roots)
            {
                if (root.StartsWith("prefab:"))
                {
                    UnityEngine.Object.Instantiate(Resources.Load<GameObject>(root.Substring(7)));
                    continue;
                }
                var type = Type.GetType(root + ", Game", true);
                new GameObject(type.Name).AddComponent(type);
            }
            return true;
        }
    }
}
