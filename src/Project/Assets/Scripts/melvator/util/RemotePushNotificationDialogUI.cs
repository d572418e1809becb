/*
 * Lazily provides a single RemotePushNotification, reusing one already in the scene or creating
 * one that is kept across scene loads. It reads a push token from a static GetToken method on the
 * Android Java class named in Define.
 */
namespace Melvator.Util {
  using UnityEngine;
  using Newtonsoft.Json;
  using AOS = UnityEngine.AndroidJavaObject;

  public class RemotePushNotification : MonoBehaviour {
    public class Notification {
      public string Id { get; set; }
      public string Title { get; set; }
      public string Message { get; set; }
    }

    private static RemotePushNotification _instance = null;

    public static RemotePushNotification Instance {
      get {
        // Comparing with false uses UnityEngine.Object's bool conversion, so a destroyed instance
        // also counts as missing.
        if (_instance == false) {
          _instance = FindObjectOfType(typeof(RemotePushNotification)) as RemotePushNotification;
          if (_instance == false) {
            _instance = new GameObject { name = "RemotePushNotification" }.AddComponent(typeof(RemotePushNotification)) as RemotePushNotification;
            DontDestroyOnLoad(_instance);
          }
        }
        return _instance;
      }
    }

    public string GetToken() {
      using (AndroidJavaClass jc = new AndroidJavaClass(Define.RemotePushBrokerClass)) {
        // The using block releases the Java class reference after the call.
        return jc.CallStatic<string>("GetToken", "YOUR_SENDER_ID");
      }
    }

    public void OnMessageReceived(string notifJson) {
    }
  }
}
