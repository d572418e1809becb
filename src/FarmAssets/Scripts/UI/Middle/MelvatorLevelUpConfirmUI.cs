/*
 * Shows the materials a Qltons level-up needs, with a mark per material telling whether the user
 * has enough, and runs a callback supplied by the caller on confirmation. Init stores the callback
 * and the shortfall map and fills one icon and label pair per material. LevelUp runs the callback
 * directly, or, when the shortfall map has entries, opens BuyResourceUI with LevelUpByCash so the
 * callback runs after the purchase.
 */
using UnityEngine;
using System.Collections.Generic;
using Melvator.Data;
using Melvator.UI.small;

namespace Melvator.UI.Medium
{

    /// <summary>
    /// Qltons レベルアップ確認ダイアログ(足りない素材は購入できる)
    /// </summary>
    public class MelvatorLevelUpConfirmUI : UIBase
    {
        /// <summary>
        /// The three lists are indexed together, with entry i showing material i. IconLevelUpCost
        /// therefore needs an entry for every label slot that is used, while IconCheckCost may be
        /// null or shorter.
        /// </summary>
        public List<UISprite> IconLevelUpCost;
        public List<UILabel> LabelLevelUpCost;
        public List<GameObject> IconCheckCost;
        public GameObject IconCheckExp;
        public UIGrid GridLevelUpCost;

        EventDelegate callback = null;
        Dictionary<string, int> lackMaterial = null;

        /// <summary>
        /// 初期化処理.
        /// </summary>
        /// <param name="dataNow">Data now.</param>
        /// <param name="lackMaterial">Lack material.</param>
        /// <param name="isIconCheckExpActive">Is icon check exp active.</param>
        /// <param name="callback">Callback.</param>
        public void Init(QltonsData dataNow, Dictionary<string, int> lackMaterial, bool isIconCheckExpActive, EventDelegate callback)
        {
            this.callback = callback;
            this.lackMaterial = lackMaterial;

            // Label slots past the material count are hidden, and materials past the number of
            // label slots are not shown.
            for (int i = 0; i < this.LabelLevelUpCost.Count; i++)
            {
                this.LabelLevelUpCost[i].gameObject.SetActive(i < dataNow.Materials.Count);
                if (i < dataNow.Materials.Count)
                {
                    string dataId = dataNow.Materials[i].DataId;
                    int count = dataNow.Materials[i].Count;
                    CurrencyData cData;
                    
                    if (ConstData.Instance.Currency.TryGetValue(dataId, out cData))
                    {
                        // MelvatorPoint currencies get a smaller icon scale. Check marks for
                        // currencies use CheckCurrency, while items that are not currencies use
                        // CheckSpendItem.
                        float size = cData.Type == Types.CurrencyType.MelvatorPoint ? 0.55f : 1.0f;
                        UIHelper.SetItemIcon(this.IconLevelUpCost[i], dataId, size);

                        if (this.IconCheckCost != null && i < IconCheckCost.Count)
                        {
                            this.IconCheckCost[i].SetActive(Farm.User.Instance.CheckCurrency(dataId, count));
                        }

                    }
                    else
                    {
                        UIHelper.SetItemIcon(this.IconLevelUpCost[i], dataId, 1.0f);

                        if (this.IconCheckCost != null && i < IconCheckCost.Count)
                        {
                            this.IconCheckCost[i].SetActive(Farm.User.Instance.CheckSpendItem(dataId, count)); 
                        }
                    }
                    // Shows the count in the form x 3.
                    this.LabelLevelUpCost[i].text = string.Format("x {0}", count);
                }
            }

            if (this.IconCheckExp != null)
            {
                this.IconCheckExp.SetActive(isIconCheckExpActive);
            }

            if (this.GridLevelUpCost != null)
            {
                this.GridLevelUpCost.Reposition();
            }            
        }

        /// <summary>
        /// 次のレベルへアップ
        /// </summary>
        public void LevelUp()
        {
            // A null or empty shortfall map means nothing is missing, so the level-up goes ahead
            // directly.
            if (this.lackMaterial != null && this.lackMaterial.Count > 0)
            {
                // 足りない素材を表示して購入できるようにする
                BuyResourceUI resourceui = UIManager.Instance.Open<BuyResourceUI>();
                if (resourceui != null)
                {
                    resourceui.Show(this.lackMaterial, "melvator_levelup", string.Empty);
                    resourceui.SetInfo(this.LevelUpByCash);
                }
            }
            else
            {
                this.LevelUpByCash();
            }
        }

        private void LevelUpByCash()
        {
            if (this.callback != null)
            {
                this.callback.Execute();
            }
        }

        /// <summary>
        /// 閉じる.
        /// </summary>
        public void Close()
        {
            UIManager.Instance.Close(this);
        }
    }
}
