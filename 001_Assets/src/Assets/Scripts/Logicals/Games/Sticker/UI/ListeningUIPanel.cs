/*
 * A message box that plays a recorded clip behind a stepping wave display. OnInitWithParam takes
 * the message text and the clip. A click on the right button hides the message, shows the wave
 * container, starts the DoCountDown animation and plays the clip unless audio is already playing.
 * onUpdate stops all coroutines on any frame when the AudioSource is not playing, which ends the
 * animation once the clip is over. OnInit marks the window as a popup with mode HideOther.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cyvezo.Common;
using Cyvezo.NGUI;
using UnityEngine;

namespace Assets.Scripts.Logicals.Games.Sticker.UI
{
    class ListeningUIPanel : UIMessageBox
    {
        private const string WAVE_CONTAINER = "wave_container";
        private Transform _waveContainer;

        private AudioSource _audioSource;
        private AudioClip _clip;

        private bool _bListening = false;

        public event Action OnPlayEnd;

        protected override void onAwake()
        {
            base.onAwake();

            _waveContainer = this.GetNode(WAVE_CONTAINER);
            if (_waveContainer == null)
            {
                CyvezoDebug.LogError("ListeningUIPanel can't find wave_container node");
            }
            else
            {
                // The panel starts with the message showing and the waves hidden; _lbMsg comes
                // from the UIMessageBox base.
                _lbMsg.gameObject.SetActive(true);
                _waveContainer.gameObject.SetActive(false);
            }


            _audioSource = base.GetComponent<AudioSource>();
            if (_audioSource == null)
            {
                CyvezoDebug.LogError("ListeningUIPanel can't find AudioSource compont");
            }
        }

        protected override void onUpdate()
        {
            base.onUpdate();

            // This check runs every frame, even before any click. The animation survives only
            // because it starts in the same click handler that calls Play.
            if (!_audioSource.isPlaying)
            {
                _bListening = false;
                StopAllCoroutines();
            }
        }

        protected override void OnInit()
        {
            base.OnInit();
            this.WinData.Mode = UIWindowShowMode.HideOther;
            this.WinData.Type = UIWindowType.Popup;
        }

        protected override void OnInitWithParam(object param)
        {
            // param must be a Dictionary<string, object>. Both keys are optional, and a value of
            // the wrong type is stored as null because of the as cast.
            var dict = param as Dictionary<string, System.Object>;
            if (dict.ContainsKey("msg")) _lbMsg.text = dict["msg"] as string;
            if (dict.ContainsKey("clip")) _clip = dict["clip"] as AudioClip;
        }

        public override void SetRightBtnCallBack(UIAtlas atlas, string spriteName, UIEventListener.VoidDelegate callBack)
        {
            // The sprite is swapped only when an atlas and a non-empty sprite name are both given;
            // otherwise the button keeps its current look.
            if (atlas != null && spriteName != string.Empty)
            {
                _spriteRButton.atlas = atlas;
                _spriteRButton.spriteName = spriteName;
            }

            UIEventListener.Get(_spriteRButton.gameObject).onClick = (go) =>
            {
                _lbMsg.gameObject.SetActive(false);
                _waveContainer.gameObject.SetActive(true);

                StartCoroutine(DoCountDown());

                // A click during playback leaves the current clip playing and does not reset the
                // volume.
                if (_audioSource.isPlaying) return;
                _audioSource.clip = _clip;
                _audioSource.volume = 1;
                _audioSource.Play();

                _bListening = true;
            };
        }

        private IEnumerator DoCountDown()
        {
            float spellTime = 0.0f;
            while (true)
            {
                yield return null;
                spellTime += Time.deltaTime;

                // The frame count cycles every three seconds; for example, 1.4 s gives code 1, 2.7
                // s gives code 2, and 3.2 s gives code 0 again.
                ShowWaveEffect((int)spellTime % 3);
            }
        }

        private void ShowWaveEffect(int code)
        {
            for (int index = 0; index < _waveContainer.childCount; index++)
            {
                // Children up to index code are shown and the rest hidden, so code 0 shows one
                // wave and code 2 shows three; any child past index 2 is never shown.
                if (index <= code) _waveContainer.GetChild(index).gameObject.SetActive(true);
                else _waveContainer.GetChild(index).gameObject.SetActive(false);
            }
        }
    }
}
