/*
 * Drives a two-state sub-mode toggle in edit mode. InitSubMode sets the sprite names and label
 * texts and resets the toggle to off. ModeChange flips it and reports the new state to the edit
 * mode manager. Activate greys the toggle out or restores it. The on and off sprite/label pairs
 * are shown only while their state is current, so after InitSubMode or ModeChange one pair is
 * visible.
 */
using UnityEngine;

public class EditSubModeUI : MonoBehaviour 
{
	public GameObject	SubMode			= null ;

	public UIButton		SubButton		= null ;
	public UISprite		SubButtonSprite	= null ;

	public UISprite		SubModeOnSprite		= null ;
	public UISprite		SubModeOffSprite	= null ;

	public UILabel		SubModeOnLabel		= null ;
	public UILabel		SubModeOffLabel		= null ;

	/// <summary>
	/// Starts off; InitSubMode forces it back to false, and ModeChange is the only method that
	/// flips it.
	/// </summary>
	public bool			isSubModeOn		= false ;

	public void InitSubMode(string OnSpriteName, string OffSpriteName, string firstOnLabel, string firstOffLabel)
	{
        if (SubModeOnSprite != null)
        {
            SubModeOnSprite.spriteName = OnSpriteName;
            SubModeOnSprite.gameObject.SetActive(false);
        }
        if (SubModeOffSprite != null)
        {
            SubModeOffSprite.spriteName = OffSpriteName;
            SubModeOffSprite.gameObject.SetActive(true);
        }
        if (SubModeOnLabel != null)
        {
            SubModeOnLabel.text = firstOnLabel;
            SubModeOnLabel.gameObject.SetActive(false);
        }
        if (SubModeOffLabel != null)
        {
            SubModeOffLabel.text = firstOffLabel;
            SubModeOffLabel.gameObject.SetActive(true);
        }

		isSubModeOn = false ;
	}

	public void Activate(bool flag)
	{
		// The disabled state keeps the widgets visible at half alpha instead of hiding them; the
		// labels are not faded.
		float alpha = flag ? 1.0f : 0.5f ;
		
		if(SubButton!=null)
		{
			SubButton.enabled	=	flag ;
		}
		
		if(SubButtonSprite!=null)
		{
			SubButtonSprite.alpha 						= 	alpha ;
		}

		if(SubModeOnSprite!=null)
		{
			SubModeOnSprite.alpha 						= 	alpha ;
		}

		if(SubModeOffSprite!=null)
		{
			SubModeOffSprite.alpha 						= 	alpha ;
		}
	}
	
	public void ModeChange()
	{
		isSubModeOn = ! isSubModeOn ;

        if (SubModeOnSprite != null)
        {
            SubModeOnSprite.gameObject.SetActive(isSubModeOn);
        }
        if (SubModeOffSprite != null)
        {
            SubModeOffSprite.gameObject.SetActive(!isSubModeOn);
        }
        if (SubModeOnLabel != null)
        {
            SubModeOnLabel.gameObject.SetActive(isSubModeOn);
        }
        if (SubModeOffLabel != null)
        {
            SubModeOffLabel.gameObject.SetActive(!isSubModeOn);
        }
		
		Melvator.Farm.Farm.Instance.EditModeMgr.ChangeSubMode(isSubModeOn);
	}
}
