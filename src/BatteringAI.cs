/*
 * Turns a battering-ram artifact into staged damage against a golem. A child trigger collider
 * records whether a golem's "defense" collider is in reach. Each "attack" animation trigger then
 * runs attackBattering, which chooses the damage from two static stage flags shared by all
 * instances and two per-instance flags set by the use index. The use flow runs startUse, then
 * playerProcessingCompleted, then startUseFinalized, which sets the instance flag and the idle
 * substate. When the third stage is reached with the matching battering, the lastHit coroutine
 * delivers the final blows.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LorriFen.Galdano;

public class BatteringAI : ArtifactAI {

	public ColliderEventsController attackCollider;
	bool _isGolem;
	private AutonomousEntity _golem;
	private bool _secondBattering;
	private bool _thirdBattering;
	private bool _golemDeath;
	private List<WordEntity.Element> _element = new List<WordEntity.Element>();
	private List<WordEntity.Element> _metalElement = new List<WordEntity.Element>();
	/// <summary>
	/// Static, so golem-stage progress is shared by every battering instance and survives across
	/// them; resetBatterings is the only place that clears both stage flags.
	/// </summary>
	private static bool _secondGolem;
	private static bool _thirdGolem;
	private ParticleSystem _puff;
		
	// Use this for initialization
	void Start () {
		attackCollider.triggerEventHandler = detectGolem;
		_element.Add(WordEntity.Element.NEUTRAL);
		_metalElement.Add(WordEntity.Element.METAL);
		_puff = GetComponentInChildren<ParticleSystem>();
	}
    public static void resetBatterings() {
        _secondGolem = false;
        _thirdGolem = false;
    }

	/// <summary>
	/// Only objects named "defense" count. On enter, the golem is taken from that collider's parent
	/// transform. On exit only _isGolem is cleared, so _golem keeps its last reference.
	/// </summary>
	void detectGolem(bool isTrigger, bool onEnter, GameObject objectDetected, int colliderIndex) {
		if(objectDetected.name != "defense") {
			return;
		}

		if(onEnter) {
			_isGolem = true;
			_golem = objectDetected.transform.parent.GetComponent<AutonomousEntity>();
		} else {
			_isGolem = false;
		}
	}

	/// <summary>
	/// Deals three hits 0.5 s apart, metal, then metal, then neutral, each for 10 points. ATTACK is
	/// re-proposed between hits so the attack animation replays with each blow.
	/// </summary>
	IEnumerator lastHit () {
		_golem.hitWithElement(10, _metalElement,null );
		yield return new WaitForSeconds(0.5f);
		proposeNextState(WordEntityState.ATTACK, currentSubStateId);
		_golem.hitWithElement(10, _metalElement,null );
		yield return new WaitForSeconds(0.5f);
		proposeNextState(WordEntityState.ATTACK, currentSubStateId);
		_golem.hitWithElement(10, _element,null );
	}

	public void showAttack() {
			proposeNextState(WordEntityState.ATTACK, currentSubStateId);
	}

	/// <summary>
	/// Stage trace: with both static flags false, the first reaching attack deals 30 metal and sets
	/// _secondGolem. While _secondGolem is set, a battering without _secondBattering deals only 1
	/// neutral; with it, 30 metal and _thirdGolem is set. In stage three, only _thirdBattering
	/// starts lastHit and sets _golemDeath, which blocks all later attacks.
	/// </summary>
	void attackBattering() {
		Debug.Log("attackBattering");
		if (_golemDeath){
			return;
		}
		if(!_isGolem) return;
		Debug.Log("Damage Golem");
        // Applied on every attack that reaches a golem, before any stage check, including the
        // 1-point hits.
        _golem.GetComponent<MobMovement>().setCurrentSpeed(-100);
		if(_thirdGolem) {
			if(_thirdBattering) {
				_golem.GetComponent<MobMovement>().stop();
				StartCoroutine(lastHit());
				_golemDeath = true;
				Debug.Log("---GOLEM KILLED!!!---");
			}else{
				_golem.hitWithElement(1, _element, null);
				Debug.Log("Quita poquito");
			}
		} else {
			if(_secondGolem){
				if (_secondBattering){
					_golem.hitWithElement(30, _metalElement, null);
					_entity.level.GetComponent<GolemLevelController>().transformLevelText();
					_thirdGolem = true;
				}else{
					_golem.hitWithElement(1, _element, null);
					Debug.Log("Quita poquito");
				}
			}else{
					_golem.hitWithElement(30, _metalElement, null);
					_entity.level.GetComponent<GolemLevelController>().transformLevelText();
					_secondGolem = true;
			}
		}
	}

	protected override void animationTriggerEvent(string animationName, int triggerIndex) {
		switch(animationName) {
			case "attack":
			attackBattering();
			break;
			default:
			break;
		}
	}


	/// <summary>
	/// Performs no state validation and always reports success; finalization is left to
	/// playerProcessingCompleted.
	/// </summary>
	public override bool startUse(Player user, int useIndex, int activatorID, HandEquipment equipment = null) {
		_currentUseIndex = useIndex;
		_player = user;
		Invoke("useStartFinalized", 1.8f);
		return true;
	}

	public override void playerProcessingCompleted() {
		_playerCompletedUse = true;
		startUseFinalized();
	}

	/// <summary>
	/// Use index 0 moves to idle substate 2 and arms _secondBattering; index 1 moves to substate 3
	/// and arms _thirdBattering. Any other index only plays the puff and discards the hand item.
	/// </summary>
	public override void startUseFinalized() {

		Debug.Log("use start completed: " + currentState);
	if(_playerCompletedUse) {
		Debug.Log("Change Battering current index: " + _currentUseIndex);
		if (_currentUseIndex == 0){
			proposeNextState(WordEntityState.IDLE,2);
			_secondBattering = true;
		}else if(_currentUseIndex == 1){
			proposeNextState(WordEntityState.IDLE,3);
			_thirdBattering = true;
		}
		_puff.Play();
		_player.discardHandItem();
		
	} else {
		_playerCompletedUse = false;
	}
				
	}

	/// <summary>
	/// Clears only the per-instance flags; the static stage flags need resetBatterings.
	/// </summary>
	public void resetBatteringLine(){
		_secondBattering = false;
		_thirdBattering = false;
	}

}
