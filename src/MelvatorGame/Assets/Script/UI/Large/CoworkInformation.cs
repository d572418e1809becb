/*
 * Information tab content. LoadData runs once per instance: it reads the cowork settings for the
 * event number and requests the main banner image. When the image is set, Callback shows the story
 * button only in the Main phase and starts the layout. The layout waits a frame, repositions the
 * sub table, sizes the dynamic background to that table's height plus 50, waits another frame, and
 * then repositions the main table.
 */
using UnityEngine;
using System.Collections;
using Melvator.Farm;
using Melvator.Data;
using Melvator.Struct;
using Melvator.Util;

namespace Melvator.UI.Large
{
    public class CoworkInformation : MonoBehaviour
    {
        public UITable TableMain;
        public GameObject MainImage;
        public GameObject BtnStory;

        public UISprite BgDynamic;
        public UITable TableSub;

        private bool isLoaded;
        private EventInfo eventInfo;
        private CoworkSettingData eventData;

        public void LoadData()
        {
            if (isLoaded) return;
            isLoaded = true;
            eventInfo = User.Instance.EventCoworkInfo;
            eventData = EventConstData.Instance.CoworkSetting[eventInfo.Number];
            Profile.SetImageByMapping(this, MainImage, KeyCombineHelper.GetKeyCoworkBannerMain(eventData.Id), new EventDelegate(Callback));
        }

        private void Callback()
        {
            BtnStory.SetActive(eventInfo.State == EventState.Main);
            StartCoroutine(TableReposition());
        }

        private IEnumerator TableReposition()
        {
            yield return null;
            TableSub.Reposition();
            // The background grows with the sub table; content 300 high gives a background 350
            // high.
            BgDynamic.height = (int)NGUIMath.CalculateRelativeWidgetBounds(TableSub.transform).size.y + 50;
            yield return null;
            TableMain.Reposition();
        }
    }
}
