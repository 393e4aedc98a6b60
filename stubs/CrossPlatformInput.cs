// Stand-in for Unity's Standard Assets (not the real thing): CrossPlatformInputManager, answered by the stand-in's Input.
namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        public static float GetAxis(string name) => UnityEngine.Input.GetAxis(name);
        public static bool GetButton(string name) => UnityEngine.Input.GetButton(name);
        public static bool GetButtonDown(string name) => UnityEngine.Input.GetButtonDown(name);
        public static bool GetButtonUp(string name) => UnityEngine.Input.GetButtonUp(name);
    }
}
