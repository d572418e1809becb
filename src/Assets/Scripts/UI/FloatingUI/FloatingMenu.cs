using System.Collections.Generic;
using UnityEngine;
using Melvator.Data;
using Melvator.Farm;
using Melvator.UI.Screen;

namespace Melvator.UI.FloatingUI
{
    /// <summary>
    /// The menu over a farm object with what can be dragged onto it: seeds or the sickle over a field, feed over a
    /// cage, recipes over a factory, tools over the mine or an obstacle, the basket over a fruit tree. Dragging an
    /// item sends OnMenuDragOver / OnMenuDragOut to the farm objects the drag passes over and OnMenuDragEnd to the
    /// one it ends on; each object checks that it is the menu's target (or, for a field menu, any field). Item
    /// counts go down as the drag uses them.
    /// </summary>
    public class FloatingMenu : FloatingUIBase
    {
        private const float IconScale = 0.8f;

        public UILabel labelTitle;
        public UIGrid grid;

        private readonly List<FloatingMenuItem> items = new List<FloatingMenuItem>();
        private string targetId = string.Empty;
        private bool isTargetField;

        private string dragItemId;
        private GameObject dragOver;

        /// <summary>
        /// The menu belongs to a field: every field takes its drags.
        /// </summary>
        public bool IsTargetField
        {
            get { return this.isTargetField; }
        }

        /// <summary>
        /// Shows the items over the facility; targetId is what the objects check (the facility's object id, or its
        /// data id when every object of the kind takes the drag).
        /// </summary>
        public void Show(Facility facility, string targetId, List<string> itemIds)
        {
            if (facility == null)
            {
                return;
            }

            string title = facility.Data != null ? L.Facility(facility.DataId) : string.Empty;
            NoneFacilityShow(targetId, facility.gameObject, itemIds, title, facility is Field);
        }

        /// <summary>
        /// Shows the items over any object, under the title.
        /// </summary>
        public void NoneFacilityShow(string targetId, GameObject obj, List<string> itemIds, string title, bool isTargetField)
        {
            if (obj == null)
            {
                return;
            }

            this.targetId = targetId ?? string.Empty;
            this.isTargetField = isTargetField;
            this.dragItemId = null;
            this.dragOver = null;

            base.Show(obj);

            if (this.labelTitle != null)
            {
                this.labelTitle.text = title;
            }
            SetItems(itemIds);
        }

        public bool IsTarget(string id)
        {
            return !string.IsNullOrEmpty(id) && this.targetId == id;
        }

        public string GetTargetId()
        {
            return this.targetId;
        }

        /// <summary>
        /// The drag of a field menu has reached another field: that field becomes the target.
        /// </summary>
        public void CheckFieldTarget()
        {
            if (!this.isTargetField || this.dragOver == null)
            {
                return;
            }

            Field field = this.dragOver.GetComponent<Field>();
            if (field != null && !string.IsNullOrEmpty(field.ObjectId))
            {
                this.targetId = field.ObjectId;
                this._currentObject = field.gameObject;
                this._currentObjTransform = field.transform;
            }
        }

        /// <summary>
        /// One of the item has been used by the drag.
        /// </summary>
        public void DecreaseItem(string itemId)
        {
            foreach (FloatingMenuItem item in this.items)
            {
                if (item.ItemId == itemId)
                {
                    item.SetCount(item.Count - 1);
                }
            }
        }

        public override void OnHide()
        {
            // A hidden menu drops its drag: nothing is told that it ended.
            if (!string.IsNullOrEmpty(this.dragItemId))
            {
                this.dragItemId = null;
                this.dragOver = null;
                FloatingUI.Instance.tooltip.Hide();
            }
        }

        // The item is pressed: the drag starts (a locked item only tells its level).
        internal void BeginDrag(FloatingMenuItem item)
        {
            if (item.IsLocked)
            {
                FloatingMessage.Create(L.Format("Tooltip.Open.RequireUserLevel", item.UnlockLevel), item.gameObject);
                return;
            }

            this.dragItemId = item.ItemId;
            this.dragOver = null;
            if (ConstData.Instance.Item.ContainsKey(item.ItemId))
            {
                FloatingUI.Instance.tooltip.Show(item.gameObject, item.ItemId);
            }
        }

