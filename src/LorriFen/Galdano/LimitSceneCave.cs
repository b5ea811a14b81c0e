/*
 * When the player enters, this stops the player's movement and asks the town camera to zoom to the
 * origin. fallDrunk is the completion callback, and it calls cancelButton on the assigned
 * ButtonsDrunk. initEffect moves the player to x 0, flips its facing by negating the x scale and
 * fades back in, and finalEffect then restores movement.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
public class LimitSceneCave : MonoBehaviour {
	private Transform _playerGameObject;
	private Player _playerComponent;
	private Fade _fadeEffect;
	private Vector3 _targetPosition;
	private MoveCamereTown _cameraTown;
	public ButtonsDrunk drunk;

	// Use this for initialization
	void Start () {
		_playerComponent = FindObjectOfType<Player> ();
		_playerGameObject = _playerComponent.transform;
		_fadeEffect = Camera.main.GetComponent<Fade> ();
		_cameraTown = Camera.main.GetComponent<MoveCamereTown> ();
		_targetPosition = Vector3.zero;
	}

	void OnTriggerEnter2D(Collider2D collider)
	{
		// Checking the root's tag lets colliders on the player's child objects count as the
		// player.
		if (collider.transform.root.tag == "Player") {
			_playerComponent.setCanMove (false);
            _cameraTown.zoomToPointEffect (_targetPosition, _targetPosition, 1, 1, 1, false, false, false, fallDrunk);
		}
	}

	void fallDrunk()
	{
		drunk.cancelButton ("");
	}
		
	void initEffect()
	{
		_playerGameObject.position = new Vector3 (0, _playerGameObject.position.y, _playerGameObject.position.z);
		_playerGameObject.localScale = new Vector3 (-_playerGameObject.localScale.x, _playerGameObject.localScale.y, _playerGameObject.localScale.z);
		_fadeEffect.startFade (true, 5, 5, finalEffect);
	}

	void finalEffect()
	{
		_playerComponent.setCanMove (true);
	}
}
}
