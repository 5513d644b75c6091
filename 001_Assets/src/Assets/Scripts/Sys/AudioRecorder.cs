/*
 * Records one clip from the microphone: StartRecord records at most LengthSec seconds at nFreq Hz,
 * StopRecord ends it early. The callback gets the recorded part (error 0), or null and an error
 * code when there is no microphone, a recording is already running or nothing was recorded.
 */
using System.Collections;
using Cyvezo.Common;
using UnityEngine;

namespace Assets.Scripts.Sys
{
    public class AudioRecorder : Singleton<AudioRecorder>
    {
        public const short ERROR_NONE = 0;
        public const short ERROR_NO_DEVICE = 1;
        public const short ERROR_BUSY = 2;
        public const short ERROR_EMPTY = 3;

        public delegate void RecordCallback(AudioClip clip, short error);

        /// <summary>
        /// 最长录音时间(秒)
        /// </summary>
        public int LengthSec { get; set; }

        /// <summary>
        /// 采样率，录音和回放都用它
        /// </summary>
        public int nFreq { get; set; }

        private bool m_recording = false;
        private bool m_stopRequested = false;
        // Counts the recordings; a wait loop left over from an earlier one (its coroutine host
        // was destroyed mid-recording) sees a newer number and ends without calling back.
        private int m_session = 0;

        private AudioRecorder()
        {
        }

        protected override void OnInit()
        {
            base.OnInit();
            LengthSec = 30;
            nFreq = 16000;
        }

        public void StartRecord(RecordCallback callback)
        {
            if (Microphone.devices == null || Microphone.devices.Length == 0)
            {
                LogError("没有麦克风，无法录音");
                if (callback != null) callback(null, ERROR_NO_DEVICE);
                return;
            }
            if (m_recording && Microphone.IsRecording(null))
            {
                LogError("正在录音，不能再次开始");
                if (callback != null) callback(null, ERROR_BUSY);
                return;
            }

            m_recording = true;
            m_stopRequested = false;
            m_session++;
            AudioClip clip = Microphone.Start(null, false, LengthSec, nFreq);
            Log("开始录音: 最长{0}秒, {1}Hz", LengthSec, nFreq);
            StartCoroutine(WaitRecordEnd(clip, callback, m_session));
        }

        /// <summary>
        /// 提前结束录音(没有在录音时什么也不做)
        /// </summary>
        public void StopRecord()
        {
            if (m_recording)
            {
                m_stopRequested = true;
            }
        }

        private IEnumerator WaitRecordEnd(AudioClip clip, RecordCallback callback, int session)
        {
            while (!m_stopRequested && Microphone.IsRecording(null))
            {
                yield return null;
                if (session != m_session) yield break;
            }

            // Stopped early: only the samples recorded so far; otherwise the whole clip.
            int samples = m_stopRequested ? Microphone.GetPosition(null) : clip.samples;
            Microphone.End(null);
            m_recording = false;
            m_stopRequested = false;

            if (samples <= 0)
            {
                LogError("录音为空");
                if (callback != null) callback(null, ERROR_EMPTY);
                yield break;
            }

            float[] data = new float[samples * clip.channels];
            clip.GetData(data, 0);
            AudioClip result = AudioClip.Create("record", samples, clip.channels, nFreq, false);
            result.SetData(data, 0);
            Log("录音结束: {0:0.00}秒", result.length);
            if (callback != null) callback(result, ERROR_NONE);
        }
    }
}
