/*
 * Component that only holds an inspector-set list of fruit GameObjects.
 */
namespace Melvator.UI.Slot
{
    using System.Collections.Generic;
    using UnityEngine;

    public class FruitTreeSlot : MonoBehaviour
    {
        public List<GameObject> Fruits;
    }
}
