/*
 * Wraps ARComponentImpl for the card game. It passes the AR database path to the base and exposes
 * the current handler typed as CardTEH, or null when the handler is another type.
 */
using Assets.Scripts.Logicals.ARplay;

namespace Assets.Scripts.Logicals.Games.Game_Card
{
    /// <summary>
    /// <see cref="ARComponentImpl"/>的特化版本，使字段-Current有明确的类型，拥有此类型而不是基类类型的好处是，可
    /// 以方便的进行当前活动识别图片ID的属性方法的访问，而不用转换类型；
    /// </summary>
    public class CardAR : ARComponentImpl
    {
        public CardAR(string dbfileName) : base(dbfileName)
        {

        }
        
        /// <summary>
        /// 当前处于活动状态的star TEH，注意，当找不到可见的TEH时，此属性返回null
        /// </summary>
        public CardTEH Current
        {
            get { return base.Current as CardTEH; }
        }
    }
}
