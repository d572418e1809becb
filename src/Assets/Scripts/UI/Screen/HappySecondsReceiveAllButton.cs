using System.Collections.Generic;
using UnityEngine;
using Melvator.Farm;
using Melvator.Util;

namespace Melvator.UI.Screen
{
    /// <summary>
    /// The button on the own farm that receives the gift coins of every happy-seconds indicator at once.
    /// It lives while there are indicators (HappySecondsIndicator removes it with the last one) and hides while
    /// the farm menu is open.
    /// </summary>
    public class HappySecondsReceiveAllButton : MonoBehaviour
    {
        private const string PrefabPath = "UI/Prefab/UI/HappySecondsReceiveAllButton.prefab";

        public UIButton btn;

        /// <summary>
        /// Makes the button for the own farm (none on a visited farm).
        /// </summary>
        public static HappySecondsReceiveAllButton Create()
        {
            Remove();

            if (User.Instance.IsVisiting)
            {
                return null;
            }

            UIRoot root = StaticObjects.UIRoot;
            GameObject prefab = Assets.Load<GameObject>(PrefabPath);
            if (root == null || prefab == null)
            {
                return null;
            }

            GameObject go = NGUITools.AddChild(root.gameObject, prefab);
            go.name = "HappySecondsReceiveAllButton";
            HappySecondsReceiveAllButton button = go.GetComponent<HappySecondsReceiveAllButton>();
            if (button == null)
            {
                button = go.AddComponent<HappySecondsReceiveAllButton>();
            }

            UIHelper.ChangeFont(go);
            StaticObjects.Instance.HappySecondsReceiveAllButton = button;
            return button;
        }

        /// <summary>
        /// Destroys the button, if there is one.
        /// </summary>
        public static void Remove()
        {
            HappySecondsReceiveAllButton button = StaticObjects.Instance.HappySecondsReceiveAllButton;
            StaticObjects.Instance.HappySecondsReceiveAllButton = null;
            if (button != null)
            {
                Destroy(button.gameObject);
            }
        }

        void Awake()
        {
            if (this.btn != null)
            {
                EventDelegate.Set(this.btn.onClick, OnClick);
            }
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Receives every gift coin that the indicators hold, each through its decoration.
        /// </summary>
        public void OnClick()
        {
            List<HappySecondsIndicator> indicators = StaticObjects.Instance.HappySecondsIndicatorList;
            if (indicators == null)
            {
                return;
            }

            foreach (HappySecondsIndicator indicator in indicators.ToArray())
            {
                if (indicator == null || indicator.Target == null || indicator.infoList == null)
                {
                    continue;
                }

                Deco deco = indicator.Target.GetComponent<Deco>();
                if (deco == null)
                {
                    continue;
                }

                for (int i = indicator.infoList.Count; i > 0; --i)
                {
                    deco.ReceiveGiftCoin();
                }
            }
        }
    }
}
