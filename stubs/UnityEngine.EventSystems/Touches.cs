// Stand-in for what Unity's event system does with a finger on the screen: the player's touch reaches the touched object's
// handlers as ExecuteEvents.ExecuteHierarchy sends them (to the nearest object, from it up, with an active handler of the
// kind; a handler's exception is logged), and Input's mouse is at the object's screen point. The host and tests touch with it.
using System;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public static partial class Headless
	{
		const float TouchFrame = 1f / 30;

		// A UI object's position is its screen point; a world object's goes through the main camera.
		static Vector3 ScreenPoint(GameObject go)
		{
			var camera = Camera.main;
			return go.transform is RectTransform || camera == null ? go.transform.position : camera.WorldToScreenPoint(go.transform.position);
		}

		static void Send<T>(GameObject go, Action<T> call)
		{
			for (var t = go.transform; t != null; t = t.parent)
			{
				var handlers = t.gameObject.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToArray();
				foreach (var h in handlers)
					try { call(h); } catch (Exception e) { Debug.LogException(e); }
				if (handlers.Length > 0) return;
			}
		}

		// Pointer down and the mouse pressed for a frame (or for hold seconds and the frame after); pointer up, click and a frame with it released.
		public static void Tap(GameObject go, float hold = 0)
		{
			var e = new PointerEventData(EventSystem.current);
			var at = ScreenPoint(go);
			Send<IPointerDownHandler>(go, h => h.OnPointerDown(e));
			Touch(at, true);
			var frames = hold > 0 ? (int)Math.Round(hold / TouchFrame) + 1 : 1;
			for (int i = 0; i < frames; i++) Frame(TouchFrame);
			Send<IPointerUpHandler>(go, h => h.OnPointerUp(e));
			Send<IPointerClickHandler>(go, h => h.OnPointerClick(e));
			Touch(at, false);
			Frame(TouchFrame);
		}

		// A touch that starts on the object and moves dx, dy screen units over five frames; no click.
		public static void Drag(GameObject go, float dx, float dy)
		{
			const int steps = 5;
			var e = new PointerEventData(EventSystem.current) { delta = new Vector2(dx / steps, dy / steps) };
			var at = ScreenPoint(go);
			Send<IPointerDownHandler>(go, h => h.OnPointerDown(e));
			Touch(at, true);
			Frame(TouchFrame);
			Send<IBeginDragHandler>(go, h => h.OnBeginDrag(e));
			for (int i = 1; i <= steps; i++)
			{
				Touch(at + (Vector3)e.delta * i, true);
				Send<IDragHandler>(go, h => h.OnDrag(e));
				Frame(TouchFrame);
			}
			Send<IPointerUpHandler>(go, h => h.OnPointerUp(e));
			Send<IEndDragHandler>(go, h => h.OnEndDrag(e));
			Touch(at + new Vector3(dx, dy, 0), false);
			Frame(TouchFrame);
		}
	}
}
