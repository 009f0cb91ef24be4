// Part of the Unity engine stand-in: the UI controls (UnityEngine.UI), CanvasGroup and the EventSystem.
// Setting a control's value fires onValueChanged only when the value really changes, as in the engine.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public abstract class Graphic : MonoBehaviour
	{
		public Color color = Color.white;
	}

	public class Text : Graphic
	{
		string m_text = string.Empty;
		public string text { get { return m_text; } set { m_text = value ?? string.Empty; } }
	}

	public class Image : Graphic
	{
		public Sprite sprite;
	}

	public class RawImage : Graphic
	{
		public Texture texture;
	}

	/// <summary>A control the user can work; interactable only gates the user (the host's clicks), not code.</summary>
	public class Selectable : MonoBehaviour
	{
		public bool interactable = true;
		public bool IsInteractable() => interactable;
	}

	public class Button : Selectable
	{
		public UnityEvent onClick = new UnityEvent();

		protected internal override void OnCloned() { onClick = new UnityEvent(); }
	}

	/// <summary>Toggles in one group: turning one on turns the others off.</summary>
	public class ToggleGroup : MonoBehaviour
	{
		public bool allowSwitchOff;

		IEnumerable<Toggle> Members()
		{
			foreach (Component c in World.s_components.ToArray())
			{
				if (c is Toggle t && t.group == this && Alive(t) && t.gameObject.activeInHierarchy) yield return t;
			}
		}

		internal bool AnyTogglesOn()
		{
			foreach (Toggle t in Members())
			{
				if (t.isOn) return true;
			}
			return false;
		}

		internal void NotifyToggleOn(Toggle toggle)
		{
			foreach (Toggle t in Members())
			{
				if (t != toggle) t.isOn = false;
			}
		}
	}

	public class Toggle : Selectable
	{
		bool m_isOn;
		public ToggleGroup group;
		public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

		public bool isOn
		{
			get { return m_isOn; }
			set
			{
				if (m_isOn == value) return;
				m_isOn = value;
				// As the engine does: in an active group the toggle turned on turns the others off,
				// and the last one on cannot be turned off unless the group allows it.
				if (group != null && group.enabled && group.gameObject.activeInHierarchy && enabled && gameObject.activeInHierarchy)
				{
					if (m_isOn || (!group.AnyTogglesOn() && !group.allowSwitchOff))
					{
						m_isOn = true;
						group.NotifyToggleOn(this);
					}
				}
				onValueChanged.Invoke(m_isOn);
			}
		}

		protected internal override void OnCloned() { onValueChanged = new UnityEvent<bool>(); }
	}

	public class Slider : Selectable
	{
		float m_value, m_minValue, m_maxValue = 1f;
		public bool wholeNumbers;
		public UnityEvent<float> onValueChanged = new UnityEvent<float>();

		public float minValue { get { return m_minValue; } set { if (m_minValue != value) { m_minValue = value; Set(m_value); } } }
		public float maxValue { get { return m_maxValue; } set { if (m_maxValue != value) { m_maxValue = value; Set(m_value); } } }
		public float value { get { return wholeNumbers ? Mathf.Round(m_value) : m_value; } set { Set(value); } }

		void Set(float input)
		{
			float v = Mathf.Clamp(input, m_minValue, m_maxValue);
			if (wholeNumbers) v = Mathf.Round(v);
			if (v == m_value) return;
			m_value = v;
			onValueChanged.Invoke(v);
		}

		protected internal override void OnCloned() { onValueChanged = new UnityEvent<float>(); }
	}

	public class InputField : Selectable
	{
		string m_text = string.Empty;
		public UnityEvent<string> onValueChanged = new UnityEvent<string>();
		/// <summary>Fired by the host when the user ends an edit.</summary>
		public UnityEvent<string> onEndEdit = new UnityEvent<string>();

		public string text
		{
			get { return m_text; }
			set
			{
				string v = value ?? string.Empty;
				if (v == m_text) return;
				m_text = v;
				onValueChanged.Invoke(v);
			}
		}

		protected internal override void OnCloned()
		{
			onValueChanged = new UnityEvent<string>();
			onEndEdit = new UnityEvent<string>();
		}
	}

	public class Dropdown : Selectable
	{
		public class OptionData
		{
			public string text;
			public OptionData() { }
			public OptionData(string text) { this.text = text; }
		}

		int m_value;
		public List<OptionData> options = new List<OptionData>();
		/// <summary>Shows the chosen option's text when set.</summary>
		public Text captionText;
		public UnityEvent<int> onValueChanged = new UnityEvent<int>();

		/// <summary>As in the engine: ignored while there are no options, else clamped to them.</summary>
		public int value
		{
			get { return m_value; }
			set
			{
				if (value == m_value || options.Count == 0) return;
				m_value = Mathf.Clamp(value, 0, options.Count - 1);
				RefreshShownValue();
				onValueChanged.Invoke(m_value);
			}
		}

		public void RefreshShownValue()
		{
			if (captionText != null) captionText.text = m_value >= 0 && m_value < options.Count ? options[m_value].text : string.Empty;
		}

		public void ClearOptions()
		{
			options.Clear();
			m_value = 0;
			RefreshShownValue();
		}

		public void AddOptions(List<string> texts)
		{
			foreach (string t in texts) options.Add(new OptionData(t));
			RefreshShownValue();
		}

		protected internal override void OnCloned()
		{
			options = new List<OptionData>(options);
			onValueChanged = new UnityEvent<int>();
		}
	}
}

namespace UnityEngine
{
	public class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour
	{
		static readonly EventSystem s_current = new EventSystem();

		/// <summary>Never null: one event system for the whole stand-in.</summary>
		public static EventSystem current => s_current;

		/// <summary>True only while the host is clicking a UI control.</summary>
		public bool IsPointerOverGameObject() => Host.PointerOverUI;
	}
}
