// Stand-in for the Unity engine: UI layout components (markers on a RectTransform; no layout is computed since nothing is drawn).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))] public abstract class LayoutGroup : UIBehaviour { }
	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup { }
	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
	public class GridLayoutGroup : LayoutGroup { }
	[RequireComponent(typeof(RectTransform))] public class ContentSizeFitter : UIBehaviour { }
}
