// The storyboard system at unit level, over a test story document put in place of db/story_db
// (Storyboard keeps its document in a private static; the game's document is put back afterwards): the parser
// (each "type@value" type, arrays, unknown action, bad nesting) and the Sequence / Parallel / goto rules.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using Cyvezo.Common;
using UnityEngine;
using Xunit;
using Board = Assets.Scripts.Sys.Storyboard.Storyboard;

namespace Tests.Storyboard
{
    public class StoryboardTests
    {
        class Main : MainThread { }

        const string Stories = @"<Stories>
  <Story id='1'>
    <Context I='int@3' E='enum@2' S='string@abc' F='float@1.5' B='bool@true' V='Vector3@(1:2:0.5)'
             SA='string@{a,b}' IA='int@{1,2}' FA='float@{0.5,2}' VA='Vector3@{(1:0:0),(0:1:0)}' L='long@1' Bad='int@x'/>
    <Action><Sequence>
      <SetPosition Name='string@X' Position='Vector3@( 1 : 2 : 3 )' Rotation='Vector3@(0:90:0)'/>
      <SendEvent Event='string@T' Param='string@a b'/>
    </Sequence></Action>
  </Story>
  <Story id='2'><Action><Sequence><FadeCamera Type='enum@2' Duration='float@0' Bogus='int@1'/></Sequence></Action></Story>
  <Story id='3'><Action><Sequence><Dance/></Sequence></Action></Story>
  <Story id='4'><Action><Sequence><SendEvent><SendEvent/></SendEvent></Sequence></Action></Story>
  <Story id='5'><Action><SendEvent Event='string@T'/></Action></Story>
  <Story id='10'><Action><Sequence>
    <GotoFlag Tag='string@A'><ResetPosition Names='string@{X,Y}' RefPositions='string@{MX,MY}'/></GotoFlag>
    <SendEvent Event='string@T' Param='string@1'/>
    <WaitForEvent Event='string@GO'/>
    <Parallel>
      <Move Name='string@X' Position='Vector3@(5:0:0)' Speed='float@5'/>
      <SendEvent Event='string@T' Param='string@2'/>
    </Parallel>
    <Parallel><GotoFlag Tag='string@P'/><SendEvent Event='string@T' Param='string@3'/></Parallel>
  </Sequence></Action></Story>
  <Story id='11'><Action><Sequence>
    <Move Name='string@Nobody' Position='Vector3@(5:0:0)' Speed='float@5'/>
    <PlayAnimation Name='string@Nobody' Animation='string@walk' WaitForEnd='bool@true'/>
    <Talk Name='string@Nobody' Animation='string@talk' WaitForEnd='bool@true'/>
    <SendEvent Event='string@T' Param='string@after'/>
  </Sequence></Action></Story>
</Stories>";

        static readonly FieldInfo s_doc = typeof(Board).GetField("_xmlDoc", BindingFlags.NonPublic | BindingFlags.Static);

        /// <summary>Engine on fresh folders, a main thread for the coroutines, the test stories, the events "T" sent and the log.</summary>
        sealed class Scope : IDisposable
        {
            readonly EngineScope m_engine = new EngineScope();
            readonly object m_gameDoc;
            public readonly List<string> Sent = new List<string>(), Log = new List<string>();
            readonly Action<string> m_onT;
            readonly Application.LogCallback m_onLog;
            readonly CultureInfo m_culture = CultureInfo.CurrentCulture;

            public Scope()
            {
                new GameObject("Main").AddComponent<Main>();
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Board).TypeHandle);
                m_gameDoc = s_doc.GetValue(null);
                var doc = new XmlDocument();
                doc.LoadXml(Stories);
                s_doc.SetValue(null, doc);
                m_onT = p => Sent.Add(p);
                EventDispatcher.AddEventListener("T", m_onT);
                m_onLog = (text, stack, type) => Log.Add(text);
                Application.logMessageReceived += m_onLog;
            }

            public bool Logged(string text) { return Log.Any(l => l.Contains(text)); }

