/*
 * Shows the private message board of the farm being viewed, fetching its entries through an
 * ActionHelper and feeding them into a ScrollList. Start resets state and starts LoadData, whose
 * response goes through UpdateBoardList. That method merges sender info, sorts notices first,
 * decides how many rows are visible and stores the newest id. Slots call back into RemoveArticle
 * and ChangeNotice, which edit boardList in place and redraw it. IsLoading keeps fetches from
 * overlapping.
 */
namespace Melvator.UI.Large {
  using UnityEngine;
  using System.Collections;
  using Melvator.Struct;
  using Melvator.Types;
  using Melvator.Util;
  using Melvator.Farm;
  using Melvator.Schema;
  using Melvator.Response;
  using Melvator.GameAction.Board;
  using Melvator.UI.Slot;
  using Melvator.Action;
  using Melvator.UI.small;
  using System.Linq;
  using System.Collections.Generic;

  public class BoardUI:UIBase {
    public UILabel labelChannel;
    public UIInput inputChannel;
    public UIButton btnChannel;
    public List<GameObject> tabs;
    public UILabel labelTab;
    public ScrollList list;
    public LoadingSpin spin;
    public GameObject ProfileObject;
    public GameObject Scrollbar;
    public UILabel LabelNoList;
    public bool IsLoading;
    public bool IsLast;
    /// <summary>
    /// Full sorted list from the last fetch; only the first privateListCount entries are shown.
    /// </summary>
    List<BoardInfo> boardList;
    int privateListCount;
    /// <summary>
    /// Sender profiles keyed by SenderUserId and merged across fetches; when a key repeats, the
    /// value stored first is kept.
    /// </summary>
    Dictionary<string,UserPartInfo> userInfo;
    /// <summary>
    /// Largest Id in boardList, or -1 when the list is empty; handed to BoardWriteUI when writing.
    /// </summary>
    long lastId;

    public bool IsMyBoard {
      get { return !User.Instance.IsVisiting; }
    }

    public void OnClose() {
      UIManager.Instance.Close(this);
    }
    void Start() {
      IsLoading = false;
      IsLast = false;
      boardList = new List<BoardInfo>();
      privateListCount = 0;
      userInfo = new Dictionary<string,UserPartInfo>();
      lastId = -1;
      // Starts with zero rows; rows appear once the fetch in LoadData fills boardList.
      list.Init(0,InitSlot);

      UserSchema user = User.Instance.CurrentFarmUser;
      this.labelTab.text = user.Info.Name;

      if (!User.Instance.IsVisiting) {
        Profile.SetProfile(this,ProfileObject,user.Info.ProfileUrl);
      }
      else {
        Profile.SetProfile(this,ProfileObject,user.Info.ProfileUrl,user.UserId,true);
      }

      StartCoroutine(this.LoadData(true));
    }
    public IEnumerator LoadData(bool needToLoad) {
      // A second call while a fetch is running returns at once instead of queueing.
      if (IsLoading) yield break;
      IsLoading = true;

      if (needToLoad) {
        UIManager.Instance.ShowIndicator();
        var receiverUserId = User.Instance.CurrentFarmUser.UserId;
        var helper = new ActionHelper<ResponseBoardList>(new PrivateBoardFetchAction(User.Instance.Context,receiverUserId,-1) { GameObject = this.gameObject });
        yield return helper.StartCoroutine(response => {
          UIManager.Instance.HideIndicator();
          UpdateBoardList(helper.Response);
          return true;
        },
          response => {
          UIManager.Instance.HideIndicator();
          // On failure, the empty-list label follows whatever was already visible.
          LabelNoList.gameObject.SetActive(this.privateListCount <= 0);
          return false;
        });
      }
      else {
        // With no fetch, the call only widens the visible window over the list already held, by
        // Define.BoardListCount rows.
        UpdateBoardList(null,null,false);
      }
      IsLoading = false;

    }
    void InitSlot(ScrollListItem item,int index) {
      var slot = item as BoardSlot;
      var info = boardList[index];
      var uInfo = (userInfo.ContainsKey(info.SenderUserId)) ? userInfo[info.SenderUserId] : null;
      // True only for the last visible row while hidden entries remain; for example, with 20 rows
      // visible and IsLast false, index 19 gets true and indices 0 to 18 get false.
      bool isLoadNext = !IsLast;
      if (isLoadNext)
        isLoadNext = index >= privateListCount - 1;

      slot.Init(index,isLoadNext,info,uInfo,this);
    }
    public void UpdateBoardList(ResponseBoardList response) {
      this.UpdateBoardList(response.BoardLists,response.UserInfo,true);
    }

