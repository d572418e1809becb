/*
 * Shows a captured screenshot, scaled to the image widget's current width, inside a frame and
 * shadow; closing reports the capture result and destroys the texture.
 */
using UnityEngine;
using Melvator.UI;
using Melvator.UI.small;

public class ScreenshotReviewUI : UIBase
{
	public UISprite ScreenshotTemplate;
	public UITexture ScreenshotImage;
	public UISprite Shadow;
	
	public void SetScreenshot(Texture2D screenshotTexture)
	{
		// Height keeps the texture's aspect ratio at the widget's width: a 1920 by 1080 texture in
		// a widget 400 wide becomes 225 high.
		float ratio = (float)screenshotTexture.height / screenshotTexture.width;
		int cachedWidth = ScreenshotImage.width;
		int height = (int)(ScreenshotImage.width * ratio);
        UIWidget.Pivot cachedPivot = ScreenshotImage.pivot;
		
		ScreenshotImage.mainTexture = screenshotTexture;
		ScreenshotImage.keepAspectRatio = UIWidget.AspectRatioSource.Free;
		// MakePixelPerfect resizes the widget to the texture's size, so the width and pivot are
		// cached beforehand and restored afterwards.
		ScreenshotImage.MakePixelPerfect();
		ScreenshotImage.width = cachedWidth;
		ScreenshotImage.height = height;
        ScreenshotImage.pivot = cachedPivot;
		
		// The frame is 40 larger than the image in each direction, and the shadow matches the
		// frame.
		ScreenshotTemplate.width = cachedWidth + 40;
		ScreenshotTemplate.height = height + 40;
		Shadow.width = ScreenshotTemplate.width;
		Shadow.height = ScreenshotTemplate.height;
	}

    public override void OnBackBtn()
    {
        this.OnClose();
    }
	
	public void OnClose()
	{		
		CommonUI.Show(L.Get("Btn.Menu.ScreenShot.Result", true), L.Get("Btn.Menu.ScreenShot.Success", true));

		// The screenshot texture is destroyed along with the window, and the reference is cleared.
		if (ScreenshotImage.mainTexture)
		{
			DestroyImmediate(ScreenshotImage.mainTexture);
			ScreenshotImage.mainTexture = null;
		}
		
		UIManager.Instance.Close(this, string.Empty);
	}
}
