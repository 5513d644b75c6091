/*
 * Component whose three public textures are set in the inspector for other code to read.
 */
using UnityEngine;
namespace Assets.Scripts.ResourceHolders
{
    public class ProductPlanetUIHolder : MonoBehaviour
    {
        public Texture m_normalIcon;
        public Texture m_disableIcon;
        public Texture m_nameIcon;
    }
}
