/*
 * A speech-bubble tip that follows a world object on screen. Create instantiates the prefab and
 * calls Init, which places the tip and fills in the text. Update then projects the target's
 * position plus PositionOffset into UI space every frame, and destroys the tip once the target is
 * gone or inactive. In intro mode the first click switches to the keyed tip text and runs the
 * animation callback; a later click plays the close tween or destroys the object.
 */
namespace Melvator.UI.Screen
{
	using UnityEngine;
	
	using Melvator;
	using Melvator.Tutorial;
	using Melvator.Farm;
    using Melvator.Data;
	
	public class TipDialogIndicator : MonoBehaviour 
	{
		public UISprite Bg;
		public UILabel Label;
		
		public TweenAlpha TweenClose;
		
		GameObject target;
		string textKey;
		public Vector3 PositionOffset;
		
		bool isIntro;
		System.Action animCallback;
		
		/// <summary>
		/// Returns null when the prefab cannot be loaded or instantiated.
		/// </summary>
		public static TipDialogIndicator Create(GameObject target, string textKey, bool isIntro = false, System.Action animCallback = null)
		{
			GameObject prefab = Assets.Load<GameObject>("UI/Prefab/UI/TipDialogIndicator.prefab");
			
			if(prefab == null)
			{
				return null;
			}
			
			GameObject go = GameObject.Instantiate(prefab) as GameObject;
			if(go == null)
			{
				return null;
			}
			
			TipDialogIndicator dialog = go.GetComponent<TipDialogIndicator>();			
			dialog.Init(target, textKey, isIntro, animCallback);
			
			UIHelper.ChangeFont(go);
			
			return dialog;
		}
		
		void Update()
		{
			if(target == null || !target.activeSelf)
			{
				Destroy(gameObject);
				return;
			}
			
			if(UnityUtils.MainCamera.Instance == null)
			{
				return;
			}
			
			Vector3 point = target.transform.position + PositionOffset;
			point = UnityUtils.MainCamera.Instance.WorldToUIPoint(point);
			
			 transform.position = point;
		}
		
		public void Init(GameObject target, string textKey, bool isIntro, System.Action animCallback)
		{
			if(Label == null || Bg == null)
			{
				Close();
				return;
			}
			
			// 월드 좌표를 ui 좌표로 변화.
			Vector3 point = target.transform.position + PositionOffset;
			point = UnityUtils.MainCamera.Instance.WorldToUIPoint(point);
			
			// Placed right away so the tip already sits on the target before Update first runs.
			transform.position = point;
			
			this.target = target;
			this.textKey = textKey;
			this.isIntro = isIntro;
			this.animCallback = animCallback;
			
			SetText();
		}
		
		void SetText()
		{
			string text = string.Empty;
			
			if(isIntro) // DenDen이 말을 걸어오는 경우.
			{
				string textKey = AimitTipData.GetIntroTextKey();
				
				if(string.IsNullOrEmpty(textKey))
				{
					Close();
					return;
				}
				
				text = L.Get(textKey, true);
			}
			else
			{
				text = L.Get(textKey, true);
			}
			
			// Both the "(Player)" and "(player)" placeholders become the user's name.
			Label.text = text.Replace("(Player)", User.Instance.Info.Name).Replace("(player)", User.Instance.Info.Name);
			
			// Width is the label width plus 40, kept between 150 and 350: a 200 label gives 240,
			// an 80 label gives 150, and a 400 label gives 350. Height is label height plus 30,
			// with a minimum of 70.
			Bg.width = Mathf.Clamp(Label.width + 40, 150, 350);
			Bg.height = Mathf.Max(70, Label.height + 30);
			
			Label.transform.localPosition = new Vector3(0, Bg.height / 2, 0);
		}
		
		public void OnClick()
		{
			// Clicks do nothing in farm edit mode, while visiting, or when the tutorial blocks
			// this object.
			if(Farm.Instance.EditModeMgr.IsOnEditMode() || !Tutorial.Instance.IsEnable(this) || User.Instance.IsVisiting)
			{
				return;
			}
			
			if(isIntro)
			{
				// Cleared before SetText so the second pass uses the stored textKey instead of the
				// intro key.
				isIntro = false;
				
				if(animCallback != null)
				{
					animCallback();
				}
				
				SetText();
				return;
			}
			
			if(TweenClose != null)
			{
				TweenClose.PlayForward();
			}
			else
			{
				Destroy(gameObject);
			}
		}
		
		public void Close()
		{
			Destroy(gameObject);
		}		
	}
}
