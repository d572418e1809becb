/*
 * A debug screen that lists every deco facility id, filters the ids by substring and sends the
 * selected ones to the server in one cheat action. Two statics outlive the screen: the scroll
 * position saved on close and restored on the next Start, and the IsOld flag toggled by CheckOld.
 * InitSlot and SearchInitSlot both tick slots whose id is in SelectedDecoIds. Which of the two
 * maps rows depends on whether a search has run.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Melvator.Action;
using Melvator.Data;
using Melvator.Farm;
using Melvator.GameAction.Debug;
using Melvator.Response;
using Melvator.Types;
using Melvator.UI.Slot;
using UnityEngine;

namespace Melvator.UI.Large {
  public class CheatDecoUI:UIBase {
    public ScrollList list;
    /// <summary>
    /// Cleared in Start, so selections do not carry over to a new opening.
    /// </summary>
    public List<string> SelectedDecoIds;
    private List<string> decoIds;
    private List<string> searchData;
    public GameObject OldWayCheckIcon;
    public bool IsOld {
      get { return CheatDecoUI.isOld; }
      set {
        CheatDecoUI.isOld = value;
        if (this.OldWayCheckIcon != null) {
          this.OldWayCheckIcon.SetActive(CheatDecoUI.isOld);
        }
      }
    }
    static Vector3 scrollPos = Vector3.zero;
    /// <summary>
    /// Static, so the toggle survives closing and reopening the screen.
    /// </summary>
    static bool isOld = false;

    public override void OnBackBtn() {
      this.OnClose();
    }

    public void OnClose() {
      scrollPos = list.transform.localPosition;
      UIManager.Instance.Close(this);
    }

    IEnumerator Start() {
      decoIds = new List<string>();
      searchData = new List<string>();
      SelectedDecoIds = new List<string>();

      if (this.OldWayCheckIcon != null) {
        this.OldWayCheckIcon.SetActive(IsOld);
      }

      var data = ConstData.Instance.Facility;

      foreach (var pair in data) {
        if (pair.Value.Type == FacilityType.Deco) {
          decoIds.Add(pair.Key);
        }
      }
      list.Init(decoIds.Count,InitSlot);
      // Waits a frame so the list is built before SpringPanel scrolls it back.
      yield return null;

      // A y of zero is treated as no saved position.
      if (scrollPos.y != 0) {
        SpringPanel.Begin(list.gameObject,scrollPos,10);
      }
    }

    void InitSlot(ScrollListItem item,int index) {
      var slot = item as CheatDecoSlot;
      slot.DecoId = decoIds[index];
      if (slot.Checkicon != null)
        slot.Checkicon.gameObject.SetActive(SelectedDecoIds.Contains(slot.DecoId));
    }

    public void SearchDecoById(UILabel input) {
      input.text = input.text.Trim();
      StartCoroutine(Search(input.text));
    }

    IEnumerator Search(string by) {
      // Plain substring match; an empty query matches every id.
      searchData = decoIds.Where(x => x.IndexOf(by) != -1).ToList();
      // Re-initializes the list with the filtered ids, so from now on rows are mapped by
      // SearchInitSlot.
      list.Init(searchData.Count,SearchInitSlot);
      yield return null;
    }

    void SearchInitSlot(ScrollListItem item,int index) {
      var slot = item as CheatDecoSlot;
      slot.DecoId = searchData[index];
      if (slot.Checkicon != null)
        slot.Checkicon.gameObject.SetActive(SelectedDecoIds.Contains(slot.DecoId));
    }

    public void EarnDeco() {
      StartCoroutine(EarnDecoCheat());
    }

    public IEnumerator EarnDecoCheat(string decoId = null) {
      // The extra id is appended to the selection, so it is sent even if it was not ticked, and a
      // repeat is not filtered out.
      if (!string.IsNullOrEmpty(decoId))
        this.SelectedDecoIds.Add(decoId);
      UIManager.Instance.ShowIndicator();
      var helper = new ActionHelper<global::Melvator.Response.ResponseBase>(new CheatAction(User.Instance.Context,CheatAction.CheatType.EarnDeco,this.SelectedDecoIds.ToArray()) { GameObject = this.gameObject });
      yield return helper.StartCoroutine();
      UIManager.Instance.HideIndicator();

      // Closes once the request finishes, whatever its outcome.
      OnClose();
    }

    public void CheckOld() {
      this.IsOld = !IsOld;
    }
  }
}
