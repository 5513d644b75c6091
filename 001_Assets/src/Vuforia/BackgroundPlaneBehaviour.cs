/*
 * Concrete Vuforia background plane component that keeps all of its abstract base's behavior.
 */
using UnityEngine;

namespace Vuforia
{
    public class BackgroundPlaneBehaviour : BackgroundPlaneAbstractBehaviour
    {
    }
}
