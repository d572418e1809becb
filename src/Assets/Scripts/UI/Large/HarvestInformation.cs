/*
 * Fills the harvest event information panel. Init caches the current event and its settings row,
 * and LoadData, which only acts on its first call, requests the main banner image and continues in
 * Callback once that call reports back. Callback toggles the story button, fills three facility
 * slots and up to four boost-decoration slots, then starts a coroutine that resizes the background
 * to fit the sub table and repositions both tables. SetFacility records an install state for each
 * slot in facilityState, and the press handlers later read that state to build balloon text. Press
 * handlers show a balloon over the touched widget, and release handlers clear it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

using Melvator.Extensions;
using Melvator.Farm;
using Melvator.Struct;
using Melvator.Data;
using Melvator.GameAction.Event;
using Melvator.Util;

namespace Melvator.UI.Large
{
    public class HarvestInformation : MonoBehaviour
    {
        // balloon
        public FarmShopBalloon BalloonFacility;
        public FarmShopBalloon BalloonBoostDeco;

        // ui cotainer
        public UITable TableMain;
        public GameObject MainImage;
        public GameObject BtnStory;
        public UISprite BgDynamic;
        public UITable TableSub;

        // facility
        public UISprite FacilityIcon1;
        public UISprite FacilityIcon2;
        public UISprite FacilityIcon3;
        public UILabel LabelFacilityName1;
        public UILabel LabelFacilityName2;
        public UILabel LabelFacilityName3;

        // deco
        public List<UISprite> DecoIcon;
        public List<UILabel> LabelDecoName;
        public List<UILabel> LabelDecoEffect;
        public GameObject GachaThemeIcon;

        // deps
        private bool isLoaded = false;
        private EventInfo eventInfo;
        private HarvestSettingData eventData;
        /// <summary>
        /// Gets one entry per SetFacility call, appended in slot order 1, 2, 3, so OnPressFacility
        /// can index it with the slot number minus one.
        /// </summary>
        private List<FacilityState> facilityState = new List<FacilityState>();
        /// <summary>
        /// Holds the boost-decoration rows of the current event after Callback sorts them;
        /// OnPressDeco reads them by slot position.
        /// </summary>
        private List<HarvestBoostDecoData> decoData;

        /// <summary>
        /// Must run before LoadData, because LoadData and Callback read eventInfo and eventData.
        /// </summary>
        public void Init()
        {
            this.eventInfo = User.Instance.HarvestInfo;
            this.eventData = EventConstData.Instance.HarvestSetting[this.eventInfo.Number];
        }

        public void LoadData()
        {
            // The flag is set before the banner request, so repeated calls skip the whole setup
            // even while the image is still loading.
            if (this.isLoaded)
                return;
            else
                this.isLoaded = true;

            // bg image
            Profile.SetImageByMapping
            (
                this,
                this.MainImage,
                KeyCombineHelper.GetKeyHarvestBannerMain(this.eventData.Id),
                new EventDelegate(this.Callback)
            );
        }

        private void Callback()
        {
            this.BtnStory.SetActive(this.eventInfo.State == EventState.Main);

            // facilities
            this.SetFacilities();

            // deco
            this.decoData = EventConstData.Instance.HarvestBoostDeco.FindAll(x => x.EventId == this.eventInfo.Number);
            // Slots are filled only when there are at most four rows, one per deco slot. With more
            // rows the slots stay as they were, but the tables are still repositioned.
            if (this.decoData != null && this.decoData.Count <= 4)
            {
                // Puts a row with a positive GachaId after the others and orders the rest by Id
                // parsed as an integer. This places the gacha set in the last position, which the
                // loop below treats as the gacha entry. Ids that are not integers make int.Parse
                // throw.
                this.decoData.Sort((x, y) =>
                {
                    if (x.GachaId > 0)
                        return 1;
                    else if (y.GachaId > 0)
                        return -1;

                    int i = int.Parse(x.Id), j = int.Parse(y.Id);
                    if (i < j)
                        return -1;
                    else if (i > j)
                        return 1;
                    else
                        return 0;
                });

                for (int i = 0; i < this.decoData.Count; i++)
                {
                    // Every slot but the last shows a shop decoration; the last slot is filled as
                    // the gacha theme set.
                    if (i < this.decoData.Count - 1)
                    {
                        UIHelper.SetDecoIcon(this.DecoIcon[i], this.decoData[i].DecoId, 0.83f);
                        this.LabelDecoName[i].text = L.Facility(this.decoData[i].DecoId);
                        // EPRate[0] is shown minus 100, so a rate of 120 displays as 20.
                        this.LabelDecoEffect[i].text = L.Format("Harvest.Info.Deco.Point", this.decoData[i].EPRate[0] - 100);
                    }
                    else
                    {
                        GachaData gacha;
                        // If the gacha id is not in the table, this slot's icon and labels keep
                        // whatever they showed before.
                        if (ConstData.Instance.Gacha.TryGetValue(this.decoData[i].GachaId, out gacha))
                        {
                            Profile.SetImageByMapping(this, this.DecoIcon[i].gameObject, gacha.MainImgFilename);
                            Profile.SetImageByMapping(this, this.GachaThemeIcon, gacha.MiniImgFilename);
                            // The name is the localized gacha title in square brackets followed by
                            // a fixed suffix.
                            this.LabelDecoName[i].text = string.Format("[{0}] 세트", L.Get(string.Format("GachaId.{0}", this.decoData[i].GachaId)));
                            this.LabelDecoEffect[i].text = L.Format("Harvest.Info.Deco.Point", this.decoData[i].EPRate[0] - 100);
                        }
                    }
                }
            }

            this.StartCoroutine(this.TableReposition());
        }

        private IEnumerator TableReposition()
        {
            // Waits one frame so the newly set labels and icons are in place before the sub table
            // arranges them.
            yield return null;
            this.TableSub.Reposition();

            // SubTable의 Bound만큼 bg 크기 확장
            var bound = NGUIMath.CalculateRelativeWidgetBounds(this.TableSub.transform);
            // The background height follows the sub table: bounds 300 units tall give a height of
            // 350.
            this.BgDynamic.height = (int)bound.size.y + 50;

            // Another frame passes so the main table lays out using the resized background.
            yield return null;
            this.TableMain.Reposition();
        }

        /// <summary>
        /// The call order fixes which facilityState index belongs to which slot.
        /// </summary>
        private void SetFacilities()
        {
            this.SetFacility(this.FacilityIcon1, this.LabelFacilityName1, this.eventData.FacilityId1);
            this.SetFacility(this.FacilityIcon2, this.LabelFacilityName2, this.eventData.FacilityId2);
            this.SetFacility(this.FacilityIcon3, this.LabelFacilityName3, this.eventData.FacilityId3);
        }

        private void SetFacility(UISprite facility, UILabel name, string facilityId)
        {
            UIHelper.SetFacilityIcon(facility, facilityId, 0.875f);
            name.text = L.Facility(facilityId);

            if (User.Instance.IsFacilityExist(facilityId))
            {
                this.facilityState.Add(FacilityState.Installed);
            }
            else
            {
                // Facilities the user does not own are dimmed to grey. Their state then depends on
                // whether the user's level reaches the unlock level in the sales list.
                facility.color = new Color(0.58f, 0.58f, 0.58f);
                var info = ConstData.Instance.SalesInformation.Find(x => x.ObjectId == facilityId);
                if (User.Instance.Info.Level >= info.UnlockLevel)
                    this.facilityState.Add(FacilityState.NotInstalled);
                else
                    this.facilityState.Add(FacilityState.NotUnlocked);
            }
        }

        public void OnPressFacility(GameObject facility)
        {
            // The slot number comes from the object name: "Facility2" loses its prefix, parses to
            // 2, and reads facilityState[1].
            int idx = int.Parse(facility.name.Replace("Facility", string.Empty).Trim());
            UISprite icon = facility.GetComponent<UISprite>();
            // The facility id is the segment after the first dot of the icon's sprite name. It is
            // only used to look up the unlock level in the locked case.
            string facilityId = icon.spriteName.Split('.')[1];

            var sb = string.Empty;
            switch (this.facilityState[idx - 1])
            {
                case FacilityState.Installed:
                    sb = L.Get("Harvest.Info.Facility.Installed");
                    break;
                case FacilityState.NotInstalled:
                    sb = L.Get("Harvest.Info.Facility.Unlocked");
                    break;
                case FacilityState.NotUnlocked:
                    int unlockLevel = ConstData.Instance.SalesInformation.Find(x => x.ObjectId == facilityId).UnlockLevel;
                    sb = L.Format("Harvest.Info.Facility.Locked", unlockLevel);
                    break;
            }

            // The balloon anchors to the pressed slot, keeps a fixed horizontal position and sits
            // slightly lower.
            this.BalloonFacility.SetTarget(facility, sb, string.Empty);
            this.BalloonFacility.SetFixedHorizontally(true);
            this.BalloonFacility.SetOffsetY(-0.2f);
        }

        public void OnReleaseFacility()
        {
            this.BalloonFacility.SetTarget(null);
        }

        public void OnPressDeco(GameObject deco)
        {
            // Unrecognized names fall back to index 0, the shop slot.
            var idx = 0;
            switch (deco.name)
            {
                case "DecoShop":
                    idx = 0;
                    break;
                case "DecoGacha1":
                    idx = 1;
                    break;
                case "DecoGacha2":
                    idx = 2;
                    break;
                case "DecoGacha3":
                    idx = 3;
                    break;
            }

            var sb = new StringBuilder();
            // Indices 0 to 2 list one line per tier from the row's Count and EPRate lists, joined
            // by newlines with none at the end. Index 3 shows a single theme line built from
            // EPRate[0].
            if (idx < 3)
            {
                int cnt = this.decoData[idx].Count.Count;
                for (int i = 0; i < cnt; i++)
                {
                    sb.Append(L.Format("Harvest.Info.Deco.Detail", this.decoData[idx].Count[i], this.decoData[idx].EPRate[i] - 100));
                    if (i < cnt - 1)
                        sb.Append('\n');
                }
            }
            else
            {
                sb.Append(L.Format("Harvest.Info.Deco.Detail.Theme", this.decoData[idx].EPRate[0] - 100));
            }

            this.BalloonBoostDeco.SetTarget(deco, sb.ToString(), string.Empty);
            this.BalloonBoostDeco.SetFixedHorizontally(true);
            this.BalloonBoostDeco.SetOffsetY(-0.25f);
        }

        public void OnReleaseDeco()
        {
            this.BalloonBoostDeco.SetTarget(null);
        }

        private enum FacilityState
        {
            Installed,
            NotInstalled,
            NotUnlocked
        }
    }
}
