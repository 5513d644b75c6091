/*
 * Concrete Vuforia cloud recognition component that keeps all of its abstract base's behavior.
 */
using UnityEngine;

namespace Vuforia
{
    public class CloudRecoBehaviour : CloudRecoAbstractBehaviour
    {
    }
}
