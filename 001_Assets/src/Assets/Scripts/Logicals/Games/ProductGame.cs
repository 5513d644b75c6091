/*
 * Base for AR games started with a product code. Init resolves the product, loads its dependency
 * file and works out the path of its recognition database inside the product's resource root, then
 * continues with the ARGame base Init. The parameterless CreateARComponent override is sealed and
 * forwards that stored path to the abstract CreateARComponent(string), which subclasses implement.
 * UnInit runs the base teardown first, then unloads the dependency file.
 */
using System.IO;
using Assets.Scripts.Logicals.ARplay;
using Assets.Scripts.Logicals.Products;
using Assets.Scripts.Logicals.Products.Model;
using SolroRel.ABSystem;
using Cyvezo.Common;
using Cyvezo.NGUI;

namespace Assets.Scripts.Logicals.Games
{
    /// <summary>
    /// ar游戏基类
    /// </summary>
    public abstract class ProductGame : ARGame
    {
        private Product _product;
        private string _depFilePath;
        /// <summary>
        /// Set in Init just before base.Init; CreateARComponent() reads it, so it is null until
        /// Init gets that far.
        /// </summary>
        private string _ardbfile;
        /// <summary>
        /// 创建ARComponent，子类需要实现这个方法而不是CreateARComponent()
        /// </summary>
        /// <returns></returns>
        protected abstract ARComponent CreateARComponent(string filename);

        /// <summary>
        /// ctor
        /// </summary>
        protected ProductGame()
        {
        }

        /// <summary>
        /// 执行初始化
        /// </summary>
        /// <param name="param"></param>
        public override void Init(object param)
        {
            string productCode = param as string;
            if (string.IsNullOrEmpty(productCode))
            {
                LogError("参数无效，必须提供productcode作为启动参数");
                Singleton<AlertModule>.Instance.SetPosition(AlertModule.ScreenPosition.Center, 50);
                Singleton<AlertModule>.Instance.Show("游戏启动失败，返回主界面", 5);
                GameUtils.ExitGame();
                // Returning skips base.Init, so an invalid start never reaches the base game
                // setup.
                return;
            }

            //产品配置
            _product = ProductManager.Instance.GetProduct(productCode);
            //读取依赖文件
            _depFilePath = _product.GetAbsolutePath("dep.all");
            try
            {
                AssetLoader2.Instance.LoadDepFile(_depFilePath);
            }
            catch (System.Exception ex)
            {
                LogError("加载dep.all失败,ex={0}",ex.ToString());
                Singleton<AlertModule>.Instance.SetPosition(AlertModule.ScreenPosition.Center,50);
                Singleton<AlertModule>.Instance.Show("游戏启动失败，返回主界面", 5);
                GameUtils.ExitGame();
                return;
            }
            //AR
            _ardbfile = Path.Combine(_product.ResRootDir, ARDBFileName);
            base.Init(param);
        }

        /// <summary>
        /// 退出游戏，应在这里释放一切资源
        /// </summary>
        public override void UnInit()
        {
            // The base teardown runs before the dependency file loaded in Init is released.
            base.UnInit();

            AssetLoader2.Instance.UnloadDepFile(_depFilePath);
            _product = null;
        }

        /// <summary>
        /// 以识别库文件调用CreateARComponent(string)创建AR组件
        /// </summary>
        /// <returns></returns>
        protected sealed override ARComponent CreateARComponent()
        {
            // Sealed so subclasses supply only the overload that takes the file path.
            return CreateARComponent(_ardbfile);
        }
        /// <summary>
        /// 识别库名称
        /// </summary>
        protected virtual string ARDBFileName
        {
            get { return "ardb.bytes"; }

        }
    }
}
