using System.Collections.Generic;
using UnityEngine;
using Melvator.UnityUtils;
using Melvator.Util;

namespace Melvator.UI.FloatingUI
{
    /// <summary>
    /// The icons of the finished products waiting on a facility's plate (a factory, a cage, the mine) until they are
    /// gathered. Each such facility has its own list; the lists live in StaticObjects.FloatingProductPanel (hidden
    /// on a visited farm) and follow their plate on screen.
    /// </summary>
    public class FloatingProductList : MonoBehaviour
    {
        private const float IconScale = 0.6f;

        public UIGrid grid;

        private readonly List<UISprite> icons = new List<UISprite>();
        private readonly List<string> products = new List<string>();
        private Transform target;

        /// <summary>
        /// Puts the list over the plate.
        /// </summary>
        public void Show(GameObject plate)
        {
            this.target = plate != null ? plate.transform : null;

            UIPanel panel = StaticObjects.Instance.FloatingProductPanel;
            if (panel != null && transform.parent != panel.transform)
            {
                transform.SetParent(panel.transform, false);
            }

            gameObject.SetActive(true);
            UpdatePosition();
        }

        /// <summary>
        /// Shows these products (null: none).
        /// </summary>
        public void Refresh(List<string> items)
        {
            this.products.Clear();
            if (items != null)
            {
                this.products.AddRange(items);
            }
            Refresh();
        }

        /// <summary>
        /// Draws the products again.
        /// </summary>
        public void Refresh()
        {
            GameObject parent = this.grid != null ? this.grid.gameObject : gameObject;
            while (this.icons.Count < this.products.Count)
            {
                this.icons.Add(NGUITools.AddChild<UISprite>(parent));
            }

            for (int i = 0; i < this.icons.Count; ++i)
            {
                UISprite icon = this.icons[i];
                bool used = i < this.products.Count;
                icon.gameObject.SetActive(used);
                if (used)
                {
                    icon.name = this.products[i];
                    UIHelper.SetItemIcon(icon, this.products[i], IconScale);
                }
            }

            if (this.grid != null)
            {
                this.grid.Reposition();
            }
        }

        void LateUpdate()
        {
            UpdatePosition();
        }

        private void UpdatePosition()
        {
            if (this.target == null)
            {
                return;
            }

            transform.position = MainCamera.Instance.WorldToUIPoint(this.target.position);
        }
    }
}
