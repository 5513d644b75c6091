/*
 * Implements IPaintTipbox as a coloured box instantiated from a prefab over the tracked target.
 * Init sizes it, parents it and shows ErrorColor, DoOnQualified switches to OkColor, and Fadeout
 * fades the ok colour to transparent over FadeLength seconds and then hides the box. Because
 * TipBox is no MonoBehaviour, the fade coroutine runs on the shared MainThread object. Reset hides
 * and unparents the box, and Destroy frees the box and its material.
 */
using System.Collections;
using UnityEngine;

namespace Cyvezo.ARFramework.Paint
{
    public class TipBox : IPaintTipbox
    {
        private const string TIPBOX_SHADER = "Sprites/Default";
        /// <summary>
        /// Default fade time in seconds, also used in place of any value at or below zero.
        /// </summary>
        private const float TIPBOX_OK_FADELENGTH = 0.5f;
        /// <summary>
        /// Fixed world height of the box along the parent's Y axis.
        /// </summary>
        private const float TIPBOX_HEIGHT = 1f;

        private GameObject _tipBox;
        private Material _mat;

        private Color _okColor;
        private Color _errorColor;
        private bool _ok;

        private float _fadeLength;
        private Coroutine _coroutine;

        public TipBox(GameObject prefab)
        {
            if (prefab == null)
            {
                throw new System.ArgumentNullException("prefab", "can not be null");
            }
            _tipBox = GameObject.Instantiate(prefab);
            if (_tipBox == null)
            {
                throw new System.NullReferenceException("tipbox的prefab无法实例化出gameobject");
            }

            Shader shader = Shader.Find(TIPBOX_SHADER);
            if (shader == null)
            {
                throw new System.NullReferenceException("TipBox's shader name defined in PaintUtils can not found in shaders, name=Sprites/Default");
            }
            _mat = new Material(shader);

            // The prefab's root object must have a Renderer.
            Renderer renderer = _tipBox.GetComponent<Renderer>();
            renderer.material = _mat;

            _fadeLength = TIPBOX_OK_FADELENGTH;
        }

        public void Init(Transform parent, Vector2 size)
        {
            // Stops a running fade first, so it cannot later hide the box or overwrite the error
            // colour.
            StopCoroutine();

            Transform tra = _tipBox.transform;
            
            // Same unparent and reparent steps as the reference plane, so the box's world
            // footprint is size.x by size.y and its height is TIPBOX_HEIGHT.
            tra.parent = null;
            tra.localScale = new Vector3(size.x, TIPBOX_HEIGHT, size.y);
            tra.parent = parent;
            tra.localPosition = Vector3.zero;
            tra.localRotation = Quaternion.identity;

            _mat.color = _errorColor;
            _tipBox.SetActive(true);
            _ok = false;
        }

        public void Reset()
        {
            _tipBox.SetActive(false);
            _tipBox.transform.parent = null;
        }

        public void Fadeout()
        {
            // Restarts the fade if one is already running.
            StartCoroutine();
        }

        public void DoOnQualified()
        {
            _mat.color = _okColor;
        }

        public void Destroy()
        {
            StopCoroutine();

            if (_tipBox != null)
            {
                GameObject.Destroy(_tipBox);
                _tipBox = null;
            }

            if (_mat != null)
            {
                GameObject.Destroy(_mat);
                _mat = null;
            }
        }

        public float FadeLength
        {
            get { return _fadeLength; }
            set
            {
                _fadeLength = value;
                // Values at or below zero fall back to the default, which keeps the division in
                // the fade safe.
                if (_fadeLength <= 0)
                {
                    _fadeLength = TIPBOX_OK_FADELENGTH;
                }
            }
        }

        public Color ErrorColor
        {
            get { return _errorColor; }
            set { _errorColor = value; }
        }

        public Color OkColor
        {
            get { return _okColor; }
            set { _okColor = value; }
        }

        private void StopCoroutine()
        {
            if (_coroutine != null)
            {
                Common.MainThread.Instance.StopCoroutine(_coroutine);
                _coroutine = null;
            }
        }

        private void StartCoroutine()
        {
            StopCoroutine();
            _coroutine = Common.MainThread.Instance.StartCoroutine(TipBoxOkFade());
        }

        /// <summary>
        /// Steps factor = t / _fadeLength from the ok colour toward the same colour at alpha 0.
        /// With 0.5 s and 0.1 s frames the factor goes 0, 0.2, 0.4, 0.6, 0.8, and the loop stops
        /// before reaching 1, after which Reset hides the box.
        /// </summary>
        private IEnumerator TipBoxOkFade()
        {
            Color from = _okColor;
            Color to = from;
            to.a = 0;

            for (float t = 0; t < _fadeLength; t += Time.deltaTime)
            {
                float factor = t / _fadeLength;
                if (factor > 1)
                {
                    factor = 1f;
                }
                _mat.color = Color.Lerp(from, to, factor);
                yield return 1;
            }

            Reset();
        }
    }
}
