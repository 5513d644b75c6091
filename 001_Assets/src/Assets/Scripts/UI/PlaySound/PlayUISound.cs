/*
 * Plays the chosen UI sound through the shared sound module whenever NGUI sends this object a
 * click.
 */
using Assets.Scripts.UI;
using Cyvezo.Common;
using UnityEngine;

namespace Assets.Scripts.UI.PlaySound
{
    class PlayUISound : MonoAbstract
    {
        public PlayUISoundModule.SoundType m_soundType;

        void OnClick()
        {
            PlayUISoundModule.Instance.Play(m_soundType);
        }
    }
}
