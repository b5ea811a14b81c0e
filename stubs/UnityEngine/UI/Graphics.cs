// Stand-in for the Unity engine: Canvas and the UI graphics Graphic, MaskableGraphic, Text, Image (nothing is drawn).
using UnityEngine.EventSystems;

namespace UnityEngine
{
	/// <summary>
	/// Components hold values only: nothing is drawn, and this Canvas lacks Unity's settings such
	/// as renderMode.
	/// </summary>
	[RequireComponent(typeof(RectTransform))] public sealed class Canvas : Behaviour { }
}

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))] public abstract class Graphic : UIBehaviour
	{
		[SerializeField] Color m_Color = Color.white;
		public virtual Color color { get { return m_Color; } set { m_Color = value; } }
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic
	{
		[SerializeField] string m_Text = "";
		public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
	}

	public class Image : MaskableGraphic
	{
		[SerializeField] Sprite m_Sprite;
		[SerializeField] float m_FillAmount = 1f;
		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
	}
}
