// Stand-in for the Unity engine (UnityEngine): Input, read from what the host set on Engine.
namespace UnityEngine
{
    public static class Input
    {
        public static Vector3 mousePosition => Engine.mousePosition;
        public static bool GetMouseButton(int button) => button == 0 && Engine.mouseButton;
        public static bool GetKeyDown(KeyCode key) => Engine.KeyDown(key);
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27,
    }
}
