/*
 * Shows a bouncing pointer icon over a target. The target can be a shop item in the bottom scroll
 * list, a world object followed through the camera, or a given UI transform. Awake caches the
 * TweenPosition and hides the icon until a position is known. Every entry point starts
 * DestroyIndicator, which destroys the indicator as soon as the left mouse button is down, so any
 * tap dismisses it.
 */
using System.Collections;
using UnityEngine;
using Melvator.Farm;
using static Melvator.Farm.Facility;
using Melvator.Event;

namespace Melvator.UI.Screen
{
	public class PointFacilityIndicator : MonoBehaviour
	{
		public GameObject Icon;

		private GameObject target;
		private TweenPosition tween;

		/// <summary>
		/// World-space lifts above the target for Init (field or normal), and a separate lift for
		/// list items.
		/// </summary>
		private Vector3 normalPositionOffset = new Vector3(0, 1.7f, 0);
		private Vector3 uiPositionOffset = new Vector3(0, 0.5f, 0);
		private Vector3 fieldPositionOffset = new Vector3(0, 1.2f, 0);
		private Vector3 positionOffset = Vector3.zero;
		private float waitCamera = 0.0f;
		private float cameraMoveDuration;

		public void Awake()
		{
			tween = GetComponent<TweenPosition>();
			Icon.SetActive(false);
		}

		public void ShowInUI(string facilityId, ScrollList list)
		{
			StartCoroutine(ShowInUICoroutine(facilityId, list));
		}

		private IEnumerator ShowInUICoroutine(string facilityId, ScrollList list)
		{
			FarmBottomUI bottom = FarmUI.Instance.bottom;
			// Scrolls the list to the facility's shop entry, then waits 0.3 seconds before reading
			// the item's position.
			int index = bottom.shop.items.IndexOf(facilityId);
			list.MoveToIndex(index);
			list.scrollView.UpdatePosition();
			yield return new WaitForSeconds(0.3f);
			Icon.SetActive(true);

			// List items are found by child name: "item index:" followed by the index.
			Transform target = list.scrollView.transform.FindChild("item index:" + index);
			transform.position = target.position + uiPositionOffset;

			// The bounce spans 25 local units above and below the placed position.
			tween.from = new Vector3(transform.localPosition.x, transform.localPosition.y + 25, transform.localPosition.z);
			tween.to = new Vector3(transform.localPosition.x, transform.localPosition.y - 25, transform.localPosition.z);
			tween.PlayForward();

			StartCoroutine(DestroyIndicator());
		}

		public void Init(GameObject target, float cameraMoveDuration, bool isField)
		{
			this.target = target;
			this.cameraMoveDuration = cameraMoveDuration;

			positionOffset = isField ? fieldPositionOffset : normalPositionOffset;

			StartCoroutine(DestroyIndicator());
			StartCoroutine(SetIndicator());
		}

		private IEnumerator SetIndicator()
		{
			// Each frame the icon follows the target's world position converted to a UI point, so
			// it tracks while the camera moves. Once waitCamera reaches cameraMoveDuration, the
			// icon stops following and starts to bounce. waitCamera is never reset, so this runs
			// once per indicator.
			while (true)
			{
				// A destroyed or deactivated target removes the indicator.
				if (target == null || target.activeSelf == false)
				{
					Destroy(gameObject);
					yield break;
				}
				Vector3 pos = target.transform.position + positionOffset;
				pos = UnityUtils.MainCamera.Instance.WorldToUIPoint(pos);
				this.transform.position = pos;

				waitCamera += Time.deltaTime;
				if (waitCamera < cameraMoveDuration)
				{
					yield return null;
					continue;
				}
				break;
			}

			Icon.SetActive(true);

			tween.from = new Vector3(transform.localPosition.x, transform.localPosition.y + 25, transform.localPosition.z);
			tween.to = new Vector3(transform.localPosition.x, transform.localPosition.y - 25, transform.localPosition.z);
			tween.PlayForward();

			yield break;
		}

		private IEnumerator DestroyIndicator()
		{
			while (true)
			{
				if (Input.GetMouseButton((int)MouseButton.Left))
				{
					break;
				}
				yield return null;
			}
			Destroy(gameObject);
		}

		public void Show(Transform target, Vector3 from, Vector3 to)
		{
			StartCoroutine(DestroyIndicator());
			Icon.SetActive(true);

			// from and to are offsets from the target's local position.
			tween.from = target.localPosition + from;
			tween.to = target.localPosition + to;
			tween.PlayForward();
		}
	}
}
