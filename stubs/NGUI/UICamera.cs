// Stand-in for NGUI: UICamera, which turns touches into NGUI's messages (OnClick, OnPress...) sent to the
// touched object, and UIRoot, the top of a UI hierarchy. There is no touch here: a host clicks an object
// with UICamera.Notify(go, "OnClick", null), the message UICamera would have sent.
using UnityEngine;

public class UICamera : MonoBehaviour
{
    // The camera of the event being handled (the first UI camera's, until an event says otherwise).
    public static Camera currentCamera;

    // The object that has the focus (the last one clicked).
    public static GameObject selectedObject;

    private void Awake()
    {
        if (currentCamera == null)
        {
            currentCamera = GetComponent<Camera>();
        }
    }

    // Sends the message to every script of the object, if the object is active.
    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (go != null && go.activeInHierarchy)
        {
            if (funcName == "OnClick")
            {
                selectedObject = go;
            }
            go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
        }
    }
}

// The game only looks for it (GetComponent<UIRoot>()) to know an object is a UI root.
public class UIRoot : MonoBehaviour
{
}
