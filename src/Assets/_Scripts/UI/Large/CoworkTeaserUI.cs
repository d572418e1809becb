/*
 * Shows the cowork teaser screen before an event opens, with a banner, the event period and a
 * clock. Start runs as a coroutine and closes the screen unless the event state is Teaser. If the
 * event's setting is missing, it refreshes master data once and closes if the setting is still
 * missing. It then redraws the current local time every five seconds until the event state leaves
 * Teaser, and then closes itself.
 */
using UnityEngine;
using System;
using System.Collections;

using Melvator.Farm;
using Melvator.UI.Screen;
using Melvator.Data;
using Melvator.Util;
using Melvator.Network;
using Melvator.Helper;
using Melvator.Struct;

namespace Melvator.UI.Large
{
    public class CoworkTeaserUI : UIBase
    {
        public UILabel LabelTimeNow;
        public UILabel LabelPeriod;
        public GameObject BannerImage;

        #region UI Control

        public void Close()
        {
            UIManager.Instance.Close(this, string.Empty);
        }

        #endregion

        #region Unity Method

        IEnumerator Start()
        {
            EventInfo eventInfo = User.Instance.EventCoworkInfo;
            if (eventInfo.State != EventState.Teaser)
            {
                Close();
                yield break;
            }

            Profile.SetImageByMapping(this, BannerImage, KeyCombineHelper.GetKeyCoworkBannerMain(eventInfo.Number.ToString()));

            CoworkSettingData eventData;
            if (!EventConstData.Instance.CoworkSetting.TryGetValue(eventInfo.Number, out eventData))
            {
                // Waits for the master data refresh, which runs on NetworkBehaviour's coroutine
                // runner, and then repeats the lookup once.
                yield return NetworkBehaviour.Instance.StartCoroutine(LoginHelper.RefreshMasterData(null));

                if (!EventConstData.Instance.CoworkSetting.TryGetValue(eventInfo.Number, out eventData))
                {
                    Close();
                    yield break;
                }
            }

            DateTime sd = DateTime.Parse(eventData.StartDate).ToLocalTime();
            string startDate = string.Format("{0} {1}", L.Format("Time.MonthDay", sd.Month, sd.Day), sd.ToString("HH:mm"));
            DateTime ed = DateTime.Parse(eventData.EndDate).ToLocalTime();
            string endDate = string.Format("{0} {1}", L.Format("Time.MonthDay", ed.Month, ed.Day), ed.ToString("HH:mm"));
            LabelPeriod.text = string.Format("{0} ~ {1}", startDate, endDate);

            // The live event state is checked on every pass, so the screen closes at most about
            // five seconds after the teaser phase ends.
            while (true)
            {
                if (User.Instance.EventCoworkInfo.State != EventState.Teaser)
                {
                    break;
                }

                DateTime localNow = Timer.LocalNow();
                LabelTimeNow.text = string.Format("{0} : {1} {2}", L.Get("Label.Time.Now", true), L.Format("Time.MonthDay", localNow.Month, localNow.Day), localNow.ToString("HH:mm"));

                yield return new WaitForSeconds(5f);
            }

            Close();
        }

        #endregion
    }
}
