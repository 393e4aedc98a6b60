// Stand-in for the Unity engine (not the real thing): Debug (one line per message on the console) and Gizmos / Debug.Draw* (nothing drawn, nothing kept).
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static void Write(string mark, object message) => Console.Out.WriteLine(mark + (message == null ? "Null" : message.ToString()));

        public static void Log(object message) => Write("", message);
        /// <summary>
        /// The context is ignored here; Unity uses it to highlight the object in the editor.
        /// </summary>
        public static void Log(object message, Object context) => Write("", message);
        public static void LogFormat(Object context, string format, params object[] args) => Write("", string.Format(format, args));
        public static void LogWarning(object message) => Write("[Warning] ", message);
        public static void LogError(object message) => Write("[Error] ", message);
        public static void LogErrorFormat(string format, params object[] args) => Write("[Error] ", string.Format(format, args));

        /// <summary>
        /// Nothing is drawn here, unlike Unity, which shows the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public static class Gizmos
    {
        public static Color color { set { } }
        public static Matrix4x4 matrix { set { } }

        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
