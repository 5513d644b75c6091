/*
 * Compares one GameObject against a list and sends the event paired with the first match, once on
 * entry or every frame when everyFrame is set.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.GameObject)]
    [Tooltip("Sends Events based on the target GameObject.")]
    public class GameObjectSwitch : FsmStateAction
    {
        [Tooltip("The target GameObject to compare")]
        [RequiredField]
        public FsmGameObject targetGameObject;

        /// <summary>
        /// compareTo and sendEvent are parallel arrays: a match at compareTo[i] sends sendEvent[i],
        /// so both must keep the same length.
        /// </summary>
        [CompoundArray("Switches", "Compare GameObject", "Send Event")]
        public FsmGameObject[] compareTo;
        public FsmEvent[] sendEvent;

        [Tooltip("Repeat every frame. Useful if you're waiting for a particular result.")]
        public bool everyFrame;

        public override void Reset()
        {
            targetGameObject = null;
            compareTo = new FsmGameObject[1];
            sendEvent = new FsmEvent[1];
            everyFrame = false;
        }

        public override void OnEnter()
        {
            doSwitch();

            if (!everyFrame)
                Finish();
        }

        public override void OnUpdate()
        {
            doSwitch();
        }

        private void doSwitch()
        {
            var go = targetGameObject.Value;

            // A null target sends nothing, even if some compareTo entry is also null.
            if (go == null)
				return;

            for (int i = 0; i < compareTo.Length; i++)
            {
				// Entries are tested in array order and the loop stops at the first match, so with
				// duplicate entries only the earliest index's event is ever sent.
				if(go == compareTo[i].Value)
                {
                    Fsm.Event(sendEvent[i]);
                    return;
                }
            }
        }

    }
}
