// Stand-in for the game's Android activity (UnityPlayer.currentActivity) and the Java side of its store bridge, which
// IabPlugin calls (initIab, purchase, consume). There is no store here: a purchase is answered as the store answers
// one that is not paid, "user cancelled" (IabHelper's -1005), sent to the IabPlugin object's OnPurchaseFailure as
// UnityPlayer.UnitySendMessage does, at a later frame. Nothing is ever paid; the other calls do nothing.
using System.Collections;

namespace UnityEngine
{
    internal sealed class UnityPlayerActivity : AndroidJavaObject
    {
        private const string Receiver = "IabPlugin";
        private const string UnpaidAnswer = "{\"mResponse\":-1005,\"mMessage\":\"User canceled.\"}";

        public override void Call(string methodName, params object[] args)
        {
            if (methodName == "purchase")
            {
                UnitySendMessage(Receiver, "OnPurchaseFailure", UnpaidAnswer);
            }
        }

        private static void UnitySendMessage(string objectName, string methodName, string message)
        {
            GameObject receiver = GameObject.Find(objectName);
            MonoBehaviour behaviour = receiver != null ? receiver.GetComponent<MonoBehaviour>() : null;
            if (behaviour != null)
            {
                behaviour.StartCoroutine(Send(receiver, methodName, message));
            }
        }

        private static IEnumerator Send(GameObject receiver, string methodName, string message)
        {
            yield return null;
            receiver.SendMessage(methodName, message, SendMessageOptions.DontRequireReceiver);
        }
    }
}
