// Stand-in for Unity's physics components and LayerMask (the engine is not available here): colliders and the
// character controller as data holders (CharacterController.Move moves the transform; there is no simulation).
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true, isTrigger;
        public Bounds bounds => new Bounds(transform.position, transform.lossyScale);
    }
    public class BoxCollider : Collider { public Vector3 center, size = Vector3.one; }
    public class SphereCollider : Collider { public Vector3 center; public float radius = 0.5f; }
    public class MeshCollider : Collider { }
    public class CapsuleCollider : Collider { public Vector3 center; public float radius = 0.5f, height = 2f; public int direction = 1; }

    [Flags] public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }
    public class CharacterController : Collider
    {
        public float radius = 0.5f, height = 2f;
        public Vector3 center;
        [NonSerialized] Vector3 m_velocity;
        public Vector3 velocity => m_velocity;
        public CollisionFlags Move(Vector3 motion)
        {
            transform.position += motion; m_velocity = Time.deltaTime > 0 ? motion / Time.deltaTime : Vector3.zero;
            return CollisionFlags.None;
        }
    }

    [Serializable]
    public struct LayerMask
    {
        [SerializeField] int m_Mask;
        public int value { get => m_Mask; set => m_Mask = value; }
        public static implicit operator int(LayerMask m) => m.m_Mask;
        public static implicit operator LayerMask(int i) => new LayerMask { m_Mask = i };
        public static int NameToLayer(string name) { for (int i = 0; i < 32; i++) if (!string.IsNullOrEmpty(name) && EngineHost.LayerNames[i] == name) return i; return -1; }
        public static int GetMask(params string[] names) { int m = 0; foreach (var n in names) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; } return m; }
    }
}
