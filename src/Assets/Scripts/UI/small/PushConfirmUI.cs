/*
 * Push permission popup opened by PushConfirmChecker. OK turns on every notification category in
 * PlayerPrefs and stops future asking, while Reject counts refusals on Android. Both buttons clear
 * PushConfirmChecker.IsOpened so that it can be opened again.
 */
using Melvator.UnityUtils;
using UnityEngine;

public class PushConfirmUI : Melvator.UI.UIBase
{
    public UILabel label;

    public void OnOk()
    {
        PlayerPrefs.SetInt("IsNoticeField", 1);
        PlayerPrefs.SetInt("IsNoticeLivestock", 1);
        PlayerPrefs.SetInt("IsNoticeFactoryItem", 1);
        PlayerPrefs.SetInt("IsNoticeSpecialFactoryItem", 1);
        PlayerPrefs.SetInt("IsNoticeFacility", 1);
        PlayerPrefs.SetInt("IsNoticeAdv", 1);
        PlayerPrefs.SetInt("IsNoticeEvent", 1);
        PlayerPrefs.SetInt("IsNoticeGeneral", 1);

        PlayerPrefs.Save();
        GameSettings.IsEndAskPush = true;
        PushConfirmChecker.IsOpened = false;
        Melvator.UI.UIManager.Instance.Close(this);
    }

    public void OnReject()
    {
        if (Melvator.Version.OSType == Melvator.Types.OSType.Android)
        {
            GameSettings.PushRejectCount++;
            // With AosMaxRejectCount at 5, asking ends on the sixth rejection, since the count has
            // to exceed 5.
            if (GameSettings.PushRejectCount > PushConfirmChecker.AosMaxRejectCount)
            {
                GameSettings.IsEndAskPush = true;
            }
        }

        PushConfirmChecker.IsOpened = false;
        Melvator.UI.UIManager.Instance.Close(this);
    }
    public void SetLabel(string str)
    {
        if (label == null)
            return;

        label.text = str;
    }
}
