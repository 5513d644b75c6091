// Stand-in for PlayMaker's PlayMakerFSM component (global namespace; PlayMaker is not available here): holds one
// Fsm (FsmName, variable table, optional states) and drives it with the life cycle: Start enters the start state,
// Update runs the active state's actions, OnDisable stops and OnEnable restarts when Fsm.RestartOnEnable is set.
// SendEvent(name) always logs "FSM <gameobject>/<fsmName> event <name>" and keeps that line in SentEvents (the
// last 200 lines, cleared by EngineHost.Reset), then follows a transition if the active state has one.
// A prefab (or code) may define the FSM with two strings: `variables="_target:GameObject;count:Int=3"` and
// `states="Idle:ON CLICK>Talk;Talk:SoundManagerPlayAudio,FINISHED>Idle;*:LEAVE PHOTO>Idle"` (see Fsm.Load), read
// on the first use of Fsm.
using System;
using System.Collections.Generic;
using HutongGames.PlayMaker;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour
{
    public const int MaxSentEvents = 200;
    /// <summary>Every event sent to any FSM, oldest first: "FSM <gameobject>/<fsmName> event <name>".</summary>
    public static readonly List<string> SentEvents = new List<string>();

    /// <summary>Variable declarations, "name:Type[=value];…".</summary>
    public string variables;
    /// <summary>State definitions, "State:Action,EVENT>Next;…" ("*" = global transitions).</summary>
    public string states;
    [SerializeField] string m_fsmName = "FSM";
    [NonSerialized] Fsm m_fsm;
    [NonSerialized] bool m_started;

    static PlayMakerFSM() { EngineHost.OnReset += () => { SentEvents.Clear(); Fsm.EventData = new FsmEventData(); }; }

    public Fsm Fsm
    {
        get
        {
            if (m_fsm == null) { m_fsm = new Fsm(this); m_fsm.Load(variables, states); }
            return m_fsm;
        }
    }
    public string FsmName { get => m_fsmName; set => m_fsmName = value; }
    public FsmVariables FsmVariables => Fsm.Variables;
    public string ActiveStateName => Fsm.ActiveStateName;

    public void SendEvent(string eventName) => Fsm.Event(eventName);

    internal static void Record(Fsm fsm, string eventName)
    {
        var line = "FSM " + (fsm.GameObject != null ? fsm.GameObject.name : "?") + "/" + fsm.Name + " event " + eventName;
        Debug.Log(line);
        SentEvents.Add(line);
        if (SentEvents.Count > MaxSentEvents) SentEvents.RemoveAt(0);
    }

    void Start() { m_started = true; Fsm.Start(); }
    void OnEnable() { if (m_started && Fsm.RestartOnEnable) Fsm.Start(); }
    void OnDisable() { if (m_fsm != null && m_fsm.RestartOnEnable) m_fsm.Stop(); }
    void Update() { Fsm.Update(); }
}