        // The pointer moved while dragging: the objects under it are told when the drag enters or leaves them.
        internal void Drag()
        {
            if (string.IsNullOrEmpty(this.dragItemId))
            {
                return;
            }

            GameObject over = FindFarmObject(Input.mousePosition);
            if (over == this.dragOver)
            {
                return;
            }

            string itemId = this.dragItemId;
            if (this.dragOver != null)
            {
                this.dragOver.SendMessage("OnMenuDragOut", itemId, SendMessageOptions.DontRequireReceiver);
            }
            this.dragOver = over;
            if (over != null)
            {
                over.SendMessage("OnMenuDragOver", itemId, SendMessageOptions.DontRequireReceiver);
            }
        }

        // The item is released: the object under it is told that the drag ended there.
        internal void EndDrag()
        {
            string itemId = this.dragItemId;
            GameObject over = this.dragOver;
            this.dragItemId = null;
            this.dragOver = null;

            if (string.IsNullOrEmpty(itemId))
            {
                return;
            }

            FloatingUI.Instance.tooltip.Hide();
            if (over != null)
            {
                over.SendMessage("OnMenuDragEnd", itemId, SendMessageOptions.DontRequireReceiver);
            }
        }

        private void SetItems(List<string> itemIds)
        {
            foreach (FloatingMenuItem item in this.items)
            {
                if (item != null)
                {
                    Destroy(item.gameObject);
                }
            }
            this.items.Clear();

            if (itemIds == null)
            {
                return;
            }

            GameObject parent = this.grid != null ? this.grid.gameObject : gameObject;
            User user = User.Instance;
            foreach (string itemId in itemIds)
            {
                if (string.IsNullOrEmpty(itemId))
                {
                    continue;
                }

                UISprite icon = NGUITools.AddChild<UISprite>(parent);
                icon.name = itemId;
                NGUITools.AddMissingComponent<BoxCollider>(icon.gameObject);
                if (!UIHelper.SetItemIcon(icon, itemId, IconScale))
                {
                    UIHelper.SetFacilityIcon(icon, itemId, IconScale);
                }

                FloatingMenuItem item = icon.gameObject.AddComponent<FloatingMenuItem>();
                ItemData itemData;
                bool isItem = ConstData.Instance.Item.TryGetValue(itemId, out itemData);
                item.Init(this, itemId, isItem ? itemData.UnlockLevel : 0, isItem, isItem ? user.GetItemCount(itemId) : 0);
                item.IsLocked = isItem && itemData.UnlockLevel > (int)user.Info.Level;
                this.items.Add(item);
            }

            if (this.grid != null)
            {
                this.grid.Reposition();
            }
        }

        // The farm object (a facility) under the screen point, if any.
        private static GameObject FindFarmObject(Vector3 screenPosition)
        {
            Camera camera = Camera.main;
            if (camera == null)
            {
                return null;
            }

            foreach (RaycastHit hit in Physics.RaycastAll(camera.ScreenPointToRay(screenPosition)))
            {
                if (hit.collider == null)
                {
                    continue;
                }

                Facility facility = hit.collider.gameObject.GetComponentInParent<Facility>();
                if (facility != null)
                {
                    return facility.gameObject;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// One item of a FloatingMenu: its icon and count; pressing, dragging and releasing it (NGUI's OnPress and
    /// OnDrag) drive the menu's drag.
    /// </summary>
    public class FloatingMenuItem : MonoBehaviour
    {
        private FloatingMenu menu;
        private UILabel labelCount;
        private bool showCount;

        public string ItemId { get; private set; }

        public int Count { get; private set; }

        public int UnlockLevel { get; private set; }

        public bool IsLocked { get; set; }

        internal void Init(FloatingMenu menu, string itemId, int unlockLevel, bool showCount, int count)
        {
            this.menu = menu;
            this.ItemId = itemId;
            this.UnlockLevel = unlockLevel;
            this.showCount = showCount;
            this.labelCount = NGUITools.AddChild<UILabel>(gameObject);
            this.labelCount.gameObject.SetActive(showCount);
            SetCount(count);
        }

        internal void SetCount(int count)
        {
            this.Count = Mathf.Max(count, 0);
            if (this.showCount && this.labelCount != null)
            {
                this.labelCount.text = this.Count.ToString();
            }
        }

        void OnPress(bool pressed)
        {
            if (this.menu == null)
            {
                return;
            }

            if (pressed)
            {
                this.menu.BeginDrag(this);
            }
            else
            {
                this.menu.EndDrag();
            }
        }

        void OnDrag(Vector2 delta)
        {
            if (this.menu != null)
            {
                this.menu.Drag();
            }
        }
    }
}
