// Stand-in for NGUI's UIProgressBar, UIScrollBar and UIPopupList (NGUI is not available here):
// controls that keep their value; setting a popup list's value runs its onChange list. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
    [SerializeField] float mValue;
    public float value { get => mValue; set => mValue = Mathf.Clamp01(value); }
}

public class UIScrollBar : UIProgressBar { }

public class UIPopupList : MonoBehaviour
{
    public List<string> items = new List<string>();
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] string mValue;

    public string value
    {
        get => mValue;
        set
        {
            if (mValue == value) return;
            mValue = value;
            EventDelegate.Execute(onChange);
        }
    }
}
