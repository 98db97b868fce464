// Stands in for the game engine (UnityEngine 5.x API): UnityEvents, the EventSystems pointer
// interfaces and EventTrigger, the UI components (UnityEngine.UI) and SceneManager.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEventBase
	{
		internal List<Delegate> calls = new List<Delegate>();
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { calls.Add(call); }
		public void Invoke() { foreach (Delegate d in calls.ToArray()) ((UnityAction)d)(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { calls.Add(call); }
		public void Invoke(T0 arg0) { foreach (Delegate d in calls.ToArray()) ((UnityAction<T0>)d)(arg0); }
	}
}

namespace UnityEngine.EventSystems
{
	[RequireComponent(typeof(RectTransform))]
	public class UIBehaviour : MonoBehaviour { }

	public class BaseEventData { }

	public class PointerEventData : BaseEventData
	{
		public Vector2 position;
		public PointerEventData(EventSystem eventSystem) { }
	}

	public class EventSystem : UIBehaviour
	{
		public static EventSystem current => FindObjectOfType<EventSystem>();
	}

	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }

	public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag }

	// Calls its entries' callbacks for the pointer events it receives, by eventID.
	public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, IDragHandler
	{
		[Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }
		[Serializable]
		public class Entry
		{
			/// <summary>
			/// Entries left at this default PointerClick are never run, because this EventTrigger,
			/// unlike Unity's, has no pointer-click handler.
			/// </summary>
			public EventTriggerType eventID = EventTriggerType.PointerClick;
			public TriggerEvent callback = new TriggerEvent();
		}
		public List<Entry> triggers = new List<Entry>();
		void Run(EventTriggerType id, BaseEventData data)
		{
			foreach (Entry e in triggers.ToArray()) if (e.eventID == id) e.callback.Invoke(data);
		}
		public virtual void OnPointerDown(PointerEventData d) { Run(EventTriggerType.PointerDown, d); }
		public virtual void OnPointerUp(PointerEventData d) { Run(EventTriggerType.PointerUp, d); }
		public virtual void OnPointerEnter(PointerEventData d) { Run(EventTriggerType.PointerEnter, d); }
		public virtual void OnPointerExit(PointerEventData d) { Run(EventTriggerType.PointerExit, d); }
		public virtual void OnDrag(PointerEventData d) { Run(EventTriggerType.Drag, d); }
	}
}

namespace UnityEngine.UI
{
	public class Graphic : UIBehaviour
	{
		public Color color = Color.white;
	}

	public class Text : Graphic
	{
		string m_Text = "";
		public string text { get => m_Text; set => m_Text = value ?? ""; }
		public Font font;
		public int fontSize = 14;
	}

	public class Image : Graphic
	{
		public Sprite sprite;
	}

	[Serializable]
	public struct ColorBlock
	{
		public Color normalColor, pressedColor;
	}

	[Serializable]
	public struct SpriteState { }

	public class Selectable : UIBehaviour
	{
		public bool interactable = true;
		public ColorBlock colors = new ColorBlock { normalColor = Color.white, pressedColor = new Color(0.78f, 0.78f, 0.78f) };
		public SpriteState spriteState;
	}

	public class Button : Selectable
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class InputField : Selectable
	{
		public string text = "";
	}

	// Setting value clamps it to [minValue, maxValue] and fires onValueChanged when it changes.
	public class Slider : Selectable
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }
		float m_Value, m_Min, m_Max = 1f;
		public bool wholeNumbers;
		public SliderEvent onValueChanged = new SliderEvent();
		/// <summary>
		/// Moving either bound reclamps the value without firing onValueChanged; Unity's Slider
		/// sends the callback when a bound change moves the value.
		/// </summary>
		public float minValue { get => m_Min; set { m_Min = value; Set(m_Value, false); } }
		public float maxValue { get => m_Max; set { m_Max = value; Set(m_Value, false); } }
		public float value { get => m_Value; set => Set(value, true); }
		void Set(float v, bool notify)
		{
			v = Mathf.Clamp(v, Mathf.Min(m_Min, m_Max), Mathf.Max(m_Min, m_Max));
			if (wholeNumbers) v = Mathf.Round(v);
			if (v == m_Value) return;
			m_Value = v;
			if (notify) onValueChanged.Invoke(v);
		}
	}

	public class Scrollbar : Selectable { }

	public class ScrollRect : UIBehaviour
	{
		public RectTransform content;
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager { }
}
