// Stand-in for the Unity engine (not the real thing): the UI event system, event data and handler interfaces.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }

	// Base of the UI behaviours: the life-cycle messages as virtual methods that subclasses override.
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void OnEnable() { }
		protected virtual void OnDisable() { }
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	public class BaseEventData
	{
		internal readonly EventSystem m_EventSystem;
		public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left, Right, Middle }

		public int pointerId;
		public InputButton button;
		public Vector2 position;        // screen pixels, as Input.mousePosition
		public Vector2 delta;           // since the previous frame
		public Vector2 pressPosition;
		public RaycastResult pointerCurrentRaycast;  // the topmost UI graphic under the pointer, if any
		public GameObject pointerEnter; // that graphic's object
		public GameObject pointerPress; // the object that took the press, until release
		public List<GameObject> hovered = new List<GameObject>();  // the hit object, then its parents

		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
	}

	public struct RaycastResult
	{
		public GameObject gameObject;
	}

	public class EventSystem : UIBehaviour
	{
		static readonly List<EventSystem> s_Enabled = new List<EventSystem>();
		[NonSerialized] GameObject m_Selected;
		[NonSerialized] BaseInputModule m_CurrentInputModule;

		// The most recently enabled event system that is still enabled.
		public static EventSystem current { get { return s_Enabled.Count > 0 ? s_Enabled[s_Enabled.Count - 1] : null; } }
		public GameObject currentSelectedGameObject { get { return m_Selected; } }
		public BaseInputModule currentInputModule { get { return m_CurrentInputModule; } }

		public void SetSelectedGameObject(GameObject selected) { m_Selected = selected; }

		protected override void OnEnable() { s_Enabled.Remove(this); s_Enabled.Add(this); }
		protected override void OnDisable() { s_Enabled.Remove(this); }

		// Only the current event system runs: its first enabled input module processes the frame's input.
		protected virtual void Update()
		{
			if (current != this) return;
			BaseInputModule module = null;
			foreach (BaseInputModule m in GetComponents<BaseInputModule>())
				if (m.isActiveAndEnabled) { module = m; break; }
			m_CurrentInputModule = module;
			if (module != null) module.Process();
		}
	}

	// Finding handlers up the hierarchy and calling them (enabled behaviours only).
	internal static class UIEvents
	{
		static bool Valid<T>(T handler) { return !(handler is Behaviour b) || b.isActiveAndEnabled; }

		// The nearest object, from go up its parents, with a handler of type T; or null.
		internal static GameObject GetHandler<T>(GameObject go)
		{
			for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
				foreach (T h in t.GetComponents<T>())
					if (Valid(h)) return t.gameObject;
			return null;
		}

		internal static bool Execute<T>(GameObject go, Action<T> call)
		{
			if (go == null) return false;
			bool any = false;
			foreach (T h in go.GetComponents<T>())
				if (Valid(h)) { call(h); any = true; }
			return any;
		}

		// Calls the handlers of the nearest object that has one; returns that object.
		internal static GameObject ExecuteHierarchy<T>(GameObject go, Action<T> call)
		{
			GameObject target = GetHandler<T>(go);
			Execute(target, call);
			return target;
		}

		// The topmost active UI graphic whose RectTransform's screen rectangle holds the point: among enabled
		// graphics with raycastTarget, under an enabled Canvas (every Canvas above them enabled) and no enabled
		// CanvasGroup with blocksRaycasts off, the last in hierarchy order (later roots, later siblings and
		// children over their parents are drawn on top).
		internal static GameObject Raycast(Vector2 point)
		{
			GameObject best = null;
			List<int> bestKey = null;
			foreach (Graphic g in Object.FindObjectsOfType<Graphic>())
			{
				if (!g.isActiveAndEnabled || !g.raycastTarget) continue;
				RectTransform rt = g.transform as RectTransform;
				if (rt == null || !rt.ScreenRect.Contains(point) || !Reachable(rt)) continue;
				List<int> key = Order(rt);
				if (bestKey == null || Compare(key, bestKey) > 0) { best = g.gameObject; bestKey = key; }
			}
			return best;
		}

		static bool Reachable(Transform t)
		{
			bool canvas = false;
			for (; t != null; t = t.parent)
			{
				foreach (Canvas c in t.GetComponents<Canvas>())
				{
					if (!c.enabled) return false;
					canvas = true;
				}
				foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
					if (g.enabled && !g.blocksRaycasts) return false;
			}
			return canvas;
		}

		static List<int> Order(Transform t)
		{
			var key = new List<int>();
			for (; t != null; t = t.parent)
				key.Insert(0, t.parent != null ? t.GetSiblingIndex() : GameObject.s_All.IndexOf(t.gameObject));
			return key;
		}

		static int Compare(List<int> a, List<int> b)
		{
			for (int i = 0; i < a.Count && i < b.Count; i++)
				if (a[i] != b[i]) return a[i].CompareTo(b[i]);
			return a.Count.CompareTo(b.Count);
		}
	}
}
