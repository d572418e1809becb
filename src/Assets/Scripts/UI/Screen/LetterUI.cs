/*
 * Shows one card in a stacked pile of letters and animates it into its slot. Index is the card's
 * place in the pile, with 0 on top. Start sets visibility and draw depth from Index, and
 * SetTweener moves and tilts the card to the slot for the current Index. DropIndex followed by
 * SetTweener moves the card up one place. Click fades the open face and then runs the given
 * callback.
 */
using System;
using UnityEngine;

using Melvator.Farm;
using Melvator.Sound;

namespace Melvator.UI.Screen
{
	public class LetterUI : MonoBehaviour
	{
		public UISprite Opened;
		public GameObject Closed;
		public UILabel LabelTo;
		public UILabel LabelFrom;
		public UILabel LabelText;

		private int Index;
		private TweenPosition tweenPosition;
		private TweenRotation tweenRotation;
		private Vector3 tweenPositionOrigin;

		public void Init(int index, string name)
		{
			Index = index;
			LabelTo.text = L.Format("Letter.To", User.Instance.Info.Name);
			LabelFrom.text = L.Format("Letter.From", name);
			// Integer Random.Range excludes its upper bound, so templates 0 to 4 are picked.
			LabelText.text = L.Get(string.Format("Letter.Template.{0}",UnityEngine.Random.Range(0, 5)));
		}

		void Awake()
		{
			// Both tweens must sit on this object; tweenPosition.from at wake-up is the top slot
			// that every offset is measured from.
			tweenPosition = GetComponent<TweenPosition>();
			tweenRotation = GetComponent<TweenRotation>();
			tweenPositionOrigin = tweenPosition.from;

		}

		void Start()
		{
			gameObject.name = Index.ToString();
			// Only the top card (Index 0 or less) starts face-up.
			Opened.gameObject.SetActive(Index <= 0);
			Closed.SetActive(Index > 0);
			// Lower Index draws above: Index 0 gives 301 for the sprite and 302 for the labels,
			// while Index 1 gives 298 and 299.
			Opened.depth = (100 - Index) * 3 + 1;
			LabelTo.depth = (100 - Index) * 3 + 2;
			LabelFrom.depth = (100 - Index) * 3 + 2;
			LabelText.depth = (100 - Index) * 3 + 2;
			SetTweener(null);
		}

		public void SetTweener(EventDelegate callback)
		{
			// Starting from the last target makes each restack continue from where the card was
			// sent before. Index 2 gives an offset of (-14, -30), a z rotation of -2 and a 0.1 s
			// delay.
			tweenPosition.from.x = tweenPosition.to.x;
			tweenPosition.from.y = tweenPosition.to.y;

			tweenPosition.to.x = tweenPositionOrigin.x + Index * -7f;
			tweenPosition.to.y = tweenPositionOrigin.y + Index * -15f;
			tweenPosition.delay = Index * 0.05f;

			tweenPosition.ResetToBeginning();
			tweenPosition.PlayForward();

			tweenRotation.from.z = tweenRotation.to.z;
			tweenRotation.to.z = Index * -1f;
			tweenRotation.delay = Index * 0.05f;

			tweenRotation.ResetToBeginning();
			tweenRotation.PlayForward();
			if (callback != null)
			{
				tweenRotation.AddOnFinished(callback);
			}
			if (Index == 0)
			{
				OpenLetter();
			}
		}

		private void OpenLetter()
		{
			// Also picks up this object's own tweeners; each one gets a one-second delay.
			UITweener[] tweeners = GetComponentsInChildren<UITweener>();
			foreach (UITweener tweener in tweeners)
			{
				tweener.delay = 1f;
				tweener.PlayForward();
			}
		}

		public TweenPosition GetTweenPosition()
		{
			return tweenPosition;
		}

		public TweenRotation GetTweenRotation()
		{
			return tweenRotation;
		}

		public void DropIndex()
		{
			Index--;
		}

		public void Click(EventDelegate callback)
		{
			// A new TweenAlpha component is added on every click.
			TweenAlpha fade = Opened.gameObject.AddComponent<TweenAlpha>();
			fade.from = 1f;
			fade.to = 0f;
			fade.duration = 0.3f;
			fade.AddOnFinished(callback);
			fade.PlayForward();

			SoundManager.Instance.PlaySound("se088_mail_open.ogg", SoundType.E_EFFECT_TYPE, null, 1f, false, false, true);
		}
	}
}
