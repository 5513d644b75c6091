/*
 * Sends notInitedEvent the first time the state is entered and initedEvent on every later entry.
 */
namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.GameObject)]
    [Tooltip("Sends Events based on the target GameObject Inited.")]
    public class InitedSwitch : FsmStateAction
    {
        [Tooltip("The target GameObject not Inited")]
        public FsmEvent notInitedEvent;
        [Tooltip("The target GameObject Inited")]
        public FsmEvent initedEvent;
        /// <summary>
        /// Kept on the action instance, so it persists across state entries; Reset does not clear
        /// it.
        /// </summary>
        private bool m_inited;

        public override void OnEnter()
        {
			if(m_inited)
			{
				Fsm.Event(initedEvent);
			}
			else
			{
    			m_inited = true;
    			Fsm.Event(notInitedEvent);
			}
        }

    }
}
