/*
 * A lever that a nearby PlayerMadeleine can use: an Activator collider entering registers the
 * lever as her action zone, and leaving unregisters it. A successful action restarts the use
 * animation and fires the level's lever trap, while a failed one plays the failure animation.
 */
using UnityEngine;
using LorriFen.Galdano;

public class LeverMadeleineTheWall : MonoBehaviour, IActionZone {
	[SerializeField] private ActionZones _actionZone; 
	private LevelWitterMadeleineTheWall _level;
	private Animator _animator;

	private void Awake(){
		_animator = GetComponent<Animator>();
		_level = GetComponentInParent<LevelWitterMadeleineTheWall>();
	}

	void OnTriggerEnter2D (Collider2D collider) {
		if(collider.tag == "Activator"){
			PlayerMadeleine player = collider.GetComponentInParent<PlayerMadeleine>();
			if(player != null){
				player.registerActionZone(this as IActionZone);
			}
		}
	}
	void OnTriggerExit2D (Collider2D collider) {
		if(collider.tag == "Activator"){
			PlayerMadeleine player = collider.GetComponentInParent<PlayerMadeleine>();
			if(player != null){
				player.unregisterActionZone();
			}
		}
	}

	public void startAction () {
		_animator.Play ("Use_Start");
	}

	public void activateActionZone (bool actionOk) {
		Debug.Log ("------ 2. Activate Action Zone -------");
		if(actionOk){
			// Unlike startAction, this restarts the clip from its first frame.
			_animator.Play ("Use_Start", 0, 0f);
			_level.activateLeverTrap();
		}
		else{
			_animator.Play ("Use_Failed", 0, 0f);
		}
	}

	public ActionZones actionZone {
		get { return _actionZone; }
	}
}
