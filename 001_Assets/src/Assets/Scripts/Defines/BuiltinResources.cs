namespace Assets.Scripts.Defines
{
    using UnityEngine;

    /// <summary>
    /// Prefabs the app itself ships under Resources/Prefabs/Builtin (not product content).
    /// </summary>
    public static class BuiltinResources
    {
        /// <summary>
        /// A 1x1x1 box with a renderer (the paint tip box is made from it).
        /// </summary>
        public static GameObject Box_1x1_Prefab
        {
            get { return Resources.Load<GameObject>("Prefabs/Builtin/Box_1x1"); }
        }
    }
}
