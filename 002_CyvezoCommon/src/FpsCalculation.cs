/*
 * Frames-per-second over a refresh interval, measured in real or in scaled time.
 */
using UnityEngine;

namespace Cyvezo.Common
{
    public class FpsCalculation
    {
        private readonly bool m_realTime;
        private float m_intervalStart;
        private int m_frames;

        public float RefreshInterval = 1f;
        public float FpsValue { get; private set; }

        public FpsCalculation(bool realTime)
        {
            m_realTime = realTime;
            m_intervalStart = Now;
        }

        private float Now { get { return m_realTime ? Time.realtimeSinceStartup : Time.time; } }

        public void DoUpdate()
        {
            m_frames++;
            float elapsed = Now - m_intervalStart;
            if (elapsed >= RefreshInterval && elapsed > 0)
            {
                FpsValue = m_frames / elapsed;
                m_frames = 0;
                m_intervalStart = Now;
            }
        }
    }
}
