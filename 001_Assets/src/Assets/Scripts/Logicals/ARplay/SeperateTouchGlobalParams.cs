/*
 * Wraps another touch-control parameter set and returns each of its seven values multiplied by a
 * fixed factor. The wrapped value is read again on every get, so later changes to the wrapped
 * object show through. Scale sensitivity is multiplied by 4. Both rotation sensitivities and the Y
 * rotation speed are multiplied by 3. Move, scale and X rotation speeds are multiplied by 2.
 */
using Cyvezo.ARFramework;

namespace Assets.Scripts.Logicals.ARplay
{
    /// <summary>
    /// 独立的触控全局设置参数，独立游戏使用
    /// </summary>
    public class SeperateTouchGlobalParams : ITouchControlGlobalParams
    {
        /// <summary>
        /// Wrapped parameter set that every getter reads from. It is not null-checked, so a null
        /// constructor argument makes each getter throw NullReferenceException.
        /// </summary>
        private ITouchControlGlobalParams m_originalParams;

        public SeperateTouchGlobalParams(ITouchControlGlobalParams globalParams)
        {
            this.m_originalParams = globalParams;
        }

        /// <summary>
        /// The last assignment to factor wins, so a wrapped ScaleSensitive of 0.5 returns 0.5 × 4 =
        /// 2.0.
        /// </summary>
        public float ScaleSensitive
        {
            get
            {
                float factor = 1f;
                factor = 4f;
                return m_originalParams.ScaleSensitive * factor;
            }
        }

        public float RotationX_Sensitive
        {
            get
            {
                float factor = 1f;
                factor = 3f;
                return m_originalParams.RotationX_Sensitive * factor;
            }
        }

        public float RotationY_Sensitive
        {
            get
            {
                float factor = 1f;
                factor = 3f;
                return m_originalParams.RotationY_Sensitive * factor;
            }
        }

        public float MoveSpeed
        {
            get
            {
                float factor = 1f;
                factor = 2f;
                return m_originalParams.MoveSpeed * factor;
            }
        }
        public float ScaleSpeed
        {
            get
            {
                float factor = 1f;
                factor = 2f;

                return m_originalParams.ScaleSpeed * factor;
            }
        }

        public float RotationX_Speed
        {
            get
            {
                float factor = 1f;
                factor = 2f;
                return m_originalParams.RotationX_Speed * factor;
            }
        }

        /// <summary>
        /// Y rotation speed uses 3, while X rotation speed uses 2. A wrapped value of 1 gives 3
        /// here and 2 for RotationX_Speed.
        /// </summary>
        public float RotationY_Speed
        {
            get
            {
                float factor = 1f;
                factor = 3f;
                return m_originalParams.RotationY_Speed * factor;
            }
        }
    }
}
