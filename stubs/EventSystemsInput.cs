// Stand-in for the Unity engine (not the real thing): the UI input modules (mouse pointer, submit, arrow navigation).
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
	public abstract class BaseInputModule : UIBehaviour
	{
		protected EventSystem eventSystem { get { return GetComponent<EventSystem>(); } }
		// Called once a frame by the current EventSystem's Update.
		public abstract void Process();
	}

	public abstract class PointerInputModule : BaseInputModule
	{
		public const int kMouseLeftId = -1;
		[NonSerialized] protected Dictionary<int, PointerEventData> m_PointerData = new Dictionary<int, PointerEventData>();

		// The pointer's data as left by the latest processing, or null before the first.
		protected PointerEventData GetLastPointerEventData(int id)
		{
			PointerEventData data;
			m_PointerData.TryGetValue(id, out data);
			return data;
		}

		// Returns true when the data was created by this call.
		protected bool GetPointerData(int id, out PointerEventData data, bool create)
		{
			if (m_PointerData.TryGetValue(id, out data) || !create) return false;
			data = new PointerEventData(eventSystem) { pointerId = id };
			m_PointerData[id] = data;
			return true;
		}
	}

	// Each frame: Submit (button "Submit") and arrow navigation (axes "Horizontal" / "Vertical", Explicit
	// navigation) for the selected object, then the left mouse button over the topmost UI graphic.
	public class StandaloneInputModule : PointerInputModule
	{
		[NonSerialized] Vector2 m_LastMove;

		public override void Process()
		{
			if (!SendMoveEventToSelectedObject()) SendSubmitEventToSelectedObject();
			ProcessMouseEvent();
		}

		protected bool SendSubmitEventToSelectedObject()
		{
			GameObject selected = eventSystem.currentSelectedGameObject;
			if (selected == null || !Input.GetButtonDown("Submit")) return false;
			UIEvents.Execute<ISubmitHandler>(selected, h => h.OnSubmit(new BaseEventData(eventSystem)));
			return true;
		}

		// Moves the selection once when an arrow axis leaves zero (no repeat while held).
		protected bool SendMoveEventToSelectedObject()
		{
			Vector2 move = new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical"));
			bool fresh = (move.x != 0 && m_LastMove.x == 0) || (move.y != 0 && m_LastMove.y == 0);
			m_LastMove = move;
			GameObject selected = eventSystem.currentSelectedGameObject;
			if (!fresh || selected == null) return false;
			Selectable from = selected.GetComponent<Selectable>();
			if (from == null || !from.isActiveAndEnabled || from.navigation.mode != Navigation.Mode.Explicit) return false;
			Navigation n = from.navigation;
			Selectable to = Mathf.Abs(move.x) > Mathf.Abs(move.y)
				? (move.x > 0 ? n.selectOnRight : n.selectOnLeft)
				: (move.y > 0 ? n.selectOnUp : n.selectOnDown);
			if (to != null && to.IsActive()) to.Select();
			return true;
		}

		protected virtual void ProcessMouseEvent() { ProcessMouseEvent(0); }

		// Refreshes the mouse pointer's data (position, delta, what it is over), then sends pointer down on a
		// left press, pointer up and (if released over the same handler) click on a left release.
		protected virtual void ProcessMouseEvent(int id)
		{
			PointerEventData data;
			bool created = GetPointerData(kMouseLeftId, out data, true);
			Vector2 position = Input.mousePosition;
			data.delta = created ? Vector2.zero : position - data.position;
			data.position = position;
			data.button = PointerEventData.InputButton.Left;

			GameObject over = UIEvents.Raycast(position);
			data.pointerCurrentRaycast = new RaycastResult { gameObject = over };
			data.pointerEnter = over;
			data.hovered.Clear();
			for (Transform t = over != null ? over.transform : null; t != null; t = t.parent) data.hovered.Add(t.gameObject);

			if (Input.GetMouseButtonDown(0))
			{
				data.pressPosition = position;
				GameObject pressed = UIEvents.ExecuteHierarchy<IPointerDownHandler>(over, h => h.OnPointerDown(data));
				data.pointerPress = pressed != null ? pressed : UIEvents.GetHandler<IPointerClickHandler>(over);
			}
			if (Input.GetMouseButtonUp(0))
			{
				GameObject pressed = data.pointerPress;
				UIEvents.Execute<IPointerUpHandler>(pressed, h => h.OnPointerUp(data));
				if (pressed != null && pressed == UIEvents.GetHandler<IPointerClickHandler>(over))
					UIEvents.Execute<IPointerClickHandler>(pressed, h => h.OnPointerClick(data));
				data.pointerPress = null;
			}
		}
	}
}
