/*
 * Base class for a game that GameScene hosts: the scene creates the game, calls Init, forwards its
 * per-frame update to Update, and calls UnInit when it unloads. Loading progress, load completion
 * and coroutines are all passed on to GameScene.Current, so these helpers need a current
 * GameScene. The four Log helpers share GetContent, which puts the game's tag in front of each
 * message. They send the result to the configured logger, or to the fallback debug output when
 * that logger is null.
 */
using System.Collections;
using Assets.Scripts.Debugs;
using UnityEngine;

namespace Assets.Scripts.Logicals.Games
{
    /// <summary>
    /// 用于注册游戏类型的数据
    /// </summary>
    public class GameRegisterParams
    {
        /// <summary>
        /// Concrete Game subclass that GameScene instantiates with Activator.CreateInstance.
        /// </summary>
        public System.Type gameType;
        /// <summary>
        /// A non-null startup parameter must have exactly this runtime type, because SetNextGame
        /// compares the types with Equals; an instance of a subclass is rejected.
        /// </summary>
        public System.Type startupParamType;
        /// <summary>
        /// When true, SetNextGame rejects a null startup parameter.
        /// </summary>
        public bool startupParamRequired;
    }

    /// <summary>
    /// 游戏逻辑接口
    /// </summary>
    public abstract class Game : IGame
    {
        /// <summary>
        /// 获得本游戏的名称
        /// </summary>
        public abstract string Name { get; }

        private Cyvezo.Common.Logger m_logger;

        /// <summary>
        /// The logger defaults to Log.Game; SetLogger may replace it, and a null logger makes the
        /// Log* helpers fall back to CyvezoDebug.
        /// </summary>
        protected Game()
        {
            m_logger = Assets.Scripts.Debugs.Log.Game;
        }

        /// <summary>
        /// 设置日志打印组件，默认的是Log.Game
        /// </summary>
        public void SetLogger(Cyvezo.Common.Logger logger)
        {
            m_logger = logger;
        }

        /// <summary>
        /// GameScene forwards this to its own LoadFinish.
        /// </summary>
        protected void LoadFinish()
        {
            GameScene.Current.NotifyLoadFinish();
        }

        /// <summary>
        /// Adds to the scene's stored progress and returns whatever the loading screen's
        /// SetProgress returns.
        /// </summary>
        protected float AddLoadProgress(float delta)
        {
            return GameScene.Current.AddLoadProgress(delta);
        }

        protected float SetLoadProgress(float newProgress)
        {
            return GameScene.Current.SetLoadProgress(newProgress);
        }

        /// <summary>
        /// Init是由游戏框架调用的，无需且不会被业务层调用，业务层需要初始化逻辑的话，请使用业务层的Awake/Start/等都可以
        /// </summary>
        public abstract void Init(object param);

        /// <summary>
        /// unInit是由游戏框架调用的，无需且不会被业务层调用，业务层需要反初始化逻辑的话，请使用业务层的OnDestroy等
        /// </summary>
        public abstract void UnInit();

        /// <summary>
        /// 游戏主循环
        /// </summary>
        public void Update()
        {
            // GameScene calls Update once per frame while this game is the current game.
            OnUpdate();
        }

        protected virtual void OnUpdate()
        {
            
        }

        /// <summary>
        /// The coroutines are hosted by the GameScene component, because Game itself does not
        /// derive from a Unity component.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return GameScene.Current.StartCoroutine(routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            GameScene.Current.StopCoroutine(routine);
        }

        public void StopAllCoroutine()
        {
            GameScene.Current.StopAllCoroutines();
        }


        /// <summary>
        /// 打印日志，无发布版检查，可以在正式发布的版本中看到
        /// </summary>
        protected void LogDebug(string format, params object[] args)
        {
            // Unlike Log, this uses the logger's debug level, but its fallback is the same plain
            // log call.
            var content = GetContent(format, args);

            if (m_logger != null)
            {
                m_logger.PrintDebug(content);
            }
            else
            {
                Cyvezo.Common.CyvezoDebug.Log(content);
            }
        }

        /// <summary>
        /// 打印日志，可以在正式发布的版本中看到
        /// </summary>
        protected void Log(string format, params object[] args)
        {
            string content = GetContent(format, args);

            if (m_logger != null)
            {
                m_logger.PrintInfo(content);
            }
            else
            {
                Cyvezo.Common.CyvezoDebug.Log(content);
            }
        }

        /// <summary>
        /// 打印警告日志
        /// </summary>
        protected void LogWarning(string format, params object[] args)
        {
            string content = GetContent(format, args);

            if (m_logger != null)
            {
                m_logger.PrintWarning(content);
            }
            else
            {
                Cyvezo.Common.CyvezoDebug.LogWarning(content);
            }
        }

        /// <summary>
        /// 打印错误日志
        /// </summary>
        protected void LogError(string format, params object[] args)
        {
            string content = GetContent(format, args);

            if (m_logger != null)
            {
                m_logger.PrintError(content);
            }
            else
            {
                Cyvezo.Common.CyvezoDebug.LogError(content);
            }
        }

        private string GetContent(string format, params object[] args)
        {
            // The tag is Name, or the full runtime type name when Name is null or empty; for Name
            // "card" the result takes the form "-[card] " followed by the formatted message.
            string tag = Name;
            if (string.IsNullOrEmpty(tag))
            {
                tag = GetType().ToString();
            }
            return string.Format("-[{0}] {1}", tag, Cyvezo.Common.GeneralUtils.SafeFormat(format, args));
        }

    }
}
