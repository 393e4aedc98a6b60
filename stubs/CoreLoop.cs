// Stand-in for the Unity engine (not the real thing): life cycle, messages, coroutines and the player loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		static readonly Dictionary<(Type, string), MethodInfo> s_Cache = new Dictionary<(Type, string), MethodInfo>();

		// The most derived method of that name, of any access level, with no parameter or one.
		internal static MethodInfo Find(Type type, string name)
		{
			var key = (type, name);
			if (s_Cache.TryGetValue(key, out MethodInfo found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
				if (found != null) break;
			}
			s_Cache[key] = found;
			return found;
		}

		internal static object Call(Component c, string name, object arg = null)
		{
			MethodInfo m = Find(c.GetType(), name);
			if (m == null) return null;
			object[] args = m.GetParameters().Length == 0 ? null : new[] { arg };
			try { return m.Invoke(c, args); }
			catch (TargetInvocationException e) { Debug.LogError(e.InnerException.ToString()); return null; }
		}

		internal static bool Has(Component c, string name) { return Find(c.GetType(), name) != null; }

		internal static void Send(GameObject go, string method, object arg)
		{
			if (go == null) return;
			foreach (Component c in go.m_Components.ToArray())
				if (c is MonoBehaviour && !c.m_Destroyed) Call(c, method, arg);
		}
	}

	public class YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}
	public sealed class WaitUntil : YieldInstruction
	{
		internal readonly Func<bool> m_Predicate;
		public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
	}
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_Owner;
		internal readonly IEnumerator m_Routine;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal bool m_Done;
		object m_Wait;
		float m_WaitUntilTime;
		int m_YieldFrame;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) { m_Owner = owner; m_Routine = routine; m_Stack.Push(routine); }

		internal bool WaitsForEndOfFrame { get { return m_Wait is WaitForEndOfFrame; } }

		internal bool Ready(bool endOfFrame)
		{
			if (m_Done) return false;
			if (m_Wait is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			switch (m_Wait)
			{
				case null: return Time.frameCount > m_YieldFrame;
				case WaitForSeconds _: return Time.time >= m_WaitUntilTime;
				case WaitUntil w: return w.m_Predicate();
				case Coroutine c: return c.m_Done;
				case AsyncOperation op: return op.isDone;
				default: return Time.frameCount > m_YieldFrame;
			}
		}

		// Runs the routine until its next yield.
		internal void Step()
		{
			while (!m_Done)
			{
				if (m_Owner == null) { m_Done = true; return; }
				IEnumerator top = m_Stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogError(e.ToString()); m_Done = true; return; }
				if (!more)
				{
					m_Stack.Pop();
					if (m_Stack.Count == 0) { m_Done = true; return; }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) { m_Stack.Push(nested); continue; }
				m_Wait = y;
				m_YieldFrame = Time.frameCount;
				if (y is WaitForSeconds ws) m_WaitUntilTime = Time.time + ws.m_Seconds;
				if (y is WaitUntil wu && wu.m_Predicate()) { continue; }
				return;
			}
		}
	}

	internal static class PlayerLoop
	{
		internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		internal static event Action AfterLateUpdate;
		static readonly List<(Object obj, float time)> s_PendingDestroys = new List<(Object, float)>();

		static IEnumerable<Behaviour> LiveBehaviours()
		{
			foreach (GameObject go in GameObject.s_All.ToArray())
			{
				if (!go.IsLive) continue;
				foreach (Component c in go.m_Components.ToArray())
					if (c is Behaviour b && !b.m_Destroyed && b.m_Enabled && b.m_Awoken) yield return b;
			}
		}

		internal static void AwakeAndEnable(Component c)
		{
			if (!(c is Behaviour b) || b.m_Destroyed) return;
			if (!b.m_Awoken)
			{
				b.m_Awoken = true;
				Messages.Call(b, "Awake");
			}
			if (!b.m_Destroyed && b.m_Enabled && !b.m_OnEnableCalled && b.m_GameObject.IsLive)
			{
				b.m_OnEnableCalled = true;
				Messages.Call(b, "OnEnable");
			}
		}

		// The object has just become live: Awake and OnEnable down its hierarchy.
		internal static void Activate(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				if (!go.IsLive) return;
				AwakeAndEnable(c);
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
				if (go.IsLive && child.m_GameObject.IsLive) Activate(child.m_GameObject);
		}

		// The object has just stopped being live: OnDisable down its hierarchy, coroutines stopped.
		internal static void Deactivate(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				if (!(c is Behaviour b)) continue;
				foreach (var co in s_Coroutines) if (co.m_Owner == b) co.m_Done = true;
				if (b.m_OnEnableCalled) { b.m_OnEnableCalled = false; Messages.Call(b, "OnDisable"); }
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
				if (child.m_GameObject.activeSelf) Deactivate(child.m_GameObject);
		}

		internal static void ScheduleDestroy(Object obj, float t)
		{
			s_PendingDestroys.Add((obj, Time.time + t));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_Destroyed) return;
			if (obj is GameObject go)
			{
				if (go.IsLive) Deactivate(go);
				DestroyTree(go);
				if (go.m_Transform.m_Parent != null) go.m_Transform.m_Parent.m_Children.Remove(go.m_Transform);
			}
			else if (obj is Transform) DestroyNow(((Transform)obj).m_GameObject);
			else if (obj is Component c)
			{
				if (c is Behaviour b)
				{
					foreach (var co in s_Coroutines) if (co.m_Owner == b) co.m_Done = true;
					if (b.m_OnEnableCalled) { b.m_OnEnableCalled = false; Messages.Call(b, "OnDisable"); }
					if (b.m_Awoken) Messages.Call(b, "OnDestroy");
				}
				c.m_Destroyed = true;
				c.m_GameObject.m_Components.Remove(c);
			}
			else obj.m_Destroyed = true;
		}

		static void DestroyTree(GameObject go)
		{
			foreach (Transform child in go.m_Transform.m_Children.ToArray()) DestroyTree(child.m_GameObject);
			foreach (Component c in go.m_Components.ToArray())
			{
				if (c is Behaviour b)
				{
					foreach (var co in s_Coroutines) if (co.m_Owner == b) co.m_Done = true;
					if (b.m_Awoken) Messages.Call(b, "OnDestroy");
				}
				c.m_Destroyed = true;
			}
			go.m_Destroyed = true;
			GameObject.s_All.Remove(go);
		}

		static void CallAll(string message)
		{
			foreach (Behaviour b in LiveBehaviours())
				if (b is MonoBehaviour && b.m_Started && b.m_Enabled && b.m_GameObject.IsLive) Messages.Call(b, message);
		}

		static void RunStarts()
		{
			foreach (Behaviour b in LiveBehaviours())
			{
				if (b.m_Started || !(b is MonoBehaviour mb)) continue;
				b.m_Started = true;
				object r = Messages.Call(b, "Start");
				if (r is IEnumerator e) mb.StartCoroutine(e);
			}
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in s_Coroutines.ToArray())
				if (co.Ready(endOfFrame)) co.Step();
			s_Coroutines.RemoveAll(c => c.m_Done);
		}

		internal static void Frame()
		{
			Time.Step();
			Input.NextFrame();
			SceneManagement.SceneManager.ProcessPending();
			RunStarts();
			// One FixedUpdate and one physics step run every frame whenever timeScale is above
			// zero, at any scale; Unity runs as many fixed steps as scaled time allows, so at
			// timeScale 0.5 it would run about one every second frame.
			if (Time.timeScale > 0f)
			{
				CallAll("FixedUpdate");
				Physics2D.Step();
			}
			RunStarts();
			CallAll("Update");
			RunCoroutines(false);
			CallAll("LateUpdate");
			AfterLateUpdate?.Invoke();
			RenderCameras();
			CallAll("OnGUI");
			RunCoroutines(true);
			foreach (var d in s_PendingDestroys.ToArray())
			{
				if (d.time > Time.time + 1e-5f) continue;
				s_PendingDestroys.Remove(d);
				DestroyNow(d.obj);
			}
		}

		static RenderTexture s_Source, s_Destination;

		// Nothing is drawn, but the image effects on each enabled camera get OnRenderImage as after rendering.
		static void RenderCameras()
		{
			if (s_Source == null) { s_Source = new RenderTexture(Screen.width, Screen.height, 24); s_Destination = new RenderTexture(Screen.width, Screen.height, 24); }
			foreach (Camera cam in Object.FindObjectsOfType<Camera>())
			{
				if (!cam.enabled) continue;
				foreach (MonoBehaviour mb in cam.GetComponents<MonoBehaviour>())
				{
					if (!mb.enabled || !mb.m_Started) continue;
					MethodInfo m = mb.GetType().GetMethod("OnRenderImage", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
					if (m == null || m.GetParameters().Length != 2) continue;
					// Every effect on every camera gets the same blank screen-sized pair of
					// textures, made once and reused each frame; Unity passes each camera's
					// rendered image and chains a camera's effects, the destination of one feeding
					// the source of the next.
					try { m.Invoke(mb, new object[] { s_Source, s_Destination }); }
					catch (TargetInvocationException e) { Debug.LogError(e.InnerException.ToString()); }
				}
			}
		}

		internal static void Quit()
		{
			// Only OnApplicationQuit is sent here, and no OnDisable or OnDestroy follows; Unity's
			// player goes on to disable and destroy the scene's objects as it shuts down.
			foreach (Behaviour b in LiveBehaviours()) if (b is MonoBehaviour) Messages.Call(b, "OnApplicationQuit");
		}

		internal static void Reset()
		{
			foreach (GameObject go in GameObject.s_All.ToArray()) if (go.m_Transform.m_Parent == null) DestroyNow(go);
			GameObject.s_All.Clear();
			s_Coroutines.Clear();
			s_PendingDestroys.Clear();
		}
	}
}
