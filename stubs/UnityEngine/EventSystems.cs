// Part of the stand-in for the Unity engine: UnityEngine.EventSystems (EventTrigger, event data, and an EventSystem that turns a tap into a click by hit-testing rectangles).
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() => isActiveAndEnabled;
	}

	public abstract class BaseRaycaster : UIBehaviour
	{
	}

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { currentInputModule = eventSystem; }

		internal EventSystem currentInputModule;
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

		public Vector2 position { get; set; }
	}

	public enum EventTriggerType
	{
		PointerEnter = 0,
		PointerExit = 1,
		PointerDown = 2,
		PointerUp = 3,
		PointerClick = 4,
	}

	public class EventTrigger : MonoBehaviour
	{
		public class TriggerEvent : UnityEvent<BaseEventData>
		{
		}

		public class Entry
		{
			public EventTriggerType eventID = EventTriggerType.PointerClick;
			public TriggerEvent callback = new TriggerEvent();
		}

		List<Entry> m_Delegates;

		public List<Entry> triggers
		{
			get
			{
				if (m_Delegates == null) m_Delegates = new List<Entry>();
				return m_Delegates;
			}
			set { m_Delegates = value; }
		}

		internal void Execute(EventTriggerType id, BaseEventData eventData)
		{
			foreach (Entry entry in triggers.ToArray())
				if (entry.eventID == id && entry.callback != null)
					entry.callback.Invoke(eventData);
		}
	}

	// The host puts one in each scene. On a press the topmost enabled Graphic (Image, Text) whose rectangle
	// holds Input.mousePosition takes it, and it goes to the nearest interactable Button or enabled
	// EventTrigger at or above that Graphic, else nowhere; rectangles come from each
	// RectTransform's localPosition, localRotation, localScale, sizeDelta and pivot through its parents,
	// with a root object carrying a Canvas centred on the screen (objects under a root without a Canvas
	// are not hit). Later in depth-first hierarchy order is on top. Mask and RectMask2D clip what is
	// under them, as in Unity. A release away from the press drags the ScrollRect under the press (no click).
	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }

		GameObject m_Pressed;
		Vector2 m_PressPoint;

		void Awake()
		{
			if (current == null) current = this;
		}

		void OnDestroy()
		{
			if (current == this) current = null;
		}

		void Update()
		{
			if (current == null || !current.isActiveAndEnabled) current = this;
			if (current != this) return;

			Vector2 point = Input.mousePosition;
			if (Input.GetMouseButtonDown(0))
			{
				m_PressPoint = point;
				m_Pressed = HitTest(point);
				if (m_Pressed != null)
				{
					Fire(m_Pressed, EventTriggerType.PointerEnter, point);
					Fire(m_Pressed, EventTriggerType.PointerDown, point);
				}
			}
			if (Input.GetMouseButtonUp(0))
			{
				GameObject scroll = HitTest(m_PressPoint, go => go.GetComponent<ScrollRect>() is ScrollRect sr && sr.enabled);
				bool dragged = scroll != null && Mathf.Abs(point.y - m_PressPoint.y) >= 10f;
				if (dragged) scroll.GetComponent<ScrollRect>().Drag(point - m_PressPoint);
				GameObject pressed = m_Pressed;
				m_Pressed = null;
				if (pressed == null) return;
				GameObject released = HitTest(point);
				Fire(pressed, EventTriggerType.PointerUp, point);
				Fire(pressed, EventTriggerType.PointerExit, point);
				if (released == pressed && !dragged)
				{
					Fire(pressed, EventTriggerType.PointerClick, point);
					Button button = pressed.GetComponent<Button>();
					if (button != null && button.IsActive() && button.interactable)
						button.onClick.Invoke();
				}
			}
		}

		void Fire(GameObject target, EventTriggerType id, Vector2 point)
		{
			if (target == null) return;
			EventTrigger trigger = target.GetComponent<EventTrigger>();
			if (trigger == null || !trigger.isActiveAndEnabled) return;
			trigger.Execute(id, new PointerEventData(this) { position = point });
		}

		// The target at or above the topmost Graphic under a screen point (pixels, origin bottom left), or null.
		internal static GameObject HitTest(Vector2 screenPoint, System.Func<GameObject, bool> isTarget = null)
		{
			isTarget = isTarget ?? IsTarget;
			GameObject hit = null;
			Vector3 centre = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
			foreach (GameObject root in Player.RootsSnapshot())
			{
				if (root == null || !root.activeInHierarchy) continue;
				if (root.GetComponent<Canvas>() == null) continue;
				Vector3 local = new Vector3(screenPoint.x - centre.x, screenPoint.y - centre.y, 0f);
				Visit(root.transform, local, ref hit);
			}
			for (Transform t = hit != null ? hit.transform : null; t != null; t = t.parent)
				if (isTarget(t.gameObject)) return t.gameObject;
			return null;
		}

		// local: the point in t's own space
		static void Visit(Transform t, Vector3 local, ref GameObject hit)
		{
			GameObject go = t.gameObject;
			RectTransform rt = t as RectTransform;
			if (rt != null && Clips(go) && !Inside(rt, local)) return;
			if (rt != null && go.GetComponent<Graphic>() is Graphic g && g.enabled && Inside(rt, local)) hit = go;
			for (int i = 0; i < t.childCount; i++)
			{
				Transform child = t.GetChild(i);
				if (child == null || !child.gameObject.activeSelf) continue;
				Vector3 s = child.localScale;
				if (s.x == 0f || s.y == 0f) continue;
				Vector3 p = Quaternion.Inverse(child.localRotation) * (local - child.localPosition);
				Visit(child, new Vector3(p.x / s.x, p.y / s.y, 0f), ref hit);
			}
		}

		static bool Clips(GameObject go)
		{
			Mask mask = go.GetComponent<Mask>();
			if (mask != null && mask.enabled) return true;
			RectMask2D rect = go.GetComponent<RectMask2D>();
			return rect != null && rect.enabled;
		}

		static bool IsTarget(GameObject go)
		{
			Button button = go.GetComponent<Button>();
			if (button != null && button.enabled && button.interactable) return true;
			EventTrigger trigger = go.GetComponent<EventTrigger>();
			return trigger != null && trigger.enabled;
		}

		static bool Inside(RectTransform rt, Vector3 p)
		{
			Vector2 size = rt.sizeDelta;
			Vector2 pivot = rt.pivot;
			float x0 = -pivot.x * size.x, y0 = -pivot.y * size.y;
			return p.x >= x0 && p.x <= x0 + size.x && p.y >= y0 && p.y <= y0 + size.y;
		}
	}
}
