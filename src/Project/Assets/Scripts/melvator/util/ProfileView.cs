/*
 * Draws a one-line debug overlay in the right half of the screen showing smoothed frame time, FPS
 * and process memory in MB. The singleton is created on first access to Instance and survives
 * scene loads. OnGUI destroys it as soon as SystemOption.IsUseProfilerView is false, while IsUsing
 * only hides the text.
 */
namespace Melvator.Util {
  using UnityEngine;
  using Text = System.Text;
  using Diagnostics = System.Diagnostics;

  public class ProfilerView : MonoBehaviour {
    private float deltaTime = 0.0f;

    private static ProfilerView _instance = null;
    public static ProfilerView Instance {
      get {
        if (_instance == null) {
          GameObject obj = new GameObject();
          _instance = obj.AddComponent<ProfilerView>();
          obj.name = "ProFilerView";
          DontDestroyOnLoad(obj);
        }
        return _instance;
      }
    }

    /// <summary>
    /// 프로파일 뷰 초기화.
    /// </summary>
    public void Init() {
      return;
    }

    public bool IsUsing = true;

    void Update() {
      // Moving average with weight 0.1: at 0.020 s with a new frame of 0.030 s, deltaTime becomes
      // 0.021, which smooths out jitter.
      deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
    }

    void OnGUI() {
      if (SystemOption.IsUseProfilerView == false) {
        if (null != this && null != gameObject) {
          Destroy(gameObject);
        }
        return;
      }
      if (IsUsing == false) {
        return;
      }
      int w = Screen.width, h = Screen.height;
      GUIStyle style = new GUIStyle();
      // Starts at the horizontal midpoint; its height is 3% of the screen, the same as the font
      // size.
      Rect rect = new Rect(w / 2, 0, w, h * 3 / 100);
      style.alignment = TextAnchor.UpperLeft;
      style.fontSize = h * 3 / 100;
      style.normal.textColor = new Color(0.0f, 0.0f, 0.5f, 1.0f);
      float msec = deltaTime * 1000.0f;
      float fps = 1.0f / deltaTime;
      Text.StringBuilder builder = new Text.StringBuilder();
      builder.AppendFormat("{0:0.0} ms ({1:0.} fps)", msec, fps);
      // 메모리
      float memory = -1;
      Diagnostics.Process process = Diagnostics.Process.GetCurrentProcess();
      if (process != null) {
        // The long division truncates to whole megabytes before conversion to float; -1 is shown
        // if no process is returned.
        memory = process.WorkingSet64 / (1024L * 1024L);
      }
      builder.AppendFormat("{0} MB", memory);

      string text = builder.ToString();
      GUI.Label(rect, text, style);
    }
  }
}
