/*
 * Drives a scenery eel that hurts the player when close and is driven off by a harpoon. Update
 * checks the player distance each frame and calls attack either at once or two seconds later.
 * attack deals 30 dark damage and then holds off for two seconds. Collision with a "Net" entity
 * hides it and enables the eel's collider. Collision with a "Harpoon" entity during a player
 * attack sets _isMovingAway, and FixedUpdate then eases the eel away, waits two seconds through
 * startNear and eases it back to its start.
 */
using UnityEngine;
namespace LorriFen.Galdano {
public class EelMovement : ScenaryEntity {
	private int _signX;
	private int _signY;

	private float _speedX;
	private float _speedY;

	private bool _isDeath;

	private Vector3 _scale;
	private Vector3 _posInit;
	public Collider2D colliderEelEntity;
	public Collider2D blockerEelEntity;
	private Rigidbody2D _rigi;

	private bool _isMovingAway = false;
	private bool _isMovingNear = false;
	private bool _isOutPlace;
	private bool _isAttacking = false;
	/// <summary>
	/// Five-second easing span. currentLerpTime is shared by the away and return phases and reset
	/// to 0 at each switch between them.
	/// </summary>
	float currentLerpTime, lerpTime = 5;
	 	
	public override void initialize (WordsLevel level)
	{		
		base.initialize (level);
	}

	public override void finalize ()
	{
		currentLerpTime = 0f;
		_isMovingAway = false;
		_isMovingNear = false;
		base.finalize ();
	}

	void Start () {
		_signX = -1;
		_signY = 1;

		_posInit = transform.position;
		_rigi = GetComponent<Rigidbody2D> ();

		ColliderEventsController colliderEvents = GetComponentInChildren<ColliderEventsController> ();
		colliderEvents.triggerEventHandler = detectCollision;
		colliderEelEntity.enabled = false;
	}

	void detectCollision(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId)
	{		
		if (isTrigger && onEnter) {
			Debug.Log("<color=yellow>Hit Object Name: "+hitObject.name+"</color>");
			WordEntity wordEntity = hitObject.GetComponentInParent<WordEntity>();
			if(wordEntity!=null){
				Debug.Log("Hit Object : "+wordEntity.name);
				// The match is on a substring of the entity name. The whole parent object of the
				// hit collider is deactivated.
				if(wordEntity.name.Contains("Net")){

					hitObject.transform.parent.gameObject.SetActive(false);
					colliderEelEntity.enabled = true;
					Debug.Log("Kill Object: "+wordEntity.name);
				}
			
				if(wordEntity.name.Contains("Harpoon") && _player.GetComponent<PlayerAttack>().isAttack)
				{
					_isMovingAway = true;
				}
			}
		}
	}

	void FixedUpdate()
	{
		if (_isMovingNear)
		{
			currentLerpTime += Time.deltaTime;
			if (currentLerpTime > lerpTime)
			{
				currentLerpTime = lerpTime;
			}

			float lerpValue = currentLerpTime / lerpTime;
			// Interpolates from the current position each step, with a fraction that grows to 1
			// over five seconds. At 1 s in, the eel covers 20% of the remaining gap in that step.
			this.transform.position = Vector3.Lerp(transform.position, _posInit, lerpValue);
		}	

		float distance = Vector3.Distance(_posInit, transform.position);


		// Within 5 units of the start, the eel snaps to the start and ends the return phase.
		if(_isMovingNear && distance < 5f)
		{
			Debug.Log("<color=yellow>EelMovement.Update Finished distance</color>");
			transform.position =  _posInit;
			_isMovingNear = false;
			currentLerpTime = 0;
		}

		if(_isMovingAway)	
		{
		
			// The target is about 538 units from the start (500 right, 200 up), so the distance
			// passes 500 before the eel reaches it, and that ends the away phase.
			if(distance < 500f)
			{
				blockerEelEntity.enabled = false;
				currentLerpTime += Time.deltaTime;
				if (currentLerpTime > lerpTime)
				{
						currentLerpTime = lerpTime;
				}
				
				float lerpValue = currentLerpTime / lerpTime;
				// Sine ease-out: halfway through the span, a value of 0.5 becomes sin(pi/4), about
				// 0.71.
				float smoothness = Mathf.Sin (lerpValue * Mathf.PI * 0.5f);

				this.transform.position = Vector3.Lerp (transform.position, new Vector2 (_posInit.x + 500, _posInit.y + 200), smoothness);
			}
			else
			{
				currentLerpTime = 0f;
				_isMovingAway = false;
				_rigi.velocity = Vector3.zero;
				// The return starts two seconds later and re-enables the blocker collider.
				Invoke("startNear", 2f);
				Debug.Log("<color=yellow>EelMovement.Update StartNear</color>");		
			}
		}
	
	}

	void Update()
	{	
		// No distance checks run while an attack, the away phase or the return phase is active.
		if(_isAttacking || _isMovingAway || _isMovingNear) {
			return;
		}

		float distance = Vector3.Distance(_player.transform.position, transform.position);
		float minDistanceToAttack = 180f;
		if(distance < minDistanceToAttack &&!_isAttacking)
		{	
			if(null == _player.currentHandItem)
			{
				attack();
			}
			else{
				// The player holds an item, so the attack is delayed two seconds. attack checks
				// distance and _isAttacking again when it runs, so a delayed call does nothing if
				// the player has left or an attack is already active.
				Invoke("attack",2f);
			}
		}
	}

	void attack()
	{	
		float distance = Vector3.Distance(_player.transform.position, transform.position);
		float minDistanceToAttack = 180f;
		if(distance < minDistanceToAttack &&!_isAttacking)
		{	
			_isAttacking = true;
			_player.showDamage (WordEntity.Element.DARK, 30, true);	
			Invoke("completedAnimAttack",2f);
		}
	}

	void startNear()
	{
		blockerEelEntity.enabled = true;
		_isMovingNear = true;
		currentLerpTime = 0f;	
	}

	void completedAnimAttack()
	{
		Debug.Log("completedAnimAttack");
		_isAttacking = false;
	}

	private int getRandom()
	{
		// Range(-2, 1) for ints returns -2, -1 or 0, so this gives 1 in one case of three and -1
		// in the other two.
		int random = (Random.Range (-2, 1) >= 0) ? 1 : -1;
		return random;
	}
}
}
