/*
 * A confirmation popup for a special facility purchase that shows a monthly event quest countdown.
 * Start adds OnClose to both buttons, and BuyResourceInit adds BuyResourceSetInfo to OK.
 * BuyResourceSetInfo opens BuyResourceUI with the stored id, price and callbacks. OnClose acts
 * only on its first call: it clears both buttons' handlers and fades the popup out before closing
 * it.
 */
using UnityEngine;
using Melvator.UI.Medium;
using Melvator.Types;
using System.Collections;
using Holoville.HOTween;
using Melvator.Util;

namespace Melvator.UI.Large {
  public class BuySpecialFacilityUI:UIBase {
    bool isClosed;
    public UIButton btnOk;
    public UIButton btnCancel;
    public UILabel timeLabel;
    public UILabel trophyQuestNullLabel;
    string dataId = string.Empty;
    Melvator.UI.small.BuyResourceUI.CallbackDelegate okCallback;
    Melvator.UI.small.BuyResourceUI.CallbackDelegate failCallback;
    int needPrice = 0;

    public EventDelegate OkCallback {
      // These setters add to the button's list rather than replacing what is already there.
      set { btnOk.onClick.Add(value); }
    }

    public EventDelegate CancelCallback {
      set { btnCancel.onClick.Add(value); }
    }

    void Start() {
      this.btnCancel.onClick.Add(new EventDelegate(this.OnClose));
      this.btnOk.onClick.Add(new EventDelegate(this.OnClose));

      if (trophyQuestNullLabel != null) {
        trophyQuestNullLabel.gameObject.SetActive(false);
      }

      StartCoroutine(TimeCoroutine());
    }

    IEnumerator TimeCoroutine() {
      // Ticks once a second until the label is gone or the text comes back empty.
      while (timeLabel != null) {
        timeLabel.text = StaticObjects.Instance.EventQuestMonthlyRemainTimeStr;

        // Empty text means there is no countdown: the time label hides, the placeholder label
        // shows and the loop ends.
        if (string.IsNullOrEmpty(timeLabel.text)) {
          timeLabel.gameObject.SetActive(false);
          if (trophyQuestNullLabel != null) {
            trophyQuestNullLabel.gameObject.SetActive(true);
          }
          break;
        }

        yield return new WaitForSeconds(1.0f);
      }
    }

    IEnumerator OnCloseCoroutine() {
      var scale = gameObject.GetComponent<TweenScale>();
      scale.PlayForward();

      // The fade length matches the 0.2 second wait, so Close runs after the panel has faded out.
      HOTween.To(gameObject.GetComponent<UIPanel>(),0.2f,"alpha",0f,false,EaseType.Linear,0f);
      yield return new WaitForSeconds(0.2f);
      UIManager.Instance.Close(this);
    }
    public void OnClose() {
      // Both buttons call OnClose, so this guard keeps the fade coroutine from starting twice.
      if (this.isClosed) {
        return;
      }
      this.isClosed = true;

      // Clearing the handlers stops further clicks from firing during the fade.
      this.btnCancel.onClick.Clear();
      this.btnOk.onClick.Clear();

      StartCoroutine(OnCloseCoroutine());
    }
    public override void OnBackBtn() {
      this.OnClose();
    }
    public void BuyResourceInit(string dataId,Melvator.UI.small.BuyResourceUI.CallbackDelegate okCallback,Melvator.UI.small.BuyResourceUI.CallbackDelegate failCallback,int needPrice) {
      this.dataId = dataId;
      this.okCallback = okCallback;
      this.failCallback = failCallback;
      this.needPrice = needPrice;
      // Must run before OK is clicked; the stored values are read only when BuyResourceSetInfo
      // opens the next popup.
      this.OkCallback = new EventDelegate(this.BuyResourceSetInfo);
    }

    void BuyResourceSetInfo() {
      var ui = UIManager.Instance.Open<global::Melvator.UI.small.BuyResourceUI>();
      if (ui != null) {
        ui.Show("10100000",needPrice,"Farm.Facility");
        ui.SetInfo(this.dataId,this.okCallback,this.failCallback);
      }
    }
  }
}
