/*
 * Shows one upgrade type of a laboratory facility inside the upgrade window: its icon, its current
 * effect value, and either an upgrade button or the total level at which the type opens. Init
 * reads per-level multipliers and unlock steps from ConstData settings by key. OnUpgradeClicked
 * closes the parent window and opens the confirm window with the facility and type stored by Init,
 * so Init must run first.
 */
#region using

using UnityEngine;
using Melvator.Farm;
using Melvator.Data;
using Melvator.Model;
using Melvator.Struct;
using Melvator.Types;
using Melvator.UI;
using Melvator.UI.Middle;

#endregion

public class LaboratoryUpgradeSlot : MonoBehaviour
{
    #region Attribute

    // 아이콘
    public UISprite SpriteIcon;

    // 효과 값
    public UILabel LabelEffect;

    // 업그레이드 버튼
    public UIButton BtnUpgrade;

    // 업그레이드 불가 설명
    public UILabel LabelOpenCondition;

    // 업그레이드 개방 레벨
    public UILabel LabelOpenLevel;

    // 타입별 업그레이드할 연구소
    private FacilityModel facility;

    // 업그레이드 타입
    private FacilityUpgradeType upgradeType;

    // 부모창
    public LaboratoryUpgradeUI ParentUI;

    #endregion

    #region Public Method

    public void Init(FacilityModel facility, FacilityUpgradeType upgradeType)
    {
        this.facility = facility;
        this.upgradeType = upgradeType;

        // Stays false unless a case sets it. The button and the open-condition label are always
        // shown exclusively of each other.
        bool buttonActive = false;

        switch (upgradeType)
        {
           
            // 게임 재화 획득량 증가 (챰)
            case FacilityUpgradeType.IncreaseGameMoneyReward:
                UIHelper.SetIcon(SpriteIcon, "10100000", 1.6f, false);
                SettingData data;
                if (ConstData.Instance.Setting.TryGetValue("FacilityUpgradeGameMoneyEffect", out data))
                {
                    // Shows the setting's per-level value times this type's level. For example, a
                    // value of 5 at level 3 shows 15%. A missing key shows a placeholder, and a
                    // non-numeric value makes int.Parse throw.
                    LabelEffect.text = string.Format("{0}%", (int.Parse(data.Value) * facility.UpgradeInfo.IncreaseGameMoneyRewardLevel));
                }
                else
                {
                    LabelEffect.text = "DATA_NOT_EXIST";
                }
                // Money and exp rewards have no unlock rule, so their button is shown whenever the
                // setting lookup ends.
                buttonActive = true;
                break;

            // 경험치 획득량 증가 (행운의 클로버)
            case FacilityUpgradeType.IncreaseExpReward:
                UIHelper.SetIcon(SpriteIcon, "clover", 1.6f, false);
                if (ConstData.Instance.Setting.TryGetValue("FacilityUpgradeExpEffect", out data))
                {
                    LabelEffect.text = string.Format("{0}%", (int.Parse(data.Value) * facility.UpgradeInfo.IncreaseExpRewardLevel));
                }
                else
                {
                    LabelEffect.text = "DATA_NOT_EXIST";
                }
                buttonActive = true;
                break;

            // 패키지 제작 시간 감소 (스페셜 시계)
            case FacilityUpgradeType.ReduceTime:
                UIHelper.SetIcon(SpriteIcon, "special_discount_clock", 1.1f, false);
                if (ConstData.Instance.Setting.TryGetValue("FacilityUpgradeTimeReduceEffect", out data))
                {
                    LabelEffect.text = string.Format("{0}%", (int.Parse(data.Value) * facility.UpgradeInfo.ReduceTimeLevel));

                }
                else
                {
                    LabelEffect.text = "DATA_NOT_EXIST";
                }

                // If the unlock key is missing, the button stays hidden and LabelOpenLevel keeps
                // its old text.
                if (ConstData.Instance.Setting.TryGetValue("FacilityUpgradeTimeReduceUnlockLevel", out data))
                {
                    int totalLevel = facility.UpgradeInfo.TotalLevel;
                    // One level of this type opens per unlock step of TotalLevel above 1. With
                    // step 5 and ReduceTimeLevel 1, TotalLevel 11 gives 10/5 = 2 > 1, so it can be
                    // upgraded. At TotalLevel 10, 9/5 = 1 fails, and the label shows 5*2+1 = 11.
                    if ((totalLevel - 1) / int.Parse(data.Value) > facility.UpgradeInfo.ReduceTimeLevel)
                    {
                        buttonActive = true;
                    }
                    else
                    {
                        LabelOpenLevel.text = (int.Parse(data.Value) * (facility.UpgradeInfo.ReduceTimeLevel + 1) + 1).ToString();
                    }
                }
                break;

            // 동시 생산 슬롯 증가 (등대의 불빛)
            case FacilityUpgradeType.IncreaseSlot:
                UIHelper.SetIcon(SpriteIcon, "slot_plus_icon", 1f, false);
                if (ConstData.Instance.Setting.TryGetValue("FacilityUpgradeSlotEffect", out data))
                {
                    // The slot count is shown without a percent sign.
                    LabelEffect.text = string.Format("{0}", (int.Parse(data.Value) * facility.UpgradeInfo.IncreaseSlotLevel));
                }
                else
                {
                    LabelEffect.text = "DATA_NOT_EXIST";
                }

                if (ConstData.Instance.Setting.TryGetValue("FacilityUpgradeSlotUnlockLevel", out data))
                {
                    int totalLevel = facility.UpgradeInfo.TotalLevel;
                    // Same unlock arithmetic as ReduceTime, using the slot setting's step and
                    // IncreaseSlotLevel.
                    if ((totalLevel - 1) / int.Parse(data.Value) > facility.UpgradeInfo.IncreaseSlotLevel)
                    {
                        buttonActive = true;
                    }
                    else
                    {
                        LabelOpenLevel.text = (int.Parse(data.Value) * (facility.UpgradeInfo.IncreaseSlotLevel + 1) + 1).ToString();
                    }
                }
                break;
            // Any other type leaves the button hidden.
            default:
                break;
        }

        // 업그레이드 가능 여부 표시
        BtnUpgrade.gameObject.SetActive(buttonActive);
        LabelOpenCondition.gameObject.SetActive(!buttonActive);
    }

    #endregion

    #region On Event

    public void OnUpgradeClicked()
    {
        // The parent window is closed before the confirm window opens.
        ParentUI.OnClose();
        LaboratoryUpgradeConfirmUI ui = UIManager.Instance.Open<LaboratoryUpgradeConfirmUI>();
        ui.Init(facility, upgradeType);
    }

    #endregion
}
