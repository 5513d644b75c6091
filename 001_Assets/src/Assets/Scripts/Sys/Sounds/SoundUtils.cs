/*
 * Shortcuts for the games' sounds: play or stop an AudioSource through the SoundManager; a null
 * source (a card without background music…) is ignored.
 */
using Cyvezo.Common;
using UnityEngine;

namespace Assets.Scripts.Sys.Sounds
{
    public static class SoundUtils
    {
        public static void Play(AudioSource audio)
        {
            if (audio != null)
            {
                Singleton<SoundManager>.Instance.Play(audio);
            }
        }

        public static void Stop(AudioSource audio)
        {
            if (audio != null)
            {
                Singleton<SoundManager>.Instance.Stop(audio);
            }
        }
    }
}
