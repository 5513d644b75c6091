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

        /// <summary>Stand-in: set by the NGUI stand-in's UICamera before each message it delivers, as an NGUI to
        /// PlayMaker event proxy does: the sender and the message's value (OnPress/OnSelect bool, OnScroll float,
        /// OnDrag Vector2, OnDrop the dropped object), so actions of a state entered by that message can read them.</summary>
        internal static void FromNGUI(GameObject sender, object value)
        {
            Fsm.EventData = new FsmEventData { GameObjectData = sender, BoolData = value is bool b && b, FloatData = value is float f ? f : 0f,
                Vector2Data = value is Vector2 v ? v : Vector2.zero, ObjectData = value as UnityEngine.Object };
        }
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
        /// <summary>variables: "name:Type[=value];…" (Type = GameObject, String, Bool, Float, Int, Vector2, Vector3,
        /// Quaternion, Object, Texture; value as in Value). states: "State:item,item;…" where an item is an action class
        /// name (created and Reset; "Name(field=value|…)" also sets its fields, see SetFields) or "EVENT>NextState"; the
        /// first state is the start state; state "*" holds global transitions.</summary>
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
                    try { v.RawValue = Literal(rest.Substring(e + 1).Trim(), v.ValueType, null); }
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
                    int g = item.IndexOf('>'), paren = item.IndexOf('(');
                    if (g >= 0 && (paren < 0 || g < paren))
                    {
                        string evt = item.Substring(0, g).Trim(), to = item.Substring(g + 1).Trim();
                        if (global) AddGlobalTransition(evt, to); else s.AddTransition(evt, to);
                    }
                    else if (!global)
                    {
                        var type = PrefabReader.ResolveType(paren < 0 ? item : item.Substring(0, paren).Trim(), typeof(FsmStateAction));
                        if (type == null) { Debug.LogError(Path + ": unknown action " + item); continue; }
                        var a = (FsmStateAction)Activator.CreateInstance(type);
                        a.Reset();
                        if (paren >= 0) SetFields(a, item.Substring(paren + 1, item.LastIndexOf(')') - paren - 1));
                        s.Actions.Add(a);
                    }
                }
            }
        }

        /// <summary>"field=value|a.b=value": sets public fields (or properties) of an action (nested objects are
        /// created); the value is read by Value.</summary>
        void SetFields(object action, string assignments)
        {
            const BindingFlags pub = BindingFlags.Instance | BindingFlags.Public;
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
                        var f = target.GetType().GetField(path[i], pub);
                        var p = f == null ? target.GetType().GetProperty(path[i], pub) : null;
                        if (f == null && p == null) throw new MissingFieldException(target.GetType().Name, path[i]);
                        var t = f != null ? f.FieldType : p.PropertyType;
                        object v;
                        if (i < path.Length - 1) { v = (f != null ? f.GetValue(target) : p.GetValue(target)) ?? Activator.CreateInstance(t); }
                        else v = Value(value, t, (MemberInfo)f ?? p);
                        if (f != null) f.SetValue(target, v); else p.SetValue(target, v);
                        target = v;
                    }
                }
                catch (Exception ex) { Debug.LogError(Path + ": bad action field " + part + ": " + ex.Message); }
            }
        }

        /// <summary>A field value: "[a,b]" for an array; "$name" names an FSM variable (an Fsm* field is bound to it,
        /// an FsmOwnerDefault specifies that GameObject variable, an FsmVar refers to it); an FsmEvent is its name;
        /// else an Fsm* field gets a new variable holding the literal (see Literal).</summary>
        static object Value(string s, Type t, MemberInfo member)
        {
            if (t.IsArray)
            {
                var items = new List<string>(Split(s.StartsWith("[") && s.EndsWith("]") ? s.Substring(1, s.Length - 2) : s, ','));
                var arr = Array.CreateInstance(t.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++) arr.SetValue(Value(items[i], t.GetElementType(), member), i);
                return arr;
            }
            bool isVar = s.StartsWith("$");
            if (t == typeof(FsmEvent)) return new FsmEvent(s);
            if (t == typeof(FsmVar)) return isVar ? new FsmVar { variableName = s.Substring(1) } : new FsmVar(new FsmString { Value = s });
            if (t == typeof(FsmOwnerDefault))
                return new FsmOwnerDefault { OwnerOption = OwnerDefaultOption.SpecifyGameObject, GameObject = (FsmGameObject)Value(s, typeof(FsmGameObject), member) };
            if (!typeof(NamedVariable).IsAssignableFrom(t)) return Literal(s, t, null);
            if (isVar) return (NamedVariable)Activator.CreateInstance(t, s.Substring(1));
            var v = (NamedVariable)Activator.CreateInstance(t);
            v.RawValue = Literal(s, v.ValueType, member?.GetCustomAttribute<ObjectTypeAttribute>()?.ObjectType);
            return v;
        }

        /// <summary>A literal, read as a prefab field value is (PrefabReader.Convert: number, bool, string, enum name,
        /// vector, (x,y,z) Euler angles for a Quaternion…); an asset (texture, clip…) is a Resources path.</summary>
        static object Literal(string s, Type t, Type objectType)
        {
            if (!typeof(UnityEngine.Object).IsAssignableFrom(t)) return PrefabReader.Convert(null, s, t == typeof(object) ? typeof(string) : t);
            if (t == typeof(GameObject)) throw new FormatException("a GameObject comes from a variable ($name)");
            return Resources.Load(PrefabReader.Unquote(s), objectType ?? t) ?? throw new FormatException("no asset " + s);
        }

        /// <summary>Splits at sep outside (), [] and quotes.</summary>
        static IEnumerable<string> Split(string s, char sep)
        {
            if (string.IsNullOrEmpty(s)) yield break;
            int depth = 0, from = 0; bool q = false;
            for (int i = 0; i <= s.Length; i++)
            {
                char c = i < s.Length ? s[i] : sep;
                if (c == '"') q = !q;
                else if (!q && (c == '(' || c == '[')) depth++;
                else if (!q && (c == ')' || c == ']')) depth--;
                else if (c == sep && (i == s.Length || depth == 0 && !q))
                {
                    var p = s.Substring(from, i - from).Trim();
                    if (p.Length > 0) yield return p;
                    from = i + 1;
                }
            }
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
