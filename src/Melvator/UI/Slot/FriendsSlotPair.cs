/*
 * Scroll-list row that holds two FriendsSlot references side by side, a more button and another
 * object.
 */
namespace Melvator.UI.Slot
{
    using UnityEngine;

    public class FriendsSlotPair : ScrollListItem
    {
        public FriendsSlot Left;
        public FriendsSlot Right;
        public UIButton BtnMore;
        public GameObject LeftFacebook;
    }
}
