using UnityEngine;

namespace Common.Assets
{
    /// <summary>
    /// A prefab holding this component stands for another object: AssetLoader instantiates
    /// m_target instead of the prefab itself.
    /// </summary>
    public class GameObjectLinker : MonoBehaviour
    {
        public GameObject m_target;
    }
}
