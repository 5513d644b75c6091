/*
 * Shows a non-negative integer as a row of NGUI sprites, one per decimal digit, using ten sprite
 * names looked up in _atlas. _init lazily builds the digit-to-sprite map, creates a numRoot child
 * if none is set, and adopts existing child UISprites. _update splits the value into digits, pads
 * to _minDigit and grows or shrinks the sprite list to match. It then lays the sprites out from
 * numRoot's origin and recenters numRoot for Center. NumValue and SpriteDirection run _update on
 * change, Start runs it once, and LateUpdate runs it whenever _refreshNow is ticked, in edit mode
 * as well.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Cyvezo.NGUI;

namespace Cyvezo.NGUI
{
    [ExecuteInEditMode]
    [AddComponentMenu("Cyvezo.NGUI/NumSprite")]
    public class NumSprite : MonoBehaviour
    {
        public UIAtlas _atlas;

        public Direction _direction;
        public NumSpriteNames _names = new NumSpriteNames();
        public Transform _NumRoot;
        /// <summary>
        /// Gap in local units between neighbouring digits, used both in the layout and in Width.
        /// </summary>
        public int _space;

        /// <summary>
        /// Minimum number of digits shown; shorter values get leading zeros, and _init raises
        /// values below 1 to 1.
        /// </summary>
        public int _minDigit = 1;
        public int _numValue;
        /// <summary>
        /// Inspector trigger: LateUpdate runs _update once, then clears it.
        /// </summary>
        public bool _refreshNow;

        /// <summary>
        /// Depth given only to sprites that _update creates, not to adopted ones.
        /// </summary>
        public int _depth;

        [Serializable]
        public class NumSpriteNames
        {
            public string _spriteName_0;
            public string _spriteName_1;
            public string _spriteName_2;
            public string _spriteName_3;
            public string _spriteName_4;
            public string _spriteName_5;
            public string _spriteName_6;
            public string _spriteName_7;
            public string _spriteName_8;
            public string _spriteName_9;
        }

        public enum Direction
        {
            Left,
            Right,
            Center,
        }

        Dictionary<int, UISpriteData> _numDic = null;
        Transform _cachedTransform;
        /// <summary>
        /// Total width of the laid-out digits including the _space gaps, recomputed by every
        /// _update.
        /// </summary>
        public float Width { get; private set; }
        /// <summary>
        /// Digits collected least significant first.
        /// </summary>
        List<int> _tmpNumList = new List<int>();
        /// <summary>
        /// Stays null until _init succeeds, which requires _atlas to be set.
        /// </summary>
        List<UISprite> _spriteList = null;

        void Start()
        {
            _update();
        }

        Transform cachedTransform
        {
            get
            {
                if (_cachedTransform == null)
                {
                    _cachedTransform = transform;
                }
                return _cachedTransform;
            }
        }

        Dictionary<int, UISpriteData> numDic
        {
            get
            {
                // Triggers lazy init; returns null while _atlas is unset.
                _init();
                return _numDic;
            }
        }

        private bool _isInited = false;
        void _init()
        {
            if (_isInited)
            {
                return;
            }

            // Returns without marking init as done, so a later call retries once an atlas is
            // assigned.
            if (_atlas == null)
            {
                return;
            }

            if (_minDigit < 1)
            {
                _minDigit = 1;
            }

            _isInited = true;

            if (_NumRoot == null)
            {
                var t = NGUITools.AddChild(gameObject);
                t.name = "numRoot";
                _NumRoot = t.transform;
            }

            _numDic = new Dictionary<int, UISpriteData>();

            _spriteList = new List<UISprite>();
            // Adopts every UISprite under this object, including one on the object itself, and not
            // only those under _NumRoot.
            _spriteList.AddRange(cachedTransform.GetComponentsInChildren<UISprite>());

            UISpriteData t0 = null;
            t0 = _atlas.GetSprite(_names._spriteName_0);
            if (t0 == null)
            {
                Debug.LogWarning("0的图在ATALS中没找到，精灵名为=" + _names._spriteName_0);
            }
            // Missing sprites are stored as null; _update then disables that digit's sprite
            // instead of drawing it.
            _numDic[0] = t0;

            t0 = _atlas.GetSprite(_names._spriteName_1);
            if (t0 == null)
            {
                Debug.LogWarning("1的图在ATALS中没找到，精灵名为=" + _names._spriteName_1);
            }
            _numDic[1] = t0;

            t0 = _atlas.GetSprite(_names._spriteName_2);
            if (t0 == null)
            {
                Debug.LogWarning("2的图在ATALS中没找到，精灵名为=" + _names._spriteName_2);
            }
            _numDic[2] = t0;

            t0 = _atlas.GetSprite(_names._spriteName_3);
            if (t0 == null)
            {
                Debug.LogWarning("3的图在ATALS中没找到，精灵名为=" + _names._spriteName_3);
            }
            _numDic[3] = t0;

            t0 = _atlas.GetSprite(_names._spriteName_4);
            if (t0 == null)
            {
                Debug.LogWarning("4的图在ATALS中没找到，精灵名为=" + _names._spriteName_4);
            }
            _numDic[4] = t0;

            t0 = _atlas.GetSprite(_names._spriteName_5);
            if (t0 == null)
            {
                Debug.LogWarning("5的图在ATALS中没找到，精灵名为=" + _names._spriteName_5);
            }
            _numDic[5] = t0;

            t0 = _atlas.GetSprite(_names._spriteName_6);
            if (t0 == null)
            {
                Debug.LogWarning("6的图在ATALS中没找到，精灵名为=" + _names._spriteName_6);
            }
            _numDic[6] = t0;

            t0 = _atlas.GetSprite(_names._spriteName_7);
            if (t0 == null)
            {
                Debug.LogWarning("7的图在ATALS中没找到，精灵名为=" + _names._spriteName_7);
            }
            _numDic[7] = t0;

            t0 = _atlas.GetSprite(_names._spriteName_8);
            if (t0 == null)
            {
                Debug.LogWarning("8的图在ATALS中没找到，精灵名为=" + _names._spriteName_8);
            }
            _numDic[8] = t0;

            t0 = _atlas.GetSprite(_names._spriteName_9);
            if (t0 == null)
            {
                Debug.LogWarning("9的图在ATALS中没找到，精灵名为=" + _names._spriteName_9);
            }
            _numDic[9] = t0;
        }

        private UISpriteData getSpriteByNum(int num)
        {
            if (num < 0 || num > 9)
            {
                return null;
            }
            return numDic[num];
        }

        public int NumValue
        {
            get
            {
                return _numValue;
            }
            set
            {
                // An equal value skips the relayout, and a negative value is rejected, keeping the
                // old value.
                if (_numValue == value)
                {
                    return;
                }
                if (value < 0)
                {
                    Debug.LogWarning("暂时不支持负数");
                    return;
                }
                _numValue = value;
                _update();
            }
        }

        public Direction SpriteDirection
        {
            get
            {
                return _direction;
            }
            set
            {
                if (_direction == value)
                {
                    return;
                }

                _direction = value;
                _update();
            }
        }

        public List<UISprite> SpriteList
        {
            get
            {
                return _spriteList;
            }
        }

        private void _update()
        {
            // Width is reset first, so every early return leaves it at zero.
            Width = 0;
            _init();
            if (_spriteList == null)
            {
                return;
            }
            _tmpNumList.Clear();
            int value = _numValue;
            if (value < 0)
            {
                return;
            }
            if (value < 10)
            {
                _tmpNumList.Add(value);
            }
            else
            {
                // Example: 305 gives down 30 and current 5, then down 3 and current 0, then the
                // loop ends with current 3, producing [5,0,3].
                int down = value / 10;
                int current = value - down * 10;
                while (down > 0)
                {
                    _tmpNumList.Add(current);

                    value = down;
                    down = value / 10;
                    current = value - down * 10;
                }
                _tmpNumList.Add(current);
            }

            // Padding is appended to the most significant end: 7 with _minDigit 3 becomes [7,0,0],
            // shown as 007.
            if (_tmpNumList.Count < _minDigit)
            {
                int t = _minDigit - _tmpNumList.Count;
                for (int i = 0; i < t; i++)
                {
                    _tmpNumList.Add(0);
                }
            }

            // Keeps exactly one sprite per digit; surplus sprites are taken from the front of the
            // list and destroyed.
            int subtraction = _tmpNumList.Count - _spriteList.Count;
            if (subtraction > 0)
            {
                for (int i = 0; i < subtraction; i++)
                {
                    UISprite t = NGUITools.AddWidget<UISprite>(_NumRoot.gameObject);
                    // A Bottom pivot makes each sprite's x position its horizontal centre, which
                    // the layout below depends on.
                    t.pivot = UIWidget.Pivot.Bottom;
                    t.atlas = _atlas;
                    t.depth = _depth;
                    _spriteList.Add(t);
                }
            }
            else if (subtraction < 0)
            {
                int absSubtration = -subtraction;
                for (int i = 0; i < absSubtration; i++)
                {
                    UISprite t = _spriteList[0];
                    _spriteList.RemoveAt(0);
                    NGUITools.Destroy(t.gameObject);
                }
            }

            // Layout is measured from numRoot's origin; Center shifts numRoot afterwards.
            _NumRoot.localPosition = Vector3.zero;

            float offsetX = 0;

            for (int i = 0; i < _spriteList.Count; i++)
            {
                UISprite t = _spriteList[i];
                int num = 0;
                int direction = 1;
                switch (_direction)
                {
                    // Left takes the least significant digit first and steps in -x, so the last
                    // digit sits at the origin and the number grows leftward. Right and Center
                    // read the list backwards and step in +x.
                    case Direction.Left:
                        num = _tmpNumList[i];
                        direction = -1;
                        break;
                    case Direction.Right:
                    case Direction.Center:
                        num = _tmpNumList[_spriteList.Count - i - 1];
                        direction = 1;
                        break;
                }

                UISpriteData data = getSpriteByNum(num);
                t.enabled = data != null;
                if (data == null)
                {
                    continue;
                }
                t.spriteName = data.name;
                t.name = num.ToString();

                Vector3 pos = Vector3.zero;
                // Each sprite is centred half its atlas width past the running edge, then the edge
                // moves by the other half plus _space. Example, Right with widths 10 and 12 and
                // space 2: first x=5 and edge 12, then second x=18 and edge 26.
                float halfWidth = t.GetAtlasSprite().width / 2f;
                pos.x = offsetX + direction * halfWidth;
                t.cachedTransform.localPosition = pos;
                t.MakePixelPerfect();
                offsetX = pos.x + direction * (halfWidth + _space);
                Width += t.GetAtlasSprite().width;
            }
            // One gap is counted between each pair of sprites; the example above gives Width
            // 10+12+2 = 24.
            Width += (_spriteList.Count - 1) * _space;

            if (_direction == Direction.Center)
            {
                Vector3 pos = _NumRoot.localPosition;
                // Shifts numRoot left by half the width, truncated to a whole number, to centre a
                // row that starts at x 0; Width 24 moves it to -12.
                pos.x = (int)(-Width / 2);
                _NumRoot.localPosition = pos;
            }
        }


        void LateUpdate()
        {
            if (_refreshNow)
            {
                _refreshNow = false;
                // Because of ExecuteInEditMode, this path also lets the inspector toggle refresh
                // the digits in the editor.
                _update();
            }
        }
    }

}
