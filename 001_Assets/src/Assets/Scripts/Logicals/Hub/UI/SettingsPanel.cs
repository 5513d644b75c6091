/*
 * Builds the settings screen from child nodes found by name. The back, contact-us and account-info
 * buttons navigate through the NGUIManager stack. The music and volume buttons flip local on/off
 * flags. Each sound setting has an on node and an off node, and a click shows exactly one of the
 * pair. The Get helpers supply the starting state: as shown they return true, true and null, so
 * the panel opens with both sounds on and the time popup value set to null.
 */
using UnityEngine;
using System;
using Cyvezo.NGUI;
using Cyvezo.Common;
using Assets.Scripts.Sys.Net;
using Assets.Scripts.Logicals.Hub.UI;
namespace Assets.Scripts.Logicals.Hub.UI
{
    public class SettingsPanel : UIPanelMonoAbstract
    {
        /// <summary>
        /// Child node names passed to GetNode; renaming a node in the prefab requires the matching
        /// change here.
        /// </summary>
        class Names
        {
            public const string BACK_BUTTON = "_back_btn";
            public const string CONTACT_US_BUTTON = "_contact_us_btn";
            public const string ACCOUNT_INFO_BUTTON = "_account_info_btn";
            public const string MUSIC_ON = "_music_on";
            public const string MUSIC_OFF = "_music_off";
            public const string VOLUME_ON = "_volume_on";
            public const string VOLUME_OFF = "_volume_off";
            public const string TIME_BG = "_time_bg";
        }

        private Transform _backButton;
        private Transform _contactUsButton;
        private Transform _accountInfoButton;
        private Transform _musicOn;
        private Transform _musicOff;
        private Transform _volumeOn;
        private Transform _volumeOff;
        private UIPopupList _timeBG;

        /// <summary>
        /// Panel-local state only. It starts true to match the on nodes shown at awake, and each
        /// click inverts it.
        /// </summary>
        private bool _musicIsOn = true;
        private bool _volIsOn = true;

        protected override void onAwake()
        {
            base.onAwake();

            _backButton = GetNode(Names.BACK_BUTTON);
            // A button is wired only when GetNode finds its node; otherwise it gets no click
            // handler.
            if (_backButton != null)
            {
                AddClickHandler(_backButton.gameObject, OnClickBackButton);
            }

            _contactUsButton = GetNode(Names.CONTACT_US_BUTTON);
            if (_contactUsButton != null)
            {
                AddClickHandler(_contactUsButton.gameObject, OnClickContactUsButton);
            }

            _accountInfoButton = GetNode(Names.ACCOUNT_INFO_BUTTON);
            if (_accountInfoButton != null)
            {
                AddClickHandler(_accountInfoButton.gameObject, OnClickAccountInfoButton);
            }

            _musicOn = GetNode(Names.MUSIC_ON);
            if (_musicOn != null)
            {
                AddClickHandler(_musicOn.gameObject, OnClickMusicControlButton);
            }

            _musicOff = GetNode(Names.MUSIC_OFF);
            if (_musicOff != null)
            {
                AddClickHandler(_musicOff.gameObject, OnClickMusicControlButton);
            }

            _volumeOn = GetNode(Names.VOLUME_ON);
            if (_volumeOn != null)
            {
                AddClickHandler(_volumeOn.gameObject, OnClickVolumeControlButton);
            }

            _volumeOff = GetNode(Names.VOLUME_OFF);
            if (_volumeOff != null)
            {
                AddClickHandler(_volumeOff.gameObject, OnClickVolumeControlButton);
            }

            // Unlike the buttons, the popup and both sound node pairs are used below without a
            // null check, so these nodes have to exist in the prefab.
            _timeBG = GetNode<UIPopupList>(Names.TIME_BG);

            EventDelegate.Add(_timeBG.onChange, OnTimeBGChange);

            // Both off nodes start hidden; which on node is then shown depends on GetMusicControl
            // and GetVolumeControl.
            _volumeOff.gameObject.SetActive(false);
            _musicOff.gameObject.SetActive(false);

            if (GetMusicControl())
            {
                _musicOn.gameObject.SetActive(true);
            }
            else
            {
                _musicOff.gameObject.SetActive(false);
            }
            if (GetVolumeControl())
            {
                _volumeOn.gameObject.SetActive(true);
            }
            else
            {
                _volumeOff.gameObject.SetActive(false);
            }

            _timeBG.value = GetTimeBG();
        }

        void OnClickVolumeControlButton(GameObject go)
        {
            // Example: from the start state true, the first click sets false, hides the on node
            // and shows the off node; a second click restores both.
            _volIsOn = !_volIsOn;
            if (_volIsOn)
            {
                _volumeOn.gameObject.SetActive(true);
                _volumeOff.gameObject.SetActive(false);
            }
            else
            {
                _volumeOn.gameObject.SetActive(false);
                _volumeOff.gameObject.SetActive(true);
            }
        }

        void OnClickMusicControlButton(GameObject go)
        {
            _musicIsOn = !_musicIsOn;
            if (_musicIsOn)
            {
                _musicOn.gameObject.SetActive(true);
                _musicOff.gameObject.SetActive(false);
            }
            else
            {
                _musicOn.gameObject.SetActive(false);
                _musicOff.gameObject.SetActive(true);
            }
        }

        private void OnClickAccountInfoButton(GameObject go)
        {
            // Pushes the panel loaded from this prefab path onto the NGUIManager stack, above
            // settings.
            Singleton<NGUIManager>.Instance.Push<AccountInfoUIPanel>("Prefabs/UI/Hub/Settings/AccountInfoUI");
        }

        private void OnClickContactUsButton(GameObject go)
        {
            Singleton<NGUIManager>.Instance.Push<ContactUsUIPanel>("Prefabs/UI/Hub/Settings/ContactUsUI");
        }

        private void OnClickBackButton(GameObject go)
        {
            // Pops the top panel of the NGUIManager stack, which is this one while it is in front.
            Singleton<NGUIManager>.Instance.Pop();
        }

        /// <summary>
        /// Finds the chosen entry's index in the popup's item list, or -1 if the value is not in
        /// the list. SetTimeBG is then called whatever the index is.
        /// </summary>
        private void OnTimeBGChange()
        {
            int i = _timeBG.items.IndexOf(_timeBG.value);
            switch (i)
            {
                case 0:
                    break;
                case 1:
                    break;
                case 2:
                    break;
            }
            SetTimeBG();
        }
        private void SetTimeBG()
        {
        }
        private string GetTimeBG()
        {
            return null;
        }


        protected override void OnInit()
        {
            base.OnInit();

            // Window settings read by the UI manager; the login popups use Popup here instead of
            // Normal.
            WinData.Mode = UIWindowShowMode.DoNothing;
            WinData.Type = UIWindowType.Normal;
        }

        protected override void OnInitWithParam(object param)
        {
            base.OnInitWithParam(param);
        }

        private bool GetVolumeControl()
        {
            return true;
        }

        private void SetVolumeControl()
        {
        }

        private bool GetMusicControl()
        {
            return true;
        }

        private void SetMusicControl()
        {
        }

    }
}
