/*
 * Accordion container settings, requiring a vertical layout, a toggle group and a content size
 * fitter. It holds a `Transition` mode, Instant by default, and a duration of 0.3 by default, both
 * exposed as properties over serialized fields.
 */
namespace UnityEngine.UI
{
	[RequireComponent (typeof(VerticalLayoutGroup))]
	[RequireComponent (typeof(ToggleGroup))]
	[RequireComponent (typeof(ContentSizeFitter))]
	public class UIAccordion : MonoBehaviour {
		public int bar;

		public Transition transition { get { return m_Transition; } set { m_Transition = value; } }
		[SerializeField] private Transition m_Transition = Transition.Instant;

		public float transitionDuration { get { return m_TransitionDuration; } set { m_TransitionDuration = value; } }
		[SerializeField] private float m_TransitionDuration = 0.3f;

		public enum Transition
		{
			Instant,
			Tween
		}
	}
}
