// Stand-in for Rewired: the InputManager component, the UI input module and the action-constant attribute.
using UnityEngine;
using UnityEngine.EventSystems;

namespace Rewired
{
	/// <summary>Initialises ReInput on Awake and keeps itself across scene loads; a second one removes itself.</summary>
	public class InputManager : MonoBehaviour
	{
		void Awake()
		{
			if (ReInput.isReady) { Destroy(this); return; }
			DontDestroyOnLoad(gameObject);
			ReInput.Init(this);
		}
	}
}

namespace Rewired.Integration.UnityUI
{
	public class RewiredStandaloneInputModule : BaseInputModule
	{
		public bool allowMouseInput = true;
	}
}

namespace Rewired.Dev
{
	[System.AttributeUsage(System.AttributeTargets.Field)]
	public sealed class ActionIdFieldInfoAttribute : System.Attribute
	{
		public string categoryName;
		public string friendlyName;
	}
}
