/*
 * Checks the D and A keys each frame. D is tested first, so a frame where both are pressed takes
 * only the D branch.
 */
using UnityEngine;

namespace Assets.Scripts.Test
{
    class TestCode : MonoBehaviour
    {
        void Start()
        {
        }

        void Update()
        {
            if(Input.GetKeyDown(KeyCode.D))
            {

            }
            else if(Input.GetKeyDown(KeyCode.A))
            {

            }
        }
    }
}
