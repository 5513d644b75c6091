// Stand-in for NGUI's UIButtonMessage (NGUI is not available here): the component a scene puts on a
// button to call a method by name when the button is clicked. On the OnClick that UICamera sends
// to its object it does target.SendMessage(functionName, its own gameObject), so the method may be
// private and may take the button or nothing. Only the OnClick trigger is used by the scenes here.
using UnityEngine;

public class UIButtonMessage : MonoBehaviour
{
    /// <summary>The object whose components get the message (none set = this button itself).</summary>
    public GameObject target;
    public string functionName;

    void OnClick()
    {
        if (string.IsNullOrEmpty(functionName)) return;
        (target != null ? target : gameObject).SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
    }
}
