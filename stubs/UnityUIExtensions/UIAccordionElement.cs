// Stand-in for Unity UI Extensions: UIAccordionElement, a toggle row of the game's UIAccordion that expands when on and collapses when off.
using System;
using System.Collections;
using UnityEngine.UI.Tweens;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class UIAccordionElement : Toggle
	{
		/// <summary>Height of the collapsed row; the expanded height is the row's height when it joins the accordion.</summary>
		[SerializeField] private float m_MinHeight = 18f;

		private UIAccordion m_Accordion;
		private RectTransform m_Rect;
		private float m_ExpandedHeight;
		private bool m_Joined;
		private Action m_Finished;
		private Coroutine m_Running;

		/// <summary>Finds the accordion above the row (its transition settings) and from then on follows isOn; the row takes its current state's height at once.</summary>
		public void setUIAccordeon()
		{
			m_Accordion = GetComponentInParent<UIAccordion>();
			if (m_Joined) return;
			m_Joined = true;
			m_Rect = GetComponent<RectTransform>();
			m_ExpandedHeight = m_Rect.sizeDelta.y;
			SetHeight(isOn ? m_ExpandedHeight : m_MinHeight);
			onValueChanged.AddListener(OnValueChanged);
		}

		/// <summary>Adds a callback run each time an expand or collapse has finished.</summary>
		public void addEventFinished(Action finished)
		{
			m_Finished += finished;
		}

		private void OnValueChanged(bool on)
		{
			float target = on ? m_ExpandedHeight : m_MinHeight;
			if (m_Running != null) StopCoroutine(m_Running);
			m_Running = null;
			if (m_Accordion == null || m_Accordion.transition == UIAccordion.Transition.Instant || !isActiveAndEnabled)
			{
				SetHeight(target);
				if (m_Finished != null) m_Finished();
				return;
			}
			m_Running = StartCoroutine(Run(new HeightTween(this, m_Rect.sizeDelta.y, target, m_Accordion.transitionDuration)));
		}

		private void SetHeight(float height)
		{
			Vector2 size = m_Rect.sizeDelta;
			size.y = height;
			m_Rect.sizeDelta = size;
		}

		private IEnumerator Run(ITweenValue tween)
		{
			float elapsed = 0f;
			while (elapsed < tween.duration)
			{
				if (!tween.ValidTarget()) yield break;
				tween.TweenValue(elapsed / tween.duration);
				yield return null;
				elapsed += tween.ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
			}
			tween.TweenValue(1f);
			m_Running = null;
			tween.Finished();
		}

		/// <summary>Moves the row's height from one value to another in unscaled time.</summary>
		private class HeightTween : ITweenValue
		{
			private readonly UIAccordionElement m_Element;
			private readonly float m_From, m_To, m_Duration;

			public HeightTween(UIAccordionElement element, float from, float to, float duration)
			{
				m_Element = element;
				m_From = from;
				m_To = to;
				m_Duration = duration;
			}

			public bool ignoreTimeScale { get { return true; } }
			public float duration { get { return m_Duration; } }
			public bool ValidTarget() { return m_Element != null; }
			public void TweenValue(float floatPercentage) { m_Element.SetHeight(Mathf.Lerp(m_From, m_To, floatPercentage)); }
			public void Finished() { if (m_Element.m_Finished != null) m_Element.m_Finished(); }
		}
	}
}
