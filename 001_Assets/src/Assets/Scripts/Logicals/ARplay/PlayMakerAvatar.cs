/*
 * Links an avatar to a PlayMaker state machine found among its child objects. At init the FSM is
 * chosen and disabled; once resources load, it is given the avatar and enabled. Clicks on the
 * avatar's colliders reach the FSM as the 'ON CLICK' event, and Event sends any other event name.
 */
using Cyvezo.ARFramework.ResultLogics;
using UnityEngine;

namespace Assets.Scripts.Logicals.ARplay
{
    [AddComponentMenu("ARPlay/PlayMaker角色代理")]
    public class PlayMakerAvatar : TRL_Avatar
    {
        //PlayMaker 100% 支持自定义事件
        public const string PMEVENT_ONCLICK = "ON CLICK";

        /// <summary>
        /// Name of the FSM GameObject variable that receives the loaded avatar.
        /// </summary>
        public const string PMVAR_AVATAR = "_target";

        /// <summary>
        /// Matched against either a child's GameObject name or its FSM name; if empty, the first
        /// FSM found is used.
        /// </summary>
        public string m_fsmOrGoName = string.Empty;
        PlayMakerFSM m_fsm;

        protected override void onDestroy()
        {
            m_fsm = null;
            base.onDestroy();
        }

        public PlayMakerFSM Fsm { get { Init(); return m_fsm; } }

        public void Event(string evtName)
        {
            Init();
            // If no FSM was found, events are dropped silently.
            if(m_fsm != null)
            {
                m_fsm.SendEvent(evtName);
            }
        }

        void _OnClick(GameObject go)
        {
            Event(PMEVENT_ONCLICK);
        }

        ////////////////////////////////////////////////////
        protected override void OnInit()
        {
            base.OnInit();

            // The true argument includes inactive children in the search.
            PlayMakerFSM[] FSMs = GetComponentsInChildren<PlayMakerFSM>(true);
            if (FSMs == null || FSMs.Length == 0)
            {
                LogError("没找到名为 {0} 的必选PlayMakerFSM组件!", m_fsmOrGoName);
                return;
            }

            if(string.IsNullOrEmpty(m_fsmOrGoName))
            {
                m_fsm = FSMs[0];
            }
            else
            {
                //支持通过GameObject名字或FSM名字匹配查找
                foreach (PlayMakerFSM fsm in FSMs)
                {
                    // The loop does not stop at a match, so when several FSMs match, the last one
                    // found is kept.
                    if (fsm.gameObject.name == m_fsmOrGoName || fsm.FsmName == m_fsmOrGoName)
                    {
                        m_fsm = fsm;
                    }
                }
            }

            if (m_fsm == null)
            {
                LogError("没找到名为 {0} 的必选PlayMakerFSM组件!", m_fsmOrGoName);
                return;
            }

            m_fsm.Fsm.RestartOnEnable = true;//方便调试
            // Kept off until OnResLoaded; because RestartOnEnable is set, enabling it there starts
            // the machine afresh with the avatar already assigned.
            m_fsm.enabled = false;
        }

        protected override void OnResLoaded()
        {
            base.OnResLoaded();

            // Without an avatar or an FSM, the FSM stays disabled and no click handlers are attached.
            if (this.Avatar == null || m_fsm == null)
            {
                return;
            }

            var fsmGoVar = m_fsm.FsmVariables.FindFsmGameObject(PMVAR_AVATAR);
            if (fsmGoVar == null)
            {
                LogWarning("Fsm中无法找到变量 {0},无法设置其值", PMVAR_AVATAR);
            }
            else
            {
                fsmGoVar.Value = this.Avatar;
            }
            // The FSM is enabled even when the variable is missing, so it then runs without the
            // avatar reference.
            m_fsm.enabled = true;


            if (this.AvatarColliders != null)
            {
                foreach (Collider collider in this.AvatarColliders)
                {
                    UIEventListener.Get(collider.gameObject).onClick += _OnClick;
                }
            }
        }
    }
}
