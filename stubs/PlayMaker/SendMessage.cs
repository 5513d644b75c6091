// Stand-in for PlayMaker's built-in "Send Message" action (HutongGames.PlayMaker.Actions.SendMessage; PlayMaker is not
// available here): on enter it calls functionCall.FunctionName on the target (the owner unless gameObject names
// another) the way Unity's SendMessage / SendMessageUpwards / BroadcastMessage do, then finishes. An FSM spec sets it
// as `SendMessage(delivery=SendMessageUpwards|functionCall.FunctionName=PlayWord)` (the sticker result prefabs call
// their result object's PM_* methods this way).
using UnityEngine;

namespace HutongGames.PlayMaker
{
    /// <summary>The method an action calls (only the name is used here).</summary>
    public class FunctionCall
    {
        public string FunctionName = "";
    }
}

namespace HutongGames.PlayMaker.Actions
{
    public class SendMessage : FsmStateAction
    {
        public enum MessageType { SendMessage, SendMessageUpwards, BroadcastMessage }

        public FsmOwnerDefault gameObject;
        public MessageType delivery;
        public SendMessageOptions options;
        public FunctionCall functionCall;

        public override void Reset()
        {
            gameObject = null;
            delivery = MessageType.SendMessage;
            options = SendMessageOptions.DontRequireReceiver;
            functionCall = new FunctionCall();
        }

        public override void OnEnter()
        {
            var go = Fsm.GetOwnerDefaultTarget(gameObject);
            if (go != null && functionCall != null && !string.IsNullOrEmpty(functionCall.FunctionName))
            {
                switch (delivery)
                {
                    case MessageType.SendMessage: go.SendMessage(functionCall.FunctionName, options); break;
                    case MessageType.SendMessageUpwards: go.SendMessageUpwards(functionCall.FunctionName, null, options); break;
                    case MessageType.BroadcastMessage: go.BroadcastMessage(functionCall.FunctionName, options); break;
                }
            }
            Finish();
        }
    }
}
