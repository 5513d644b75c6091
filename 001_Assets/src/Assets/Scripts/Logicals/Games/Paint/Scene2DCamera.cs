
/*
 * Pans the 2D scene sideways from single-finger drags. Each frame, unless a story-mode section
 * change has paused it, the drag delta is scaled by sensitivity, platform speed and frame time,
 * and the x position is clamped to ±3 around a centre. Section-change events arrive through
 * EventDispatcher and are subscribed only while enabled; the end event resets the centre to the
 * camera's new position.
 */
using Cyvezo.Common;
using Cyvezo.Common.Platform;

using UnityEngine;
namespace Assets.Scripts.Logicals.Games.Paint
{
    class Scene2DCamera : MonoAbstract
    {
        /// <summary>
        /// Largest x offset either side of m_centerPos, in local units.
        /// </summary>
        const float MOVE_RANGE = 3f;

        public float m_horizontalSpeed = 2;
        public float m_sensitive = 1;

        private Camera m_cam;
        private float m_horizontalMin;
        private float m_horizontalMax = 10;

        /// <summary>
        /// Per-platform speed: full on PC and Mac, a tenth on iOS, half on Android, so the default
        /// of 2 gives 2, 0.2 and 1.
        /// </summary>
        private OSPlatformDependentValue<float> m_speed;

        private bool m_stop = false;

        private Vector3 m_centerPos;

        /// <summary>
        /// 记录触摸开始时的手指ID
        /// </summary>
        private int m_startFigureId = -1;
        /// <summary>
        /// True while a single finger that began a touch is being followed; m_startFigureId holds
        /// its id.
        /// </summary>
        private bool m_touchStart = false;

        protected override void onAwake()
        {
            base.onAwake();
            m_cam = GetComponentInChildren<Camera>();
            if(m_cam == null)
            {
                LogError("竟然没找到Camera组件");
                return;
            }
            m_speed = new OSPlatformDependentValue<float>();
            m_speed.PC = m_horizontalSpeed;
            m_speed.Mac = m_horizontalSpeed;

            m_speed.iOS = m_horizontalSpeed / 10;
            m_speed.Android = m_horizontalSpeed / 2;

            // First centre for the clamp in Move; OnSectionArrived replaces it later.
            m_centerPos = m_cam.transform.localPosition;

        }

        protected override void onEnable()
        {
            base.onEnable();
            Subscribe();
        }

        protected override void onDisable()
        {
            base.onDisable();
            Unsubscribe();
        }

        protected override void onDestroy()
        {
            base.onDestroy();
        }

        protected override void onUpdate()
        {
            base.onUpdate();
            if(m_stop)
            {
                return;
            }

            float value = 0;
            // Only touch input feeds the movement.
            value = MobileGetValue();
            Move(value * m_sensitive);
        }

        private void Subscribe()
        {
            EventDispatcher.AddEventListener("Paint_STORYMODE_SECTION_CHANGESTART", OnMovingSection);
            EventDispatcher.AddEventListener("Paint_STORYMODE_SECTION_CHANGEEND", OnSectionArrived);
        }

        private void Unsubscribe()
        {
            EventDispatcher.RemoveEventListener("Paint_STORYMODE_SECTION_CHANGESTART", OnMovingSection);
            EventDispatcher.RemoveEventListener("Paint_STORYMODE_SECTION_CHANGEEND", OnSectionArrived);
        }

        public void SetMinMax(float min, float max)
        {
            m_horizontalMin = min;
            m_horizontalMax = max;
        }

        private void Move(float value)
        {
            // Example on Android at default settings: a 20-pixel drag to the left gives 20 from
            // MobileGetValue, times speed 1 and a 1/60 s frame, which moves about 0.33 units to
            // the right.
            value = value * m_speed * Time.deltaTime;

            var vec = transform.localPosition;
            // With the centre at x 0, x stays within [-3, 3].
            vec.x = Mathf.Clamp(vec.x + value, m_centerPos.x - MOVE_RANGE, m_centerPos.x + MOVE_RANGE);
            transform.localPosition = vec;
        }

        private float WinGetValue()
        {
            return Input.GetAxis("Horizontal");
        }

        private float MobileGetValue()
        {
            float value = 0;
            if (!m_touchStart)
            {
                // Following starts only when exactly one touch is on screen and it is in its Began
                // phase.
                if (Input.touchCount == 1)
                {
                    var touch = Input.GetTouch(0);
                    if (touch.phase == TouchPhase.Began)
                    {
                        m_touchStart = true;
                        m_startFigureId = touch.fingerId;
                    }
                }
            }
            else
            {
                if (Input.touchCount == 1)
                {
                    var touch = Input.GetTouch(0);
                    if (touch.fingerId == m_startFigureId)
                    {
                        if (touch.phase == TouchPhase.Moved)
                        {
                            // Inverted, so dragging left moves the camera right; Stationary frames
                            // give 0.
                            value = touch.deltaPosition.x * -1;
                        }
                        else
                        {
                            if (touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended)
                            {
                                m_touchStart = false;
                                m_startFigureId = -1;
                            }
                        }
                    }
                    else
                    {
                        // A different finger, or a touch count other than one, ends the drag, and
                        // a new drag needs a fresh Began.
                        m_touchStart = false;
                        m_startFigureId = -1;
                    }
                }
                else
                {
                    m_touchStart = false;
                    m_startFigureId = -1;
                }
            }

            return value;
        }

        /// <summary>
        /// 正在切换段落
        /// </summary>
        private void OnMovingSection()
        {
            // While set, onUpdate returns before Move, so the drag cannot fight the section move.
            m_stop = true;
        }

        /// <summary>
        /// 段落切换完成
        /// </summary>
        private void OnSectionArrived()
        {
            m_stop = false;
            // The clamp range follows the camera to the new section.
            m_centerPos = m_cam.transform.localPosition;
        }
    }
}