    public void UpdateBoardList(List<BoardInfo> addedList,Dictionary<string,UserPartInfo> addedUserInfo,bool isNew) {
      var addedBoardCount = 0;
      if (addedList != null) {
        addedBoardCount = addedList.Count;
        // A non-null list replaces the old one instead of being appended to it.
        boardList = addedList;
      }
      if (addedUserInfo != null) {
        foreach (var kv in addedUserInfo) {
          if (!userInfo.ContainsKey(kv.Key))
            userInfo.Add(kv.Key,kv.Value);
        }
      }

      // Notices come before every other type, and within each group higher Ids come first.
      boardList.Sort((x,y) =>
        // 1. 공지사항
        {
        if (x.Type == PrivateBoardType.Notice && y.Type != PrivateBoardType.Notice) {
          return -1;
        }
        else if (x.Type != PrivateBoardType.Notice && y.Type == PrivateBoardType.Notice) {
          return 1;
        }
        // 2. 등록일순
        return y.Id.CompareTo(x.Id);
      });


      LabelNoList.gameObject.SetActive(this.boardList.Count <= 0);

      if (boardList.Count > 0) {
        // A fresh list adds its own length, which after the clamp shows all of it, while paging
        // adds one page. For example, with 45 entries and 20 visible, isNew true gives 20 + 45 =
        // 65, clamped to 45, so IsLast is true. Paging with a page size of 20 gives 40, so IsLast
        // stays false.
        int addedCount = (isNew) ? addedBoardCount : Define.BoardListCount;
        this.privateListCount += addedCount;
        this.privateListCount = Mathf.Min(this.privateListCount,this.boardList.Count);

        this.IsLast = this.privateListCount >= this.boardList.Count;
        list.UpdateData(privateListCount,isNew);
      }

      this.lastId = this.GetLastId();

      if (!User.Instance.IsVisiting) {
        // Only the player's own board records the newest id, under a key prefixed with the
        // player's user id.
        PlayerPrefs.SetString(string.Format("{0}.{1}",User.Instance.UserId,"PollingPrivateBoardLastId"),this.lastId.ToString());
        PlayerPrefs.Save();
      }
    }


    long GetLastId() {
      var retVal = -1L;
      if (boardList.Count > 0) {
        for (int i = 0; i < boardList.Count; i++) {
          if (boardList[i].Id > retVal) {
            retVal = boardList[i].Id;
          }
        }
      }
      return retVal;
    }

    /// <summary>
    /// index must be a position in boardList; it matches slot order because InitSlot maps row i to
    /// boardList[i].
    /// </summary>
    public void RemoveArticle(int index) {
      this.boardList.RemoveAt(index);
      this.privateListCount--;
      list.UpdateData(privateListCount,false);

      this.LabelNoList.gameObject.SetActive(this.privateListCount <= 0 || !(this.boardList.Count > 0));
    }

    public void OnBoardWrite() {
      var ui = UIManager.Instance.Open<global::Melvator.UI.small.BoardWriteUI>();

      if (ui != null) {
        ui.SetInfo(this,this.lastId);
      }
    }

    public void OnBoardRefresh() {
      StartCoroutine(this.LoadData(true));
    }

    public void ChangeNotice(BoardInfo boardInfo) {

      // Demotes every other notice to Normal, so only the passed entry can keep the Notice type;
      // the passed entry itself is not changed here.
      for (int i = 0; i < this.boardList.Count; i++) {
        if (this.boardList[i].Id != boardInfo.Id &&
          this.boardList[i].Type == PrivateBoardType.Notice) {
          this.boardList[i].Type = PrivateBoardType.Normal;
        }

      }
      // isNew with no added list adds zero rows, so this only re-sorts and redraws the current
      // window.
      this.UpdateBoardList(null,null,true);
    }
  }
}
