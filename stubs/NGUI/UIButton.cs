// Stand-in for NGUI's UIButtonColor and UIButton (NGUI is not available here): a button keeps its
// state and isEnabled flag and runs its onClick list when a tap (UICamera.HostTap) reaches it.
// As in NGUI, isEnabled = false switches the button's hit area off, so UICamera.HostTap delivers
// nothing to that object; a button whose component is merely disabled still receives the tap
// (other listeners react, the button's own onClick does not).
using System.Collections.Generic;
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
    public enum State { Normal, Hover, Pressed, Disabled }

    protected State mState = State.Normal;

    public void SetState(State state, bool instant) { mState = state; }
}

public class UIButton : UIButtonColor
{
    public List<EventDelegate> onClick = new List<EventDelegate>();

    [SerializeField] bool mHitArea = true;

    internal bool hitAreaOn => mHitArea;

    public bool isEnabled
    {
        get => enabled && mHitArea;
        set
        {
            mHitArea = value;
            SetState(value ? State.Normal : State.Disabled, false);
        }
    }

    void OnClick()
    {
        if (isEnabled) EventDelegate.Execute(onClick);
    }
}
