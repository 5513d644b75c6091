// Stand-in for PlayMaker's variable types (HutongGames.PlayMaker; PlayMaker is not available here): NamedVariable
// and the Fsm* variables hold a Value; literals convert implicitly (a literal is not None). A variable made with a
// name (new FsmGameObject("_target")) is bound: when its state is entered, the stand-in FSM swaps the action's
// field for the FSM's variable of that name (see Fsm). A field left null (as Reset does) becomes a None variable
// (IsNone true). FsmVariables is an FSM's variable table; FsmEvent names an event; FsmOwnerDefault picks the
// owner or a GameObject; FsmVar refers to a variable (by name in the FSM) or holds one.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    public class NamedVariable
    {
        public string Name { get; set; }
        public bool UseVariable { get; set; }
        /// <summary>Set to "use a variable" but none chosen: what PlayMaker shows as None.</summary>
        public bool IsNone => UseVariable && string.IsNullOrEmpty(Name);
        public virtual object RawValue { get => null; set { } }
        internal virtual Type ValueType => typeof(object);
        public NamedVariable() { }
        public NamedVariable(string name) { Name = name; UseVariable = !string.IsNullOrEmpty(name); }
        public override string ToString() => Convert.ToString(RawValue, CultureInfo.InvariantCulture) ?? "";
    }

    /// <summary>Stand-in helper: the typed Value shared by the Fsm* variables.</summary>
    public abstract class FsmValue<T> : NamedVariable
    {
        public T Value { get; set; }
        public override object RawValue
        {
            get => Value;
            set => Value = value is T t ? t : value == null || value is UnityEngine.Object ? default : (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }
        internal override Type ValueType => typeof(T);
        protected FsmValue() { }
        protected FsmValue(string name) : base(name) { }
    }

    public class FsmString : FsmValue<string>
    {
        public FsmString() { Value = ""; }
        public FsmString(string name) : base(name) { Value = ""; }
        public static implicit operator FsmString(string value) => new FsmString { Value = value };
    }

    public class FsmBool : FsmValue<bool>
    {
        public FsmBool() { }
        public FsmBool(string name) : base(name) { }
        public static implicit operator FsmBool(bool value) => new FsmBool { Value = value };
    }

    public class FsmFloat : FsmValue<float>
    {
        public FsmFloat() { }
        public FsmFloat(string name) : base(name) { }
        public static implicit operator FsmFloat(float value) => new FsmFloat { Value = value };
    }

    public class FsmInt : FsmValue<int>
    {
        public FsmInt() { }
        public FsmInt(string name) : base(name) { }
        public static implicit operator FsmInt(int value) => new FsmInt { Value = value };
    }

    public class FsmVector2 : FsmValue<Vector2>
    {
        public FsmVector2() { }
        public FsmVector2(string name) : base(name) { }
    }

    public class FsmVector3 : FsmValue<Vector3>
    {
        public FsmVector3() { }
        public FsmVector3(string name) : base(name) { }
        public static implicit operator FsmVector3(Vector3 value) => new FsmVector3 { Value = value };
    }

    public class FsmQuaternion : FsmValue<Quaternion>
    {
        public FsmQuaternion() { Value = Quaternion.identity; }
        public FsmQuaternion(string name) : base(name) { Value = Quaternion.identity; }
        public static implicit operator FsmQuaternion(Quaternion value) => new FsmQuaternion { Value = value };
    }

    public class FsmGameObject : FsmValue<GameObject>
    {
        public FsmGameObject() { }
        public FsmGameObject(string name) : base(name) { }
    }

    public class FsmObject : FsmValue<UnityEngine.Object>
    {
        public FsmObject() { }
        public FsmObject(string name) : base(name) { }
    }

    public class FsmTexture : FsmValue<Texture>
    {
        public FsmTexture() { }
        public FsmTexture(string name) : base(name) { }
    }

    public class FsmEvent
    {
        public string Name { get; }
        public FsmEvent(string name) { Name = name; }
        public override string ToString() => Name;
    }

    public enum OwnerDefaultOption { UseOwner, SpecifyGameObject }

    public class FsmOwnerDefault
    {
        public OwnerDefaultOption OwnerOption { get; set; }
        public FsmGameObject GameObject { get; set; }
    }

    public class FsmVar
    {
        /// <summary>Name of an FSM variable; when empty, NamedVar holds the value.</summary>
        public string variableName;
        public NamedVariable NamedVar { get; set; }
        public FsmVar() { }
        public FsmVar(NamedVariable variable) { NamedVar = variable; }
    }

    public class FsmVariables
    {
        readonly List<NamedVariable> m_vars = new List<NamedVariable>();

        public NamedVariable FindVariable(string name) => m_vars.Find(v => v.Name == name);
        public FsmGameObject FindFsmGameObject(string name) => FindVariable(name) as FsmGameObject;
        /// <summary>Stand-in: finds the variable, or adds a new one of that name.</summary>
        public FsmGameObject GetFsmGameObject(string name) => FindFsmGameObject(name) ?? (FsmGameObject)Bind(new FsmGameObject(name));
        public NamedVariable[] GetAllNamedVariables() => m_vars.ToArray();

        /// <summary>The table's variable named like v when it has v's type; else v itself (added when the name is new).</summary>
        internal NamedVariable Bind(NamedVariable v)
        {
            var found = FindVariable(v.Name);
            if (found == null) { m_vars.Add(v); return v; }
            if (v.GetType().IsInstanceOfType(found)) return found;
            Debug.LogError("FSM variable " + v.Name + " is a " + found.GetType().Name + ", not a " + v.GetType().Name);
            return v;
        }
    }
}
