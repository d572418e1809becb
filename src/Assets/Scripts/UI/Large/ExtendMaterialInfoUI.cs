using System.Collections.Generic;
using UnityEngine;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Types;

namespace Melvator.UI.Large
{
    /// <summary>
    /// Information on the land expansion materials, opened from the area expansion popup: every material with its
    /// icon, its name, how many the player owns and how many the next expansion needs.
    /// </summary>
    public class ExtendMaterialInfoUI : UIBase
    {
        public UILabel LabelTitle;
        public UIGrid Grid;
        public GameObject ItemPrefab;

        void Start()
        {
            LabelTitle.text = L.Get("Title.AreaExtend", true);

            Dictionary<string, int> needs = new Dictionary<string, int>();
            if (User.Instance.Area != null)
            {
                int numOfExpand = (User.Instance.Area.ExpandedAreas != null ? User.Instance.Area.ExpandedAreas.Count : 0) + 1;
                FarmAreaUnlockData unlock;
                if (ConstData.Instance.FarmAreaUnlock.TryGetValue(numOfExpand, out unlock) && unlock.Materials != null)
                {
                    foreach (CountData need in unlock.Materials)
                    {
                        needs[need.DataId] = need.Count;
                    }
                }
            }

            List<ItemData> materials = ConstData.Instance.Item.FindAll(x => x.Type == ItemType.LandExpansionMaterial);
            materials.Sort((x, y) => string.CompareOrdinal(x.Id, y.Id));

            foreach (ItemData material in materials)
            {
                GameObject obj = NGUITools.AddChild(Grid.gameObject, ItemPrefab);
                obj.SetActive(true);

                UISprite icon = obj.GetComponentInChildren<UISprite>();
                if (icon != null)
                {
                    UIHelper.SetItemIcon(icon, material.Id, 0.8f);
                }

                UILabel label = obj.GetComponentInChildren<UILabel>();
                if (label != null)
                {
                    int own = User.Instance.GetItemCount(material.Id);
                    int need;
                    label.text = needs.TryGetValue(material.Id, out need)
                        ? string.Format("{0} {1}/{2}", L.Item(material.Id), own, need)
                        : string.Format("{0} x{1}", L.Item(material.Id), own);
                }
            }

            Grid.Reposition();
        }

        public override void OnBackBtn()
        {
            OnClose();
        }

        public void OnClose()
        {
            UIManager.Instance.Close(this, string.Empty);
        }
    }
}
