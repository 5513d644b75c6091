/*
 * Holds static state and helpers shared by the paint handlers. It owns a single reference quad
 * whose matrix feeds the MVP, an optional tip box and recorder set by callers, and shader names
 * used to spot paint materials and to turn them back to a blank look. Handlers call
 * OnTrackingFound, DoOnQualified, DoOnCamTextureReady and OnTrackingLost, and these forward to the
 * tip box and show or hide the plane. SetPaintShaderPrefix must be called before IsPaintMaterial
 * or GetPaintMaterials, and Clear destroys the plane and the cached blank shader.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Cyvezo.ARFramework.Paint
{
    public static class PaintUtils
    {
        /// <summary>
        /// Fully transparent quad used only for its renderer's local-to-world matrix; while active
        /// it stays invisible because of its zero alpha.
        /// </summary>
        private class RefPlane
        {
            private GameObject _go;
            private Renderer _renderer;
            private Material _mat;

            public RefPlane()
            {
                _go = GameObject.CreatePrimitive(PrimitiveType.Quad);
                _go.name = "RefPlane";

                Shader shader = Shader.Find(REFPLANE_SHADER);
                if (shader == null)
                {
                    throw new System.NullReferenceException("RefPlane's shader name defined in PaintUtils can not found in shaders, name=Sprites/Default");
                }

                _mat = new Material(shader);
                _mat.color = new Color(1, 1, 1, 0);
                _renderer = _go.GetComponent<Renderer>();
                _renderer.material = _mat;
            }

            /// <summary>
            /// Unparenting before scaling and then reparenting with the parent setter keeps world
            /// scale, so the quad's world size equals size whatever the parent's scale. For size
            /// (0.2, 0.1) it spans 0.2 by 0.1, and the 90° turn about X lays it flat in the
            /// parent's XZ plane.
            /// </summary>
            public void Init(Transform parent, Vector2 size)
            {
                Transform tra = _go.transform;

                tra.parent = null;
                tra.localScale = new Vector3(size.x, size.y, 0);
                tra.parent = parent;
                tra.localPosition = Vector3.zero;
                tra.localRotation = Quaternion.Euler(new Vector3(90, 0, 0));
            }

            public void Destroy()
            {
                if (_go != null)
                {
                    GameObject.Destroy(_go);
                    _go = null;
                }

                if (_mat != null)
                {
                    GameObject.Destroy(_mat);
                    _mat = null;
                }

                _renderer = null;
            }

            /// <summary>
            /// Hides and unparents the quad but keeps it for reuse by InitRefPlane.
            /// </summary>
            public void Reset()
            {
                _go.transform.parent = null;
                _go.SetActive(false);
            }

            public GameObject gameObject
            {
                get { return _go; }
            }

            public Matrix4x4 LocalToWorld
            {
                get
                {
                    return _renderer.localToWorldMatrix;
                }
            }
        }

        /// <summary>
        /// Used for blank restore unless SetEmptyShader gives another name.
        /// </summary>
        private const string DEFAULT_EMPTY_SHADER = "Mobile/Bumped Specular";
        private const string REFPLANE_SHADER = "Sprites/Default";
        
        private static string s_empty_shaderName = DEFAULT_EMPTY_SHADER;
        /// <summary>
        /// Stays unset until SetPaintShaderPrefix is called; IsPaintMaterial throws while it is
        /// null or empty.
        /// </summary>
        private static string s_paintShaderPrefix;
        /// <summary>
        /// Cached after the first successful lookup, so a new SetEmptyShader name takes effect only
        /// after Clear resets it.
        /// </summary>
        private static Shader s_empty_shader;
        private static RefPlane _refPlane;
        private static IPaintTipbox _tipBox;
        private static IPaintRecorder _recorder;

        /// <summary>
        /// 设置用于返回到白模时显示的shader的名称
        /// </summary>
        /// <param name="shaderName"></param>
        public static void SetEmptyShader(string shaderName)
        {
            s_empty_shaderName = shaderName;
        }

        /// <summary>
        /// 设置涂色用的shader名称的前缀
        /// </summary>
        /// <param name="prefix"></param>
        public static void SetPaintShaderPrefix(string prefix)
        {
            s_paintShaderPrefix = prefix;
        }

        /// <summary>
        /// 获取参考平面transform
        /// </summary>
        /// <returns></returns>
        public static Transform GetRefPlane()
        {
            // Null before the first InitRefPlane and after Clear.
            if (_refPlane == null)
            {
                return null;
            }
            return _refPlane.gameObject.transform;
        }

        /// <summary>
        /// 参考平面的LocalToWorld矩阵
        /// </summary>
        public static Matrix4x4 RefPlaneLocalToWorld
        {
            // Requires InitRefPlane to have run, since this reads the plane without a check.
            get
            {
                return _refPlane.LocalToWorld;
            }
        }

        /// <summary>
        /// 清空
        /// </summary>
        public static void Clear()
        {
            s_empty_shader = null;

            if (_refPlane != null)
            {
                _refPlane.Destroy();
                _refPlane = null;
            }
        }

        /// <summary>
        /// 把涂色材质恢复到白模显示
        /// </summary>
        /// <param name="paintMaterial"></param>
        public static void SetAsEmptyPaintMaterial(Material paintMaterial)
        {
            // Looks up the shader lazily; on failure it logs, leaves the material unchanged and
            // tries again on the next call.
            if (s_empty_shader == null)
            {
                s_empty_shader = Shader.Find(s_empty_shaderName);
                if (s_empty_shader == null)
                {
                    Debug.LogErrorFormat("涂涂乐PaintUtils：没有找到白模shader，名字={0}", s_empty_shaderName);
                    return;
                }
            }
            paintMaterial.shader = s_empty_shader;
        }

        /// <summary>
        /// 判断该材质是否是涂色材质
        /// 通过Shader名称的前缀进行判断
        /// </summary>
        /// <param name="material"></param>
        public static bool IsPaintMaterial(Material material)
        {
            // A null material or shader counts as not paint, and this check comes before the
            // prefix check, so null entries never cause the throw.
            if(material == null || material.shader == null)
            {
                return false;
            }

            if (string.IsNullOrEmpty(s_paintShaderPrefix))
            {
                throw new System.NullReferenceException("未设置涂色shader的前缀字符串，请使用方法PaintUtils.SetPaintShaderPrefix()进行设置");
            }
            return material.shader.name.StartsWith(s_paintShaderPrefix);
        }

        /// <summary>
        /// 从指定物体获取所有的材质
        /// </summary>
        /// <param name="root"></param>
        /// <returns></returns>
        public static List<Material> GetPaintMaterials(GameObject root)
        {
            var mats = new List<Material>(20);

            // The true argument includes renderers on inactive children.
            Renderer[] renderers = root.GetComponentsInChildren<Renderer>(true);
            for (int i = 0; i < renderers.Length; ++i)
            {
                Renderer r = renderers[i];
                // sharedMaterials are checked first, so only renderers that hold a paint material
                // go through r.materials. That call gives per-renderer material instances, so the
                // returned list can be changed without touching the shared assets.
                Material[] rendererMaterials = r.sharedMaterials;
                bool have = false;
                for (int t = 0; t < rendererMaterials.Length; ++t )
                {
                    Material findMat = rendererMaterials[t];
                    if (!IsPaintMaterial(findMat))
                    {
                        continue;
                    }

                    have = true;
                    break;
                }

                if(have)
                {
                    rendererMaterials = null;
                    Material[] need = r.materials;
                    foreach (Material m in need)
                    {
                        if (!IsPaintMaterial(m))
                        {
                            continue;
                        }

                        mats.Add(m);
                    }
                }
            }

            return mats;
        }

        /// <summary>
        /// Writes scale, MVP and brightness into the shader properties and sets the main texture;
        /// brightness is the static value below.
        /// </summary>
        public static void SetPaintMaterialProperty(Material m, Texture tex, float xScale, float yScale, Matrix4x4 mvp)
        {
            m.SetFloat("_xScale", xScale);
            m.SetFloat("_yScale", yScale);
            m.SetMatrix("_MATRIX_MVP", mvp);
            m.SetFloat("_brightness", ShaderParam_Brightness);

            m.mainTexture = tex;
        }

        /// <summary>
        /// Stays 0 until a caller sets it.
        /// </summary>
        public static float ShaderParam_Brightness { get; set; }

        public static IPaintTipbox Tipbox
        {
            get
            {
                return _tipBox;
            }
            set
            {
                _tipBox = value;
            }
        }

        public static IPaintRecorder Recorder
        {
            get
            {
                return _recorder;
            }
            set
            {
                _recorder = value;
            }
        }


        public static void OnTrackingFound(Transform parent, Vector2 size)
        {
            if (_tipBox != null)
            {
                _tipBox.Init(parent, size);
            }
            InitRefPlane(parent, size);
        }

        public static void OnTrackingLost()
        {
            if (_tipBox != null)
            {
                _tipBox.Reset();
            }
            if (_refPlane != null)
            {
                _refPlane.Reset();
            }
        }

        public static void DoOnQualified()
        {
            if (_tipBox != null)
            {
                _tipBox.DoOnQualified();
            }
        }

        /// <summary>
        /// Fades the tip box and hides the plane; the plane must already exist, as it is used
        /// without a null check.
        /// </summary>
        public static void DoOnCamTextureReady()
        {
            if (_tipBox != null)
            {
                _tipBox.Fadeout();
            }
            _refPlane.Reset();
        }

        /// <summary>
        /// Creates the plane once and reuses it; it is activated on each call because Reset
        /// deactivated it.
        /// </summary>
        public static void InitRefPlane(Transform parent, Vector2 size)
        {
            if (_refPlane == null)
            {
                _refPlane = new RefPlane();
            }
            _refPlane.Init(parent, size);
            _refPlane.gameObject.SetActive(true);
        }
        
    }
}
