// The animation-event components through the engine stand-in's Animator and Animation, on the result of
// card_bus (its bundle in the card product): the bus drives (events 0.1 Headlight, 0.3 Smoke, 0.5 color, 1.0 scale,
// 1.5 Coin, a 2 s loop); IdleStateRandom breaks the drive 2.5-3 s after it begins with Honk (0.1 Horn, 0.8 Sign, 1.5 s),
// the next time with Jump (0.5 Light); the sign waves (legacy, 1 s, 0.5 Flag) every 6-7 s; and the same result shown
// from the program's start.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cyvezo.Common.ObjectPool;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests.App
{
    public class AnimationEventTests
    {
        const string Planet = "_ModelRoot_/PlanetRotationRoot/";

        /// <summary>The card_bus result as the card game gets it: the product's bundle file, its one prefab instantiated.</summary>
        sealed class BusResult : IDisposable
        {
            readonly EngineScope m_scope = new EngineScope();
            readonly Application.LogCallback m_onLog;
            readonly float m_start;
            public readonly List<string> Log = new List<string>();
            public readonly GameObject Go;

            public BusResult()
            {
                m_onLog = (text, stack, type) => Log.Add(type == LogType.Log ? text : type + " " + text);
                Application.logMessageReceived += m_onLog;
                var bundle = AssetBundle.LoadFromFile(Path.Combine(EngineHost.ProjectRoot, "stubs/GameServer/data/products/10000/art/card_bus.ab"));
                m_start = Time.time;
                Go = Object.Instantiate(bundle.LoadAsset<GameObject>("card_bus_model"));
                bundle.Unload(false);
            }
            public GameObject this[string path] { get { return Go.transform.Find(Planet + path).gameObject; } }
            public float Now { get { return Time.time - m_start; } }
            public Animator Bus { get { return this["Bus"].GetComponent<Animator>(); } }
            public bool In(string state) { return Bus.GetCurrentAnimatorStateInfo(0).IsName(state); }
            public bool Until(Func<bool> condition, float seconds) { return EngineScope.RunUntil(condition, seconds, 0); }
            public void Dispose()
            {
                Application.logMessageReceived -= m_onLog;
                m_scope.Dispose();
                Assert.DoesNotContain(Log, l => l.StartsWith("Error") || l.StartsWith("Exception") || l.StartsWith("Warning"));
            }
        }

        [Fact]
        public void ActivateGameObjectShowsItsTargetAtTheEventAndHidesItWhenTheAnimatorStateOrLegacyClipEnds()
        {
            using (var bus = new BusResult())
            {
                var light = bus["Bus/Headlight"];
                Assert.True(bus.Until(() => light.activeSelf, 1), "headlight on");
                Assert.InRange(bus.Now, 0.1f, 0.14f);
                Assert.True(bus.Until(() => !light.activeSelf, 4), "headlight off when the bus leaves Drive");
                Assert.True(bus.In("Honk"));
                var flag = bus["Sign/Flag"];
                var wave = bus["Sign"].GetComponent<Animation>()["sign_wave"];
                Assert.True(bus.Until(() => flag.activeSelf, 2), "flag shown by the legacy clip's event");
                Assert.InRange(wave.time, 0.5f, 0.54f);
                Assert.True(bus.Until(() => !flag.activeSelf, 1), "flag hidden when the wave ends");
                Assert.False(wave.enabled);
            }
        }

        [Fact]
        public void ChangeColorAndScaleBlendToTheirValuesOverTheirTimeAndTheRoadScrolls()
        {
            using (var bus = new BusResult())
            {
                var body = bus["Bus/Body"];
                var material = body.GetComponent<Renderer>().sharedMaterial;
                var red = new Color(1f, 48 / 255f, 48 / 255f, 1f);                    // the colour other than the first
                Assert.True(bus.Until(() => material.color == red, 2), "recoloured");
                Assert.InRange(bus.Now, 0.95f, 1.07f);                                    // event at 0.5 s, 0.5 s blend
                Assert.True(bus.Until(() => body.transform.localScale == new Vector3(1.3f, 1.3f, 1.3f), 2), "scaled");
                Assert.InRange(bus.Now, 1.45f, 1.57f);                                    // event at 1.0 s, 0.5 s
                Assert.Equal(0.5f * bus.Now, bus["Road"].GetComponent<Renderer>().sharedMaterial.mainTextureOffset.x, 2);
            }
        }

        [Fact]
        public void ParticleSystemIsHiddenUntilItsEventThenPlaysAtTheAttachPointAndStopsWhenTheStateEnds()
        {
            using (var bus = new BusResult())
            {
                var smoke = bus.Go.transform.Find("_AniEvents_/Exhaust/Smoke");
                var puff = smoke.GetComponentInChildren<ParticleSystem>(true);
                Assert.False(smoke.gameObject.activeSelf);
                Assert.True(bus.Until(() => puff.isPlaying, 1), "smoke");
                Assert.InRange(bus.Now, 0.3f, 0.34f);
                Assert.Same(bus["Bus/Exhaust"].transform, smoke.parent);
                Assert.Equal(new Vector3(0, 0, -0.5f), smoke.localPosition);
                Assert.True(bus.Until(() => !puff.isPlaying, 4), "smoke stopped");
                Assert.True(bus.In("Honk"));
            }
        }

        [Fact]
        public void PlayAudioFadesInAtItsEventAndFadesOutWhenTheStateEnds()
        {
            using (var bus = new BusResult())
            {
                var horn = bus["Bus/Horn"].GetComponent<AudioSource>();
                Assert.True(bus.Until(() => horn.isPlaying, 4), "horn");
                Assert.True(horn.volume < 0.2f, "starts quiet: " + horn.volume);
                float on = bus.Now;
                Assert.True(bus.Until(() => horn.volume == 0.8f, 1), "full volume");
                Assert.InRange(bus.Now - on, 0.25f, 0.34f);
                Assert.True(bus.Until(() => !bus.In("Honk"), 2), "honk over");
                float left = bus.Now;
                Assert.True(bus.Until(() => !horn.isPlaying, 1), "horn stopped");
                Assert.InRange(bus.Now - left, 0.25f, 0.4f);
                Assert.True(horn.volume < 0.1f, "faded: " + horn.volume);
            }
        }

        [Fact]
        public void SendMessageCallsTheTargetsMethodAtItsEvent()
        {
            using (var bus = new BusResult())
            {
                var wave = bus["Sign"].GetComponent<Animation>()["sign_wave"];
                Assert.True(bus.Until(() => bus.In("Honk"), 4), "honk");
                Assert.True(bus.Until(() => wave.enabled, 1), "the sign waves at the honk's message");
                Assert.True(wave.time < 0.04f);
                Assert.True(bus.Now < 5, "before its own random time (6-7 s)");
            }
        }

        [Fact]
        public void SpawnTakesAnObjectFromThePoolUnderItsParentAtItsEvent()
        {
            using (var bus = new BusResult())
            {
                var point = bus["Bus/SpawnPoint"].transform;
                Assert.True(bus.Until(() => point.childCount == 1, 2), "coin");
                Assert.InRange(bus.Now, 1.5f, 1.54f);
                var coin = point.GetChild(0);
                Assert.Equal("Coin", coin.name);
                Assert.True(coin.gameObject.activeInHierarchy);
                PoolManager.Pools["BusCoins"].Despawn(coin);
                Assert.True(bus.Until(() => point.childCount == 1, 5), "next loop's coin");
                Assert.Same(coin, point.GetChild(0));                                      // the despawned one, reused
            }
        }

        [Fact]
        public void IdleStateRandomSetsARandomTriggerAfterTheStatesLengthAndWaitAndTheTransitionIsTaken()
        {
            using (var bus = new BusResult())
            {
                Assert.True(bus.In("Drive"));
                Assert.True(bus.Until(() => !bus.In("Drive"), 4), "break");
                Assert.True(bus.In("Honk"));
                Assert.InRange(bus.Now, 2.5f, 3.04f);                                     // 2 s state + 0.5-1 s wait
                Assert.True(bus.Until(() => bus.In("Drive"), 2), "back to Drive at the end of Honk");
                float drive = bus.Now;
                Assert.True(bus.Until(() => !bus.In("Drive"), 4), "next break");
                Assert.True(bus.In("Jump"), "the other trigger");
                Assert.InRange(bus.Now - drive, 2.5f, 3.04f);
                Assert.True(bus.Until(() => bus.Log.Contains("ANIMEVT Bus bus_jump _ReceiveEvt Light"), 1), "the light's event");
            }
        }

        [Fact]
        public void PlayAnimationRandomIntervalReplaysItsClipAfterItsLengthAndARandomWait()
        {
            using (var bus = new BusResult())
            {
                bus["Bus"].SetActive(false);                                              // no honk sends the sign its message
                var wave = bus["Sign"].GetComponent<Animation>()["sign_wave"];
                Assert.False(wave.enabled);
                var plays = new List<float>();
                bus.Until(() => { if (wave.enabled && wave.time < 0.01f) plays.Add(bus.Now); return plays.Count == 2; }, 15);
                Assert.Equal(2, plays.Count);
                Assert.InRange(plays[0], 6f, 7.04f);                                      // 1 s clip + 5-6 s
                Assert.InRange(plays[1] - plays[0], 6f, 7.04f);
            }
        }

        [Fact]
        public void TheBusCardsResultFiresEveryHandlersEventFromTheProgramsStart()
        {
            using (var app = new AppHarness())
            {
                Steps.Trial(app.Start(), "10000");
                Assert.True(app.Until(() => app.Node("CardScanUI(Clone)") != null), "card scan screen");
                app.Do("show card_bus");
                Assert.True(app.Until(() => app.Logged("ANIMEVT Bus bus_jump _ReceiveEvt Light"), 12), "up to the jump");
                foreach (var e in new[] { "drive _ReceiveEvt Headlight", "drive _ReceiveEvt Smoke", "drive _ReceiveEvt color", "drive _ReceiveEvt scale",
                    "drive _ReceiveEvt Coin", "honk _ReceiveEvt Horn", "honk _ReceiveEvt Sign", "ANIMEVT Sign sign_wave _ReceiveEvt Flag", "PLAY bus_horn" })
                    Assert.True(app.Logged(e), e);
                string bus = "card_bus(Clone)/Result/card_bus_model(Clone)/" + Planet + "Bus/";
                Assert.NotNull(app.Node(bus + "Exhaust/Smoke"));
                Assert.NotNull(app.Node(bus + "SpawnPoint/Coin"));
                Assert.Equal(new Vector3(1.3f, 1.3f, 1.3f), app.Node(bus + "Body").transform.localScale);
            }
        }
    }
}
