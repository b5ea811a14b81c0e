/*
 * Runs a lever puzzle whose stage is _currentLeverageState. Using items 0, 1 and 2 in turn places
 * a plank, a barrel and then the third object, each shown by activating one entry of
 * listObjectInLeverage. A trigger tagged "ActiveEvent" entering _eventController calls selectPrize
 * with -1, the shot, which tilts the plank and plays the anvil's sound. Depending on the stage,
 * the shot resets the lever, launches the barrel, or launches it burning and starts the intro
 * controller's explosion event. Delayed follow-ups are scheduled with Invoke by method name and
 * put the stage back to LEVERAGE or PLANK. The pre-collider disables the minecart player's
 * controls when the anvil reaches it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LorriFen.Galdano
{
public class LeverageAI : ArtifactAI 
{
	public enum StateLeverage
	{
		LEVERAGE,
		PLANK,
		BARREL,
		BARREL_FIRE,
		SHOOT
	}
	private StateLeverage _currentLeverageState;
	/// <summary>
	/// Entry 0 is the plank, entry 1 the barrel (its rigidbody and animator are taken from it), and
	/// entry 2 is shown in BARREL_FIRE, so at least three entries are required.
	/// </summary>
	public List<GameObject> listObjectInLeverage;
	public ColliderEventsController _eventController;
	public ColliderEventsController _eventControllerPre;
	/// <summary>
	/// Set when a shot is taken; the trigger handler ignores further shots until a reset clears it.
	/// </summary>
	private bool _wasShoot;
	private Rigidbody2D _barrelRigi;
	private Animator _barrelAnim;
	private AnvilAI _anvil;
	private Vector3 _initPosBarrel;
	private GameController _gameController;
	private PlayerMinecart _playerMine;
	private ControllerIntroSnakeJelena _controllerIntro;


	public override void initialize()
	{
		base.initialize();

		// Event handlers are registered before APPEAR is proposed and the animations are
		// initialized.
		_animations.setAnimationEventsHandlers(animationCompletedEvent, animationTriggerEvent);
		proposeNextState(WordEntityState.APPEAR, 0);
		_animations.initialize();

		_eventController.triggerEventHandler = entityDetectorHandler;
		_eventControllerPre.triggerEventHandler = entityDetectorHandlerPre;
		_barrelRigi = listObjectInLeverage[1].GetComponent<Rigidbody2D>();
		_barrelAnim = listObjectInLeverage[1].GetComponentInChildren<Animator>();
		// The barrel's start position is saved so resetBarrel and finalize can return it there.
		_initPosBarrel = listObjectInLeverage[1].transform.position;
		_gameController = GameController.instance;
		// The minecart component is fetched from the game controller's player only when _player is
		// null.
		if(_player == null)
		{
			_playerMine = _gameController.player.GetComponent<PlayerMinecart>();
		}
		_controllerIntro = _entity.level.GetComponent<ControllerIntroSnakeJelena>();
		_controllerIntro.enableAllColliders();
	}

	public override void finalize()
	{
		base.finalize();
		for(int i = 0; i < listObjectInLeverage.Count; i++)
		{
			listObjectInLeverage[i].SetActive(false);
		}
		_wasShoot = false;
		_currentLeverageState = StateLeverage.LEVERAGE;
		listObjectInLeverage[1].transform.position = _initPosBarrel;
		// Finalize hides every leverage object, returns to LEVERAGE, and turns the colliders of
		// the last anvil seen back on.
		_barrelRigi.isKinematic = true;
		if(_anvil != null)
		{
			_anvil.GetComponent<Artifact>().enableAllColliders (true);
		}


	}

	private void entityDetectorHandler(bool isTrigger, bool onEnter, GameObject hitObject,int colliderId)
	{
		if(isTrigger && onEnter && !_wasShoot && hitObject.tag == "ActiveEvent")
		{
			// The shot is resolved first. soundAnvil and deactiveAnvil read _anvil only after
			// their Invoke delay, by which time the next line has set it.
			selectPrize(-1);

			_anvil = hitObject.GetComponentInParent<AnvilAI>();
			// The anvil's colliders stay off until finalize turns them back on.
			_anvil.GetComponent<Artifact>().enableAllColliders (false);
		}
	}

	private void entityDetectorHandlerPre(bool isTrigger, bool onEnter, GameObject hitObject,int colliderId)
	{
		Debug.Log("--------->Entro a chocar<---------" + isTrigger + "   " + onEnter );
		if(isTrigger && onEnter )
		{
			Debug.Log("--------->Entro a chocar<---------" + hitObject.tag);
			if(hitObject.tag == "ActiveEvent")
			{
				Debug.Log("--------->Entro a chocar con anviil<---------");
				deactivePlayer();
			}
		}
	}

	/// <summary>
	/// Freezes the minecart player: movement, flip, jump, dash and down are turned off, the action
	/// zone is cleared, artifact manipulation ends and idle is shown.
	/// </summary>
	public void deactivePlayer()
	{
		if(_player == null)
		{
			_playerMine = _gameController.player.GetComponent<PlayerMinecart>();
		}
		_playerMine.activeMovement(false);
		_playerMine.currentActionZone = ActionZones.NONE;
		_playerMine.canFlip = false;
		_playerMine.activeFlip(false);
		_playerMine.activeJump(false);
		_playerMine.activeDash(false);
		_playerMine.activeDown(false);
		_playerMine.stopPlayerMinecartInPosition(false);
		_playerMine.disableArtifact ();
		_playerMine.endArtifactManipulation ();
		_playerMine.tutorialDetector.tutorialF(false);
		_playerMine.showIdle();
	}

	public override void startUseFinalized()
	{
		Debug.Log("Start Use Finalized: " + currentState + " - _playerCompletedUse: " + _playerCompletedUse);
		if(currentState != WordEntityState.USE_START)
		{
			return;
		}

		Debug.Log("<color=blue>Entro y el hand es: </color>" + _player.currentHandItem.name);

		// On success, the use index is passed to selectPrize as the item being placed.
		if(_playerCompletedUse)
		{
			proposeNextState(WordEntityState.USE_COMPLETED, currentSubStateId);
			_usingEndedHandler(_currentUseIndex);
			Debug.Log("Entro con index " + _currentUseIndex);
			selectPrize(_currentUseIndex);
		}
		else
		{
			proposeNextState(WordEntityState.USE_FAILED, currentSubStateId);
		}
		_playerCompletedUse = false;
	}

	private void selectPrize(int indexItem)
	{
		// The item index must match the stage: 0 in LEVERAGE, 1 in PLANK, 2 in BARREL. The value
		// -1 is the shot in every stage except SHOOT. For example, a shot in PLANK goes to SHOOT,
		// and resetState returns it to PLANK after 0.5 s with the plank still in place.
		switch(_currentLeverageState)
		{
		case StateLeverage.LEVERAGE:
			if(indexItem == 0)
			{
				_currentLeverageState = StateLeverage.PLANK;
				listObjectInLeverage[0].transform.eulerAngles = new Vector3(0, 0, 0);
				listObjectInLeverage[0].SetActive(true);
				_playerMine.discardHandItem();
			}
			else if(indexItem == -1)
			{
				listObjectInLeverage[0].transform.eulerAngles = new Vector3(0, 0, 10);
				_wasShoot = true;
				Invoke("soundAnvil", 0.1f);
				Invoke("deactiveAnvil", 0.5f);
				Invoke("resetLeverage", 0.5f);
				_currentLeverageState = StateLeverage.SHOOT;
			}
			else
			{
				// Only LEVERAGE proposes USE_FAILED for a wrong item; the other stages ignore a
				// wrong item.
				proposeNextState(WordEntityState.USE_FAILED, currentSubStateId);
			}
			break;
		case StateLeverage.PLANK:
			if(indexItem == 1)
			{
				_currentLeverageState = StateLeverage.BARREL;
				listObjectInLeverage[0].transform.eulerAngles = new Vector3(0, 0, -10);
				listObjectInLeverage[1].SetActive(true);
				_playerMine.discardHandItem();
			}
			else if(indexItem == -1)
			{
				listObjectInLeverage[0].transform.eulerAngles = new Vector3(0, 0, 10);
				_wasShoot = true;
				_currentLeverageState = StateLeverage.SHOOT;
				Invoke("soundAnvil", 0.1f);
				Invoke("deactiveAnvil", 0.5f);
				Invoke("resetState", 0.5f);
			}
			break;
		case StateLeverage.BARREL:
			if(indexItem == 2)
			{
				_sounds.play(WordEntityState.IDLE, 1);
				_currentLeverageState = StateLeverage.BARREL_FIRE;
				listObjectInLeverage[2].SetActive(true);
				_playerMine.discardHandItem();
			}
			else if(indexItem == -1)
			{
				listObjectInLeverage[0].transform.eulerAngles = new Vector3(0, 0, 10);
				_wasShoot = true;
				// The barrel is launched with an upward impulse. doNothing pushes it back down
				// after 1 s, and resetBarrel hides and repositions it 1.5 s after that.
				_barrelRigi.isKinematic = false;
				_barrelAnim.Play("BarrelPuzzle_rotation");
				_barrelRigi.AddForce(new Vector2(0, 2000),ForceMode2D.Impulse);
				_currentLeverageState = StateLeverage.SHOOT;
				Invoke("soundAnvil", 0.1f);
				Invoke("deactiveAnvil", 0.5f);
				Invoke("doNothing", 1f);
			}
			break;
		case StateLeverage.BARREL_FIRE:
			if(indexItem == -1)
			{
				listObjectInLeverage[0].transform.eulerAngles = new Vector3(0, 0, 10);
				_wasShoot = true;
				_barrelRigi.isKinematic = false;
				_barrelRigi.AddForce(new Vector2(0, 2000),ForceMode2D.Impulse);
				_barrelAnim.Play("BarrelPuzzle_fireRot");
				_currentLeverageState = StateLeverage.SHOOT;
				Invoke("soundAnvil", 0.1f);
				// No reset is scheduled for the burning barrel; the explosion event receives this
				// entity's sounds after 0.3 s.
				Invoke("eventExplotionBarrel", 0.3f);
			}
			break;
		case StateLeverage.SHOOT:
			break;
		default:
			break;
		}	
	}

	private void deactiveAnvil()
	{
		// Ends the anvil through finaliceAnvilExtern, then levels the plank.
		_anvil.finaliceAnvilExtern();
		listObjectInLeverage[0].transform.eulerAngles = new Vector3(0, 0, 0);
	}

	private void soundAnvil()
	{
		_anvil.GetComponent<WordEntitySounds>().play(WordEntityState.ATTACK, 0);
	}

	private void doExplotion()
	{
		_currentLeverageState = StateLeverage.PLANK;
	}

	private void doNothing()
	{
		// Velocity is cleared before the downward impulse, so the push is the same size as the
		// launch.
		_barrelRigi.velocity = Vector2.zero;
		_barrelRigi.AddForce(new Vector2(0, -2000),ForceMode2D.Impulse);
		Invoke("resetBarrel", 1.5f);

	}

	private void resetBarrel()
	{
		_barrelRigi.isKinematic = true;
		listObjectInLeverage[1].transform.position = _initPosBarrel;
		listObjectInLeverage[1].SetActive(false);
		_barrelAnim.Play("BarrelPuzzle_idle");
		resetState();
	}

	private void resetState()
	{
		_currentLeverageState = StateLeverage.PLANK;
		_wasShoot = false;
	}

	private void resetLeverage()
	{
		_currentLeverageState = StateLeverage.LEVERAGE;
		_wasShoot = false;
	}

	private void eventExplotionBarrel()
	{
		Debug.Log("<color=blue>Entro a explotar el barril en el cuarto de arriba!!!! </color>");
		_controllerIntro.startEventExplotion(_sounds);
	}
}
}
