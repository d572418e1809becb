/*
 * Takes farm screenshots from the main camera at a preset zoom and position, writes them to disk,
 * registers them in the Android gallery and then restores the view. Both public entry points set
 * IsDoing and switch FarmUI into screenshot mode. They also hide active facility indicators, save
 * the camera's zoom, position and culling mask, and start a coroutine that captures once the frame
 * has finished. The capture coroutines end through ClearScreenShotMode on success and on their
 * handled failures; it restores the saved state and clears IsDoing. The load variant renders
 * off-screen at double resolution without dynamic layers, writing a per-user file that
 * LoadScreenshot reads back.
 */
using UnityEngine;
using System;
using Melvator;
using Melvator.Farm;
using System.Collections;
using Melvator.UI.Screen;
using Melvator.Struct;
using Melvator.UnityUtils;
using System.IO;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using DeviceOrientation = UnityEngine.DeviceOrientation;

public class ScreenshotManager : MonoBehaviour
{
    private static ScreenshotManager instance = null;
    /// <summary>
    /// Creates the manager's GameObject on first access and runs Init on it.
    /// </summary>
    public static ScreenshotManager Instance
    {
        get
        {
           if (instance == null)
           {
                instance = new GameObject("ScreenshotManager").AddComponent<ScreenshotManager>();
                instance.Init();
           }

            return instance;
        }
    }

    /// <summary>
    /// Static list of exactly the indicator objects this class turned off, so only those are
    /// reactivated afterwards.
    /// </summary>
    private static List<GameObject> IndicatoroffList;
    /// <summary>
    /// Assigned only on Android; the Android branches below call it without a null check.
    /// </summary>
    private static AndroidJavaClass AndroidObj;

    private float PrevZoomSize;
    private Vector3 PrevPos;
    private int PrevCullingMask;
    private Texture2D screenshotTexture;
    public bool IsDoing = false;


