/*
 * Holds a window's type and its show mode, which defaults to HideOther.
 */
using System;
using UnityEngine;
using Cyvezo.Common;


namespace Cyvezo.NGUI
{
    public class UIWindowData
    {
        public UIWindowType Type;
        public UIWindowShowMode Mode = UIWindowShowMode.HideOther;
	

    }
}
