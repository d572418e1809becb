/*
 * Teaser popup for a facility that is still locked, showing its illustration, name and
 * unlock-level text. Init loads the texture from UI/Texture/<filename>.png. If the texture is
 * missing, the popup closes at once and only a floating message with the required level is shown.
 */
using UnityEngine;
using Melvator.Data;

namespace Melvator.UI.Medium
{
    public class PopupTeaserUI : UIBase
    {
        public UILabel Title;
        public UITexture Illust;
        public UILabel Label;

        public void Close()
        {
            UIManager.Instance.Close(this);
        }

        public void Init(string dataId, int unlockLevel, string filename)
        {
            var path = string.Format("UI/Texture/{0}.png", filename);
            this.Illust.mainTexture = Assets.Load<Texture2D>(path);
            if (this.Illust.mainTexture == null)
            {
                // イラストがない場合はポップアップ表示しない
                Close();
                Screen.FloatingMessage.Create(L.Format("Tooltip.Open.RequireUserLevel", unlockLevel));
                return;
            }
            this.Title.text = L.Facility(dataId);
            // The text key is OpenLevel. followed by the data id, formatted with unlockLevel.
            this.Label.text = L.Format(string.Format("OpenLevel.{0}", dataId), unlockLevel);
        }
    }
}
