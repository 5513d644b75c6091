// The scene table: what the Unity scenes of the app held, as root components created in order.
// A scene is loaded by the engine stand-in through EngineHost.SceneLoader.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Cyvezo.Common.Files;
using UnityEngine;

namespace Host
{
    public static class Scenes
    {
        /// <summary>The paint AR harness (PaintTestEntry with the camera), also the paint scan the 2D launcher opens.</summary>
        static readonly string[] PaintTest = new[] { "PaintTest PaintTestEntry m_useCamera=true m_contentRoot=Content\n  Content\n    paint_rabbit localPosition=(0,0,300) localEulerAngles=(-90,0,0) ImageTargetBehaviour PaintTEH m_dataset=\"QCAR/PP_Paint.xml\" m_trackableName=\"paint_rabbit\" m_aspectRatio=0.7071 m_width=297 m_resGo=Content/paint_rabbit/Model\n      Result PaintResultObject\n      Model\n        _ModelRoot_ layer=11 BoxCollider\n          Rabbit layer=10 Animator BoxCollider isTrigger=true\n            RabbitBody layer=10 MeshFilter MeshRenderer sharedMaterial=\"Materials/Paint/Rabbit\"" };

        /// <summary>
        /// Scene name -> root objects created in order: a component type (full name) on a new object,
        /// "prefab:" and a Resources path for an instance of that prefab, or a node in the plain prefab
        /// format ("Name Component field=value ...", lines joined by \n) for the fields a scene sets; in
        /// it ${Section.Key} is the value of that key in StreamingAssets/client.config.
        /// </summary>
        public static readonly Dictionary<string, string[]> Table = new Dictionary<string, string[]>
        {
            { "Startup", new[] { "Assets.Scripts.AppEntry", "Assets.Scripts.Logicals.StartupScene.StartupScene", "prefab:Prefabs/UI/SplashScreen" } },
            { "Hub", new[] { "Assets.Scripts.Logicals.Hub.HubScene", "prefab:Prefabs/Hub/ShouJiKe" } },
            { "Game", new[] { "Assets.Scripts.Logicals.Games.GameScene" } },
            // Debug entries of the first commit, each its own scene.
            { "ScanTest", new[] { "Assets.Scripts.Test.Scan.ScanTestEntry" } },
            { "TimeRestrictionTest", new[] { "Assets.Scripts.Test.TimeRestrictionTest.TimeRestrictionTestEntry" } },
            { "TestAlert", new[] { "Cyvezo.Common.ScreenDebugger", "Assets.Scripts.Test.UI.TestAlert" } },
            { "TestFilePath", new[] { "TestFilePath TestFilePath debug=true logLevel=Debug" } },
            { "PlatformSettingsTest", new[] { "Assets.Scripts.Test.Test" } },
            { "AnimatorEventTest", new[] { "Assets.Scripts.Test.AnimatorEventTestEntry" } },
            { "Scene2DTest", new[] { "Assets.Scripts.Logicals.ARplay.Test.Scene2DTest" } },
            // Account, download, asset and UI debug entries.
            { "TestWebAPI", new[] { "TestWebAPI TestWebAPI m_domain=\"${Server.HttpRpcDomain}\" m_newNickName=\"小明\" m_activeCode=\"ACT-1234-5678\"" } },
            { "TestDownloader", new[] { "TestDownloader TestDownloader debug=true logLevel=Debug m_root=\"${Server.CDN}files/\" m_pathList=[\"a.txt\",\"b.txt\",\"c.txt\"] m_md5List=[\"1b2ad7d1f809cfef3d98ef5308c0e024\",\"5c7a47089f218cafe60bddc428e79074\",\"f55c5a2a431ca047b682de2478bb6344\"]" } },
            { "TestLoad", new[] { "Assets.Scripts.Test.TestLoad.TestLoad" } },
            { "TestABSystem", new[] { "Assets.UnitTest.TestABSystem" } },
            { "TestResourceLoad", new[] { "TestResourceLoad TestResourceLoad debug=true" } },
            { "CsvReaderTest", new[] { "CsvReaderTest CsvReaderTest m_path=\"StreamingAssets/app/resinfo.bytes\"" } },
            // AccountUITest and ARMogicUITest: one button a method, bound by name as the scene's NGUI buttons were (UIButtonMessage).
            // The login panel needs the app's NetManager and alerts: the app entry comes first, as in the startup scene.
            { "AccountUITest", new[] { "Assets.Scripts.AppEntry",
                "AccountUITest AccountUITest UIPanel\n  TestBtn BoxCollider UIButton UIButtonMessage target=. functionName=\"Test\"" } },
            { "ARMogicUITest", new[] { "ARMogicUITest ARMogicUITest UIPanel\n  CreateARMogicBtn BoxCollider UIButton UIButtonMessage target=. functionName=\"CreateARMogic\"\n  CreateStickScanBtn BoxCollider UIButton UIButtonMessage target=. functionName=\"CreateStickScan\"\n  CreateStickScanResultBtn BoxCollider UIButton UIButtonMessage target=. functionName=\"CreateStickScanResult\"" } },
            // TmpForScene2DandFenlelix launches the 2D scene (Scene2DTest) and the paint scan (as PaintTest), and exits to "empty".
            { "TmpForScene2DandFenlelix", new[] { "Assets.Scripts.Test.TmpForScene2DandFenlelix" } },
            { "tmp_fenlelixScene", new[] { "Assets.Scripts.Logicals.ARplay.Test.Scene2DTest" } },
            { "tmp_fenlelix", PaintTest },
            { "empty", new string[0] },
            // AR, paint, sticker and story debug entries.
            // The AR harnesses hold the handler of one sample target with its model set in the scene (m_resGo), so nothing is
            // downloaded; their datasets are the small ones in StreamingAssets/QCAR. SingleARTargetTest and the *NoCam scenes fake
            // tracking with their IMGUI buttons; the others track through the host's show/hide.
            { "SingleARTargetTest", new[] { "EditorCamera tag=\"MainCamera\" localPosition=(0,0,-10) Camera",
                "air-conditioner ImageTargetBehaviour StickerTEH m_dataset=\"QCAR/Sticker_part1.xml\" m_trackableName=\"air-conditioner\" m_aspectRatio=1 m_width=100 m_resGo=Model\n  Result Sticker_CognitionResultObj PlayMakerAvatar m_fsmOrGoName=\"_startup\" m_avatarName=\"Avatar\" PlayMakerAvatar m_fsmOrGoName=\"_read\" m_avatarName=\"Avatar\" PlayMakerAvatar m_fsmOrGoName=\"_mic\" m_avatarName=\"Avatar\" PlayMakerAvatar m_fsmOrGoName=\"_touch\" m_avatarName=\"Avatar\"\n    _startup PlayMakerFSM variables=\"_target:GameObject\" states=\"Start\"\n    _read PlayMakerFSM variables=\"_target:GameObject\" states=\"Read\"\n    _mic PlayMakerFSM variables=\"_target:GameObject\" states=\"Play\"\n    _touch PlayMakerFSM variables=\"_target:GameObject\" states=\"Idle\"\n  Model\n    _ModelRoot_ layer=11 BoxCollider\n      Avatar layer=10 Animator BoxCollider isTrigger=true\n    -气球\n    _教育说明配音 AudioSource clip=\"Sounds/Sticker/air-conditioner_education\" playOnAwake=false\n    (Voice)一起念 AudioSource clip=\"Sounds/Sticker/read_together\" playOnAwake=false\n    _一起念-词汇配音 AudioSource clip=\"Sounds/Sticker/air-conditioner_word\" playOnAwake=false\n    _micAudio AudioSource playOnAwake=false",
                "Assets.Scripts.Logicals.ARplay.Test.SingleARTargetTest" } },
            { "StickerTest", new[] { "StickerTest StickerTestEntry m_usePhysicCamera=true m_contentRoot=Content m_scaleSensitive=0.2 m_rotationXSensitive=0.8 m_rotationYSensitive=0.5 m_moveSpeed=20 m_scaleSpeed=5 m_rotationXSpeed=20 m_rotationYSpeed=110\n  Content\n    air-conditioner ImageTargetBehaviour StickerTEH m_dataset=\"QCAR/Sticker_part1.xml\" m_trackableName=\"air-conditioner\" m_aspectRatio=1 m_width=100 m_resGo=Content/air-conditioner/Model\n      Result Sticker_CognitionResultObj PlayMakerAvatar m_fsmOrGoName=\"_startup\" m_avatarName=\"Avatar\" PlayMakerAvatar m_fsmOrGoName=\"_read\" m_avatarName=\"Avatar\" PlayMakerAvatar m_fsmOrGoName=\"_mic\" m_avatarName=\"Avatar\" PlayMakerAvatar m_fsmOrGoName=\"_touch\" m_avatarName=\"Avatar\"\n        _startup PlayMakerFSM variables=\"_target:GameObject\" states=\"Start\"\n        _read PlayMakerFSM variables=\"_target:GameObject\" states=\"Read\"\n        _mic PlayMakerFSM variables=\"_target:GameObject\" states=\"Play\"\n        _touch PlayMakerFSM variables=\"_target:GameObject\" states=\"Idle\"\n      Model\n        _ModelRoot_ layer=11 BoxCollider\n          Avatar layer=10 Animator BoxCollider isTrigger=true\n        -气球\n        _教育说明配音 AudioSource clip=\"Sounds/Sticker/air-conditioner_education\" playOnAwake=false\n        (Voice)一起念 AudioSource clip=\"Sounds/Sticker/read_together\" playOnAwake=false\n        _一起念-词汇配音 AudioSource clip=\"Sounds/Sticker/air-conditioner_word\" playOnAwake=false\n        _micAudio AudioSource playOnAwake=false" } },
            { "StickerTestNoCam", new[] { "StickerTest StickerTestEntry m_usePhysicCamera=false m_contentRoot=Content m_scaleSensitive=0.2 m_rotationXSensitive=0.8 m_rotationYSensitive=0.5 m_moveSpeed=20 m_scaleSpeed=5 m_rotationXSpeed=20 m_rotationYSpeed=110\n  EditorCamera tag=\"MainCamera\" localPosition=(0,0,-10) Camera\n  Content\n    air-conditioner ImageTargetBehaviour StickerTEH m_dataset=\"QCAR/Sticker_part1.xml\" m_trackableName=\"air-conditioner\" m_aspectRatio=1 m_width=100 m_resGo=Content/air-conditioner/Model\n      Result Sticker_CognitionResultObj PlayMakerAvatar m_fsmOrGoName=\"_startup\" m_avatarName=\"Avatar\" PlayMakerAvatar m_fsmOrGoName=\"_read\" m_avatarName=\"Avatar\" PlayMakerAvatar m_fsmOrGoName=\"_mic\" m_avatarName=\"Avatar\" PlayMakerAvatar m_fsmOrGoName=\"_touch\" m_avatarName=\"Avatar\"\n        _startup PlayMakerFSM variables=\"_target:GameObject\" states=\"Start\"\n        _read PlayMakerFSM variables=\"_target:GameObject\" states=\"Read\"\n        _mic PlayMakerFSM variables=\"_target:GameObject\" states=\"Play\"\n        _touch PlayMakerFSM variables=\"_target:GameObject\" states=\"Idle\"\n      Model\n        _ModelRoot_ layer=11 BoxCollider\n          Avatar layer=10 Animator BoxCollider isTrigger=true\n        -气球\n        _教育说明配音 AudioSource clip=\"Sounds/Sticker/air-conditioner_education\" playOnAwake=false\n        (Voice)一起念 AudioSource clip=\"Sounds/Sticker/read_together\" playOnAwake=false\n        _一起念-词汇配音 AudioSource clip=\"Sounds/Sticker/air-conditioner_word\" playOnAwake=false\n        _micAudio AudioSource playOnAwake=false" } },
            { "PaintTest", PaintTest },
            { "PaintTestNoCam", new[] { "PaintTest PaintTestEntry m_useCamera=false m_contentRoot=Content\n  EditorCamera tag=\"MainCamera\" localPosition=(0,0,-10) Camera\n  Content\n    paint_rabbit localPosition=(0,0,300) localEulerAngles=(-90,0,0) ImageTargetBehaviour PaintTEH m_dataset=\"QCAR/PP_Paint.xml\" m_trackableName=\"paint_rabbit\" m_aspectRatio=0.7071 m_width=297 m_resGo=Content/paint_rabbit/Model\n      Result PaintResultObject\n      Model\n        _ModelRoot_ layer=11 BoxCollider\n          Rabbit layer=10 Animator BoxCollider isTrigger=true\n            RabbitBody layer=10 MeshFilter MeshRenderer sharedMaterial=\"Materials/Paint/Rabbit\"" } },
            { "TestTrackable", new[] { "ARCamera QualcommManager debug=true VuforiaBehaviour DatabaseLoadBehaviour mDataSetsToLoad=[\"Sticker_part1\"] mDataSetsToActivate=[\"Sticker_part1\"] AudioListener\n  Camera Camera UICamera",
                "Canvas\n  Text Text text=\"-0-\"",
                "ImageTargets\n  air-conditioner ImageTargetBehaviour m_trackableName=\"air-conditioner\" TestTrackable debug=true" } },
            { "TestARDatasetScene", new[] { "ARCamera QualcommManager debug=true VuforiaBehaviour DatabaseLoadBehaviour mDataSetsToLoad=[\"Sticker_part1\"] mDataSetsToActivate=[\"Sticker_part1\"] AudioListener\n  Camera Camera UICamera",
                "Canvas\n  Text Text text=\"-0-\"",
                "ImageTargets\n  air-conditioner ImageTargetBehaviour m_trackableName=\"air-conditioner\" TestTrackable debug=true",
                "Assets.Scripts.Logicals.ARplay.TestARDatasetScene" } },
            { "StoryBoardTest", new[] { "Story_10001 Scene2D\n  CameraRig Scene2DCamera\n    StoryCamera tag=\"MainCamera\" localPosition=(0,1,-10) Camera AudioListener\n    Cam_Start localPosition=(0,1,-10)\n  Rabbit localPosition=(-4,0,0) Animator\n  _AudioSource\n    N10001_1 AudioSource clip=\"Sounds/Story/N10001_1\" playOnAwake=false\n    N10001_2 AudioSource clip=\"Sounds/Story/N10001_2\" playOnAwake=false",
                "StoryBoardTest StoryBoardTest StoryID=10001" } },
            // RecorderTest records 30 s from the microphone (host `mic <wav>`) and plays it; RecorderTestPlay plays the saved clip.
            { "RecorderTest", new[] { "Scene\n  Player AudioSource",
                "RecorderTest RecorderTest Record=true" } },
            { "RecorderTestPlay", new[] { "Scene\n  Player AudioSource",
                "RecorderTest RecorderTest Record=false" } },
            // PaintUITest and WordsPlay: their buttons bound by name (UIButtonMessage); PaintUITest's panel methods push
            // panels of the paint game, which need that game running, so only its picture and atlas buttons are here.
            { "PaintUITest", new[] { "PaintUITest PaintUITest content=\"STORY_10001_1\" ProductCode=\"10002\" RefGo=RefAtlas Go=Atlas\n  SCAN\n  contentSprite UISprite\n  contentSprite2 UISprite\n  Sprite UISprite\n  RefAtlas UIAtlas\n  Atlas UIAtlas\n  PlayForwardBtn BoxCollider UIButton UIButtonMessage target=. functionName=\"PlayForward\"\n  AtlasTestBtn BoxCollider UIButton UIButtonMessage target=. functionName=\"AtlasTest\"" } },
            // CheckAnimationClip logs the clips and events of the bus card's animator controller.
            { "CheckAnimationClip", new[] { "Scene\n  Bus Animator runtimeAnimatorController=\"Animations/Cards/Bus/Bus\" CheckAnimationClip" } },
            { "WordsPlay", new[] { "WordsPlay PlayControl start_btn=Start pause_btn=Pause stop_btn=Stop scroll_bar=Scroll words_lab=Words\n  Start BoxCollider UIButton UIButtonMessage target=. functionName=\"OnStartClick\"\n  Pause BoxCollider UIButton UIButtonMessage target=. functionName=\"OnPauseClick\"\n  Stop BoxCollider UIButton UIButtonMessage target=. functionName=\"OnStopClick\"\n  Scroll UIScrollBar\n  Words UILabel" } },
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
                if (root.Contains(" "))
                {
                    System.Reflection.Assembly.Load("Game");   // the prefab reader finds components among loaded assemblies
                    UnityEngine.Object.Instantiate(EngineHost.ReadPrefab(Regex.Replace(root, @"\$\{([\w.]+)\}", m => Config(m.Groups[1].Value)), "scene " + name));
                    continue;
                }
                var type = Type.GetType(root + ", Game", true);
                new GameObject(type.Name).AddComponent(type);
            }
            return true;
        }

        static string Config(string key)
        {
            var file = new ConfigFile(System.IO.Path.Combine(EngineHost.StreamingAssetsPath, "client.config"));
            file.LightLoad(file.Path, null);
            return file.Get(key, "");
        }
    }
}
