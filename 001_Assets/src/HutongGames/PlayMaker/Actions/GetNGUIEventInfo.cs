/*
 * Copies data from the event that entered the state into FSM variables. The base action stores the
 * sending GameObject from Fsm.EventData and finishes. Each subclass first reads one typed field
 * (bool, float, object or Vector2) and then calls base.OnEnter, so the sender is stored and the
 * action finishes after the typed value is written. Each Reset clears its own variable and then
 * calls base.Reset, so the sender variable is cleared too.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// NGUI发送消息(fsm.Event(target, gameObject, value))
	/// 分辨的特定值:
	/// SendMessage ... Null
	/// OnHover ... boolValue
	/// OnPress ... boolValue
	/// OnClick ... Null
	/// OnDoubleClick ... Null
	/// OnSelect ... boolValue
	/// OnScroll ... floatValue
	/// OnDrag ... vector2Value
	/// OnDrop ... go
	/// OnInput ... Null 不方便，因为不能在OnUpdate中把input.value取出来
	/// OnChange ... Null 不方便，因为不能在OnUpdate中把input.value取出来
	/// OnTooltip ... boolValue
	/// 关于其value值的意义。
	/// </summary>
	[ActionCategory("NGUI")]
    [Tooltip("基础的获取NGUI事件的信息，只能获取事件发送方")]
	public class GetNGUIEventInfo : FsmStateAction
	{
		[Tooltip("发送消息的发送方")]
		[UIHint(UIHint.Variable)]
        public FsmGameObject sendByGameObject;
		
		public override void Reset ()
		{
			sendByGameObject = null;
		}

		public override void OnEnter()
		{
		    // Read only in OnEnter, so it reflects the event that caused the transition into this
		    // state.
		    sendByGameObject.Value = Fsm.EventData.GameObjectData;
			Finish();
		}
	}
}


namespace HutongGames.PlayMaker.Actions
{
    [Tooltip("带有BOOL值的NGUI事件的信息获取,用于OnHover OnPress OnSelect OnTooltip")]
	[ActionCategory("NGUI")]
	public class GetNGUIEventInfo_Bool : GetNGUIEventInfo
	{
		[UIHint(UIHint.Variable)]
        public FsmBool getBoolData;
		
		public override void Reset ()
		{
            getBoolData = null;
			base.Reset ();
		}

		public override void OnEnter()
		{
			// Written before base.OnEnter, because the base call finishes the action.
			getBoolData.Value = Fsm.EventData.BoolData;
			base.OnEnter ();
		}
	}
}


namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// GetNGUIEventInfo_Float
	/// </summary>
    [Tooltip("带有float值的NGUI事件的信息获取,用于OnScroll")]
	[ActionCategory("NGUI")]
	public class GetNGUIEventInfo_Float : GetNGUIEventInfo
	{
		[UIHint(UIHint.Variable)]
		public FsmFloat getFloatData;
		
		public override void Reset ()
		{
			getFloatData = null;
			base.Reset ();
		}

		public override void OnEnter()
		{
			getFloatData.Value = Fsm.EventData.FloatData;
			base.OnEnter ();
		}
	}
}


namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// GetNGUIEventInfo_Object
	/// </summary>
    [Tooltip("带有BOOL值的NGUI事件的信息获取,用于OnDrop")]
	[ActionCategory("NGUI")]
	public class GetNGUIEventInfo_Object : GetNGUIEventInfo
	{
		[UIHint(UIHint.Variable)]
		public FsmGameObject getObjectData;
		
		public override void Reset ()
		{
			getObjectData = null;
			base.Reset ();
		}

		public override void OnEnter()
		{
			// The as-cast yields null when the event's object data is not a GameObject.
			getObjectData.Value = Fsm.EventData.ObjectData as GameObject;
			base.OnEnter ();
		}
	}
}



namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// GetNGUIEventInfo_Vector
	/// </summary>
    [Tooltip("带有Vector2值的NGUI事件的信息获取,用于OnDrag")]
	[ActionCategory("NGUI")]
	public class GetNGUIEventInfo_Vector : GetNGUIEventInfo
	{
		[UIHint(UIHint.Variable)]
        public FsmVector2 getVectorData;
		
		public override void Reset ()
		{
			getVectorData = null;
			base.Reset ();
		}

		public override void OnEnter()
		{
			getVectorData.Value = Fsm.EventData.Vector2Data;
			base.OnEnter ();
		}
	}
}
