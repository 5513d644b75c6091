// The found/lost state rules of TrackableEventHandlerAbstract, on a handler whose result
// load the test finishes by hand.
using System.Collections.Generic;
using Cyvezo.ARFramework;
using UnityEngine;
using Xunit;

namespace Tests.AR
{
    public class TrackableEventHandlerTests
    {
        sealed class Handler : TrackableEventHandlerAbstract
        {
            public int Loads;
            protected override void _LoadRes() { Loads++; }
            public void Loaded(GameObject model) { FinishLoadRes(model); }
            protected override void _OnTrackingFound() { }
            protected override void _OnTrackingLost() { }
            protected override void _OnClearRes() { }
        }

        sealed class Result : TrackableResultObject { }

        [Fact]
        public void FoundLoadsOnceLostBeforeReadyKeepsTheModelHiddenAndClearMakesTheNextFoundLoadAgain()
        {
            using (new EngineScope())
            {
                var go = new GameObject("target");
                new GameObject("result").transform.SetParent(go.transform);
                var result = go.transform.GetChild(0).gameObject.AddComponent<Result>();
                var teh = go.AddComponent<Handler>();
                var states = new List<TrackableEventHandlerAbstract.Status>();
                teh.OnStateChanged += (s, status) => states.Add(status);
                IEditorTEH editor = teh;
                editor.InitState();
                states.Clear();

                // found while loading: lost and found again do not start a second load; ready comes when the load ends
                editor.SetFound(); editor.SetLost(); editor.SetFound(); editor.SetFound();
                Assert.Equal(1, teh.Loads);
                var model = new GameObject("model");
                teh.Loaded(model);
                Assert.Equal(new[] { TrackableEventHandlerAbstract.Status.FoundAndLoadingRes, TrackableEventHandlerAbstract.Status.NotFound,
                    TrackableEventHandlerAbstract.Status.FoundAndLoadingRes, TrackableEventHandlerAbstract.Status.FoundAndResReady }, states);
                Assert.True(teh.IsResReady && model.activeInHierarchy);

                // found when loaded: ready at once, no load
                editor.SetLost(); states.Clear();
                editor.SetFound();
                Assert.Equal(new[] { TrackableEventHandlerAbstract.Status.FoundAndLoadingRes, TrackableEventHandlerAbstract.Status.FoundAndResReady }, states);
                Assert.Equal(1, teh.Loads);

                // clear drops the model; lost before ready: the load ends hidden and without ready
                editor.SetLost();
                teh.ClearRes();
                EngineScope.RunUntil(() => false, 0.1f);
                Assert.True(!teh.IsResReady && model == null);
                states.Clear();
                editor.SetFound(); editor.SetLost();
                Assert.Equal(2, teh.Loads);
                int hides = 0;
                result.OnTrackingLost += () => hides++;
                teh.Loaded(model = new GameObject("model"));
                Assert.Equal(new[] { TrackableEventHandlerAbstract.Status.FoundAndLoadingRes, TrackableEventHandlerAbstract.Status.NotFound }, states);
                Assert.True(teh.IsResReady && !model.activeInHierarchy && hides == 1);
            }
        }
    }
}
