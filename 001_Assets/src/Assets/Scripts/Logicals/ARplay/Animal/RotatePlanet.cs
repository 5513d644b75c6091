/*
 * Spins the attached object every frame about m_axis by m_speed degrees per second, in the space
 * set by m_space.
 */
using Cyvezo.Common;
using UnityEngine;

namespace Assets.Scripts.Logicals.ARplay.Animal
{
    public class RotatePlanet : MonoAbstract
    {
        public float m_speed = 10.0f;
        public Vector3 m_axis = Vector3.right;
        public Space m_space = Space.Self;

        protected override void onUpdate()
        {
            base.onUpdate();
            transform.Rotate(m_axis, m_speed * Time.deltaTime, m_space);
        }
    }
}
