/*
 * Builds a two-page book from a left and a right template page. Init or UpdateData rounds the page
 * count up to an even number, and CreatePages clones the templates in turn and hands each clone to
 * the caller's fill delegate. SetPage then shows one spread and keeps its neighbours active
 * beneath it. currentPage counts spreads, not pages: spread n shows page 2n on the left and 2n+1
 * on the right. UIBookPage calls PrevPage and NextPage when a page is dragged far enough. Init
 * must run first, since CreatePages calls the delegate it stores.
 */
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;

namespace Melvator.UI
{
    public class UIBook : MonoBehaviour
    {
        public delegate void UIBookPageDelegate(UIBookPage page, int index);
        public delegate void AfterSetPageDelegate(GameObject go, int index);
        public delegate void OnPageChanged(int currentLeftPage, int currentRightPage);

        public bool PageLock { get; set; }
        
        public UIBookPage leftPage;
        public UIBookPage rightPage;

        public int currentPage;
        public int maxPage;

        public string type;

        private List<GameObject> pages = new List<GameObject>();
        private UIBookPageDelegate func;
        private AfterSetPageDelegate optFunc;
        private OnPageChanged onPageChanged;
        private bool isOdd;

        public void Init(string type, int maxPage, UIBookPageDelegate func, AfterSetPageDelegate optFunc = null)
        {
            this.type = type;
            // An odd count gets an extra hidden page so every spread has a left and a right page;
            // for example, 5 pages become 6, and page 5 is hidden in CreatePages.
            this.isOdd = maxPage % 2 == 1;
            this.maxPage = this.isOdd ? maxPage + 1 : maxPage;
            this.func = func;
            this.optFunc = optFunc;
            this.PageLock = false;
            
            CreatePages();
        }

        /// <summary>
        /// Keeps the type and the delegates given to Init, and rebuilds every page for the new
        /// count.
        /// </summary>
        public void UpdateData(int maxPage, int targetPage=0)
        {
            this.isOdd = maxPage % 2 == 1;
            this.maxPage = this.isOdd ? maxPage + 1 : maxPage;
            CreatePages(targetPage);
        }

        public void SetPage(int value)
        {
            // The sign of diff decides which page of the new spread plays the flip-in animation
            // below; it is measured before currentPage is clamped and replaced.
            int diff = value - currentPage;
            // lastPage is the index of the last spread; with maxPage 6 it is 2, so SetPage(5)
            // lands on spread 2.
            int lastPage = (int)(maxPage / 2) - 1;
            currentPage = Mathf.Clamp(value, 0, lastPage);
            int center = currentPage * 2;
            // next is the left page of the spread before and prev is the right page of the spread
            // after. For currentPage 1 these are center 2, center2 3, next 0 and prev 5. Because
            // of the panel depths set in CreatePages, these neighbours lie under the current pages
            // and show through while a page is squashed by a drag.
            int next = center - 2;
            int center2 = center + 1;
            int prev = center2 + 2;



            for (int i = 0; i < pages.Count; ++i)
            {
                GameObject page = pages[i];

                if (i == center || i == center2)
                {
                    // Going forward, the new left page starts squashed to 0.4 of its width, the
                    // same point at which a drag turns the page, and tweens open. Going back, the
                    // new right page does the same.
                    if ((i == center && diff > 0) || (i == center2 && diff < 0))
                    {
                        page.transform.localScale = new Vector3(0.4f, 1, 1);
                        HOTween.To(page.transform, 0.1f, "localScale", new Vector3(1, 1, 1));
                    }
                    page.gameObject.SetActive(true);
                }
                else if (i == 0 || i == next || i == prev)
                {
                    // Neighbour pages are reset to full width because a drag may have left them
                    // squashed, and optFunc is called on them on every page change.
                    page.transform.localScale = new Vector3(1, 1, 1);
                    page.gameObject.SetActive(true);
                    if (optFunc != null) optFunc(page, i);
                }
                else
                {
                    page.gameObject.SetActive(false);
                }
            }

            // Listeners receive page indices, not the spread index.
            if (onPageChanged != null) onPageChanged(CurrentLeftPage, CurrentRightPage);
        }

        public void PrevPage()
        {
            SetPage(currentPage - 1);
        }

        public void NextPage()
        {
            SetPage(currentPage + 1);
        }

        public int CurrentLeftPage { get { return currentPage * 2; } }
        public int CurrentRightPage { get { return currentPage * 2 + 1; } }
        
        /// <summary>
        /// The pages list is indexed by page number, so the current spread's pages are read
        /// straight from it.
        /// </summary>
        public GameObject GetCurrentLeftPage()
        {
            return pages[CurrentLeftPage];
        }

        public GameObject GetCurrentRightPage()
        {
            return pages[CurrentRightPage];
        }

        /// <summary>
        /// Only the clones are destroyed; the leftPage and rightPage templates are not in the list
        /// and survive.
        /// </summary>
        public void Clear()
        {
            foreach (GameObject page in pages)
            {
                Destroy(page.gameObject);
            }

            pages.Clear();
        }

        private void CreatePages(int targetPage=0)
        {
            // Clearing first keeps repeated rebuilds from stacking clones.
            Clear();

            int baseDepth = leftPage.GetComponent<UIPanel>().depth;

            for (int i = 0; i < maxPage; ++i)
            {
                GameObject page;
                UIBookPage book;
                UIPanel p;

                // Even indices become left pages. A depth of base+i puts later left pages above
                // earlier ones.
                if (i % 2 == 0)
                {
                    page = NGUITools.AddChild( gameObject, leftPage.gameObject );
                    book = page.GetComponent<UIBookPage>();
                    book.IsLeft = true;
                    p = page.GetComponent<UIPanel>();
                    p.depth = baseDepth + i;
                }
                else
                {
                    page = NGUITools.AddChild( gameObject, rightPage.gameObject );
                    book = page.GetComponent<UIBookPage>();
                    book.IsLeft = false;
                    p = page.GetComponent<UIPanel>();
                    // Right pages get the reverse order. With maxPage 6, page 1 gets base+5, page
                    // 3 gets base+3 and page 5 gets base+1, so earlier right pages lie on top.
                    p.depth = baseDepth + maxPage - i;
                }

                page.name = i.ToString();
                // The first and final pages are marked IsLast, and UIBookPage springs them back
                // instead of turning past them.
                book.IsLast = (i == 0) || (i == maxPage - 1);
                book.Index = i;
                pages.Add( page );

                // The padding page added for an odd count stays inactive and is never passed to
                // the fill delegate.
                if (i == maxPage - 1 && isOdd)
                {
                    page.SetActive(false);
                }
                else
                {
                    page.SetActive(true);
                    func(book, i);
                }
            }

            // The templates are hidden after cloning so only the clones are visible.
            leftPage.gameObject.SetActive(false);
            rightPage.gameObject.SetActive(false);

            // The pages above were all activated; SetPage now hides all but the target spread and
            // its neighbours.
            SetPage(targetPage);
        }

        public void SetOnPageChanged(OnPageChanged pageChanged)
        {
            onPageChanged = pageChanged;
        }
    }
}
