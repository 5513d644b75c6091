/*
 * On state entry, rebuilds a static dictionary of key–value pairs from the paired keys and datas
 * arrays, then finishes. Because the dictionary is static, it is shared by every instance, and the
 * most recent entry replaces whatever an earlier one stored.
 */
using System.Collections.Generic;

namespace HutongGames.PlayMaker.Actions
{
    /// <summary>
    /// 每次发消息前发送属性值，不过不支持fsm中的属性。
    /// </summary>
    [ActionCategory(ActionCategory.Material)]
	[Tooltip("Sets Event Data before sending an event. Get the Event Data," +
		" Get Event Properties action.")]
	public class SetEventProperties : FsmStateAction
	{
		[CompoundArray("Event Properties", "Key", "Data")]
		public FsmString[] keys;
		public FsmVar[] datas;
		public static Dictionary<string, object> properties;

		public override void Reset()
		{
			keys = new FsmString[1];
			datas = new FsmVar[1];
		}

		public override void OnEnter()
		{
			// A new dictionary each time, so keys from a previous entry never carry over.
			properties = new Dictionary<string, object>();
		    for (int i = 0; i < keys.Length; i++)
		    {
		        // Keys and datas are matched by index; a repeated key keeps the value from its
		        // last occurrence.
		        properties[keys[i].Value] = PlayMakerUtils.GetValueFromFsmVar(Fsm, datas[i]);
		    }

			Finish();
		}
	}
}
