// Stand-in for the Unity engine (not the real thing): scenes, built by code that the host registers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	internal sealed class SceneData
	{
		internal static SceneData s_CreationScene;
		internal string name;
		internal int buildIndex;
		internal bool isLoaded;
	}

	public struct Scene
	{
		internal readonly SceneData m_Data;
		internal Scene(SceneData data) { m_Data = data; }
		public string name { get { return m_Data?.name; } }
		public int buildIndex { get { return m_Data != null ? m_Data.buildIndex : -1; } }
		public bool isLoaded { get { return m_Data != null && m_Data.isLoaded; } }
		public GameObject[] GetRootGameObjects()
		{
			SceneData d = m_Data;
			return GameObject.s_All.Where(g => g.m_Transform.m_Parent == null && g.m_Scene == d && d != null).ToArray();
		}
		public static bool operator ==(Scene a, Scene b) { return a.m_Data == b.m_Data; }
		public static bool operator !=(Scene a, Scene b) { return a.m_Data != b.m_Data; }
		public override bool Equals(object o) { return o is Scene s && s == this; }
		public override int GetHashCode() { return m_Data == null ? 0 : m_Data.GetHashCode(); }
	}

	public static class SceneManager
	{
		internal static readonly List<(string name, Action build)> s_Registered = new List<(string, Action)>();
		static readonly List<SceneData> s_Loaded = new List<SceneData>();
		static readonly List<Action> s_Pending = new List<Action>();
		static SceneData s_Active;

		public static int sceneCount { get { return s_Loaded.Count; } }
		public static Scene GetActiveScene() { return new Scene(s_Active); }
		public static bool SetActiveScene(Scene scene)
		{
			if (scene.m_Data == null || !scene.m_Data.isLoaded) return false;
			s_Active = scene.m_Data;
			SceneData.s_CreationScene = s_Active;
			return true;
		}
		public static Scene GetSceneAt(int index) { return new Scene(s_Loaded[index]); }
		public static Scene GetSceneByName(string name) { return new Scene(s_Loaded.FirstOrDefault(s => s.name == name)); }

		public static void LoadScene(int buildIndex) { LoadScene(s_Registered[buildIndex].name); }
		public static void LoadScene(string name) { LoadScene(name, LoadSceneMode.Single); }
		public static void LoadScene(string name, LoadSceneMode mode)
		{
			s_Pending.Add(() => LoadNow(name, mode));
		}
		public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode)
		{
			var op = new AsyncOperation();
			// The whole load runs in one step when pending requests are processed at the start of
			// the next frame, so isDone turns true then; Unity's asynchronous load may take
			// several frames.
			s_Pending.Add(() => { LoadNow(name, mode); op.isDone = true; });
			return op;
		}
		public static AsyncOperation UnloadSceneAsync(string name)
		{
			var op = new AsyncOperation();
			// Unloads even the only loaded scene, which leaves no scene active; Unity does not
			// allow unloading the last loaded scene.
			s_Pending.Add(() => { Unload(s_Loaded.FirstOrDefault(s => s.name == name)); op.isDone = true; });
			return op;
		}
		public static AsyncOperation UnloadSceneAsync(Scene scene) { return UnloadSceneAsync(scene.name); }

		// Scene loads asked for during a frame take effect at the start of the next one.
		internal static void ProcessPending()
		{
			var todo = s_Pending.ToArray();
			s_Pending.Clear();
			foreach (Action a in todo) a();
		}

		internal static void LoadNow(string name, LoadSceneMode mode)
		{
			int index = s_Registered.FindIndex(r => r.name == name);
			if (index < 0)
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
				return;
			}
			if (mode == LoadSceneMode.Single)
				foreach (SceneData s in s_Loaded.ToArray()) Unload(s);
			var data = new SceneData { name = name, buildIndex = index };
			s_Loaded.Add(data);
			SceneData saved = SceneData.s_CreationScene;
			SceneData.s_CreationScene = data;
			try { s_Registered[index].build(); }
			finally { SceneData.s_CreationScene = saved; }
			data.isLoaded = true;
			if (mode == LoadSceneMode.Single || s_Active == null) SetActiveScene(new Scene(data));
			foreach (GameObject root in new Scene(data).GetRootGameObjects())
				if (root.IsLive) PlayerLoop.Activate(root);
		}

		static void Unload(SceneData s)
		{
			if (s == null) return;
			foreach (GameObject root in new Scene(s).GetRootGameObjects()) PlayerLoop.DestroyNow(root);
			s.isLoaded = false;
			s_Loaded.Remove(s);
			if (s_Active == s)
			{
				s_Active = s_Loaded.FirstOrDefault();
				SceneData.s_CreationScene = s_Active;
			}
		}

		internal static void Reset()
		{
			foreach (SceneData s in s_Loaded.ToArray()) Unload(s);
			s_Registered.Clear();
			s_Pending.Clear();
			s_Active = null;
			SceneData.s_CreationScene = null;
		}
	}
}
