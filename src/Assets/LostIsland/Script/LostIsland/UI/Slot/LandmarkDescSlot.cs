/*
 * Cycles a landmark card through every level of one landmark. SetSlot(dataId) gathers all rows
 * with that id and sorts them by Level. It shows the lowest through the base SetSlot, then starts
 * a loop that every 2 s moves to the next level and redraws the description. The loop wraps back
 * to the first level and restarts every listed scale tween. OnClose ends the loop.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using Melvator.Data;
using Melvator.Model;
using UnityEngine;

namespace Melvator.UI.Slot
{
    /// <summary>
    /// 이벤트 맵에서 레벨별 랜드마크를 보여줄때 사용
    /// </summary>
    public class LandmarkDescSlot : LandmarkSlot
    {
        public List<TweenScale> TweenList;

        // 현재 보여줄 레벨 인덱스
        int currentShowLevelIndex = 0;

        // 보여줄 레벨의 리스트
        List<LandmarkData> landmarkList;

        /// <summary>
        /// 현재 뷰가 닫쳣는지 여부 반환
        /// </summary>
        bool isClose = false;

        public void SetSlot(string dataId)
        {
            isClose = false;

            // 해당 데이터를 검색 
            landmarkList = ConstData.Instance.Landmark.FindAll(t => t.DataId == dataId);

            // With no matching rows, nothing is drawn and no cycle starts.
            if (landmarkList == null || landmarkList.Count <= 0)
                return;

            landmarkList.Sort((lhs, rhs) => lhs.Level.CompareTo(rhs.Level));

            // 첫번째 레벨로 초기화
            SetSlot(landmarkList[0], 1.4f);

            // 다른 레벨 세팅 시작
            StartCoroutine(UpdateCoroutine());
        }

        IEnumerator UpdateCoroutine()
        {
            yield return null;
            // Waits a frame so the star grid lays out the items just set.
            GridStar.Reposition();

            // The flag is checked before each 2 s wait, so after OnClose one more level change can
            // still happen.
            while(!isClose)
            {
                yield return new WaitForSeconds(2f);
                // 다음 인덱스 가져옴
                currentShowLevelIndex++;
                // Wraps around. For example, with 3 levels the index runs 1, 2, 0, 1.
                if (currentShowLevelIndex >= landmarkList.Count)
                    currentShowLevelIndex = 0;

                landmarkData = landmarkList[currentShowLevelIndex];
                SetDesc();

                if(TweenList != null)
                {
                    for (int i = 0; i < TweenList.Count; i++)
                    {
                        if(TweenList[i] != null)
                        {
                            TweenList[i].ResetToBeginning();
                            TweenList[i].PlayForward();
                        }
                    }
                }
            }

            yield return null;
        }

        public void OnClose()
        {
            isClose = true;
        }
    }
}
