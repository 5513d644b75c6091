/*
 * A popup panel with no behaviour of its own: OnInit marks its window as a Popup with the
 * DoNothing show mode, and the other overrides only call their base versions.
 */
using System;

using UnityEngine;

using Cyvezo.Common;
using Cyvezo.NGUI;

namespace Assets.Scripts.Logicals.Games.Sticker.UI
{
    internal class WaitUserSoundPanel : UIPanelMonoAbstract
    {
        protected override void onAwake()
        {
            base.onAwake();
        }

        protected override void OnInit()
        {
            base.OnInit();
            WinData.Mode = UIWindowShowMode.DoNothing;
            WinData.Type = UIWindowType.Popup;
        }

        protected override void onEnable()
        {
            base.onEnable();
        }

        protected override void onDisable()
        {
            base.onDisable();
        }
    }
}