    void Awake()
    {
        // AddComponent runs Awake before instance is assigned, so the first created manager
        // survives; any other instance destroys its GameObject.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
        }
    }

    private void Init()
    {
        IsDoing = false;

        if (IndicatoroffList == null)
        {
            IndicatoroffList = new List<GameObject>();
        }
        else
        {
            IndicatoroffList.Clear();
        }

        // Static, so the native class is looked up once and reused by later Init calls.
        if (AndroidObj != null)
        {
            return;
        }

        if ((Application.platform == RuntimePlatform.Android))
        {
            AndroidObj = new AndroidJavaClass("com.ixtelin.plugin.MelvatorScreenShot");
        }
    }

    private void SetCamera(float maxZoomSize, float zoomSize, Vector3 pos)
    {
        MainCamera.Instance.zoomMaxOrthographicSize = maxZoomSize;
        MainCamera.Instance.GetComponent<Camera>().orthographicSize = zoomSize;
        MainCamera.Instance.GetComponent<Camera>().transform.position = pos;
    }

    /// <summary>
    /// 스크린샷을 찍어 갤러리에 저장한다.
    /// </summary>
    /// <param name="preset">갤러리에 저장할 카메라 위치</param>
    /// <param name="fileType">갤러리에 저장할 파일 타입, 설정이 없을 경우 JPG 형식</param>
    public void SaveScreenshot(CameraPreset preset, FileType fileType = FileType.Jpg)        
    {
        // A call made while a capture is in progress is dropped without any notice.
        if (IsDoing)
        {
            return;
        }

        IsDoing = true;
        FarmUI.Instance.ScreenShotMode(true);
        HideVisibleIndicator();

        PrevZoomSize = MainCamera.Instance.GetComponent<Camera>().orthographicSize;
        PrevPos = MainCamera.Instance.GetComponent<Camera>().transform.position;

        PrevCullingMask = MainCamera.Instance.GetComponent<Camera>().cullingMask;
        // Sets both the maximum and the current zoom to the preset; ClearScreenShotMode later sets
        // the maximum to 5.3 rather than a saved value.
        SetCamera(preset.Zoom, preset.Zoom, preset.Pos);
        Rect rect = new Rect(0, 0, Screen.width, Screen.height);
        Instance.StartCoroutine(Instance.TakeScreenshot(fileType, rect));
    }

    private IEnumerator TakeScreenshot(FileType fileType, Rect screenArea)
    {
        // ReadPixels reads the screen, so capture waits until the frame has fully rendered.
        yield return new WaitForEndOfFrame();

        string path = null;
        byte[] bytes;

        // take screenshot
        try
        {
            // RGB24 drops alpha; the texture is kept in a field so Refresh can show it in the
            // review UI.
            screenshotTexture = new Texture2D((int)screenArea.width, (int)screenArea.height, TextureFormat.RGB24, false);

            screenshotTexture.ReadPixels(screenArea, 0, 0);
            screenshotTexture.Apply();
            string typeStr;
            if (fileType == FileType.Png)
            {
                bytes = screenshotTexture.EncodeToPNG();
                typeStr = ".png";
            }
            else
            {
                bytes = screenshotTexture.EncodeToJPG();
                typeStr = ".jpg";
            }

            DateTime time = DateTime.Now;
            // hh is a 12-hour clock, so the name is hour-minute-second then day-month and a
            // two-digit year, with no AM/PM marker.
            string date = time.ToString("hh-mm-ss_dd-MM-yy");
            string screenshotFilename = string.Format("{0}{1}", date, typeStr);

            if ((Application.platform == RuntimePlatform.Android))
            {
                string SavePath = AndroidObj.CallStatic<string>("GetPictureDirPath");
                // An empty native path means no picture directory is available, so the capture is
                // abandoned and the view restored.
                if (string.IsNullOrEmpty(SavePath))
                {
                    ClearScreenShotMode();
                    yield break;
                }

                // Files go into a subfolder of the pictures directory, which CreateDirectory
                // creates if it does not exist.
                SavePath = System.IO.Path.Combine(SavePath, "Zalterex");
                path = System.IO.Path.Combine(SavePath, screenshotFilename);
                string pathonly = Path.GetDirectoryName(path);
                Directory.CreateDirectory(pathonly);
            }
            else
            {
                path = System.IO.Path.Combine(Application.persistentDataPath, screenshotFilename);
            }

            File.WriteAllBytes(path, bytes);
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.LogError(ex.Message);
            ClearScreenShotMode();
            yield break;
        }

        // Waits one second before gallery registration; Refresh then waits another 0.6 s before
        // restoring the view, because noDelay is false.
        yield return new WaitForSeconds(1f);

        yield return StartCoroutine(Refresh(bytes, path, false));
    }

    public void SaveScreenshotForLoad(CameraPreset preset, Action callback, FileType fileType = FileType.Jpg)
    {
        // Returns early when busy, while the farm is still lazy-loading, or without a user Uid,
        // which the file name needs; the callback still runs so the caller can continue.
        if (IsDoing || Farm.Instance.isLazyLoading || User.Instance.SocialInfo == null || string.IsNullOrEmpty(User.Instance.SocialInfo.Uid))
        {
            if (callback != null)
            {
                callback();
            }

            return;
        }

        IsDoing = true;
        FarmUI.Instance.ScreenShotMode(true);
        HideVisibleIndicator();


        PrevZoomSize = MainCamera.Instance.GetComponent<Camera>().orthographicSize;
        PrevPos = MainCamera.Instance.GetComponent<Camera>().transform.position;

        SetCamera(preset.Zoom, preset.Zoom, preset.Pos);

        int cullingMask = MainCamera.Instance.GetComponent<Camera>().cullingMask;
        PrevCullingMask = cullingMask;
        // Each line clears one layer bit: if Crop is layer 9, bit 512 is cleared. For an unknown
        // name NameToLayer returns -1, and C# masks the shift count, so bit 31 is cleared instead.
        cullingMask &= ~(1 << LayerMask.NameToLayer("Crop"));
        cullingMask &= ~(1 << LayerMask.NameToLayer("Livestock"));
        cullingMask &= ~(1 << LayerMask.NameToLayer("Melvator"));
        cullingMask &= ~(1 << LayerMask.NameToLayer("Effect"));
        MainCamera.Instance.GetComponent<Camera>().cullingMask = cullingMask;

        // Twice the screen size; the camera renders into a RenderTexture, so the capture is not
        // limited to the screen.
        Rect rect = new Rect(0, 0, Screen.width * 2, Screen.height * 2);
        Instance.StartCoroutine(Instance.TakeScreenshotForLoad(fileType, rect, callback));
    }

    private IEnumerator TakeScreenshotForLoad(FileType fileType, Rect screenArea, Action callback)
    {
        yield return new WaitForEndOfFrame();

        string path = null;
        byte[] bytes;
        
        // take screenshot
        try
        {
            // The camera renders into this texture, ReadPixels copies it out through
            // RenderTexture.active, and targetTexture is reset so the camera draws to the screen
            // again.
            RenderTexture rt = new RenderTexture((int)screenArea.width, (int)screenArea.height, 24);
            rt.format = RenderTextureFormat.ARGB32;


            MainCamera.Instance.GetComponent<Camera>().targetTexture = rt;
            MainCamera.Instance.GetComponent<Camera>().Render();
            RenderTexture.active = rt;
            screenshotTexture = new Texture2D((int)screenArea.width, (int)screenArea.height, TextureFormat.RGB24, false);
            screenshotTexture.ReadPixels(screenArea, 0, 0);
            screenshotTexture.Apply();
            MainCamera.Instance.GetComponent<Camera>().targetTexture = null;

            string typeStr;
            if (fileType == FileType.Png)
            {
                bytes = screenshotTexture.EncodeToPNG();
                typeStr = ".png";
            }
            else
            {
                bytes = screenshotTexture.EncodeToJPG();
                typeStr = ".jpg";
            }

            // One fixed name per user, so each load capture replaces the previous file.
            string screenshotFilename = string.Format("{0}_{1}{2}", "loadingscreenshot", User.Instance.SocialInfo.Uid, typeStr);

            if ((Application.platform == RuntimePlatform.Android))
            {
                string SavePath = AndroidObj.CallStatic<string>("GetPictureDirPath");
                if (string.IsNullOrEmpty(SavePath))
                {
                    ClearScreenShotMode();
                    if (callback != null)
                    {
                        callback();
                    }
                    yield break;
                }

                SavePath = System.IO.Path.Combine(SavePath, "Zalterex");
                path = System.IO.Path.Combine(SavePath, screenshotFilename);
                string pathonly = Path.GetDirectoryName(path);
                Directory.CreateDirectory(pathonly);
            }
            else
            {
                path = System.IO.Path.Combine(Application.persistentDataPath, screenshotFilename);
            }

            File.Delete(path);
            File.WriteAllBytes(path, bytes);
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.LogError(ex.Message);
            ClearScreenShotMode();

            if (callback != null)
            {
                callback();
            }
            yield break;
        }

        DateTime time = DateTime.Now;
        // The capture time is stored as DateTime.ToBinary in ObscuredPrefs, and only after the
        // file write succeeded.
        ObscuredPrefs.SetLong("screenshot_savetime", time.ToBinary());
        ObscuredPrefs.Save();

        // noDelay is true here. The callback runs after Refresh and one more frame, even if
        // Refresh stopped early on an exception.
        yield return StartCoroutine(Refresh(bytes, path, true));

        yield return null;
        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Builds the same path as TakeScreenshotForLoad but always with the .jpg name. It returns null
    /// on any read or decode failure, including a missing file. SocialInfo is read outside the try
    /// block, so it must be non-null.
    /// </summary>
    public Texture2D LoadScreenshot()
    {
        string path = string.Empty;
        if ((Application.platform == RuntimePlatform.Android))
        {
            string SavePath = AndroidObj.CallStatic<string>("GetPictureDirPath");
            if (string.IsNullOrEmpty(SavePath))
            {
                return null;
            }

            SavePath = System.IO.Path.Combine(SavePath, "Zalterex");
            path = System.IO.Path.Combine(SavePath, string.Format("{0}_{1}{2}", "loadingscreenshot", User.Instance.SocialInfo.Uid, ".jpg"));

            string pathonly = Path.GetDirectoryName(path);
            Directory.CreateDirectory(pathonly);
        }
        else
        {
            path = System.IO.Path.Combine(Application.persistentDataPath, string.Format("{0}_{1}{2}", "loadingscreenshot", User.Instance.SocialInfo.Uid, ".jpg"));
        }

        Texture2D texture = null;
        try
        {
            byte[] bytes = File.ReadAllBytes(path);
            // LoadImage resizes the texture to the decoded image, replacing the screen-sized
            // initial dimensions.
            texture = new Texture2D(Screen.width, Screen.height);
            texture.LoadImage(bytes);
            return texture;
        }
        catch(Exception)
        {
            return null;
        }
        
    }

    /// <summary>
    /// Only Android registers the file with the gallery; on other platforms saved stays NotSaved,
    /// so the failure message is shown.
    /// </summary>
    private IEnumerator Refresh(byte[] bytes, string path, bool noDelay = false)
    {
        SaveResult saved = SaveResult.NotSaved;

        // save to gallery (native library)
        try
        {
            if ((Application.platform == RuntimePlatform.Android))
            {
                saved = (SaveResult)AndroidObj.CallStatic<int>("addImageToGallery", new object[] { path });
            }
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.LogError(ex.Message);
            ClearScreenShotMode();
            yield break;
        }

        // show message and preview
        if (saved == SaveResult.NotSaved)
        {
            Melvator.UI.small.CommonUI.Show(L.Get("Btn.Menu.ScreenShot.Result", true), L.Get("Btn.Menu.ScreenShot.Failure", true));
        }
        else
        {
            var ui = Melvator.UI.UIManager.Instance.Open<ScreenshotReviewUI>();
            if(ui != null)
            {
                // Shows the field written by the most recent capture.
                ui.SetScreenshot(screenshotTexture);
            }
        }


        if (!noDelay)
        {
            yield return new WaitForSeconds(0.6f);
        }

        ClearScreenShotMode();

    }
        
    private void ClearScreenShotMode()
    {
        FarmUI.Instance.ScreenShotMode(false);
        // The maximum zoom goes back to a fixed 5.3, while the current zoom and position return to
        // the values saved before the capture.
        SetCamera(5.3f, PrevZoomSize, PrevPos);
        MainCamera.Instance.GetComponent<Camera>().cullingMask = PrevCullingMask;
        ShowVisibleIndicator();
        IsDoing = false;
    }


    /// <summary>
    /// Turns off only indicators that are currently active, so reactivation does not turn on ones
    /// that were already hidden. Returns false only when the list has not been created.
    /// </summary>
    private bool HideVisibleIndicator()
    {
        if(IndicatoroffList == null)
        {
            return false;
        }

        var terrain = Farm.Instance.Terrain;
        if (terrain != null)
        {
            foreach (var facility in terrain.Facilities)
            {
                if (facility.Value == null || facility.Value.Indicator == null || !facility.Value.Indicator.gameObject.activeSelf)
                {
                    continue;
                }


                facility.Value.Indicator.gameObject.SetActive(false);
                IndicatoroffList.Add(facility.Value.Indicator.gameObject);
            }
        }

        if (Farm.Instance.RoadsideShop != null)
        {
            UIFacility fac = Farm.Instance.RoadsideShop.GetComponent<UIFacility>();
            if (fac != null && fac.Indicator != null && fac.Indicator.gameObject.activeSelf)
            {
                fac.Indicator.gameObject.SetActive(false);
                IndicatoroffList.Add(fac.Indicator.gameObject);
            }
        }

        if(Farm.Instance.AdvManager.AdvDock != null)
        {
            UIFacility fac = Farm.Instance.AdvManager.AdvDock.GetComponent<UIFacility>();
            if (fac != null && fac.Indicator != null && fac.Indicator.gameObject.activeSelf)
            {
                fac.Indicator.gameObject.SetActive(false);
                IndicatoroffList.Add(fac.Indicator.gameObject);
            }
        }

        if (Farm.Instance.AdvManager.AdvBreakDock != null)
        {
            UIFacility fac = Farm.Instance.AdvManager.AdvBreakDock.GetComponent<UIFacility>();
            if (fac != null && fac.Indicator != null && fac.Indicator.gameObject.activeSelf)
            {
                fac.Indicator.gameObject.SetActive(false);
                IndicatoroffList.Add(fac.Indicator.gameObject);
            }
        }

        if (Farm.Instance.Board != null)
        {
            UIFacility fac = Farm.Instance.Board.GetComponent<UIFacility>();
            if (fac != null && fac.Indicator != null && fac.Indicator.gameObject.activeSelf)
            {
                fac.Indicator.gameObject.SetActive(false);
                IndicatoroffList.Add(fac.Indicator.gameObject);
            }
        }

        if (Farm.Instance.GachaManager != null)
        {
            var gachamanager = Farm.Instance.GachaManager;
            if (gachamanager != null && gachamanager.Indicator != null && gachamanager.Indicator.gameObject.activeSelf)
            {
                gachamanager.Indicator.gameObject.SetActive(false);
                IndicatoroffList.Add(gachamanager.Indicator.gameObject);
            }
        }
        return true;
    }

    private void ShowVisibleIndicator()
    {
        if (IndicatoroffList == null)
        {
            return ;
        }

        for (int i = 0; i < IndicatoroffList.Count; ++i)
        {
            // Skips indicators destroyed since they were hidden, which Unity's null comparison
            // reports as null.
            if (IndicatoroffList[i] == null)
            {
                continue;
            }

            IndicatoroffList[i].SetActive(true);
        }

        // Emptied so the next capture records only its own hidden indicators.
        IndicatoroffList.Clear();
    }
}
