// Stand-in for UnityEngine: Input and the on-screen keyboard. There is no input device: nothing is pressed
// or touched, and a keyboard is done at once with the text it was opened with.
namespace UnityEngine
{
    public static class Input
    {
        public static Vector3 mousePosition
        {
            get { return Vector3.zero; }
        }

        public static int touchCount
        {
            get { return 0; }
        }

        public static bool GetKey(KeyCode key)
        {
            return false;
        }

        public static bool GetMouseButton(int button)
        {
            return false;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return false;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return false;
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
