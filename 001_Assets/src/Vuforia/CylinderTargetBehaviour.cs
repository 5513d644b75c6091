/*
 * Concrete Vuforia cylinder target component that keeps all of its abstract base's behavior.
 */
using UnityEngine;

namespace Vuforia
{
    public class CylinderTargetBehaviour : CylinderTargetAbstractBehaviour
    {
    }
}
