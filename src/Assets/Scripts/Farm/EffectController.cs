using UnityEngine;

namespace Melvator.Farm
{
    /// <summary>
    /// The parts of the construction box effect, set on its prefab: the effects removed when the finished building
    /// opens (effectList) and the ones that fade out with a TweenAlpha (othereffectList).
    /// </summary>
    public class EffectController : MonoBehaviour
    {
        public GameObject[] effectList;
        public GameObject[] othereffectList;
    }
}
