// Stand-in for UnityEngine: Input and the on-screen keyboard. There is no input device: nothing is pressed
// or touched unless the host asks (EngineLoop.Touch, EngineLoop.PressBack): then one touch (mouse button 0)
// is pressed and released, or the back key (Escape) held, during the next frame. A keyboard is done at once
// with the text it was opened with.
namespace UnityEngine
{
    public static class Input
    {
        // What the host pressed for the next frame, and what is pressed during the frame that runs.
        internal static bool touchNextFrame;
        internal static bool backNextFrame;
        private static bool touching;
        private static bool backHeld;

        public static Vector3 mousePosition
        {
            get { return Vector3.zero; }
        }

        public static int touchCount
        {
            get { return touching ? 1 : 0; }
        }

        public static bool GetKey(KeyCode key)
        {
            return key == KeyCode.Escape && backHeld;
        }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && touching;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && touching;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && touching;
        }

        internal static void BeginFrame()
        {
            touching = touchNextFrame;
            backHeld = backNextFrame;
            touchNextFrame = false;
            backNextFrame = false;
        }

        internal static void EndFrame()
        {
            touching = false;
            backHeld = false;
        }
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27,
    }

    public sealed class TouchScreenKeyboard
    {
        private TouchScreenKeyboard(string text)
        {
            this.text = text;
        }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType)
        {
            return new TouchScreenKeyboard(text ?? "");
        }

        public string text { get; set; }

        public bool done
        {
            get { return true; }
        }

        public bool wasCanceled
        {
            get { return false; }
        }
    }

    public enum TouchScreenKeyboardType
    {
        Default = 0,
    }
}
