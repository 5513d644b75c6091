using Cyvezo.ARFramework.Model;
using Cyvezo.ARFramework.Qualcomm;
using Cyvezo.Common;

namespace Cyvezo.ARFramework
{
    /// <summary>
    /// AR管理器：保存当前的AR SDK（QualcommManager在Awake时Init(this)，销毁时UnInit），
    /// 并为AR组件提供该SDK的AR资源加载器。
    /// </summary>
    public class ARManager : Singleton<ARManager>
    {
        private ARSdk m_sdk;

        private ARManager() { }

        /// <summary>
        /// 当前的AR SDK，未Init或已UnInit时为null
        /// </summary>
        public ARSdk Sdk
        {
            get { return m_sdk; }
        }

        protected override void OnInit(object param)
        {
            base.OnInit(param);
            m_sdk = param as ARSdk;
            if (m_sdk == null)
            {
                LogError("Init的参数必须是ARSdk");
            }
        }

        protected override void OnUnInit()
        {
            m_sdk = null;
            base.OnUnInit();
        }

        /// <summary>
        /// 获得当前SDK的AR资源加载器，goLoader负责载入各识别对象的go；没有SDK时返回null
        /// </summary>
        public ARLoader GetLoader(IARGoLoader goLoader)
        {
            if (m_sdk == null)
            {
                LogError("GetLoader() - 尚无AR SDK");
                return null;
            }
            return new VuforiaARLoader(m_logger ?? new Logger("AR"), goLoader);
        }
    }
}
