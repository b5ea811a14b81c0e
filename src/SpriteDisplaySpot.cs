/*
 * Holds a tutorial spot's inspector settings behind read-only properties; SpriteDisplayController
 * reads the sprite key, text and activation type from them. configureProperties prepares the
 * object once by setting the layer, the TutorialSpot tag that controller matches, a trigger
 * collider and a green position indicator. activate shows or hides the whole GameObject.
 */
using UnityEngine;

[RequireComponent(typeof(ScenePositionIndicator))]
[RequireComponent(typeof(BoxCollider2D))]

public class SpriteDisplaySpot : MonoBehaviour
{
	public enum ActivationType { CONTACT, STAY, SUMMON_ACTIVATION, PROVIDER_ACTIVATION }
	
	public enum DisplayPosition { spot_1, spot_2, spot_3, custom_position }

    public enum DisplayDuration { ONLY_ONCE, LOOP, FIXED_TIME }		

	[SerializeField]
	private string _sprite;

	[SerializeField]
	private string _text;

	[SerializeField]
	private Vector3 _spriteScale;

	[SerializeField]
	private float _displayTime;

	[SerializeField]
	private bool _fadeIn;

	[SerializeField]
	private bool _fadeOut;

	[SerializeField]
	private ActivationType _activationType;

    [SerializeField]
    private DisplayDuration _displayDuration;
	
	private bool _configured;

	public string sprite { get { return _sprite; } }

	public string text { get { return _text; } }

	public Vector3 spriteScale { get { return _spriteScale; } }

	public bool fadeIn { get { return _fadeIn; } }

	public bool fadeOut { get { return _fadeOut; } }

	public float displayTime { get { return _displayTime; } }

	public ActivationType activationType { get { return _activationType; } }

    public DisplayDuration displayDuration { get { return _displayDuration; } }

	public void configureProperties()
	{
		// The _configured flag turns repeat calls into no-ops, so setup code can call this more
		// than once.
		if (_configured) { return; }
		gameObject.layer = 12;
		gameObject.tag = "TutorialSpot";
		GetComponent<BoxCollider2D>().isTrigger = true;
		GetComponent<ScenePositionIndicator>().initialize(ScenePositionIndicator.SymbolColor.Green, false);
		_configured = true;
	}

	public void activate(bool value)
	{
		gameObject.SetActive(value);
	}
}
