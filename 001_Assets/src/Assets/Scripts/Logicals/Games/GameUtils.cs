/*
 * Static entry points for games. StartGame runs the start conditions, checks that the name is
 * registered, hands the name and parameter to GameScene.SetNextGame, and then asks SceneMgr to
 * switch to Game mode. ExitGame switches back to Hub mode. The reason for the last failed start is
 * kept in a static field that StartError exposes. GetCurrentGame returns a game only while
 * SceneMgr reports Game mode.
 */
using Cyvezo.Common;

namespace Assets.Scripts.Logicals.Games
{
    /// <summary>
    /// 游戏辅助工具类
    /// </summary>
    public static class GameUtils
    {
        /// <summary>
        /// 保存着最后启动游戏的错误类型
        /// </summary>
        private static GameStartError s_error;

        /// <summary>
        /// The checks run in this order: a rest state from the time restriction module, a pending
        /// switch to Game mode, then already being in Game mode. The first one that matches sets
        /// s_error and the check fails.
        /// </summary>
        private static bool CheckConditionsOfStartGame()
        {
            if (Singleton<Sys.TimeRestrictionModule>.Instance.GetIsInRestState())
            {
                s_error = GameStartError.CustomizedConditionFail;
                return false;
            }

            if (Singleton<SceneMgr>.Instance.GetNextMode() == SceneMgr.Mode.Game)
            {
                s_error = GameStartError.AnotherGameRunning;
                CyvezoDebug.LogError("正在往Game场景切换，此时无法开启新游戏，请回到Hub场景后重试");
                return false;
            }

            if (Singleton<SceneMgr>.Instance.GetMode() == SceneMgr.Mode.Game)
            {
                s_error = GameStartError.AnotherGameRunning;
                CyvezoDebug.LogError("当前已是Game场景，无法开启新游戏，请回到Hub场景后重试");
                return false;
            }

            return true;
        }

        /// <summary>
        /// 最后一次调用开启游戏时错误类型
        /// </summary>
        public static GameStartError StartError
        {
            // Success does not reset this field, so it describes the latest recorded failure.
            get { return s_error; }
        }


        /// <summary>
        /// 开启游戏。如果名字未注册，函数返回false。
        /// </summary>
        /// <returns>成功返回true，失败返回false</returns>
        public static bool StartGame(string name, object startupParam)
        {
            if (!CheckConditionsOfStartGame())
            {
                return false;
            }

            if (!GameScene.HasGameRegisted(name))
            {
                s_error = GameStartError.Unregistered;
                return false;
            }

            
            // This fails when a required parameter is null or when the parameter's type differs
            // from the registered type.
            if (!GameScene.SetNextGame(name, startupParam))
            {
                return false;
            }

            // Only the scene switch is requested here; GameScene.onAwake later creates the game
            // and initialises it.
            Singleton<SceneMgr>.Instance.SetNextMode(SceneMgr.Mode.Game);
            return true;
        }

        /// <summary>
        /// 开启游戏。
        /// 本重载不提供启动参数，如果指定的游戏需要启动参数，请调用另外一个包含参数的函数版本
        /// </summary>
        public static void StartGame(string name)
        {
            // The success flag is discarded here; read StartError afterwards, or call the
            // two-argument overload to get the flag.
            StartGame(name, null);
        }

        /// <summary>
        /// 获得当前的Game，如果没有运行中的Game，函数返回null
        /// </summary>
        public static Game GetCurrentGame()
        {
            SceneMgr sm = Singleton<SceneMgr>.Instance;
            if (sm.GetMode() != SceneMgr.Mode.Game)
            {
                CyvezoDebug.LogError("当前不在Game场景，无法获得Game");
                return null;
            }
            return GameScene.CurrentGame;
        }

        /// <summary>
        /// 获得当前的Game，带类型转换，如果没有运行中的Game或者类型转换失败，函数返回null
        /// </summary>
        public static T GetCurrentGame<T>() where T : class, IGame
        {
            Game g = GetCurrentGame();
            if (g == null)
            {
                return null;
            }
            // A game of another type gives null through the as cast rather than an exception.
            return g as T;
        }

        /// <summary>
        /// 退出游戏回到Hub，建议让所有游戏在主界面添加一个退出按钮，然后在按钮点击事件中调用此函数。
        /// </summary>
        public static void ExitGame()
        {
            SceneMgr sm = Singleton<SceneMgr>.Instance;
            
            if (sm.GetMode() != SceneMgr.Mode.Game)
            {
                CyvezoDebug.LogError("GameUtils.ExitGame() - 当前不在Game场景，无法ExitGame");
                return;
            }

            if (!sm.IsSceneLoaded())
            {
                sm.SceneLoaded(); //游戏场景未加载完成时就无法正常退出，会一直卡死在Loading界面
            }

            sm.SetNextMode(SceneMgr.Mode.Hub);
        }
    }
}
