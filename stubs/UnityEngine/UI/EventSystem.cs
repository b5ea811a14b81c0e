// Stand-in for the Unity engine: EventSystem, UIBehaviour, event data and handler interfaces (UnityEngine.EventSystems).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
	public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
	public interface ICancelHandler : IEventSystemHandler { void OnCancel(BaseEventData eventData); }

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	/// <summary>Base of the UI components; the engine calls these messages by reflection.</summary>
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void OnEnable() { }
		protected virtual void OnDisable() { }
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	public abstract class BaseInputModule : UIBehaviour { }

	/// <summary>Keeps the selected object; the most recently enabled live EventSystem is current.</summary>
	public class EventSystem : UIBehaviour
	{
		static readonly List<EventSystem> _systems = new List<EventSystem>();
		GameObject _selected;

		public static EventSystem current
		{
			get
			{
				_systems.RemoveAll(s => s == null);
				return _systems.Count > 0 ? _systems[_systems.Count - 1] : null;
			}
			set
			{
				if (value == null) return;
				_systems.Remove(value);
				_systems.Add(value);
			}
		}

		public GameObject currentSelectedGameObject { get { return _selected; } }

		/// <summary>Tells the old selection's IDeselectHandler components, then the new one's ISelectHandler components.</summary>
		public void SetSelectedGameObject(GameObject selected)
		{
			if (ReferenceEquals(_selected, selected)) return;
			BaseEventData data = new BaseEventData(this);
			if (_selected != null)
				foreach (Component c in _selected.GetComponents<Component>())
					if (c is IDeselectHandler d) d.OnDeselect(data);
			_selected = selected;
			if (_selected != null)
				foreach (Component c in _selected.GetComponents<Component>())
					if (c is ISelectHandler s) s.OnSelect(data);
		}

		protected override void OnEnable() { current = this; }
		protected override void OnDisable() { _systems.Remove(this); }
	}
}
