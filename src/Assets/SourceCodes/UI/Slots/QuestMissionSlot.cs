/*
 * Renders one quest mission row: an icon picked by mission type, a localized description, a
 * coloured current/target count and an optional progress bar. Awake records the icon's original
 * sprite and sets IconScale to 1. Clear restores that sprite and empties the labels. SetData picks
 * the icon through an if-else chain where the first match wins. Checks on the start of the type's
 * enum name, such as "Item", "Facility" and "Deco", sit among checks for exact types, so their
 * order decides which branch a type reaches.
 */
using UnityEngine;
using Melvator.UI;
using Melvator.Data;
using Melvator.Util;
using Melvator.Types;

namespace Melvator.UI.Slot
{
	public class QuestMissionSlot : MonoBehaviour {
		public UISprite icon;
		public UILabel labelDesc;
		public UILabel labelCount;

		public UIProgressBar progressBar;

		/// <summary>
		/// Multiplies the scale of each icon SetData draws. Awake resets it to 1, so it must be set
		/// after Awake.
		/// </summary>
		public float IconScale { get; set; }
		private string defaultIcon;

		/// <summary>
		/// The sprite is restored only when Awake recorded a non-empty name. The count label is
		/// re-enabled here because a LevelCount mission hides it.
		/// </summary>
		public void Clear()
		{
			if (!string.IsNullOrEmpty(this.defaultIcon))
			{
				UIHelper.SetSprite(StaticObjects.Instance.UIAtlas, this.icon, this.defaultIcon, 1f, false);
			}
			this.labelDesc.text = string.Empty;
			this.labelCount.text = string.Empty;
			this.labelCount.gameObject.SetActive(true);
		}

