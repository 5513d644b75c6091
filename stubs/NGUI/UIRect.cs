// Stand-in for NGUI's UIRect (NGUI is not available here): the base of widgets and panels. It keeps
// the four edge anchors and the anchor update mode; nothing is laid out or drawn, so
// ResetAnchors/UpdateAnchors only keep the settings.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    public class AnchorPoint
    {
        public Transform target;
        public float relative;
        public int absolute;

        public void Set(float relative, float absolute)
        {
            this.relative = relative;
            this.absolute = Mathf.FloorToInt(absolute + 0.5f);
        }
    }

    public enum AnchorUpdate { OnEnable, OnUpdate, OnStart }

    public AnchorPoint leftAnchor = new AnchorPoint();
    public AnchorPoint rightAnchor = new AnchorPoint();
    public AnchorPoint bottomAnchor = new AnchorPoint();
    public AnchorPoint topAnchor = new AnchorPoint();
    public AnchorUpdate updateAnchors = AnchorUpdate.OnUpdate;

    public abstract float alpha { get; set; }

    public GameObject cachedGameObject => gameObject;
    public Transform cachedTransform => transform;

    public void ResetAnchors() { }
    public void UpdateAnchors() { }
}
