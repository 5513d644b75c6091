/*
 * Holds a reference to one effect object; awake only runs the base setup.
 */
using UnityEngine;
using Cyvezo.Common;

namespace Common.Scripts.SFX
{
    public class SFXPlayer : MonoAbstract
    {
        public GameObject m_sfx;
        protected override void onAwake()
        {
            base.onAwake();
        }
    }
}
