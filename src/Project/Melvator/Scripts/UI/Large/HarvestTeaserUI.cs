/*
 * Shows the harvest event's teaser screen while the event is in its teaser phase: banner, event
 * period and a clock that refreshes every five seconds. Start runs as a coroutine and closes the
 * screen at once outside the teaser phase. It reloads master data through NetworkBehaviour when
 * the event's settings are not yet present, and closes the screen as soon as the event state moves
 * past Teaser.
 */
using System.Collections;

using Melvator.Data;
using Melvator.Farm;
using Melvator.Helper;
using Melvator.Network;
using Melvator.Struct;
using Melvator.Util;

namespace Melvator.UI.Large
{
// 収穫イベント ティザー UI.
    public class HarvestTeaserUI : UIBase
    {
        public UILabel LabelTimeNow;
        public UILabel LabelPeriod;
        public UnityEngine.GameObject BannerImage;

        public void Close()
        {
            UIManager.Instance.Close(this);
        }


        private IEnumerator Start()
        {
            var eventInfo = User.Instance.HarvestInfo;
            if (eventInfo.State != EventState.Teaser)
            {
                this.Close();
                yield break;
            }

            // バナー.
            Profile.SetImageByMapping(this, this.BannerImage, KeyCombineHelper.GetKeyHarvestBannerMain(eventInfo.Number.ToString()), null);

            // マスター情報.
            if ( !EventConstData.Instance.HarvestSetting.ContainsKey(eventInfo.Number))
            {
                // Runs the refresh on NetworkBehaviour and waits for it to finish, so that
                // HarvestSetting can then be indexed by the event number.
                yield return NetworkBehaviour.Instance.StartCoroutine ( LoginHelper.RefreshMasterData(null));
            }
            var eventData = EventConstData.Instance.HarvestSetting[eventInfo.Number];


            // イベント期間.
            var startDate = System.DateTime.Parse(eventData.StartDate).ToLocalTime();
            var startDateStr = string.Format("{0} {1}", L.Format("Time.MonthDay", startDate.Month, startDate.Day), startDate.ToString("HH:mm"));
            var endDate = System.DateTime.Parse(eventData.EndDate).ToLocalTime();
            var endDateStr = string.Format("{0} {1}", L.Format("Time.MonthDay", endDate.Month, endDate.Day), endDate.ToString("HH:mm"));
            this.LabelPeriod.text = string.Format("{0} ~ {1}", startDateStr, endDateStr);

            // 現在時刻更新.
            while (true)
            {
                // Checked every 5 seconds; once the state leaves Teaser, the loop ends and the
                // screen closes.
                if (User.Instance.HarvestInfo.State != EventState.Teaser)
                {
                    break;
                }
                var now = Timer.LocalNow();
                this.LabelTimeNow.text = string.Format("{0} : {1} {2}", L.Get("Label.Time.Now", true), L.Format("Time.MonthDay", now.Month, now.Day), now.ToString("HH:mm"));
                
                yield return new UnityEngine.WaitForSeconds(5.0f);
            }

            this.Close();
        }
    }
}
