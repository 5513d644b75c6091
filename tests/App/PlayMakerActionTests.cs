// The PlayMaker actions of HutongGames/PlayMaker/Actions, each doing its job in the FSM of card_earth's
// result (product 10000): the handler and the model come from the product's bundle files and are joined as the card
// handler joins them (the model set as the result's resource, tracking found); taps on the train reach the FSM as
// CardResultObject sends them (ON CLICK); one test from the program's start.
using System;
using System.IO;
using Assets.Scripts.Logicals.Games.Game_Card;
using Assets.Scripts.Sys;
using Cyvezo.ARFramework;
using Cyvezo.Common;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests.App
{
    public class PlayMakerActionTests
    {
        sealed class Earth : IDisposable
        {
            readonly EngineScope m_scope = new EngineScope();
            public readonly PlayMakerFSM Fsm;
            public readonly Transform Model, Train;
            public readonly CameraShake Camera;

            static GameObject Load(string file)
            {
                var bundle = AssetBundle.LoadFromFile(Path.Combine(EngineHost.ProjectRoot, "stubs/GameServer/data/products/10000", file));
                return (GameObject)bundle.LoadAsset(bundle.GetAllAssetNames()[0]);
            }

            public Earth()
            {
                Camera = new GameObject("Camera").AddComponent<CameraShake>();
                Singleton<SoundManager>.Instance.ToString();
                var handler = Object.Instantiate(Load("tracking/card_earth.ab")).GetComponent<TrackableEventHandlerAbstract>();
                Model = Object.Instantiate(Load("art/card_earth.ab")).transform;
                ITrackableResultObject result = handler.ResultObject;
                result.SetResource(Model.gameObject);
                result.OnTrackingFound();
                Fsm = handler.GetComponentInChildren<PlayMakerFSM>();
                Train = Node("PlanetRotationRoot/Train");
                EngineHost.Step();
            }

            public Transform Node(string path) { return Model.Find("_ModelRoot_/" + path); }
            public object Var(string name) { return Fsm.FsmVariables.FindVariable(name).RawValue; }
            public void Tap() { UICamera.HostTap(Train.gameObject); }
            public bool Until(string state, float seconds = 3) { return EngineScope.RunUntil(() => Fsm.ActiveStateName == state, seconds, 0); }
            public void Dispose() { Singleton<SoundManager>.DestroyInstance(); m_scope.Dispose(); }
        }

        static void Near(Vector3 expected, object actual) { Assert.True(Vector3.Distance(expected, (Vector3)actual) < 0.001f, expected + " " + actual); }

        [Fact]
        public void FindRecursivelyPutsDescendantsOfTheOwnerOrOfTheTargetInVariables()
        {
            using (var e = new Earth())
            {
                Assert.Equal("Idle", e.Fsm.ActiveStateName);
                Assert.Same(e.Node("Moon").gameObject, e.Var("moon"));
                Assert.Same(e.Node("PlanetRotationRoot/Train/whistle").gameObject, e.Var("whistle"));
            }
        }

        [Fact]
        public void ClipLengthsComeFromTheAnimatorControllerAndFromAClip()
        {
            using (var e = new Earth())
                Assert.Equal((2f, 1.5f, 3f), ((float)e.Var("runLength"), (float)e.Var("whistleLength"), (float)e.Var("waveLength")));
        }

        [Fact]
        public void NguiFollowAnchorsTheWidgetToTheTarget()
        {
            using (var e = new Earth())
            {
                var tag = e.Node("NameTag").GetComponent<UILabel>();
                Assert.Equal((e.Train, 0.5f, 40), (tag.topAnchor.target, tag.leftAnchor.relative, tag.rightAnchor.absolute));
                Assert.Equal(UIRect.AnchorUpdate.OnEnable, tag.updateAnchors);
            }
        }

        [Fact]
        public void SetTexValueCopiesTheTexture()
        {
            using (var e = new Earth())
                Assert.Equal("night", ((Texture)e.Var("skin")).name);
        }

        [Fact]
        public void NguiEventInfoGivesTheSenderOfTheTapThatEnteredTheState()
        {
            using (var e = new Earth())
            {
                e.Tap();
                Assert.Equal((e.Train.gameObject, false), (e.Var("sender"), (bool)e.Var("pressed")));
            }
        }

        [Fact]
        public void SetEventPropertiesKeepsTheVariablesValuesByKey()
        {
            using (var e = new Earth())
            {
                e.Tap();
                Assert.Same(e.Train.gameObject, SetEventProperties.properties["sender"]);
                Assert.Equal(false, SetEventProperties.properties["pressed"]);
            }
        }

        [Fact]
        public void GameObjectSwitchSendsTheEventOfTheFirstMatch()
        {
            using (var e = new Earth())
            {
                e.Tap();
                Assert.Contains("FSM Result/FSM event TRAIN", PlayMakerFSM.SentEvents);
                Assert.DoesNotContain("FSM Result/FSM event PLANET", PlayMakerFSM.SentEvents);
            }
        }

        [Fact]
        public void InitedSwitchSendsOneEventTheFirstTimeAndAnotherLater()
        {
            using (var e = new Earth())
            {
                e.Tap();
                Assert.Equal("Hello", e.Fsm.ActiveStateName);
                e.Tap();
                Assert.Equal("Fly", e.Fsm.ActiveStateName);
            }
        }

        [Fact]
        public void SoundManagerPlaysTheAudioSource()
        {
            using (var e = new Earth())
            {
                e.Tap();
                Assert.True(e.Node("PlanetRotationRoot/Train/whistle").GetComponent<AudioSource>().isPlaying);
            }
        }

        [Fact]
        public void PlayParticleSystemPlaysIt()
        {
            using (var e = new Earth())
            {
                var smoke = e.Node("PlanetRotationRoot/Train/Smoke").GetComponent<ParticleSystem>();
                Assert.False(smoke.isPlaying);
                e.Tap();
                Assert.True(smoke.isPlaying);
            }
        }

        [Fact]
        public void CameraShakeMovesTheCameraForItsDurationThenBack()
        {
            using (var e = new Earth())
            {
                e.Tap(); EngineHost.Step();
                Assert.NotEqual(Vector3.zero, e.Camera.transform.localPosition);
                EngineScope.RunUntil(() => false, 0.6f, 0);
                Assert.Equal(Vector3.zero, e.Camera.transform.localPosition);
            }
        }

        [Fact]
        public void IntModStoresTheRemainder()
        {
            using (var e = new Earth())
            {
                e.Tap();
                Assert.Equal(1, e.Var("rest"));
            }
        }

        [Fact]
        public void TheMoonFlightPicksASpotInTheRingSpawnsAStarBetweenMovesTheMoonThereAlignsTheHaloAndSamplesTheFlag()
        {
            using (var e = new Earth())
            {
                e.Tap(); e.Tap();
                var spot = (Vector3)e.Var("spot");                                 // RandomPosInRange: in the ring, on the ground
                Assert.InRange(spot.magnitude, 0.5f, 1f);
                Assert.Equal(0f, spot.y);
                Vector3 train = e.Train.position, moon = e.Node("Moon").position;  // PosBetweenTransforms
                Near(train + (moon - train).normalized * 0.1f, e.Var("between"));
                var star = (GameObject)e.Var("star");                              // the pool spawns at that point
                Assert.True(star.activeSelf);
                Assert.Same(e.Node("Stars"), star.transform.parent);
                Near(star.transform.position, e.Var("between"));
                EngineHost.Step();
                Assert.NotEqual(moon, e.Node("Moon").position);                    // MoveAction, until it sends reached

                Assert.True(e.Until("Rest"));
                Assert.True(Vector3.Distance(e.Node("PlanetRotationRoot").position + spot, e.Node("Moon").position) < 0.05f);
                Assert.False(star.activeSelf);                                     // despawned
                Near(e.Node("Moon").position + new Vector3(0, 0.2f, 0), e.Node("Halo").position);   // TransformAlign
                var wave = e.Node("Flag").GetComponent<Animation>()["flag_wave"];  // MixingTransform: sampled at its time
                Assert.Equal((0.5f, false), (wave.time, wave.enabled));

                e.Tap();
                Assert.Same(star, e.Var("star"));                                  // reused
                Assert.True(star.activeSelf);
                e.Fsm.SendEvent("ENTER PHOTO");                                    // despawns all
                Assert.False(star.activeSelf);
            }
        }

        [Fact]
        public void TheEarthCardsFsmRunsFromTheProgramsStartOnTapsOfTheTrain()
        {
            using (var app = new AppHarness())
            {
                Steps.Trial(app.Start(), "10000");
                Assert.True(app.Until(() => app.Node("CardScanUI(Clone)") != null, 20), "scan screen");
                app.Do("show card_earth");
                Assert.True(app.Until(() => app.Node("card_earth(Clone)/Result/card_earth_model(Clone)/_ModelRoot_/PlanetRotationRoot/Train") != null, 10), "model");
                var camera = Object.FindObjectOfType<CameraShake>().transform;
                var rest = camera.localPosition;
                app.Do("wait 0.2"); app.Do("tap Train");
                Assert.True(app.Logged("PLAY earth_whistle"));
                app.Do("wait 0.1");
                Assert.NotEqual(rest, camera.localPosition);
                app.Do("tap Train");
                Assert.True(app.Until(() => app.Logged("FSM Result/FSM event ARRIVED"), 3), "the moon flew");
                app.Do("hide card_earth"); app.Do("wait 1");                      // detached mode: the app's photo mode event
                Assert.True(app.Logged("FSM Result/FSM event ENTER PHOTO"));
                Assert.DoesNotContain(app.Log, l => l.Contains("Exception") || l.StartsWith("FSM") && l.Contains("bad "));
            }
        }
    }
}
