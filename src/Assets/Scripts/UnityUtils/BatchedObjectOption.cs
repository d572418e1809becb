using UnityEngine;

namespace Melvator.UnityUtils
{
    /// <summary>
    /// Put on a renderer of a batched object that must not share its materials (BatchObjectManager): it keeps material
    /// instances of its own in every state.
    /// </summary>
    public class BatchedObjectOption : MonoBehaviour
    {
    }
}
