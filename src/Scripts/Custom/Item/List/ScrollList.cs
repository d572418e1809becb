/*
 * Shows a long data list through a small, recycled pool of item objects under an NGUI scroll view.
 * Init measures one cell from TemplatePrefab, resets the view, creates enough items to cover the
 * panel plus one spare line, and numbers them from zero. Two empty placeholder widgets at the
 * first and last cell positions make the content bounds, and so the scrollbars, span every entry.
 * Each frame, Update compares the view's offset from its reset position with the last offset. It
 * moves whole lines between the ends of the pool, re-indexes them and calls the callback to refill
 * them. Nothing happens until Init has run.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[RequireComponent(typeof(UIScrollView))]
public class ScrollList : MonoBehaviour
{
    /// <summary>
    /// Called when a pooled item takes an in-range data index; the receiver fills that item for
    /// that index.
    /// </summary>
    public delegate void ChangeIndexDelegate(ScrollListItem item, int index);

    public GameObject TemplatePrefab;

    /// <summary>
    /// 항목의 줄 개수
    /// </summary>
    public int LineCount = 1;
    /// <summary>
    /// Passed as the children flag of the cell measurement; Awake sets it to true, so change it
    /// after Awake and before Init for it to count.
    /// </summary>
    public bool ConsiderChildrenBounds
    {
        get;
        set;
    }

    public UIScrollView scrollView;

    private int itemCount;
    private Vector3 itemSize;
    /// <summary>
    /// Pool kept in ascending Index order by the recycling methods, so Head and Tail hold the
    /// lowest and highest indices.
    /// </summary>
    private List<ScrollListItem> mList = new List<ScrollListItem>();
    /// <summary>
    /// Scroll view position recorded after the last repositioning reset; scroll offsets are
    /// measured from it.
    /// </summary>
    private Vector3 mFirstPosition = Vector3.zero;
    private Vector3 mPrevPosition = Vector3.zero;
    private ChangeIndexDelegate mCallback;
    private UIWidget mFirstTemplate;
    private UIWidget mLastTemplate;
    private UIScrollView.Movement arrangement = UIScrollView.Movement.Custom;

    private bool isInitialized;

    void Awake()
    {
        isInitialized = false;
        scrollView = GetComponent<UIScrollView>();
        if (scrollView != null)
        {
            arrangement = scrollView.movement;
        }

        ConsiderChildrenBounds = true;
    }

    /// <summary>
    /// 항목크기에 따른 최대 가로 항목의 개수
    /// </summary>
    private int maxCol
    {
        get
        {
            if (arrangement == UIScrollView.Movement.Vertical)
            {
                return LineCount;
            }
            // Horizontal lists take the columns that fit the panel, rounded up, plus one spare: a
            // 500-wide view with 120-wide cells gives ceil(4.17) + 1 = 6.
            return Mathf.CeilToInt(GetComponent<UIPanel>().GetViewSize().x / itemSize.x) + 1;
        }
    }

    /// <summary>
    /// 항목크기에 따른 최대 세로 항목의 개수
    /// </summary>
    private int maxRow
    {
        get
        {
            if (arrangement == UIScrollView.Movement.Vertical)
            {
                return Mathf.CeilToInt(GetComponent<UIPanel>().GetViewSize().y / itemSize.y) + 1;
            }

            return LineCount;
        }
    }

    public void Init(int count, ChangeIndexDelegate callback, Vector3 cellOffset = new Vector3())
    {
        if (null == scrollView)
        {
            scrollView = GetComponent<UIScrollView>();
            arrangement = scrollView.movement;
        }

        mCallback = callback;
        itemCount = count;

        CalculateCellSize(cellOffset);  //아이템 크기 계산

        SettingScrollView();            //스크롤뷰 계산
        SettingScrollItems();           //스크롤항목 추가 및 계산
        isInitialized = true;
    }

    private void SettingScrollItems()
    {
        // Lines times items per line, e.g. 5 rows of 2 gives 10; repeat calls only add the
        // shortfall and never remove items.
        int val = maxRow * maxCol;

        val = Mathf.Max(val - mList.Count, 0);

        for (int i = 0; i < val; i++)
        {
            AddItem();
        }

        UpdateData(itemCount);

    }

    private void AddItem()
    {
        GameObject go = NGUITools.AddChild(this.gameObject, TemplatePrefab);
        ScrollListItem item = go.GetComponent<ScrollListItem>();
        if (item == null)
        {
            item = go.AddComponent<ScrollListItem>();
        }

        mList.Add(item);
    }

    /// <summary>
    /// 스크롤 항목 내부에 데이터를 삽입.
    /// </summary>
    /// <param name="i"></param>
    /// <param name="item"></param>
    private void SettingItem(int i, ScrollListItem item)
    {
        // The index is stored even for hidden items so pool order holds past the end of the data;
        // only in-range items are shown and passed to the callback stored by Init.
        item.SetIndex(i);
        if (i < itemCount)
        {
            item.gameObject.SetActive(true);
            mCallback(item, i);
        }
        else
        {
            item.gameObject.SetActive(false);    
        }
    }

    private void SettingScrollView()
    {
        scrollView.ResetPosition();
        scrollView.UpdateScrollbars(true);
    }

    private void CalculateCellSize(Vector3 offset)
    {
        itemSize = NGUIMath.CalculateRelativeWidgetBounds(TemplatePrefab.transform, TemplatePrefab.transform, true, ConsiderChildrenBounds).size + offset;
    }

    public void UpdateData(int count)
    {
        UpdateData(count, true);
    }

    /// <summary>
    /// 스크롤 항목 내부 아이템 갱신
    /// </summary>
    /// <param name="count"></param>
    /// <param name="reposition"></param>
    public void UpdateData(int count, bool reposition)
    {
        itemCount = count;

        int max = mList.Count;

        if (reposition)
        {
            // Hands out indices 0, 1, 2 and so on in pool order, showing the start of the data
            // again.
            for (int i = 0; i < max; i++)
            {
                SettingItem(i, mList[i]);
            }
        }
        else
        {
            // Keeps every item's current index and only refreshes its content and visibility.
            for (int i = 0; i < max; i++)
            {
                SettingItem(mList[i].Index, mList[i]);
            }

            mPrevPosition = Vector3.zero;
        }

        SetTemplate(itemCount, reposition); //Fisrt, Last 템플릿 계산

        if (reposition)
        {
            UpdateItemsPosition();  //아이템 위치 갱신
        }
    }

    public void MoveToIndex(int index)
    {
        if(index < 0)
        {
            return;
        }
        UIPanel panel = GetComponent<UIPanel>();
        Vector3 prevItemPos = transform.localPosition;
        Vector3 itemPos = mFirstPosition;
        if(scrollView.movement == UIScrollView.Movement.Vertical)
        {
            // Each index step moves one cell height or width from the reset position; index 3 with
            // 100-high cells raises y by 300.
            itemPos.y += itemSize.y * index;
        }
        else
        {
            itemPos.x -= itemSize.x * index;
        }

        transform.localPosition = itemPos;

        Vector3 deltaPosition = itemPos - prevItemPos;

        // Shifting the clip offset opposite to the move keeps the clip area over the same screen
        // region, so the content appears to scroll.
        Vector2 clipOffset = panel.clipOffset;
        {
            clipOffset.x -= deltaPosition.x;
            clipOffset.y -= deltaPosition.y;
        }
        panel.clipOffset = clipOffset;

        // Makes the following UpdateVisibleItems run its recycling for the jump instead of
        // returning early on an unchanged offset.
        mPrevPosition = new Vector3(-1f, -1f);


        UpdateVisibleItems();

        scrollView.UpdateScrollbars(false);
    }

    private void SetTemplate(int count, bool reposition)
    {
        // Created once and sized to one cell; as children of the scroll content they stretch its
        // bounds from the first entry to the last.
        if (mFirstTemplate == null)
        {
            GameObject go = NGUITools.AddChild(this.gameObject);
            go.name = "first rect";
            mFirstTemplate = go.AddComponent<UIWidget>();
            mFirstTemplate.SetDimensions((int)itemSize.x, (int)itemSize.y);
        }

        if (mLastTemplate == null)
        {
            GameObject go = NGUITools.AddChild(this.gameObject);
            go.name = "last rect";
            mLastTemplate = go.AddComponent<UIWidget>();
            mLastTemplate.SetDimensions((int)itemSize.x, (int)itemSize.y);
        }

        UIPanel viuePanel = scrollView.panel;

        float halfX = 0;
        float halfY = 0;

        if (arrangement == UIScrollView.Movement.Vertical)
        {
            mFirstTemplate.transform.localPosition = new Vector3(halfX - (maxCol - 1f) / 2f * itemSize.x
                + viuePanel.clipSoftness.x, halfY, 0f);

            // The last row is (count - 1) / LineCount, so 10 entries with LineCount 2 put it 4
            // cell heights down; the minimum with the panel-height term keeps short lists spanning
            // the panel height.
            float y = Mathf.Min(halfY - viuePanel.baseClipRegion.w + itemSize.y + viuePanel.clipSoftness.y * 2, halfY - itemSize.y * ((count - 1) / LineCount), 0);

            mLastTemplate.transform.localPosition = new Vector3(halfX + (maxCol - 1f) / 2f * itemSize.x + viuePanel.clipSoftness.x, y);
        }
        else
        {
            mFirstTemplate.transform.localPosition = new Vector3(halfX, halfY - (maxRow - 1f) / 2f * itemSize.y + viuePanel.clipSoftness.x, 0f);

            float x = Mathf.Max(halfX + viuePanel.baseClipRegion.z - itemSize.x - viuePanel.clipSoftness.x * 2,
                        halfX + itemSize.x * ((count - 1) / LineCount), 0);

            mLastTemplate.transform.localPosition = new Vector3(x, halfY + (maxRow - 1f) / 2f * itemSize.y + viuePanel.clipSoftness.x);
        }

        if (reposition)
        {
            // Reset now that the placeholders set the bounds, then record the start position that
            // scroll offsets and MoveToIndex work from.
            scrollView.ResetPosition();
            // 스크롤 중앙을 구하기위해 ~
            mFirstPosition = scrollView.transform.localPosition;
        }

        scrollView.UpdateScrollbars(true);
    }

    private void UpdateItemsPosition()
    {
        float x = 0f;
        float y = 0f;
        UIPanel viuePanel = scrollView.panel;
        if (arrangement == UIScrollView.Movement.Vertical)
        {
            int colMax = maxCol;
            for (int i = 0; i < mList.Count; i++)
            {
                Transform t = mList[i].transform;

                Vector3 pos = Vector3.zero;

                // Rows fill left to right with columns centred on x = 0: with 2 columns and 100 by
                // 100 cells, index 5 is row 2, column 1, at x = 50 plus softness and y = -200.
                int linNumber = mList[i].Index / colMax;
                int colNumber = mList[i].Index - (colMax) * linNumber;

                pos.x += (x + colNumber * itemSize.x) - (colMax - 1f) / 2f * itemSize.x
                        + viuePanel.clipSoftness.x;

                pos.y -= (-y + linNumber * itemSize.y);

                t.localPosition = pos;
                t.name = string.Format("item index:{0}", mList[i].Index);
            }
        }
        else
        {
            int rowMax = maxRow;
            for (int i = 0; i < mList.Count; i++)
            {
                Transform t = mList[i].transform;

                Vector3 pos = Vector3.zero;

                // Horizontal layout goes down each column of rowMax items before moving one cell
                // width right, with the rows centred around y = 0.
                int colNumber = mList[i].Index / rowMax;
                int linNumber = mList[i].Index - (rowMax) * colNumber;

                pos.x += (x + colNumber * itemSize.x);

                pos.y -= -y + linNumber * itemSize.y - (rowMax - 1f) / 2f * itemSize.y
                        + viuePanel.clipSoftness.x;

                t.localPosition = pos;
                t.name = string.Format("item index:{0}", mList[i].Index);
            }
        }

    }

    private void UpdateVisibleItems()
    {
        // Offset from the reset position: revealing later entries makes y grow in vertical lists
        // and x shrink in horizontal ones.
        Vector3 moveSet = (scrollView.transform.localPosition - mFirstPosition);
        if (moveSet == mPrevPosition) return;

        if (arrangement == UIScrollView.Movement.Vertical)
        {
            bool isDown = moveSet.y > mPrevPosition.y;
            if (isDown)
            {
                // While the head line is more than a cell out of view and later entries remain,
                // move it to the end: with 100-high cells, a head at y = 0 and an offset of 150
                // move one line, and the new head at -100 ends the loop.
                while (-Head.transform.localPosition.y + itemSize.y < moveSet.y && Tail != null && Tail.Index < itemCount - 1)
                {
                    HeadToTail();
                }
            }
            else
            {
                UIPanel viuePanel = scrollView.panel;
                // Mirror case: while the tail line lies below the panel's bottom edge plus
                // softness and earlier entries exist, bring it to the front.
                while (moveSet.y + viuePanel.baseClipRegion.w + itemSize.y + viuePanel.clipSoftness.y * 2 < -Tail.transform.localPosition.y + itemSize.y && Head != null && Head.Index > 0)
                {
                    TailToHead();
                }
            }
        }
        else
        {
            bool isRight = moveSet.x < mPrevPosition.x;
            if (isRight)
            {
                while (Head.transform.localPosition.x + itemSize.x < -moveSet.x && Tail != null && Tail.Index < itemCount - 1)
                {
                    HeadToTail();
                }
            }
            else
            {
                UIPanel viuePanel = scrollView.panel;
                if(Tail == null)
                {
                    return;
                }

                while (-moveSet.x + viuePanel.baseClipRegion.z + itemSize.x + viuePanel.clipSoftness.x * 2 < Tail.transform.localPosition.x + itemSize.x && Head != null && Head.Index > 0)
                {
                    TailToHead();
                }
            }
        }

        mPrevPosition = moveSet;
    }

    /// <summary>
    /// 첫번째 아이템
    /// </summary>
    private ScrollListItem Head
    {
        get
        {
            return (mList.Count > 0) ? mList[0] : null;
        }
    }

    /// <summary>
    /// 마지막 아이템
    /// </summary>
    private ScrollListItem Tail
    {
        get
        {
            return (mList.Count > 0) ? mList[mList.Count - 1] : null;
        }
    }

    /// <summary>
    /// Moves one line from the end of the pool to the front with the indices just before the old
    /// head: head 4 and 2 per line give 3 then 2, keeping the pool ascending.
    /// </summary>
    protected void TailToHead()
    {
        int max = arrangement == UIScrollView.Movement.Vertical ? maxCol : maxRow;

        int index = Head.Index;

        for (int i = 0; i < max; i++)
        {
            var item = Tail;

            if (item == null)
            {
                return;
            }

            if (item == Head)
            {
                return;
            }

            mList.RemoveAt(mList.Count - 1);

            mList.Insert(0, item);

            SettingItem(index - i - 1, item);
        }
        UpdateItemsPosition();
    }

    /// <summary>
    /// Mirror of TailToHead: the head line goes to the end with the indices after the old tail, and
    /// any past the data are hidden by SettingItem.
    /// </summary>
    protected void HeadToTail()
    {
        int max = arrangement == UIScrollView.Movement.Vertical ? maxCol : maxRow;

        int index = Tail.Index;
        for (int i = 0; i < max; i++)
        {
            var item = Head;

            if (item == null)
            {
                return;
            }

            if (item == Tail)
            {
                return;
            }

            mList.RemoveAt(0);

            mList.Insert(mList.Count, item);

            SettingItem(index + i + 1, item);
        }
        UpdateItemsPosition();
    }

    void Update()
    {
        if (!isInitialized)
        {
            return;
        }

        UpdateVisibleItems();
    }

}