            public void Dispose()
            {
                Application.logMessageReceived -= m_onLog;
                EventDispatcher.RemoveEventListener("T", m_onT);
                s_doc.SetValue(null, m_gameDoc);
                m_engine.Dispose();
                CultureInfo.CurrentCulture = m_culture;
            }
        }

        static GameObject Actor(string name, float x) { var go = new GameObject(name); go.transform.position = new Vector3(x, 0, 0); return go; }

        [Fact]
        public void ParserReadsEachValueTypeAndArraysAndAnUnknownActionOrBadNestingFailsTheStory()
        {
            using (var s = new Scope())
            {
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");   // a comma-decimal device
                var x = Actor("X", 0);
                var board = Board.Create(1);
                var c = board.Context;
                Assert.Equal((3, 2, "abc", 1.5f, true, new Vector3(1, 2, 0.5f)), ((int)c["I"], (int)c["E"], (string)c["S"], (float)c["F"], (bool)c["B"], (Vector3)c["V"]));
                Assert.Equal(new[] { "a", "b" }, (string[])c["SA"]);
                Assert.Equal(new object[] { 1, 2 }, (object[])c["IA"]);
                Assert.Equal(new object[] { 0.5f, 2f }, (object[])c["FA"]);
                Assert.Equal(new object[] { Vector3.right, Vector3.up }, (object[])c["VA"]);
                Assert.Null(c["L"]);
                Assert.True(s.Logged("Unsupported type long"));
                Assert.Null(c["Bad"]);
                Assert.True(s.Logged("invalid value x"));
                Assert.Equal(Board.GetStoryContext(1)["V"], c["V"]);

                board.Play();                                          // action values: spaces dropped
                Assert.True(EngineScope.RunUntil(() => !board.Playing, 1));
                Assert.Equal(new Vector3(1, 2, 3), x.transform.position);
                Assert.Equal(90f, x.transform.rotation.eulerAngles.y, 3);
                Assert.Equal(new[] { "ab" }, s.Sent);

                Assert.NotNull(Board.Create(2));                       // enum@ sets an enum property; an unknown property is skipped
                Assert.True(s.Logged("FadeCamera have no param named Bogus"));
                Assert.False(s.Logged("can't convert"));

                Assert.Null(Board.Create(3));
                Assert.True(s.Logged("Unsupport action type: Dance"));
                Assert.Null(Board.Create(4));
                Assert.True(s.Logged("SendEvent is not a ParentAction"));
                Assert.Null(Board.Create(5));                          // the root must be a parent action
                Assert.Null(Board.Create(99));
                Assert.True(s.Logged("can't find story by id: 99"));
            }
        }

        [Fact]
        public void SequenceRunsInTurnParallelTogetherAndGotoRestartsTheSequenceAtItsFlagButNotInsideAParallel()
        {
            using (var s = new Scope())
            {
                GameObject x = Actor("X", 0), y = Actor("Y", 0);
                Actor("MX", 1); Actor("MY", 2);
                var board = Board.Create(10);
                Assert.Equal(new[] { "A", "P" }, board.Tags);
                float xWhen3 = 0;
                Action<string> on3 = p => { if (p == "3") xWhen3 = x.transform.position.x; };
                EventDispatcher.AddEventListener("T", on3);

                board.Play();
                EngineScope.RunUntil(() => false, 1);
                Assert.Equal(new[] { "1" }, s.Sent);                   // waits for GO; the flag without a goto did nothing
                Assert.True(board.Playing);
                Assert.Equal(Vector3.zero, x.transform.position);
                EventDispatcher.TriggerEvent("GO");
                EngineHost.Step(); EngineHost.Step();
                Assert.Equal(new[] { "1", "2" }, s.Sent);              // the parallel starts its children together
                Assert.InRange(x.transform.position.x, 0.01f, 1);
                Assert.True(EngineScope.RunUntil(() => !board.Playing, 3));
                Assert.Equal(new[] { "1", "2", "3" }, s.Sent);
                EventDispatcher.RemoveEventListener("T", on3);
                Assert.True(xWhen3 > 4, "the parallel ended when its move did");

                s.Sent.Clear();
                board.Play("A");                                       // restart at the flag: its goto children run
                EngineHost.Step();
                Assert.Equal(new Vector3(1, 0, 0), x.transform.position);
                Assert.Equal(new Vector3(2, 0, 0), y.transform.position);
                EngineScope.RunUntil(() => false, 1);
                Assert.Equal(new[] { "1" }, s.Sent);
                EventDispatcher.TriggerEvent("GO");                    // the replayed wait hears its event again
                Assert.True(EngineScope.RunUntil(() => !board.Playing, 3), "replayed WaitForEvent");
                Assert.Equal(new[] { "1", "2", "3" }, s.Sent);

                s.Sent.Clear();
                board.Play("P");                                       // refused inside the parallel: it restarts as a whole
                Assert.True(s.Logged("Goto command not supported"));
                Assert.True(EngineScope.RunUntil(() => !board.Playing, 1));
                Assert.Equal(new[] { "3" }, s.Sent);
            }
        }

        [Fact]
        public void PlayAtAFlagRightAfterStopRunsTheStoryOnce()
        {
            using (var s = new Scope())
            {
                GameObject x = Actor("X", 0);
                Actor("Y", 0); Actor("MX", 1); Actor("MY", 2);
                var board = Board.Create(10);
                board.Play();
                EngineScope.RunUntil(() => false, 1);
                board.Stop();
                board.Play("A");
                EngineScope.RunUntil(() => false, 0.5f);
                EventDispatcher.TriggerEvent("GO");
                EngineScope.RunUntil(() => false, 0.4f);
                Assert.InRange(x.transform.position.x, 2, 3.5f);        // from 1 at 5 a second, not twice that
            }
        }

        [Fact]
        public void StepsOnAMissingActorAreSkippedAndTheStoryGoesOn()
        {
            using (var s = new Scope())
            {
                var board = Board.Create(11);
                board.Play();
                Assert.True(EngineScope.RunUntil(() => !board.Playing, 1));
                Assert.Equal(new[] { "after" }, s.Sent);
            }
        }
    }
}
