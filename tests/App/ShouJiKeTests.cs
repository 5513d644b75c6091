// The hub's manhole mini-scene (ShouJiKeLogic on the Hub scene's prefab Prefabs/Hub/ShouJiKe): a tap
// on the cover shows an avatar peeking, the idle timer taps by itself, a tap during the peek speeds it up, untapped
// peeks may turn into jump-outs whose avatars walk to the goal.
using System.Linq;
using Assets.Scripts.Logicals;
using UnityEngine;
using Xunit;

namespace Tests.App
{
    public class ShouJiKeTests
    {
        static readonly string[] Avatars = { "Rabbit", "Bear", "Bird" };

        /// <summary>The avatars out of the manhole (peeking or walking).</summary>
        static string[] Out(AppHarness app) { return Avatars.Where(a => app.Node("ShouJiKe(Clone)/Avatar_" + a) != null).ToArray(); }

        static ShouJiKeLogic Logic { get { return Object.FindObjectOfType<ShouJiKeLogic>(); } }
        static int Mark(AppHarness app) { lock (app.Log) return app.Log.Count; }
        static int Count(AppHarness app, int mark, string text) { lock (app.Log) return app.Log.Skip(mark).Count(l => l.Contains(text)); }

        /// <summary>In the hub with the chance of a jump-out after an untapped peek set as the inspector would.</summary>
        static void InHub(AppHarness app, float bigProbability)
        {
            Assert.True(app.Until(() => StartupTests.InHub() && app.Node("ShouJiKe(Clone)/_Cover_") != null && app.Node("_Cover_").GetComponent<UIEventListener>() != null), "hub with the manhole");
            Logic.m_bigPlayProbability = bigProbability;
            Assert.True(app.Until(() => Out(app).Length == 0), "no avatar out");
        }

        [Fact]
        public void ATapOnTheCoverShowsAnAvatarPeekingAndWithoutTapsTheSceneTapsItselfAfterTwoToFiveSeconds()
        {
            using (var app = new AppHarness())
            {
                InHub(app.Start(), 0f);
                int mark = Mark(app);
                app.Do("tap _Cover_");
                string peeking = Out(app).Single();
                Assert.Equal(1, Count(app, mark, "ANIM _Cover_ 小探"));
                Assert.Equal(1, Count(app, mark, "ANIM " + peeking + " 小探"));
                Assert.Equal(1, Count(app, mark, "PLAY click"));

                float start = Time.time;
                Assert.True(app.Until(() => Out(app).Length == 0, 3), "the peek ends");
                Assert.InRange(Time.time - start, 1.4f, 1.6f);                     // the cover's peek clip
                float hidden = Time.time;
                mark = Mark(app);
                Assert.True(app.Until(() => Out(app).Length == 1, 6), "an automatic tap");
                Assert.InRange(Time.time - hidden, 2f, 5.1f);
                Assert.Equal(1, Count(app, mark, "PLAY click"));                   // the tap's sound
                Assert.Equal(1, Count(app, mark, "ANIM " + Out(app).Single() + " 小探"));
            }
        }

        [Fact]
        public void ATappedPeekSpeedsUpAndStaysInUntappedOnesJumpOutAndWalkToTheGoalAndAllOutTheIdleTapPicksNobody()
        {
            using (var app = new AppHarness())
            {
                InHub(app.Start(), 1f);
                var cover = app.Node("_Cover_").GetComponent<Animator>();
                app.Do("tap _Cover_");
                var avatar = app.Node("Avatar_" + Out(app).Single()).GetComponentInChildren<Animator>();
                app.Do("tap _Cover_");
                Assert.True(cover.speed == 3 && avatar.speed == 3 && app.Node("_CoverEffect_") != null, "sped up, with the effect");
                Assert.True(app.Until(() => Out(app).Length == 0, 2), "a tapped peek never jumps out");
                Assert.True(cover.speed == 1 && avatar.speed == 1);

                int mark = Mark(app);
                for (int i = 0; i < 3; i++)                                         // peek 1.5 s + the cover's jump-out 2 s, untapped
                {
                    app.Do("tap _Cover_");
                    app.Do("wait 3.6");
                    Assert.Equal(i + 1, Out(app).Length);
                }
                var walker = app.Node("Avatar_" + Out(app)[0]).GetComponentInChildren<Animator>();
                Assert.True(Count(app, mark, "ANIM " + walker.name + " 大探") == 1 && Count(app, mark, "ANIM " + walker.name + " 走") == 1);
                float z = walker.transform.position.z;
                Assert.InRange(z, 0.5f, 6f);                                        // between _JumpOutPos_ and _FinishPos_
                Assert.NotNull(app.Node("_SuccessFireworks_"));

                mark = Mark(app);
                app.Do("wait 4");                                                   // all out: an idle tap can pick nobody
                Assert.True(walker.transform.position.z > z);
                Assert.InRange(Count(app, mark, "PLAY click"), 0, 2);
                Logic.m_bigPlayProbability = 0f;
                Assert.True(app.Until(() => Out(app).Length == 0, 15), "all reach the goal and go back under the cover");
                Assert.Null(app.Node("_SuccessFireworks_"));
            }
        }
    }
}
