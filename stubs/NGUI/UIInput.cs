// Stand-in for NGUI's UIInput (NGUI is not available here): a text field. Typing is the host setting
// `value`: as with a keyboard, every change of the text runs the onChange list (the code only reads
// `value` and listens to onChange). defaultText is the placeholder; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
    public string defaultText = "";
    public bool hideInput;
    public bool selectAllTextOnFocus = true;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] string mValue = "";

    public string value
    {
        get => mValue;
        set
        {
            value ??= "";
            if (mValue == value) return;
            mValue = value;
            EventDelegate.Execute(onChange);
        }
    }
}
