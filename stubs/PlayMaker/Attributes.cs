// Stand-in for PlayMaker's action attributes (HutongGames.PlayMaker; PlayMaker is not available here): the
// editor hints that the repo's actions carry (category, tooltip, required field, component check, UI hint, object
// type, section, compound array). Here they only keep their arguments as data; nothing reads them at run time.
using System;

namespace HutongGames.PlayMaker
{
    public enum ActionCategory { Animation, Audio, Camera, Character, GameObject, Material, Math, Transform }

    public enum UIHint { None, Animation, Variable }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActionCategoryAttribute : Attribute
    {
        public string Category { get; }
        public ActionCategoryAttribute(string category) { Category = category; }
        public ActionCategoryAttribute(ActionCategory category) { Category = category.ToString(); }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class TooltipAttribute : Attribute
    {
        public string Text { get; }
        public TooltipAttribute(string text) { Text = text; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RequiredFieldAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class CheckForComponentAttribute : Attribute
    {
        public Type Type0 { get; }
        public CheckForComponentAttribute(Type type) { Type0 = type; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class UIHintAttribute : Attribute
    {
        public UIHint Hint { get; }
        public UIHintAttribute(UIHint hint) { Hint = hint; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ObjectTypeAttribute : Attribute
    {
        public Type ObjectType { get; }
        public ObjectTypeAttribute(Type objectType) { ObjectType = objectType; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ActionSectionAttribute : Attribute
    {
        public string Section { get; }
        public ActionSectionAttribute(string section) { Section = section; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class CompoundArrayAttribute : Attribute
    {
        public string Name { get; }
        public string FirstArrayName { get; }
        public string SecondArrayName { get; }
        public CompoundArrayAttribute(string name, string firstArrayName, string secondArrayName)
        { Name = name; FirstArrayName = firstArrayName; SecondArrayName = secondArrayName; }
    }
}
