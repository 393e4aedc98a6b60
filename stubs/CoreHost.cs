// Stand-in for the Unity engine (not the real thing): the host's side, used by the start program and tests.
using System;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Host
	{
		// Registers the code that builds a scene's objects (the part a scene file plays in Unity).
		public static void RegisterScene(string name, Action build) { SceneManager.s_Registered.Add((name, build)); }

		// Loads a scene at once, as the player does with the first scene of the build.
		public static void LoadFirstScene(string name) { SceneManager.LoadNow(name, LoadSceneMode.Single); }

		// A model that Instantiate copies: it belongs to no scene and receives no messages.
		public static GameObject NewPrefab(string name)
		{
			GameObject go = GameObject.CreateDetached(name, false);
			go.m_IsPrefab = true;
			return go;
		}

		public static void RunFrames(int count)
		{
			for (int i = 0; i < count && !Application.QuitRequested; i++) PlayerLoop.Frame();
		}

		public static void HoldKey(KeyCode key, bool held = true) { Input.SetKey(key, held); }
		public static void HoldButton(string name, bool held = true) { Input.SetButton(name, held); }
		public static void HoldMouse(int button, bool held = true) { Input.SetMouseButton(button, held); }
		public static void SetMouse(float x, float y) { Input.SetMousePosition(new Vector3(x, y, 0)); }
		public static void ReleaseAll() { Input.ReleaseAll(); }

		// True once the game has called Application.Quit.
		public static bool QuitRequested { get { return Application.QuitRequested; } }

		// Ends the game: OnApplicationQuit to every live script.
		public static void Quit() { PlayerLoop.Quit(); }

		// Forgets every scene, object, input and clock state (between tests).
		public static void Reset()
		{
			SceneManager.Reset();
			PlayerLoop.Reset();
			Physics2D.Reset();
			Time.Reset();
			Input.Reset();
			Random.Reset();
			Application.QuitRequested = false;
		}
	}
}
