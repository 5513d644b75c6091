/*
 * Result logic for a card's loaded resource. Once resources load, it looks up an optional
 * background music source by object name. It plays that music while the card is tracked and stops
 * it when tracking is lost. Photo mode changes are forwarded as named events to the required
 * PlayMakerAvatar component.
 */
using System.Xml.Serialization;
using SolroRel.ABSystem;
using Assets.Scripts.Logicals.ARplay;
using Assets.Scripts.Sys.Sounds;
using Cyvezo.ARFramework;
using Cyvezo.Common;
using UnityEngine;

namespace Assets.Scripts.Logicals.Games.Game_Card
{
    /// <summary>
    /// 卡片游戏的资源就是用的<see cref="TrackableResultLogicAbstract" />直接，并没有扩展逻辑，这里扩展是为了挂载PlayMaker脚本到
    /// 每个资源上，以便可以在PlayMaker脚本中和资源进行交互
    /// </summary>
    [RequireComponent(typeof(PlayMakerAvatar))]
    public class CardResultLogic : TrackableResultLogicAbstract
    {
        /// <summary>
        /// Fixed object and event names, which must match the names used inside the card resource
        /// and its event handling.
        /// </summary>
        private class Names
        {
            /// <summary>
            /// 背景音乐的游戏对象的名字，里面包含一个AudioSource组件
            /// </summary>
            public const string BGM_GO = "_BGM_";
            /// <summary>
            /// 进入摄影模式的PlayMaker事件名称
            /// </summary>
            public const string PMEVENT_ENTER_PHOTO = "ENTER PHOTO";
            /// <summary>
            /// 离开摄影模式的PlayMaker事件名称
            /// </summary>
            public const string PMEVENT_LEAVE_PHOTO = "LEAVE PHOTO";
        }
        /// <summary>
        /// 资源中的背景音乐，_前缀是为了不容易出现内部名字冲突
        /// </summary>
        private AudioSource _bgmAudio;
        /// <summary>
        /// 此卡片的PlayMaker引擎
        /// </summary>
        private PlayMakerAvatar _pmAvatar;

        protected override void OnInit()
        {
            base.OnInit();
            // The component is fetched once here; the photo mode methods use it without a null
            // check.
            _pmAvatar = GetComponent<PlayMakerAvatar>();
            if (_pmAvatar == null)
            {
                LogError("没找到PlayMakerAvatar组件");
            }
        }

        protected override void OnResLoaded()
        {
            base.OnResLoaded();
            // When the search finds nothing, the field stays null and the settings below are
            // skipped.
            _bgmAudio = this.SearchNode<AudioSource>(Names.BGM_GO);
            if (_bgmAudio != null)
            {
                // Playback is left to the tracking callbacks: the music does not start when the
                // resource appears, and it repeats while the card stays tracked.
                _bgmAudio.playOnAwake = false;
                _bgmAudio.loop = true;
            }
        }

        protected override void OnTrackingFound()
        {
            base.OnTrackingFound();
            SoundUtils.Play(_bgmAudio);
        }

        protected override void OnTrackingLost()
        {
            base.OnTrackingLost();
            SoundUtils.Stop(_bgmAudio);
        }

        public virtual void OnEnterPhotoMode()
        {
            _pmAvatar.Event(Names.PMEVENT_ENTER_PHOTO);
        }

        public virtual void OnLeavePhotoMode()
        {
            _pmAvatar.Event(Names.PMEVENT_LEAVE_PHOTO);
        }
    }
}
