using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using Melvator.UI;

namespace Melvator.Farm
{   
	/// <summary>
	/// <para>월간이벤트 우편함.</para>
	/// <para>왼쪽 첫번째 버튼.</para>
	/// </summary>
	public class EventQuestMonthlyObject : MonoBehaviour
	{
		private Animator ani;
		private float msgTime;

		private void Awake()
		{
			ani = gameObject.GetComponentInChildren<Animator>();
			return;
		}

        /// <summary>
        /// 스페셜 창고 보유 여부에 따라 표시하고 월간 이벤트 애니메이션 재생.
        /// </summary>
		public void DrawMonthlyQuestObject()
		{
			// 스폐셜 창고 활성화에 따라서 월간이벤트 우편함이 활성화됨.
			Melvator.Schema.UserSchema user = Farm.Instance.user;
			bool isActive = user.IsFacilityExist(Define.SpecialStorageId);
			// The mailbox is hidden without the special storage. The animation coroutine only
			// starts when the object is active, because Unity cannot start a coroutine on an
			// inactive GameObject.
			gameObject.SetActive(isActive);

			// 4월 이벤트 이후 애니메이션이 중간에 있어서 애니메이션 연출 대기.
			if (ani != null && isActive && user.EventQuestMonthly != null)
			{
				StartCoroutine(UpdateAnimation());
			}
		}
		
		private IEnumerator UpdateAnimation()
		{
			// 튜토리얼 연출 중 에러 발생 방지가 목적이다. 
			yield return new WaitForSeconds(1);

			// 월간이벤트 완료 연출!
			var eventMonthly = Farm.Instance.user.EventQuestMonthly;
			string action = eventMonthly.IsRewardReceivedAll() ? "complete" : "progress";
			// The trigger names "complete" and "progress" must exist on the Animator.
			ani.SetTrigger(action);
		}

		/// <summary>
		/// 포인트 눌렀을 때.
		/// </summary>
		public void OnPress(bool press)
		{
			if (press == false)
				return;

			var localScale = transform.localScale;
			// The press squashes y to 0.8 over 0.2 s, then a second tween delayed 0.2 s bounces it
			// back to 1 over 0.6 s, for 0.8 s in total. x and z stay at their values at press
			// time.
			HOTween.To(transform, 0.2f, "localScale", new Vector3(localScale.x, 0.8f, localScale.z), false, EaseType.EaseOutCirc, 0);
			HOTween.To(transform, 0.6f, "localScale", new Vector3(localScale.x, 1f, localScale.z), false, EaseType.EaseOutBounce, 0.2f);
		}

		public void OnClick()
		{
			if (Farm.Instance.EditModeMgr.IsOnEditMode())
				return;

            // 방문자 모드.
			// 스폐셜 창고가 없으면 구매 메시지 출력.
			if (User.Instance.IsVisiting)
			{
				if (!User.Instance.IsFacilityExist(Define.SpecialStorageId))
				{
					// All messages share msgTime, so at most one message appears every 3 seconds.
					// Because msgTime starts at 0, no message appears in the first 3 seconds of
					// play.
					if (Time.time - msgTime > 3)
					{
						Melvator.UI.Screen.FloatingMessage.Create(L.Get ("Msg.BuySpecialStorage", true));
						msgTime = Time.time;
					}
				}
				return;
			}
			
			// A missing monthly event shows the same completion message as having received all
			// rewards.
			if (User.Instance.EventQuestMonthly == null)
			{
				if (Time.time - msgTime > 3)
				{
					Melvator.UI.Screen.FloatingMessage.Create(L.Get ("Msg.EventQuestMonthlyComplete", true));
					msgTime = Time.time;
				}
			}
			else if (User.Instance.EventQuestMonthly.IsRewardReceivedAll())
			{
				if (Time.time - msgTime > 3)
				{
					Melvator.UI.Screen.FloatingMessage.Create(L.Get ("Msg.EventQuestMonthlyComplete", true));
					msgTime = Time.time;
				}
			}
            // 정상적인 경우
            else
            {
				Melvator.UI.UIManager.Instance.Open<Melvator.UI.Large.EventQuestMonthlyUI>();
            }
		}
    }
}