		/// <summary>
		/// With isPrev set, the count shows count/count in one colour whatever current is. The
		/// progress bar still uses current.
		/// </summary>
		public void SetData(QuestMissionData data, int current, bool isPrev = false)
		{
            int count = data.Count;
            string typeStr = data.Type.ToString();

			// Clears any rotation on the icon transform before a new icon is drawn.
			this.icon.transform.eulerAngles = Vector3.zero;

            if (data.Type == MissionType.DecoMove)
            {
                UIHelper.SetSprite(StaticObjects.Instance.UIAtlas, this.icon, "main_button_deco", this.IconScale, false);
            }
            else if (data.Type == MissionType.BoardQuestComplete)
            {
                UIHelper.SetSprite(StaticObjects.Instance.UIAtlas, this.icon, "UI_lefticon_board", this.IconScale, false);
            }
            else if (data.Type == MissionType.AdvComplete || 
                data.Type == MissionType.AdvHelp)
            {
                UIHelper.SetSprite(StaticObjects.Instance.UIAtlas, this.icon, "AdvIcon", this.IconScale, false);
            }
            else if (typeStr.StartsWith("Item") || 
                data.Type == MissionType.EventQuestSubmit ||
				data.Type == MissionType.FoodGather || 
				data.Type == MissionType.FruitGather ||
				data.Type == MissionType.LivestockFeed)
			{
                UIHelper.SetItemIcon(this.icon, data.ParamId, 1f * this.IconScale, false);
			}
            else if ((typeStr.StartsWith("Facility") ||
                typeStr.StartsWith("Livestock") || 
                typeStr.StartsWith("FruitTree")) &&
                !string.IsNullOrEmpty(data.ParamId))
			{
                UIHelper.SetFacilityIcon(this.icon, data.ParamId, 0.6f * this.IconScale);
			}
			else if (data.Type == MissionType.GameMoneyGather ||
                    data.Type == MissionType.DecoBuyGameMoney)
			{
                // Both money mission types share one fixed item icon.
                UIHelper.SetItemIcon(this.icon, "10100000", 1f * this.IconScale, false);
			}
            else if (typeStr.StartsWith("Deco") && !string.IsNullOrEmpty(data.ParamId))
            {
                UIHelper.SetDecoIcon(this.icon, data.ParamId, 0.6f * this.IconScale, false, false);
            }
            else if (data.Type == MissionType.RoadsideShopAdvertise ||
                    data.Type == MissionType.RoadsideShopSaleGameMoney)
            {
                UIHelper.SetSprite(StaticObjects.Instance.UIAtlas, this.icon, "user_shop_icon", this.IconScale, false);
            }
            else if (data.Type == MissionType.Follow)
            {
                UIHelper.SetSprite(StaticObjects.Instance.UIAtlas, this.icon, "UI_lefticon_friends", this.IconScale, false);
            }
            else if (data.Type == MissionType.LevelUp)
            {
                UIHelper.SetSprite(StaticObjects.Instance.UIAtlas, this.icon, "UI_lefticon_trophy", this.IconScale, false);
            }
            else if (data.Type == MissionType.HappySecondApplyTime ||
                        data.Type == MissionType.HappySecondTouch)
            {
                UIHelper.SetSprite(StaticObjects.Instance.UIAtlas, this.icon, "UI_happyseconds_clock", this.IconScale, false);
            }
            else if (data.Type == MissionType.DestroyObstacle)
            {
                UIHelper.SetSprite(StaticObjects.Instance.UIAtlas, this.icon, "tree_icon", this.IconScale, false);
            }
            else if (data.Type == MissionType.HelpRequest)
            {
                UIHelper.SetSprite(StaticObjects.Instance.UIAtlas, this.icon, "tub_icon1", this.IconScale, false);
            }
            else if (data.Type == MissionType.BoardWrite)
            {
                UIHelper.SetSprite(StaticObjects.Instance.UIAtlas, this.icon, "main_menu_world_icon", this.IconScale, false);
            }
            else if (data.Type == MissionType.GiftSend)
            {
                UIHelper.SetSprite(StaticObjects.Instance.UIAtlas, this.icon, "main_menu_item_icon", this.IconScale, false);
            }
            else if (data.Type == MissionType.CommentChange)
            {
                UIHelper.SetSprite(StaticObjects.Instance.UIAtlas, this.icon, "main_menu_memo_icon", this.IconScale, false);
            }
            else if(data.Type == MissionType.DailyAchievement)
            {
                UIHelper.SetSprite(StaticObjects.Instance.UIAtlas, this.icon, "mission_icon", this.IconScale, false);
            }
            else if (data.Type == MissionType.FieldGather)
            {
                UIHelper.SetFacilityIcon(this.icon, Define.FieldId, 0.6f * this.IconScale);
            }
			else if (data.Type == MissionType.HelpCount)
			{
                UIHelper.SetItemIcon(this.icon, "10900000", this.IconScale, false);
			}
			else if (data.Type == MissionType.GachaUse)
			{
                UIHelper.SetSprite(StaticObjects.Instance.UIAtlas, this.icon, "GachaIcon", this.IconScale, false);
			}
			else if (data.Type == MissionType.DecoBuy)
			{
                UIHelper.SetSprite(StaticObjects.Instance.UIAtlas, this.icon, "edit_decorate_icon", this.IconScale, false);
			}
			else if (data.Type == MissionType.LevelCount)
			{
                UIHelper.SetSprite(StaticObjects.Instance.UIAtlas, this.icon, "UI_lefticon_trophy", this.IconScale, false);
				// Nothing else in SetData turns this label back on; only Clear does.
				this.labelCount.gameObject.SetActive(false);
			}
			else if (data.Type == MissionType.FarmExpand)
			{
                UIHelper.SetSprite(StaticObjects.Instance.UIAtlas, this.icon, "field_lock_icon", this.IconScale, false);
			}
			else if (data.Type == MissionType.WarehouseExpand)
			{
				// Without a ParamId a generic sprite is used. With one, ParamId itself is taken as
				// the sprite name. Both are drawn at 0.7 of IconScale.
				if (string.IsNullOrEmpty(data.ParamId))
				{
                    UIHelper.SetSprite(StaticObjects.Instance.UIAtlas, this.icon, "extend_icon", this.IconScale * 0.7f, false);
				}
				else
				{
                    UIHelper.SetSprite(StaticObjects.Instance.UIAtlas, this.icon, data.ParamId, this.IconScale * 0.7f, false);
				}
			}
            else if (data.Type == MissionType.RepairFacility)
            {
                UIHelper.SetSprite(StaticObjects.Instance.UIAtlas, this.icon, "repair_icon", IconScale, false);
            }
			else if (data.Type == MissionType.MelvatorFeed)
			{
				// Without a ParamId an energy sprite is shown. With one, ParamId is drawn as a
				// facility icon.
				if (string.IsNullOrEmpty(data.ParamId))
				{
                    UIHelper.SetSprite(StaticObjects.Instance.UIAtlas, this.icon, "melvator_icon_energy", this.IconScale, false);
				}
				else
				{
                    UIHelper.SetFacilityIcon(this.icon, data.ParamId, this.IconScale);
				}
			}
			else
			{
                UIHelper.SetItemIcon(this.icon, data.Type.ToString(), 1f * this.IconScale, false);
			}

            this.labelDesc.text = L.MissionTypeText(data.Type, data.ParamId, count);

			if (!isPrev)
			{
				// NGUI colour tags: green once current reaches count, red below it, with "/count"
				// in a fixed colour. Example: current 3 and count 5 give
				// "[FF5753]3[-][59382BFF]/5[-]".
				string str = current >= count ? "2fb015" : "FF5753";
				this.labelCount.text = string.Format("[{0}]{1}[-]{2}", str, current, "[59382BFF]/" + count + "[-]");
			}
			else
			{
				this.labelCount.text = "[59382BFF]" + count + "/" + count + "[-]";
			}
			

			if (this.progressBar != null)
			{
                // The value is the raw ratio, for example 3 of 5 gives 0.6.
                this.progressBar.value = (float)current / (float)count;
			}
		}

		void Awake()
		{
			this.defaultIcon = this.icon.spriteName;
			this.IconScale = 1f;
		}
	}
}
