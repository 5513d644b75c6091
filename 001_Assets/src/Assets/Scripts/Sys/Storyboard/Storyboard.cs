/*
 * Builds a tree of story actions from an XML database and runs it frame by frame. The static
 * constructor registers the action classes and loads the XML once. Create finds
 * Stories/Story[@id=N], fills Context from that story's Context attributes, then makes one action
 * per XML element by matching element names to registered classes, setting each attribute on the
 * property of the same name after a "type@value" conversion. Play starts a coroutine on MainThread
 * that calls the root's OnUpdate once per frame while it reports running. Play(tag) first steers
 * every ancestor of a tagged action toward it, and Stop ends the latest run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Xml;
using UnityEngine;
using Cyvezo.Common;
using Assets.Scripts.Sys.Storyboard.Actions;

namespace Assets.Scripts.Sys.Storyboard
{
    public class Storyboard
    {
        /// <summary>
        /// Resources.Load path, relative to a Resources folder and given without the file
        /// extension.
        /// </summary>
        private const string _dbPath = "db/story_db";
        /// <summary>
        /// One document shared by all storyboards; each story is looked up in it by XPath on its
        /// id.
        /// </summary>
        private static XmlDocument _xmlDoc;
        /// <summary>
        /// Maps an XML element name to the action class it creates, keyed by the class's simple
        /// Name, so the namespace plays no part in the match.
        /// </summary>
        private static Dictionary<string, Type> _actionTypes;
        /// <summary>
        /// Type names added through RegisterType; ConvertType checks this set only to decide
        /// whether to log an unsupported type.
        /// </summary>
        private static Dictionary<string, Type> _dataTypes;

        /// <summary>
        /// Root of the action tree; Create sets it only when the top element builds a ParentAction.
        /// </summary>
        private ParentAction _root;
        /// <summary>
        /// Handle of the coroutine most recently started by Play, kept so Stop can halt it.
        /// </summary>
        private Coroutine _run;
        /// <summary>
        /// AudioSource components keyed by GameObject name, filled in the constructor and read
        /// through GetResource.
        /// </summary>
        private Dictionary<string, Component> _resource = new Dictionary<string, Component>();
        private Dictionary<string, GameObject> _actor = new Dictionary<string, GameObject>();

        // 动作共享数据
        public Dictionary<string, object> Context;

        // 增加tag，快速定位到对应的action
        public List<string> Tags = new List<string>();

        /// <summary>
        /// Private, so instances come from Create; it only records the id and gathers audio
        /// sources, leaving Context and the action tree to Create.
        /// </summary>
        private Storyboard(int id)
        {
            nID = id;

            GameObject source = GameObject.Find("_AudioSource");
            if (source != null)
            {
                // Passing true also collects sources on inactive children, and
                // GetComponentsInChildren includes sources on _AudioSource itself.
                AudioSource[] sources = source.transform.GetComponentsInChildren<AudioSource>(true);
                if (sources == null)
                    return;
                for (int i = 0; i < sources.Length; i++)
                {
                    // Names must be unique: on a clash the first source found stays and later ones
                    // are only logged.
                    if (_resource.ContainsKey(sources[i].name))
                    {
                        CyvezoDebug.LogError("AudioSource named {0} already exists!", sources[i].name);
                    }
                    else
                    {
                        _resource.Add(sources[i].name, sources[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Runs once, before the class is first used. Actions are registered before the XML is
        /// read, and any other action class must be passed to RegisterAction before Create builds a
        /// story that uses it.
        /// </summary>
        static Storyboard()
        {
            _actionTypes = new Dictionary<string, Type>();
            _dataTypes = new Dictionary<string, Type>();

            RegisterAction(typeof(Sequence));
            RegisterAction(typeof(Parallel));
            RegisterAction(typeof(Actions.Move));
            RegisterAction(typeof(Actions.PlayAnimation));
            RegisterAction(typeof(Actions.PlaySound));
            RegisterAction(typeof(Actions.Talk));
            RegisterAction(typeof(Actions.WaitForEvent));
            RegisterAction(typeof(Actions.MoveCamera));
            RegisterAction(typeof(Actions.SendEvent));
            RegisterAction(typeof(Actions.LookAt));
            RegisterAction(typeof(Actions.SetPosition));
            RegisterAction(typeof(Actions.FadeCamera));
            RegisterAction(typeof(Actions.GotoFlag));
            RegisterAction(typeof(Actions.ResetPosition));
            RegisterAction(typeof(Actions.SetCameraPos));
            RegisterAction(typeof(Actions.GotoFade));
            RegisterAction(typeof(Actions.StopAudio));

            _xmlDoc = new XmlDocument();
            TextAsset text = Resources.Load<TextAsset>(_dbPath);
            _xmlDoc.LoadXml(text.text);
        }

        public bool Playing
        {
            get;
            private set;
        }

        public int nID
        {
            get;
            private set;
        }

        public ActionStatus Status
        {
            get;
            private set;
        }

        /// <summary>
        /// Coroutine body. The do-while updates the root at least once. The loop ends on the first
        /// frame where Status is no longer AS_RUNNING, or when Stop clears Playing.
        /// </summary>
        private IEnumerator Run()
        {
            Playing = true;
            Status = ActionStatus.AS_BEGIN;

            do
            {
                try
                {
                    // If OnUpdate throws, Status keeps its previous value; on the first frame that
                    // is AS_BEGIN, so the loop then ends.
                    Status = _root.OnUpdate();
                }
                catch
                {
                }

                // Yields one frame between updates, so the tree advances once per frame.
                yield return null;
            } while (Playing && Status == ActionStatus.AS_RUNNING);

            Playing = false;
        }

        private bool InitContext(XmlNode root)
        {
            Context = new Dictionary<string, object>();
            // For id 7 the path is Stories/Story[@id='7']/Context.
            string path = string.Format("Stories/Story[@id='{0}']/Context", nID);

            // The root argument is replaced here, which is why Create can pass null.
            root = _xmlDoc.SelectSingleNode(path);
            if (root is null)
            {
                // A story with no Context element gets an empty dictionary, and this counts as
                // success.
                return true;
            }

            string[] paramVals = null;
            for (int i = 0; i < root.Attributes.Count; i++)
            {
                XmlAttribute attri = root.Attributes[i];
                if (attri.Value.Contains("{"))
                {
                    paramVals = attri.Value.Trim(' ').Split('@');
                }
                else
                {
                    paramVals = attri.Value.Trim(' ').Split('@');
                }

                // A value that holds a second '@' also fails: "string@a@b" splits into three
                // parts.
                if (paramVals.Length != 2)
                {
                    CyvezoDebug.LogError("Story {0} context syntax error: {1}", nID, attri.Value);
                    return false;
                }

                object val = Storyboard.ConvertType(paramVals);
                Context.Add(attri.Name, val);
            }

            return true;
        }

        /// <summary>
        /// Depth-first, pre-order search. Each child's Tag is checked before its own children, so
        /// the first match in document order wins and null means no match anywhere below parent.
        /// </summary>
        private Action FindAction(string name, ParentAction parent)
        {
            for (int i = 0; i < parent.ActionCount; i++)
            {
                if (parent[i].Tag == name)
                {
                    return parent[i];
                }

                if (parent[i] as ParentAction is ParentAction parentAction)
                {
                    Action found = FindAction(name, parentAction);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Maps one XML attribute onto the action property with the same name. Any error is logged
        /// and leaves that property at its default, and the remaining attributes are still applied.
        /// </summary>
        private static void SetActionAttributes(Action action, XmlAttribute attribute, XmlNode xmlNode, Storyboard storyboard)
        {
            PropertyInfo info = ReflectCache.GetPropertyByName(action.GetType(), attribute.Name);
            if (info is null)
            {
                CyvezoDebug.LogError("Story {0} Action syntax error: {1} have no param named {2}", storyboard.nID, xmlNode.Name, attribute.Name);
                return;
            }

            // Unlike the Context parser, this removes every space, not just the ends:
            // "string@hello world" becomes "helloworld".
            string[] paramVals = attribute.Value.Replace(" ", string.Empty).Split('@');
            if (paramVals.Length != 2)
            {
                CyvezoDebug.LogError("Story {0} Action syntax error: {1}", storyboard.nID, xmlNode.Name);
                return;
            }

            object val = Storyboard.ConvertType(paramVals);
            // A value that cannot be converted is skipped, not assigned.
            if (val is null)
            {
                CyvezoDebug.LogError("story {0} action {1} can't can't convert type", storyboard.nID, xmlNode.Name);
                return;
            }
            try
            {
                info.SetValue(action, val, null);

                // Tags are collected while the tree is built, which gives Play(tag) a list of the
                // names that exist.
                if (info.Name == "Tag")
                {
                    storyboard.Tags.Add((string)val);
                }
            }
            catch (Exception)
            {
                CyvezoDebug.LogError("story {0} action {1} can't convert {2} to {3} ", storyboard.nID, xmlNode.Name, val.GetType(), info.PropertyType);
            }
        }

        /// <summary>
        /// All attributes are set before Init runs, so Init sees the configured property values.
        /// Child actions are added only after this returns, so Init does not see them.
        /// </summary>
        private static void InitAction(Action action, XmlNode xmlNode, Storyboard storyboard)
        {
            for (int i = 0; i < xmlNode.Attributes.Count; i++)
            {
                XmlAttribute attribute = xmlNode.Attributes[i];
                Storyboard.SetActionAttributes(action, attribute, xmlNode, storyboard);
            }

            action.Init(storyboard);
        }

        /// <summary>
        /// Converts one scalar and returns null on any failure. "int" and "enum" both yield an
        /// Int32, so enum properties must accept the numeric value.
        /// </summary>
        private static object ConvertType(string type, string value)
        {
            object val = null;
            try
            {
                if (type == "int" || type == "enum")
                {
                    val = Convert.ToInt32(value);
                }
                else if (type == "string")
                {
                    val = value;
                }
                else if (type == "float")
                {
                    // Invariant culture makes "1.5" parse the same on devices whose locale uses a
                    // comma for decimals.
                    val = Convert.ToSingle(value, CultureInfo.InvariantCulture);
                }
                else if (type == "bool")
                {
                    val = Convert.ToBoolean(value);
                }
                else if (type == "Vector3")
                {
                    // The expected form is "(x:y:z)": "(1:2.5:0)" becomes Vector3(1, 2.5, 0).
                    // Colons separate the parts because commas are used by arrays.
                    string[] tmp = value.Trim(' ').Trim('(', ')').Split(':');
                    if (tmp.Length != 3)
                    {
                        CyvezoDebug.LogError("invalid Vector3 value");
                        return null;
                    }
                    val = new Vector3
                    {
                        x = Convert.ToSingle(tmp[0], CultureInfo.InvariantCulture),
                        y = Convert.ToSingle(tmp[1], CultureInfo.InvariantCulture),
                        z = Convert.ToSingle(tmp[2], CultureInfo.InvariantCulture)
                    };
                }
                else if (!_dataTypes.ContainsKey(type))
                {
                    CyvezoDebug.LogError("Unsupported type {0}", type);
                }
            }
            catch
            {
                // A parse exception, such as "abc" for int, is logged and gives null.
                CyvezoDebug.LogError("invalid value {0}", value);
            }

            return val;
        }

        /// <summary>
        /// values holds [type, value]. A value containing '{' is read as a comma list: "int@{1,2}"
        /// gives an object[] {1, 2}, and "string@{a,b}" gives a string[] {"a","b"}.
        /// </summary>
        private static object ConvertType(string[] values)
        {
            object val = null;
            string type = values[0];
            string value = values[1];

            if (value.Contains("{"))
            {
                string[] vls = value.Trim(' ', '{', '}').Split(',');
                object[] tmp = null;
                // String arrays are string[]; other element types are kept in an object[].
                if (type == "string")
                {
                    tmp = new string[vls.Length];
                }
                else
                {
                    tmp = new object[vls.Length];
                }

                for (int i = 0; i < vls.Length; i++)
                {
                    // Each element uses the same type, and an element that fails becomes null
                    // without rejecting the whole array.
                    tmp[i] = Storyboard.ConvertType(type, vls[i]);
                }

                val = tmp;
            }
            else
            {
                val = ConvertType(type, value);
            }

            return val;
        }

        /// <summary>
        /// Recursively builds the action for an element and all of its children. Any failure in the
        /// subtree logs an error and returns null for the whole branch.
        /// </summary>
        private static Action CreateAction(XmlNode root, Storyboard storyboard)
        {
            // The element name must exactly match a registered class name, for example <Sequence>.
            if (!_actionTypes.ContainsKey(root.Name))
            {
                CyvezoDebug.LogError(string.Format("Story {0} Unsupport action type: {1}", storyboard.nID, root.Name));
                return null;
            }

            try
            {
                Action action = Activator.CreateInstance(_actionTypes[root.Name]) as Action;

                if (action is null)
                {
                    CyvezoDebug.LogError(string.Format("Story {0} can't create action named: {1}", storyboard.nID, root.Name));
                    return null;
                }
                InitAction(action, root, storyboard);

                // ChildNodes also contains XML comments and text, named "#comment" and "#text".
                // These are not registered, so an action element may contain only child elements.
                if (root.ChildNodes.Count > 0)
                {
                    ParentAction parentAction = action as ParentAction;
                    if (parentAction is null)
                    {
                        CyvezoDebug.LogError(string.Format("Story {0} action named: {1} is not a ParentAction", storyboard.nID, root.Name));
                        return null;
                    }

                    for (int i = 0; i < root.ChildNodes.Count; i++)
                    {
                        Action childAction = CreateAction(root.ChildNodes[i], storyboard);
                        if (childAction is null)
                        {
                            CyvezoDebug.LogError(string.Format("Story {0} can't create child actions", storyboard.nID));
                            return null;
                        }

                        // Children are added in document order, and that order is what a parent
                        // sees.
                        parentAction.AddChild(childAction);
                    }
                }

                return action;
            }
            catch
            {
                // Exceptions from the action's constructor, from Init or from a child are caught
                // here, and the branch is discarded.
                CyvezoDebug.LogError(string.Format("Story {0} can't create action named: {1}", storyboard.nID, root.Name));
                return null;
            }
        }

        /// <summary>
        /// Reads a story's Context without creating a Storyboard. It also strips '[' and ']' from
        /// both ends, so "[int@3]" is read as int 3. It returns an empty dictionary when there is
        /// no Context and null on any syntax error, dropping entries already parsed.
        /// </summary>
        public static Dictionary<string, object> GetStoryContext(int nID)
        {
            Dictionary<string, object> objs = new Dictionary<string, object>();

            string path = string.Format("Stories/Story[@id='{0}']/Context", nID);

            XmlNode root = _xmlDoc.SelectSingleNode(path);
            if (root is object)
            {
                string[] paramVals = null;
                for (int i = 0; i < root.Attributes.Count; i++)
                {
                    XmlAttribute attri = root.Attributes[i];
                    if (attri.Value.Contains("{"))
                    {
                        paramVals = attri.Value.Trim(' ').Trim('[', ']').Split('@');
                    }
                    else
                    {
                        paramVals = attri.Value.Trim(' ').Trim('[', ']').Split('@');
                    }

                    if (paramVals.Length != 2)
                    {
                        CyvezoDebug.LogError("Story {0} context syntax error: {1}", nID, attri.Value);
                        return null;
                    }

                    object val = Storyboard.ConvertType(paramVals);
                    objs.Add(attri.Name, val);
                }
            }

            return objs;
        }

        /// <summary>
        /// Returns null when the story's Action element is missing, does not have exactly one child
        /// node, or does not build into a ParentAction.
        /// </summary>
        public static Storyboard Create(int nID)
        {
            Storyboard board = null;
            try
            {
                board = new Storyboard(nID);
                // Context is filled before any action is created, so each action's Init can
                // already read it.
                board.InitContext(null);

                string path = string.Format("Stories/Story[@id='{0}']/Action", nID);
                XmlNode root = _xmlDoc.SelectSingleNode(path);
                // Only the single child of Action is used as the root, so several top-level
                // actions must be wrapped in one parent such as Sequence.
                if (root is null || root.ChildNodes.Count != 1)
                {
                    CyvezoDebug.LogError("can't find story by id: " + nID);
                    return null;
                }

                XmlNode action = root.ChildNodes[0];
                board._root = Storyboard.CreateAction(action, board) as ParentAction;
                if (board._root is null)
                {
                    return null;
                }
            }
            catch
            {
                CyvezoDebug.LogError("load story error");
            }

            return board;
        }

        /// <summary>
        /// A duplicate simple name is logged and the first registration stays, so two action
        /// classes with the same name in different namespaces cannot both be used.
        /// </summary>
        public static void RegisterAction(Type type)
        {
            if (_actionTypes.ContainsKey(type.Name))
            {
                CyvezoDebug.LogError(string.Format("type named {0} already registered", type.Name));
                return;
            }

            _actionTypes.Add(type.Name, type);
        }

        /// <summary>
        /// Adding a name that is already present does nothing.
        /// </summary>
        public static void RegisterType(Type type)
        {
            if (_dataTypes.ContainsKey(type.Name))
                return;
            else
                _dataTypes[type.Name] = type;
        }

        /// <summary>
        /// Returns null, with a log, when the name is unknown or the stored component is not a T.
        /// </summary>
        public T GetResource<T>(string name) where T : Component
        {
            if (!_resource.ContainsKey(name))
            {
                CyvezoDebug.LogError("can't find resource by name {0}", name);
                return null;
            }

            T component = _resource[name] as T;
            if (component == null)
            {
                CyvezoDebug.LogError("can't convert resource type {0} to {1}", _resource[name].GetType(), typeof(T));
                return null;
            }

            return component;
        }

        /// <summary>
        /// Jumps to the action tagged tag. Starting from that action, each parent's OnGotoChild is
        /// called with the child on the path, up to the root. A coroutine is started only if none
        /// is playing; a running one picks up the redirected tree on its next frame.
        /// </summary>
        public void Play(string tag)
        {
            Action action = FindAction(tag, _root);
            if (action is null)
            {
                CyvezoDebug.LogError("can't find action by tag {0}", tag);
                return;
            }

            // A GotoFlag that is the target is marked before its ancestors are redirected.
            if (action is GotoFlag flag)
            {
                flag.bGoto = true;
            }

            for (; action.Parent != null; action = action.Parent)
            {
                action.Parent.OnGotoChild(action);
            }

            if (!Playing)
            {
                _run = MainThread.Instance.StartCoroutine(this.Run());
            }

            return;
        }

        /// <summary>
        /// Unlike Play(tag), this does not check Playing, and _run keeps only the newest coroutine.
        /// </summary>
        public void Play()
        {
            _run = MainThread.Instance.StartCoroutine(this.Run());
        }

        /// <summary>
        /// The latest run is stopped at once, so a Play straight after cannot leave it ticking the
        /// root beside the new run; an earlier one ends at its next loop check.
        /// </summary>
        public void Stop()
        {
            if (_run != null)
            {
                MainThread.Instance.StopCoroutine(_run);
                _run = null;
            }
            Playing = false;
            Status = ActionStatus.AS_END;
        }
    }
}
