/*
 * Lists gacha campaigns as slots and drives the list, guide, detail and preview panels of one
 * screen. Start runs FetchData first, because the tutorial check, the slot loop and every
 * index-based handler read the sorted dataAll it builds. Each slot receives its list index, and
 * OnShowDetail, OnShowPreview and GetGachaData use that index to look back into dataAll, so the
 * order set by the DisplayOrder sort is the key they share. OnBackBtn skips a running draw
 * animation or closes whichever panel is open before it falls through to the base back behaviour.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Melvator.Action;
using Melvator.UI.Large;
using Melvator.Data;
using Melvator.Response;
using Melvator.UI.Screen;
using Melvator.Farm;
using Melvator.GameAction.Gacha;
using Melvator.Struct;
using Melvator.UI.Slot;
using UnityEngine;
using Melvator.Tutorial;
using Melvator.Util;

namespace Melvator.UI.Large
{
    /// <summary>
    /// One list row's data: the campaign record, whether its close time has passed, and the close
    /// date as a short date string that is used to test for a deadline today.
    /// </summary>
    public class GachaSlotData
    {
        public GachaData Data { get; set; }

        public bool IsClosed { get; set; }

        public string Close { get; set; }
    }

    public class GachaUI : UIBase
    {
        public UILabel LabelTitle;

        public GameObject ContainerPreview;
        public GameObject ContainerPreviewBg;
        public GameObject PreviewImage;
        public UILabel LabelThemeName1;
        public UILabel LabelThemeName2;

        public GameObject ContainerList;

        public UIGrid ListGrid;
        public GameObject ListSlotPrefab;

        public GameObject GuideBannerImage;
        public GameObject LabelGuide1;
        public GameObject LabelGuide2;

        public GachaContentSlot ContentSlot;

        public GameObject ContentGuideSlot;

        public UILabel LabelTicketOwnCount;

        public GameObject Npc;

        private List<GachaSlotData> dataAll;

        /// <summary>
        /// Checks run in priority order so one back press undoes only the topmost state: a running
        /// draw is skipped, then preview, guide and detail are closed in that order, and only when
        /// none is open does the screen itself go back.
        /// </summary>
        public override void OnBackBtn()
        {            
            if (Farm.Farm.Instance.GachaManager != null && Farm.Farm.Instance.GachaManager.IsDoingGacha)
            {
                if (this.ContentSlot != null)
                {
                    this.ContentSlot.SetGachaAnimSkipTrigger();
                }
            }
            else if (ContainerPreview.activeSelf)
            {
                OnClosePreview();
            }
            else if (this.ContentGuideSlot.activeSelf)
            {
                OnCloseGuide();
            }
            else if (ContentSlot.gameObject.activeSelf)
            {
                OnCloseDetail();
            }
            else
            {
                base.OnBackBtn();
            }
        }

        public void OnClose()
        {
            UIManager.Instance.Close(this);
        }

        IEnumerator Start()
        {
            FetchData();
            Melvator.Tutorial.Tutorial.Instance.CheckGachaTutorial(GetFirstOpenGachaId());
            yield return null;

            Util.Profile.SetImageByMapping(this, GuideBannerImage, "GachaGuide");

            if (SDKTypeUtil.GetSdkType() == SDKType.GLOBAL)
            {
                if (this.LabelGuide1 != null && this.LabelGuide2 != null)
                {
                    LabelGuide1.SetActive(true);
                    LabelGuide2.SetActive(true);
                }
            }
            
            // Dates are compared as short date strings, so the deadline badge shows when the close
            // date's calendar day formats the same as today's.
            string today = DateTime.Today.ToShortDateString();

            // At least three rows are always built; for example, with one campaign, rows 1 and 2
            // become placeholders that get null data and are marked closed.
            int listCount = Mathf.Max(3, this.dataAll.Count);

            for (int i = 0; i < listCount; ++i)
            {
                GameObject slotPrefab = NGUITools.AddChild(this.ListGrid.gameObject, this.ListSlotPrefab);
                slotPrefab.SetActive(true);
                GachaSlot slot = slotPrefab.GetComponent<GachaSlot>();


                if(i < this.dataAll.Count)
                {
                    // The deadline badge needs the campaign to be still open and to close today.
                    bool showDeadLine = !dataAll[i].IsClosed && today.Equals(dataAll[i].Close);

                    slot.Init(this, this.dataAll[i].Data, i, this.dataAll[i].IsClosed, false, showDeadLine);
                }
                else
                {
                    slot.Init(this, null, i, true, true, false);
                }

                
            }

            ListGrid.Reposition();

            yield return null;

            LabelTicketOwnCount.text = User.Instance.Info.GachaTicket.ToString();

            DestroyGachaIndicator();
        }

        private void DestroyGachaIndicator()
        {
            // Takes the first placed facility whose data id matches the gacha facility and removes
            // its indicator; it returns quietly when none is placed or the facility has no
            // BasicObj.
            Facility facility = Farm.Farm.Instance.Terrain.Facilities.Values.Where(x => x.DataId == Define.GachaId).FirstOrDefault();
            if (facility == null)
                return;

            BasicObj basicObj = facility.GetComponent<BasicObj>();
            if (basicObj == null)
                return;
            basicObj.DestroyIndicator();
        }

        /// <summary>
        /// Keeps a campaign only while open &lt; now &lt; disappear, and marks it closed once close
        /// &lt;= now. For example, with open on day 1, close on day 10 and disappear on day 15, on
        /// day 12 it is listed but closed, and on day 15 it is gone. DateTime.Parse throws on a
        /// malformed date string.
        /// </summary>
        private void FetchData()
        {
            DateTime now = Util.Timer.UtcNow();

            this.dataAll = new List<GachaSlotData>();

            foreach (var data in ConstData.Instance.Gacha)
            {
                DateTime open = DateTime.Parse(data.Value.OpenDate);
                DateTime close = DateTime.Parse(data.Value.CloseDate);
                DateTime disappear = DateTime.Parse(data.Value.DisappearDate);
                                
                if (open < now && now < disappear)
                {
                    dataAll.Add(new GachaSlotData { Data = data.Value, IsClosed = close <= now, Close = close.ToShortDateString() });
                }
            }

            // Ascending DisplayOrder; this order defines the indices handed to slots and used by
            // every index-based handler.
            this.dataAll.Sort((x, y) => x.Data.DisplayOrder.CompareTo(y.Data.DisplayOrder));
        }

        /// <summary>
        /// Returns the id of the first open campaign in display order, or null when none is listed
        /// or all listed ones are closed.
        /// </summary>
        private string GetFirstOpenGachaId()
        {
            for (int i = 0; i < this.dataAll.Count; ++i)
            {
                if (dataAll[i].IsClosed == false && dataAll[i].Data != null)
                {
                    return dataAll[i].Data.Id;
                }
            }
            return null;
        }

        public void OnShowGuide()
        {
            this.ContainerList.SetActive(false);
            this.ContentGuideSlot.SetActive(true);

            LabelTitle.text = L.Get("Title.Gacha.Guide");
        }

        public void OnCloseGuide()
        {
            this.ContainerList.SetActive(true);
            this.ContentGuideSlot.SetActive(false);

            LabelTitle.text = L.Get("Title.Gacha");
        }

        /// <summary>
        /// index must lie within dataAll; placeholder row indices lie past its end.
        /// </summary>
        public void OnShowDetail(int index)
        {
            this.ContainerList.SetActive(false);
            this.ContentSlot.Init(this, this.dataAll[index].Data, this.dataAll[index].IsClosed, index);
        }

        public void OnCloseDetail()
        {
            this.ContainerList.SetActive(true);
            this.ContentSlot.gameObject.SetActive(false);
        }

        public void OnShowPreview(int index)
        {
            ContainerPreview.SetActive(true);
            ContainerPreviewBg.SetActive(true);

            // The tween is rewound before playing so the scale-in restarts from its first frame on
            // every open.
            TweenScale tween = ContainerPreview.GetComponent<TweenScale>();
            tween.ResetToBeginning();
            tween.PlayForward();

            GachaData data = this.dataAll[index].Data;
            Profile.SetImageByMapping(this, PreviewImage, data.BigImgFilename);

            if (SDKTypeUtil.GetSdkType() == SDKType.GLOBAL)
            {
                if (this.LabelThemeName1 != null && this.LabelThemeName2 != null)
                {
                    this.LabelThemeName1.gameObject.SetActive(true);
                    this.LabelThemeName2.gameObject.SetActive(true);

                    this.LabelThemeName1.text = L.Get(string.Format("GachaId.Colored.{0}", data.Id));
                    this.LabelThemeName2.text = L.Get(string.Format("GachaId.Colored.{0}", data.Id));

                    Color LabelColor;

                    // A '#' is prepended to the stored colours before parsing; a failed parse
                    // leaves the label's previous effect colour in place.
                    if (ColorUtility.TryParseHtmlString("#" + data.EffectColor1, out LabelColor))
                    {
                        this.LabelThemeName1.effectColor = LabelColor;
                    }

                    if (ColorUtility.TryParseHtmlString("#" + data.EffectColor2, out LabelColor))
                    {
                        this.LabelThemeName2.effectColor = LabelColor;
                    }
                }
            }
        }

        public void OnClosePreview()
        {
            ContainerPreview.SetActive(false);
            ContainerPreviewBg.SetActive(false);
        }

        /// <summary>
        /// Returns null for any index outside dataAll, which includes the placeholder rows added
        /// past the campaign count.
        /// </summary>
        public GachaData GetGachaData(int index)
        {
            return (0 <= index && index < this.dataAll.Count) ? this.dataAll[index].Data : null;
        }
    }
}
