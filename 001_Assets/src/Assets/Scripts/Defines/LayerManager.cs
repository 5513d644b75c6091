namespace Assets.Scripts.Defines
{
    /// <summary>
    /// 工程的层定义（Unity的用户层从8开始）：UI_2D=8, UI_3D=9, Avatar=10, Object=11。
    /// Prefabs set these numbers with layer=…; AR touch colliders live on Avatar/Object.
    /// </summary>
    public static class LayerManager
    {
        public const int UI_2DLayer = 8;
        public const int UI_3DLayer = 9;
        public const int AvatarLayer = 10;
        public const int ObjectLayer = 11;
    }
}
