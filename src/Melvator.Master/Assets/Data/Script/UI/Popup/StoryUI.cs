/*
 * Plays a dialogue sequence as a stack of speech balloons. Show stores the start id, the follow-up
 * prefab or callback and the skip setting, then calls Next. Next looks up the current StoryData,
 * slides earlier balloons up, spawns a balloon for the speaking side's NPC, and moves storyId to
 * the entry's Next id. A missing id, a lookup miss or a missing component ends the sequence
 * through Close, which runs the callback or, failing that, opens the follow-up prefab. A coroutine
 * per balloon shows the click hint a few seconds after that balloon's text has finished.
 */
namespace Melvator.UI.Screen
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	using System.Collections;
	
	using Melvator.Data;
    using Melvator.Sound;
	
	public class StoryUI : UIBase
	{
		public StoryNpc LeftNpc;
		public StoryNpc RightNpc;
		public UIButton BtnSkip;
		public UIScrollView View;
		public GameObject BalloonPrefab;
		
		public InduceStoryUIClick InduceClickUI = null;
		
		EventDelegate callback;
		GameObject callbackPrefab;
		
		Stack<StoryBalloon> balloons = new Stack<StoryBalloon>();
		StoryBalloon CurStoryBalloon;	
		
		string storyId;
		bool isBusy;		
		
		int InduceClickPointUIWaitTime;
		
		public void Start()
		{	
			// Seconds to wait after a balloon's text completes before the click hint appears;
			// falls back to 3 when the setting is absent.
			InduceClickPointUIWaitTime = SettingData.GetSettingValueAsInteger("InduceStoryUIClickWaitTime", 3);
			
			if(null != InduceClickUI)
			{
				InduceClickUI.gameObject.SetActive(true);
			}
		}		
		
		public void Show(string storyId)
		{
			Show(storyId, null, null, true);
		}
		
		public void Show(string storyId, GameObject prefab)
		{
			Show(storyId, prefab, null, true);
		}
		
		public void Show(string storyId, GameObject prefab, EventDelegate callback)
		{
			Show(storyId, prefab, callback, true);
		}
		
		/// <summary>
		/// Widget depth for the next balloon. It grows by one per balloon and Show does not reset
		/// it, so each new balloon gets a higher depth than the ones before it.
		/// </summary>
		int depth;
		/// <summary>
		/// Stories added at runtime. Next checks this before the constant tables, and Close sets it
		/// to null.
		/// </summary>
		public Dictionary<string, StoryData> Story;
		public void Show(string storyId, GameObject prefab, EventDelegate callback, bool skipEnable)
		{
			BalloonPrefab.SetActive(false); // 프리팹이 보이는 걸 방지
			
			this.storyId = storyId;
			this.callbackPrefab = prefab;
			this.callback = callback;
			this.isBusy = false;
			
			// The skip button's visibility also decides whether OnClick advances the dialogue.
			BtnSkip.gameObject.SetActive(skipEnable);
			
			Next();
		}
		
		public override void OnBackBtn() {}
		
		public void Close()
		{
            SoundManager.Instance.StopTemporaryBGMAndContinueOriginal();
			
			UIManager.Instance.Close(this, string.Empty);
			
			Story = null;
			
			if(callback != null) { callback.Execute(); }
			else if(callbackPrefab != null) { UIManager.Instance.Open(callbackPrefab); }
		}
		
		public void Next()
		{			
			if(string.IsNullOrEmpty(storyId))
			{
				Close();
				return;
			}
			
			// An id that is missing from all three sources ends the sequence.
			StoryData cur = null;
			
			if(Story != null && Story.ContainsKey(storyId)) // 런타임에 추가된 스토리. 퀘스트 스토리.
			{
				cur = Story[storyId];
			}
			else if(ConstData.Instance.Story.ContainsKey(storyId)) // 스토리 테이블에 정의되어 있는 스토리.
			{
				cur = ConstData.Instance.Story[storyId];
			}
			else if(ConstData.Instance.TutorialStory.ContainsKey(storyId)) // 튜토리얼 테이블에 정의되어 있는 스토리.
			{
				cur = ConstData.Instance.TutorialStory[storyId];
			}
			else
			{
				Close();
				return;
			}
			
			// The busy check comes after the lookup, so an empty or unknown id still closes during
			// the 0.4 second window. A valid id is only ignored, which leaves storyId unchanged
			// for a later call.
			if(isBusy)
			{
				return;
			}
			
			if(View == null)
			{
				Close();
				return;
			}
						
			View.transform.position = Vector3.zero;
			
			StartCoroutine(Busy());
			
			int num = 0;
			// A Stack enumerates newest first. With two balloons, the newest slides from y 0 to
			// 260 and the older one from 260 to 520, which frees y 0 for the new balloon. Null
			// entries are skipped without advancing num.
			foreach(StoryBalloon balloon in balloons)
			{
				if(balloon == null)
				{
					continue;
				}
				
				balloon.SlideUp(new Vector3(0, 260 * num, 0), new Vector3(0, 260 * (num + 1), 0));
				
				num++;
			}						
			
			if(BalloonPrefab == null)
			{
				Close();
				return;
			}
			
			GameObject obj = NGUITools.AddChild(View.gameObject, BalloonPrefab);
			if(obj == null)
			{
				Close();
				return;
			}
			
			obj.SetActive(true);
			
			UIWidget widget = obj.GetComponent<UIWidget>();
			if(widget == null)
			{
				Close();
				return;
			}
			
			widget.depth = depth;
			depth++;
			
			StoryBalloon balloon_ = obj.GetComponent<StoryBalloon>();	
						
			CurStoryBalloon = balloon_;
						
			// Started before ShowLeft or ShowRight fills the balloon; the coroutine polls every
			// frame, so it sees the text state later.
			StartCoroutine(WaitShowClickPoint(CurStoryBalloon));
						
			bool enableLeftNpc = !string.IsNullOrEmpty(cur.CharacterIdLeft);
			if(LeftNpc != null)
			{
				LeftNpc.gameObject.SetActive(enableLeftNpc);
				// Only the side named by Talker gets the balloon text. The other NPC is only shown
				// or hidden, depending on whether its character id is set.
				if(enableLeftNpc && cur.Talker == StoryPositionType.Left)
				{
					LeftNpc.Show(cur.CharacterIdLeft, cur.Emotion, cur.Icon);
										
					if(balloon_ != null && balloons != null)
					{
						balloon_.ShowLeft(this, L.Get(cur.Id, true), cur.Balloon);
						balloons.Push(balloon_);
					}
				}
			}
						
			bool enableRightNpc = !string.IsNullOrEmpty(cur.CharacterIdRight);
			if(RightNpc != null)
			{
				RightNpc.gameObject.SetActive(enableRightNpc);
				if(enableRightNpc && cur.Talker == StoryPositionType.Right)
				{
					RightNpc.Show(cur.CharacterIdRight, cur.Emotion, cur.Icon);
										
					if(balloon_ != null && balloons != null)
					{
						balloon_.ShowRight(this, L.Get(cur.Id, true), cur.Balloon);
						balloons.Push(balloon_);
					}
				}
			}
			
			// Balloons are only pushed, never popped here, so this closes only while the stack is
			// still empty.
			if(balloons == null || balloons.Count == 0)
			{
				Close();
				return;
			}
			
			// The next call shows the following entry; an empty Next makes that call close the UI.
			storyId = cur.Next;
		}
		
		void OnClick()
		{
			if(!BtnSkip.gameObject.activeSelf)
			{
				return;
			}
			
			Next();
		}
		
		IEnumerator Busy()
		{
			isBusy = true;
			yield return new WaitForSeconds(0.4f);			
			isBusy = false;
		}
		
		IEnumerator WaitShowClickPoint(StoryBalloon curballoon)
		{
			if(null == InduceClickUI || null == curballoon)
			{
				yield break;
			}
			
			StoryBalloon CurBalloon = curballoon;
			
			while(true)
			{
				// A newer balloon replacing CurStoryBalloon ends this coroutine, so only the
				// latest balloon can get the hint.
				if(false == CurStoryBalloon.Equals(CurBalloon))
				{
					yield break;
				}
				
				if(CurStoryBalloon.progressLabel.skip || CurStoryBalloon.progressLabel.IsComplete)
				{
					// Re-checked after the delay because the player may have advanced in the
					// meantime.
					yield return new WaitForSeconds(InduceClickPointUIWaitTime);
					
					if(false == CurStoryBalloon.Equals(CurBalloon))
					{
						yield break;
					}
					
					InduceClickUI.Show(CurStoryBalloon.gameObject);
					
					yield break;
				}
				
				yield return null;
			}
		}
		
		public void OnClickCurrentBalloon()
		{
			CurStoryBalloon.OnClickBalloon();
		}
	}
}
