using UnityEngine;

namespace Melvator.Farm
{
    /// <summary>
    /// The particle emitter of a touch effect (the leaves a shaken bush or tree drops): minEnergy, set on the effect's
    /// prefab, is the shortest lifetime of its particles in seconds, which is how long the effect is kept.
    /// </summary>
    public class EllipsoidParticleEmitter : MonoBehaviour
    {
        public float minEnergy;
    }
}
