namespace Assets.Scripts.Logicals.Games
{
    /// <summary>
    /// 游戏标记接口：Game与IARGame都实现它，GameUtils.GetCurrentGame&lt;T&gt;按它转换当前游戏
    /// </summary>
    public interface IGame
    {
    }
}
