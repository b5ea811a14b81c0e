// Stand-in for the Unity engine: UI controls Selectable, Button, Toggle, ToggleGroup, Slider, Scrollbar (state and events, no drawing).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))] public class Selectable : UIBehaviour
	{
		[SerializeField] bool m_Interactable = true;
		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
		public virtual bool IsInteractable() { return m_Interactable; }

		public virtual void Select()
		{
			EventSystem es = EventSystem.current;
			if (es != null) es.SetSelectedGameObject(gameObject);
		}

		/// <summary>A stand-in click (pointer or submit): the control is selected, then pressed.</summary>
		internal bool Click()
		{
			if (!IsActive() || !IsInteractable()) return false;
			Select();
			Press();
			return true;
		}

		internal virtual void Press() { }
	}

	public class Button : Selectable
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
		internal override void Press() { onClick.Invoke(); }
	}

	public class Toggle : Selectable
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		[SerializeField] bool m_IsOn;
		[SerializeField] ToggleGroup m_Group;
		public ToggleEvent onValueChanged = new ToggleEvent();

		public ToggleGroup group { get { return m_Group; } set { m_Group = value; if (value != null && m_IsOn) value.TurnOthersOff(this); } }

		/// <summary>In a group, turning one on turns the others off; the last one on stays on unless the group allows switching off.</summary>
		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (m_IsOn == value) return;
				if (!value && m_Group != null && !m_Group.allowSwitchOff && !m_Group.AnyOtherOn(this)) return;
				m_IsOn = value;
				if (value && m_Group != null) m_Group.TurnOthersOff(this);
				onValueChanged.Invoke(value);
			}
		}

		internal override void Press() { isOn = !isOn; }
	}

	public class ToggleGroup : UIBehaviour
	{
		[SerializeField] bool m_AllowSwitchOff;
		public bool allowSwitchOff { get { return m_AllowSwitchOff; } set { m_AllowSwitchOff = value; } }

		internal bool AnyOtherOn(Toggle toggle)
		{
			foreach (Toggle t in FindObjectsOfType<Toggle>()) if (t != toggle && t.group == this && t.isOn) return true;
			return false;
		}

		internal void TurnOthersOff(Toggle toggle)
		{
			foreach (Toggle t in FindObjectsOfType<Toggle>())
				if (t != toggle && t.group == this) t.isOn = false;
		}
	}

	public class Slider : Selectable
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }
		[SerializeField] float m_MinValue;
		[SerializeField] float m_MaxValue = 1f;
		[SerializeField] bool m_WholeNumbers;
		[SerializeField] float m_Value;
		public SliderEvent onValueChanged = new SliderEvent();

		public float minValue { get { return m_MinValue; } set { m_MinValue = value; this.value = m_Value; } }
		public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; this.value = m_Value; } }
		public bool wholeNumbers { get { return m_WholeNumbers; } set { m_WholeNumbers = value; this.value = m_Value; } }

		/// <summary>Clamped to minValue..maxValue (rounded with wholeNumbers); a change raises onValueChanged.</summary>
		public float value
		{
			get { return m_Value; }
			set
			{
				float v = Mathf.Clamp(value, m_MinValue, m_MaxValue);
				if (m_WholeNumbers) v = Mathf.Round(v);
				if (v == m_Value) return;
				m_Value = v;
				onValueChanged.Invoke(v);
			}
		}
	}

	public class Scrollbar : Selectable
	{
		[SerializeField] float m_Value;
		/// <summary>
		/// Only clamps to 0..1: unlike Unity's Scrollbar, this stub has no onValueChanged and
		/// raises no event when the value changes.
		/// </summary>
		public float value { get { return m_Value; } set { m_Value = Mathf.Clamp01(value); } }
	}
}
