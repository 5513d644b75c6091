// Stand-in for Unity's UnityEngine.AudioClip/AudioSource/AudioListener/Microphone (the engine is not available here):
// clips hold float samples; a source "plays" for the clip's length in game time and logs "PLAY <clip>"; the
// microphone records what it hears while it records: EngineHost.MicrophoneWavPath (16-bit PCM WAV) from the time the
// host set it (or from the start), else silence.
using System;
using System.IO;

namespace UnityEngine
{

    public sealed class AudioClip : Object
    {
        float[] m_data = new float[0]; int m_channels = 1, m_freq = 44100;
        AudioClip() { }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, m_channels = Math.Max(1, channels), m_freq = Math.Max(1, frequency), m_data = new float[Math.Max(0, lengthSamples) * Math.Max(1, channels)] };
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream) => Create(name, lengthSamples, channels, frequency, stream);
        public int samples => m_data.Length / m_channels;
        public int channels => m_channels;
        public int frequency => m_freq;
        public float length => (float)samples / m_freq;
        public bool GetData(float[] data, int offsetSamples)
        {
            if (data == null) return false; int start = offsetSamples * m_channels;
            for (int i = 0; i < data.Length; i++) data[i] = m_data.Length == 0 ? 0f : m_data[(start + i) % m_data.Length];
            return true;
        }
        public bool SetData(float[] data, int offsetSamples)
        {
            if (data == null) return false; int start = offsetSamples * m_channels;
            for (int i = 0; i < data.Length && m_data.Length > 0; i++) m_data[(start + i) % m_data.Length] = data[i];
            return true;
        }
        internal override Object CloneAsset() { var c = (AudioClip)base.CloneAsset(); c.m_data = (float[])m_data.Clone(); return c; }

        /// <summary>Decodes a 16-bit PCM WAV file (other formats give null).</summary>
        internal static AudioClip FromWav(byte[] b, string name)
        {
            try
            {
                if (b.Length < 44 || b[0] != 'R' || b[8] != 'W') return null;
                int ch = 1, rate = 44100, bits = 16, pos = 12;
                while (pos + 8 <= b.Length)
                {
                    string id = System.Text.Encoding.ASCII.GetString(b, pos, 4); int size = BitConverter.ToInt32(b, pos + 4); int body = pos + 8;
                    if (id == "fmt ") { ch = BitConverter.ToInt16(b, body + 2); rate = BitConverter.ToInt32(b, body + 4); bits = BitConverter.ToInt16(b, body + 14); }
                    else if (id == "data")
                    {
                        if (bits != 16) return null;
                        int n = Math.Min(size, b.Length - body) / 2; var clip = Create(name, n / ch, ch, rate, false);
                        for (int i = 0; i < n; i++) clip.m_data[i] = BitConverter.ToInt16(b, body + i * 2) / 32768f;
                        return clip;
                    }
                    pos = body + size + (size & 1);
                }
            }
            catch (Exception) { }
            return null;
        }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f;
        public bool loop, playOnAwake = true;
        [NonSerialized] double m_start = -1; [NonSerialized] bool m_paused; [NonSerialized] float m_pausedAt;
        internal override bool EngineTracked => true;
        internal override void OnEngineEnableChanged(bool on) { if (on && playOnAwake && clip != null && m_start < 0) Play(); else if (!on) Stop(); }
        double Now => Time.s_time;
        public bool isPlaying => m_start >= 0 && !m_paused && (loop || clip == null ? m_start >= 0 : Now - m_start < clip.length) && isActiveAndEnabled;
        public float time
        {
            get { if (m_start < 0 || clip == null) return 0f; double t = m_paused ? m_pausedAt : Now - m_start; return clip.length > 0 ? (float)(loop ? t % clip.length : Math.Min(t, clip.length)) : 0f; }
            set { if (m_start >= 0) m_start = Now - value; }
        }
        public void Play() { if (clip == null) return; m_start = Now; m_paused = false; Debug.Log("PLAY " + clip.name); }
        public void Play(ulong delay) => Play();
        public void PlayOneShot(AudioClip c) { if (c != null) Debug.Log("PLAY " + c.name); }
        public void Stop() { m_start = -1; m_paused = false; }
        public void Pause() { if (m_start >= 0 && !m_paused) { m_pausedAt = (float)(Now - m_start); m_paused = true; } }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public static class Microphone
    {
        static string s_device; static double s_start; static AudioClip s_clip; static bool s_loop; static long s_heard;
        // What the microphone hears: the WAV at EngineHost.MicrophoneWavPath, from the time it was set (or the start).
        static string s_srcPath; static AudioClip s_src; static float[] s_srcData; static double s_srcStart;
        public static string[] devices => new[] { "StandIn Microphone" };
        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            var clip = AudioClip.Create("Microphone", Math.Max(1, lengthSec) * frequency, 1, frequency, false);
            s_device = deviceName ?? ""; s_start = Time.s_time; s_clip = clip; s_loop = loop; s_heard = 0;
            Listen(s_start);
            return clip;
        }
        public static void End(string deviceName) { s_clip = null; s_device = null; }
        public static bool IsRecording(string deviceName) => s_clip != null && (s_loop || Time.s_time - s_start < s_clip.length);
        public static int GetPosition(string deviceName)
        {
            if (s_clip == null) return 0; long p = (long)((Time.s_time - s_start) * s_clip.frequency);
            return (int)(s_loop ? p % s_clip.samples : Math.Min(p, s_clip.samples));
        }

        /// <summary>Takes the WAV the host set as what is heard from `since` on (16-bit PCM, else silence).</summary>
        static void Listen(double since)
        {
            s_srcPath = EngineHost.MicrophoneWavPath; s_srcStart = since; s_src = null;
            if (s_srcPath == null || !File.Exists(s_srcPath)) return;
            s_src = AudioClip.FromWav(File.ReadAllBytes(s_srcPath), "wav");
            if (s_src == null) Debug.LogWarning("Microphone: " + s_srcPath + " is not a 16-bit PCM WAV; recording silence");
            else { s_srcData = new float[s_src.samples * s_src.channels]; s_src.GetData(s_srcData, 0); }
        }

        /// <summary>Each frame, as the engine advances the time: records what was heard since the last frame.</summary>
        internal static void Hear()
        {
            if (s_clip == null) return;
            if (s_srcPath != EngineHost.MicrophoneWavPath) Listen(Time.s_time);
            int freq = s_clip.frequency;
            long upTo = (long)((Time.s_time - s_start) * freq);
            if (!s_loop) upTo = Math.Min(upTo, s_clip.samples);
            if (upTo <= s_heard) return;
            var chunk = new float[upTo - s_heard];
            for (long i = s_heard; i < upTo && s_src != null; i++)
            {
                long k = (long)((s_start + (double)i / freq - s_srcStart) * s_src.frequency);
                if (k >= 0 && k < s_src.samples) chunk[i - s_heard] = s_srcData[k * s_src.channels];
            }
            s_clip.SetData(chunk, (int)(s_heard % s_clip.samples));
            s_heard = upTo;
        }
        internal static void ResetAll() { s_clip = null; s_device = null; s_srcPath = null; s_src = null; }
    }
}
