// Stand-in for the Unity engine (not the real thing): UI canvases, graphics and the horizontal layout.
using System.Collections.Generic;

namespace UnityEngine
{
	// A disabled canvas hides its graphics: the pointer no longer finds them.
	public class Canvas : Behaviour { }

	public class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
		public bool interactable = true;
		public bool blocksRaycasts = true;
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.EventSystems;

	// The pointer finds a graphic by its RectTransform's screen rectangle (see StandaloneInputModule).
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		public bool raycastTarget = true;
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		public bool preserveAspect;
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	// Each LateUpdate, places its active children left to right from the left edge of its screen rectangle,
	// each by its own width, `spacing` apart, centred vertically on it.
	[RequireComponent(typeof(RectTransform))]
	public class HorizontalLayoutGroup : UIBehaviour
	{
		public float spacing;

		void LateUpdate()
		{
			RectTransform rt = transform as RectTransform;
			if (rt == null) return;
			Rect r = rt.ScreenRect;
			float x = r.xMin;
			foreach (Transform t in rt)
			{
				RectTransform child = t as RectTransform;
				if (child == null || !child.gameObject.activeSelf) continue;
				float w = child.ScreenRect.width;
				child.position = new Vector3(x + w / 2, r.center.y, child.position.z);
				x += w + spacing;
			}
		}
	}
}
