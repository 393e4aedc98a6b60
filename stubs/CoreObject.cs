// Stand-in for the Unity engine (not the real thing): Object, GameObject, Component, Behaviour, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] internal bool m_Destroyed;
		[NonSerialized] private string m_Name;

		public virtual string name { get { return m_Name; } set { m_Name = value; } }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object o) { return o is Object u ? this == u : (o == null && IsNull(this)); }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		/// <summary>
		/// Uses the short type name, so an object named Cube prints as "Cube (GameObject)"; Unity
		/// prints the namespace-qualified type name, as in "Cube (UnityEngine.GameObject)".
		/// </summary>
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static Object Instantiate(Object original) { return Cloner.Instantiate(original, null, null, null); }
		public static Object Instantiate(Object original, Transform parent) { return Cloner.Instantiate(original, parent, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Instantiate(original, null, position, rotation); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Cloner.Instantiate(original, parent, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Instantiate(original, null, null, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloner.Instantiate(original, parent, null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Cloner.Instantiate(original, null, position, rotation); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			PlayerLoop.ScheduleDestroy(obj, t);
		}
		public static void DestroyImmediate(Object obj)
		{
			if (IsNull(obj)) return;
			PlayerLoop.DestroyNow(obj);
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return FindObjectsOfType<T>().FirstOrDefault();
		}
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			var list = new List<T>();
			foreach (GameObject go in GameObject.s_All.ToArray())
			{
				if (!go.IsLive) continue;
				if (go is T g) { list.Add(g); continue; }
				foreach (Component c in go.m_Components)
					if (c is T t && !c.m_Destroyed) list.Add(t);
			}
			return list.ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> s_All = new List<GameObject>();
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal SceneData m_Scene;
		internal bool m_IsPrefab;
		bool m_ActiveSelf = true;
		int m_Layer;
		string m_Tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			m_Scene = SceneData.s_CreationScene;
			bool rect = components.Contains(typeof(RectTransform));
			m_Transform = rect ? new RectTransform() : new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			s_All.Add(this);
			foreach (Type t in components)
				if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
		}

		// Builds a GameObject with no scene (used by Instantiate and for prefabs).
		internal static GameObject CreateDetached(string name, bool rect)
		{
			var saved = SceneData.s_CreationScene;
			SceneData.s_CreationScene = null;
			try { return rect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name); }
			finally { SceneData.s_CreationScene = saved; }
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any int is stored as the layer here; Unity accepts only layers 0 to 31 and reports an
		/// error for any other value.
		/// </summary>
		public int layer { get { return m_Layer; } set { m_Layer = value; } }
		/// <summary>
		/// Any string is accepted as a tag here; Unity rejects a tag that is not defined in the
		/// project's tag list.
		/// </summary>
		public string tag { get { return m_Tag; } set { m_Tag = value; } }
		public bool CompareTag(string t) { return m_Tag == t; }
		public bool activeSelf { get { return m_ActiveSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				if (m_Destroyed) return false;
				for (Transform t = m_Transform; t != null; t = t.m_Parent)
					if (!t.m_GameObject.m_ActiveSelf) return false;
				return true;
			}
		}
		internal SceneData RootScene { get { return m_Transform.root.m_GameObject.m_Scene; } }
		internal bool IsPrefab { get { return m_Transform.root.m_GameObject.m_IsPrefab; } }
		// Receives messages: active in the hierarchy, in a loaded scene, not a prefab.
		internal bool IsLive
		{
			get
			{
				if (m_Destroyed || !activeInHierarchy) return false;
				var root = m_Transform.root.m_GameObject;
				return !root.m_IsPrefab && root.m_Scene != null && root.m_Scene.isLoaded;
			}
		}
		public Scene scene { get { return new Scene(RootScene); } }

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value) return;
			bool wasLive = IsLive;
			m_ActiveSelf = value;
			bool live = IsLive;
			if (!wasLive && live) PlayerLoop.Activate(this);
			else if (wasLive && !live) PlayerLoop.Deactivate(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type t in req.Types)
					if (t != null && GetComponent(t) == null) AddComponent(t);
			if (type == typeof(RectTransform) || type == typeof(Transform))
			{
				if (type == typeof(RectTransform) && !(m_Transform is RectTransform))
					ReplaceTransform(new RectTransform());
				return m_Transform;
			}
			var c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = this;
			m_Components.Add(c);
			if (IsLive) PlayerLoop.AwakeAndEnable(c);
			return c;
		}

		void ReplaceTransform(Transform nt)
		{
			Transform old = m_Transform;
			nt.m_GameObject = this;
			nt.CopyFrom(old);
			m_Components[0] = nt;
			m_Transform = nt;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_Components) if (c is T t && !c.m_Destroyed) return t;
			return default(T);
		}
		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components) if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
			return null;
		}
		public T[] GetComponents<T>()
		{
			return m_Components.Where(c => !c.m_Destroyed).OfType<T>().ToArray();
		}
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			Collect(m_Transform, includeInactive, list);
			return list.ToArray();
		}
		static void Collect<T>(Transform t, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !t.m_GameObject.activeInHierarchy) return;
			list.AddRange(t.m_GameObject.GetComponents<T>());
			foreach (Transform c in t.m_Children.ToArray()) Collect(c, includeInactive, list);
		}
		public T GetComponentInParent<T>()
		{
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
			{
				if (!t.m_GameObject.activeInHierarchy) continue;
				T c = t.m_GameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject go in s_All.ToArray())
			{
				if (!go.IsLive) continue;
				if (name.Contains('/'))
				{
					string path = name.TrimStart('/');
					string full = go.m_Transform.Path();
					if (full == path || (!name.StartsWith("/") && full.EndsWith("/" + path))) return go;
				}
				else if (go.name == name) return go;
			}
			return null;
		}
		public static GameObject FindGameObjectWithTag(string tag)
		{
			return s_All.ToArray().FirstOrDefault(g => g.IsLive && g.m_Tag == tag);
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject m_GameObject;
		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject.m_Transform; } }
		public override string name { get { return m_GameObject != null ? m_GameObject.name : base.name; } set { m_GameObject.name = value; } }
		public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
		public bool CompareTag(string t) { return m_GameObject.CompareTag(t); }
		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }
	}

	public class Behaviour : Component
	{
		[NonSerialized] internal bool m_Enabled = true;
		[NonSerialized] internal bool m_Awoken, m_Started, m_OnEnableCalled;
		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				if (m_GameObject == null || !m_GameObject.IsLive || !m_Awoken) return;
				if (value && !m_OnEnableCalled) { m_OnEnableCalled = true; Messages.Call(this, "OnEnable"); }
				else if (!value && m_OnEnableCalled) { m_OnEnableCalled = false; Messages.Call(this, "OnDisable"); }
			}
		}
		public bool isActiveAndEnabled { get { return m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		/// <summary>
		/// A coroutine starts here even when the game object is inactive; Unity refuses to start it
		/// and logs an error in that case.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) return null;
			var co = new Coroutine(this, routine);
			PlayerLoop.s_Coroutines.Add(co);
			co.Step();
			return co;
		}
		public void StopCoroutine(Coroutine co) { if (co != null) co.m_Done = true; }
		public void StopCoroutine(IEnumerator routine)
		{
			foreach (var co in PlayerLoop.s_Coroutines) if (co.m_Owner == this && co.m_Routine == routine) co.m_Done = true;
		}
		public void StopAllCoroutines()
		{
			foreach (var co in PlayerLoop.s_Coroutines) if (co.m_Owner == this) co.m_Done = true;
		}
	}
}
