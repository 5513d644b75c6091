// Stand-in for PlayMaker's state machine core (HutongGames.PlayMaker; PlayMaker is not available here): Fsm,
// FsmState, FsmEventData, FsmStateAction and ComponentAction<T>. A plain model: an Fsm has a variable table and
// optionally states (name -> actions, event -> next state) plus global transitions, defined by code (AddState,
// FsmState.AddTransition, AddGlobalTransition) or by the PlayMakerFSM's spec strings. Start enters the start state
// (the first one added). Entering a state binds its actions (Fsm/Owner set, null Fsm* fields become None, named
// ones are swapped for the FSM's variables) and calls OnEnter on each; unfinished actions get OnUpdate every frame;
// when all have called Finish, the state's FINISHED transition (if any) is taken. Event(name) logs
// "FSM <gameobject>/<fsmName> event <name>" (kept in PlayMakerFSM.SentEvents) and follows the active state's (or a
// global) transition: OnExit on the old state's actions, then the new state is entered.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    /// <summary>Data that comes with an event (set by the sender, read by actions of the entered state).</summary>
    public class FsmEventData
    {
        public GameObject GameObjectData;
        public bool BoolData;
        public float FloatData;
        public UnityEngine.Object ObjectData;
        public Vector2 Vector2Data;
    }

    public class FsmState
    {
        public string Name { get; }
        public List<FsmStateAction> Actions { get; } = new List<FsmStateAction>();
        /// <summary>Event name -> name of the next state.</summary>
        public Dictionary<string, string> Transitions { get; } = new Dictionary<string, string>();
        internal bool m_finishedSent;
        public FsmState(string name) { Name = name; }
        public FsmState AddTransition(string eventName, string toState) { Transitions[eventName] = toState; return this; }
    }

    public class Fsm
    {
        public const string FinishedEvent = "FINISHED";
        const int MaxChain = 100;
        public static FsmEventData EventData = new FsmEventData();

        public PlayMakerFSM Owner { get; }
        public GameObject GameObject => Owner != null ? Owner.gameObject : null;
        public string Name { get => Owner != null ? Owner.FsmName : "FSM"; set { if (Owner != null) Owner.FsmName = value; } }
        public bool RestartOnEnable { get; set; } = true;
        public FsmVariables Variables { get; } = new FsmVariables();
        public List<FsmState> States { get; } = new List<FsmState>();
        /// <summary>Event name -> state, followed from any state.</summary>
        public Dictionary<string, string> GlobalTransitions { get; } = new Dictionary<string, string>();
        public string StartState { get; set; }
        public FsmState ActiveState { get; private set; }
        public string ActiveStateName => ActiveState?.Name;
        public bool Started { get; private set; }
        int m_chain;

        public Fsm(PlayMakerFSM owner) { Owner = owner; }

        public FsmState AddState(string name, params FsmStateAction[] actions)
        {
            var s = new FsmState(name);
            s.Actions.AddRange(actions);
            States.Add(s);
            if (StartState == null) StartState = name;
            return s;
        }
        public FsmState GetState(string name) => States.Find(s => s.Name == name);
        public void AddGlobalTransition(string eventName, string toState) => GlobalTransitions[eventName] = toState;

        public GameObject GetOwnerDefaultTarget(FsmOwnerDefault ownerDefault)
        {
            if (ownerDefault == null) return null;
            return ownerDefault.OwnerOption == OwnerDefaultOption.UseOwner ? GameObject : ownerDefault.GameObject?.Value;
        }

        public void Event(FsmEvent fsmEvent) { if (fsmEvent != null) Event(fsmEvent.Name); }

        public void Event(string eventName)
        {
            if (string.IsNullOrEmpty(eventName)) return;
            PlayMakerFSM.Record(this, eventName);
            var from = ActiveState;
            if (from == null) return;
            if (!from.Transitions.TryGetValue(eventName, out var to) && !GlobalTransitions.TryGetValue(eventName, out to)) return;
            var next = GetState(to);
            if (next == null) { Debug.LogError(Path + ": no state " + to + " for event " + eventName); return; }
            ExitState();
            EnterState(next);
        }

        /// <summary>(Re)starts from the start state.</summary>
        public void Start()
        {
            Stop();
            Started = true;
            var s = StartState != null ? GetState(StartState) : null;
            if (s != null) EnterState(s);
        }

        public void Stop()
        {
            if (ActiveState != null) ExitState();
            Started = false;
        }

        public void Update()
        {
            var s = ActiveState;
            if (s == null) return;
            foreach (var a in s.Actions.ToArray())
            {
                if (a.Finished) continue;
                a.OnUpdate();
                if (ActiveState != s) return;
            }
            CheckFinished(s);
        }

        string Path => "FSM " + (GameObject != null ? GameObject.name : "?") + "/" + Name;

        void EnterState(FsmState s)
        {
            if (m_chain >= MaxChain) { Debug.LogError(Path + ": more than " + MaxChain + " transitions in a row, stopped before " + s.Name); return; }
            m_chain++;
            try
            {
                ActiveState = s;
                s.m_finishedSent = false;
                foreach (var a in s.Actions) Bind(a, s);
                foreach (var a in s.Actions.ToArray())
                {
                    a.OnEnter();
                    if (ActiveState != s) return;
                }
                CheckFinished(s);
            }
            finally { m_chain--; }
        }

        void ExitState()
        {
            var s = ActiveState;
            ActiveState = null;
            foreach (var a in s.Actions.ToArray()) a.OnExit();
        }

        void CheckFinished(FsmState s)
        {
            if (s.m_finishedSent || !s.Actions.TrueForAll(a => a.Finished)) return;
            s.m_finishedSent = true;
            if (s.Transitions.ContainsKey(FinishedEvent)) Event(FinishedEvent);
        }

        // ---- binding of action fields ----
        void Bind(FsmStateAction a, FsmState s)
        {
            a.Fsm = this; a.State = s; a.Finished = false;
            foreach (var f in a.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                var t = f.FieldType;
                if (typeof(NamedVariable).IsAssignableFrom(t) && !t.IsAbstract)
                    f.SetValue(a, BindVar((NamedVariable)f.GetValue(a), t));
                else if (t.IsArray && typeof(NamedVariable).IsAssignableFrom(t.GetElementType()) && f.GetValue(a) is Array arr)
                    for (int i = 0; i < arr.Length; i++) arr.SetValue(BindVar((NamedVariable)arr.GetValue(i), t.GetElementType()), i);
                else if (t == typeof(FsmOwnerDefault))
                {
                    var o = (FsmOwnerDefault)f.GetValue(a) ?? new FsmOwnerDefault();
                    o.GameObject = (FsmGameObject)BindVar(o.GameObject, typeof(FsmGameObject));
                    f.SetValue(a, o);
                }
            }
        }

        NamedVariable BindVar(NamedVariable v, Type type)
        {
            if (v == null) { v = (NamedVariable)Activator.CreateInstance(type); v.UseVariable = true; return v; }
            return string.IsNullOrEmpty(v.Name) ? v : Variables.Bind(v);
        }

        // ---- spec strings (set on PlayMakerFSM, e.g. by a prefab) ----
        static Dictionary<string, Type> s_actionTypes;

        /// <summary>variables: "name:Type[=value];…" (Type = GameObject, String, Bool, Float, Int, Vector2, Vector3,
        /// Quaternion, Object, Texture). states: "State:item,item;…" where an item is an action class name (created and
        /// Reset; "Name(field=value|…)" also sets its fields, see SetFields) or "EVENT>NextState"; the first state is the
        /// start state; state "*" holds global transitions.</summary>
        internal void Load(string variables, string states)
        {
            foreach (var part in Split(variables, ';'))
            {
                int c = part.IndexOf(':');
                string name = c < 0 ? part : part.Substring(0, c).Trim(), rest = c < 0 ? "GameObject" : part.Substring(c + 1);
                int e = rest.IndexOf('=');
                string typeName = (e < 0 ? rest : rest.Substring(0, e)).Trim();
                var type = typeof(NamedVariable).Assembly.GetType("HutongGames.PlayMaker.Fsm" + typeName);
                if (type == null || !typeof(NamedVariable).IsAssignableFrom(type)) { Debug.LogError(Path + ": unknown variable type " + typeName); continue; }
                var v = (NamedVariable)Activator.CreateInstance(type);
                v.Name = name; v.UseVariable = true;
                if (e >= 0)
                    try { v.RawValue = rest.Substring(e + 1).Trim(); }
                    catch (Exception ex) { Debug.LogError(Path + ": bad value for " + name + ": " + ex.Message); }
                Variables.Bind(v);
            }
            foreach (var part in Split(states, ';'))
            {
                int c = part.IndexOf(':');
                string name = (c < 0 ? part : part.Substring(0, c)).Trim();
                bool global = name == "*";
                var s = global ? null : AddState(name);
                if (c < 0) continue;
                foreach (var item in Split(part.Substring(c + 1), ','))
                {
                    int g = item.IndexOf('>');
                    if (g >= 0)
                    {
                        string evt = item.Substring(0, g).Trim(), to = item.Substring(g + 1).Trim();
                        if (global) AddGlobalTransition(evt, to); else s.AddTransition(evt, to);
                    }
                    else if (!global)
                    {
                        int paren = item.IndexOf('(');
                        var type = ActionType(paren < 0 ? item : item.Substring(0, paren).Trim());
                        if (type == null) { Debug.LogError(Path + ": unknown action " + item); continue; }
                        var a = (FsmStateAction)Activator.CreateInstance(type);
                        a.Reset();
                        if (paren >= 0) SetFields(a, item.Substring(paren + 1).TrimEnd(')'));
                        s.Actions.Add(a);
                    }
                }
            }
        }

        /// <summary>"field=value|a.b=value": sets public fields of an action (nested objects are created; an Fsm*
        /// field gets a new variable holding the value).</summary>
        void SetFields(object action, string assignments)
        {
            foreach (var part in Split(assignments, '|'))
            {
                int e = part.IndexOf('=');
                var path = (e < 0 ? part : part.Substring(0, e)).Trim().Split('.');
                string value = e < 0 ? "" : part.Substring(e + 1).Trim();
                try
                {
                    object target = action;
                    for (int i = 0; i < path.Length; i++)
                    {
                        var f = target.GetType().GetField(path[i], BindingFlags.Instance | BindingFlags.Public) ?? throw new MissingFieldException(target.GetType().Name, path[i]);
                        if (i < path.Length - 1)
                        {
                            var inner = f.GetValue(target) ?? Activator.CreateInstance(f.FieldType);
                            f.SetValue(target, inner); target = inner; continue;
                        }
                        var t = f.FieldType;
                        if (typeof(NamedVariable).IsAssignableFrom(t)) { var v = (NamedVariable)Activator.CreateInstance(t); v.RawValue = value; f.SetValue(target, v); }
                        else f.SetValue(target, t.IsEnum ? Enum.Parse(t, value, true) : Convert.ChangeType(value, t, CultureInfo.InvariantCulture));
                    }
                }
                catch (Exception ex) { Debug.LogError(Path + ": bad action field " + part + ": " + ex.Message); }
            }
        }

        static IEnumerable<string> Split(string s, char sep)
        {
            if (string.IsNullOrEmpty(s)) yield break;
            foreach (var p in s.Split(sep)) if (p.Trim().Length > 0) yield return p.Trim();
        }

        static Type ActionType(string name)
        {
            if (s_actionTypes == null)
            {
                var d = new Dictionary<string, Type>();
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException ex) { types = ex.Types; }
                    foreach (var t in types)
                        if (t != null && !t.IsAbstract && typeof(FsmStateAction).IsAssignableFrom(t)) d[t.Name] = t;
                }
                s_actionTypes = d;
            }
            return s_actionTypes.TryGetValue(name, out var r) ? r : null;
        }
    }

    public abstract class FsmStateAction
    {
        public Fsm Fsm { get; internal set; }
        public GameObject Owner => Fsm?.GameObject;
        public FsmState State { get; internal set; }
        public bool Finished { get; set; }

        public virtual void Reset() { }
        public virtual void OnEnter() { }
        public virtual void OnUpdate() { }
        public virtual void OnExit() { }
        public void Finish() { Finished = true; }

        string Prefix => "FSM " + (Owner != null ? Owner.name : "?") + "/" + (Fsm != null ? Fsm.Name : "?") + " " + GetType().Name + ": ";
        public void Log(string text) => Debug.Log(Prefix + text);
        public void LogWarning(string text) => Debug.LogWarning(Prefix + text);
        public void LogError(string text) => Debug.LogError(Prefix + text);
    }

    /// <summary>An action working on one component of a GameObject, cached until the GameObject changes.</summary>
    public abstract class ComponentAction<T> : FsmStateAction where T : Component
    {
        protected GameObject cachedGameObject;
        protected T cachedComponent;
        protected AudioSource audio => cachedComponent as AudioSource;

        protected bool UpdateCache(GameObject go)
        {
            if (go == null) return false;
            if (cachedComponent == null || cachedGameObject != go)
            {
                cachedGameObject = go;
                cachedComponent = go.GetComponent<T>();
                if (cachedComponent == null) LogWarning("missing component " + typeof(T).Name + " on " + go.name);
            }
            return cachedComponent != null;
        }
    }
}
