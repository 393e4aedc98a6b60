// Stand-in for the Unity engine (not the real thing): immediate-mode GUI (buttons answer the mouse; nothing is drawn).
namespace UnityEngine
{
	public static class GUI
	{
		static GUISkin s_Skin;
		public static GUISkin skin { get { return s_Skin ?? (s_Skin = new GUISkin()); } }

		public static void DrawTexture(Rect position, Texture image) { }

		// True in the frame the left mouse button is released inside the rectangle (GUI y counts from the top).
		public static bool Button(Rect position, string text)
		{
			if (!Input.GetMouseButtonUp(0)) return false;
			Vector3 mouse = Input.mousePosition;
			float x = mouse.x, y = Screen.height - mouse.y;
			return x >= position.xMin && x < position.xMax && y >= position.yMin && y < position.yMax;
		}
	}

	public sealed class GUISkin : Object
	{
		readonly GUIStyle m_Button = new GUIStyle();
		public GUIStyle button { get { return m_Button; } }
	}

	public sealed class GUIStyle
	{
		readonly GUIStyleState m_Normal = new GUIStyleState(), m_Hover = new GUIStyleState(), m_Active = new GUIStyleState();
		public GUIStyleState normal { get { return m_Normal; } }
		public GUIStyleState hover { get { return m_Hover; } }
		public GUIStyleState active { get { return m_Active; } }
	}

	public sealed class GUIStyleState
	{
		public Color textColor { get; set; }
		public Texture2D background { get; set; }
	}
}
