/*
 * Lets a player holding the item named by CANNON_BALL_NAME stand in the cannon's 2D trigger, hold
 * button 7 to enter a sniper aiming view and press button 3 to launch the cannon's child ball with
 * an impulse. The trigger callbacks cache _player and set _isReadyCannon. actionPressed and
 * actionRelease enter and leave aiming through _isFPS. fireBall needs both flags and allows one
 * shot until deactiveBall returns the ball to the aim transform after timeDeactiveBall seconds.
 * While the cannon owns the HUD ammo widget it shows 1 or 0 and a refilling bar, and the dragon's
 * death stops all input through _stopUseCannon.
 */
using UnityEngine;
using System.Collections;

namespace LorriFen.Galdano
{
	public class Cannon : MonoBehaviour 
	{
		public Sprite hudCannon;

		private bool _isReadyCannon;
		private Control _control;
		private Player _player;
		private const string CANNON_BALL_NAME = "Torch(Clone)";
		private bool _isFPS;
		private GameObject _ball;
		private bool _isShotBall;
		private Transform _aim;
		private bool _flipChanged;
		private bool _actionPressedFlag;
		private float timeDeactiveBall = 10f;
		private Dragon _dragon;
		private bool _stopUseCannon;

		/// <summary>
		/// Expects the second child to be the aim transform, with the ball as its first child. It
		/// also expects a scene object named DragonBoss with a Dragon whose level carries
		/// DragonBossLevelTutorial.
		/// </summary>
		void Start() 
		{
			_control = new Control ();
			_aim = transform.GetChild (1);
			_ball = _aim.GetChild (0).gameObject;
			_dragon = GameObject.Find ("DragonBoss").GetComponent<Dragon> ();
			_dragon.level.GetComponent<DragonBossLevelTutorial> ().startCannonTutorial();
			// When a shield child exists, its destruction disables the cannon through
			// cannonDestroyed.
			if (GetComponentInChildren<ShieldSummon> ()) 
			{
				GetComponentInChildren<ShieldSummon> ().shieldDestroyed += cannonDestroyed;
			}
			_dragon.deathEvent += dragonDeath;
		}

		/// <summary>
		/// Resets aiming and shot flags so a re-enabled cannon starts idle. _stopUseCannon is not
		/// cleared, so a cannon stopped by the dragon's death stays stopped.
		/// </summary>
		void OnEnable()
		{
			GetComponent<BoxCollider2D> ().enabled = true;
			transform.localRotation = Quaternion.identity;
			_isFPS = false;
			_isReadyCannon = false;
			_isShotBall = false;
			_flipChanged = false;
			_actionPressedFlag = false;
			HUDAmmo.imageHudUp.fillAmount = 1;
		}

		void Update () 
		{
			if (_stopUseCannon)
			{
				return;
			}
			// Polls button 7 for aiming and its release, and button 3 for firing, every frame that
			// the cannon is not stopped.
			_control.detectButton (7, actionPressed);
			_control.detectButtonUp (7, actionRelease);
			_control.detectButtonDown (3, fireBall, false);
			// The cannon faces wherever the main camera looks, so the shot direction in fireBall
			// follows the view.
			transform.forward = Camera.main.transform.forward;
			// A held long range weapon keeps the HUD. Otherwise the cannon takes the HUD and shows
			// 1 when ready or 0 while a ball is out.
			if (_player != null && _player.currentHandItem != null && _player.currentHandItem.isLongRangeWeapon () ) 
			{
				HUDAmmo.externalChange = false;
			} 
			else 
			{
				HUDAmmo.externalChange = true;
				if (!_isShotBall) 
				{
					HUDAmmo.enabledHud (true);
					HUDAmmo.setImage (hudCannon);
					HUDAmmo.setText("1");
				} 
				else
				{
					HUDAmmo.setText("0");
				}
			}
		}

		private void fireBall(string button)
		{
			// Fires only for a living player holding the cannon-ball item, while aiming and with
			// no ball already out.
			if ( _player == null || _player.isDying || _player.currentHandItem == null || _player.currentHandItem.name != CANNON_BALL_NAME )
			{
				return;
			}
			if (!_isFPS || _isShotBall) 
			{
				return;
			}
			if (GetComponent<WordEntitySounds>())
			{
				GetComponent<WordEntitySounds> ().play (WordEntityState.ATTACK, 0);
			}
			_player.showCannonUsing ();
			_isShotBall = true;
			_ball.SetActive (true);
			// Impulse is 3000 along the cannon's forward plus a fixed world offset; facing
			// straight along +Z gives (400, 200, 3000).
			Vector3 force = transform.rotation * Vector3.forward * 3000;
			force += new Vector3 (400, 200, 0);
			_ball.GetComponent<Rigidbody>().AddForce (force, ForceMode.Impulse);
			// Detaching lets the ball fly free of the cannon's movement; deactiveBall re-parents
			// it.
			_ball.transform.parent = null;
			// The Invoke and the coroutine share timeDeactiveBall, so the HUD bar finishes filling
			// as the ball returns.
			Invoke("deactiveBall", timeDeactiveBall);
			StartCoroutine (timerCannonBall ());
		}

		private IEnumerator timerCannonBall()
		{
			HUDAmmo.imageHudUp.fillAmount = 0f;
			float time = 0f;
			while (time < timeDeactiveBall)
			{
				time += Time.deltaTime;
				// Fill grows linearly, e.g. 0.5 after 5 of 10 seconds.
				HUDAmmo.imageHudUp.fillAmount = time / timeDeactiveBall;
				yield return new WaitForEndOfFrame ();
			}
			HUDAmmo.imageHudUp.fillAmount = 1f;
		}


		private void cannonDestroyed()
		{
			GetComponent<BoxCollider2D> ().enabled = false;
			_isReadyCannon = false;
			// Passing an empty button name drops the player out of aiming just as a real release
			// would.
			actionRelease(string.Empty);
			if (_player != null) _player.activateSniper (false);
		}

		private void deactiveBall()
		{
			// Zeroing velocity discards leftover motion before the ball is hidden and parked at
			// the aim point for the next shot.
			_ball.GetComponent<Rigidbody>().velocity = Vector3.zero;
			_ball.SetActive (false);
			_ball.transform.parent = _aim;
			_ball.transform.localPosition = Vector3.zero;
			_isShotBall = false;
			// Clears any other pending Invoke calls on this component.
			CancelInvoke ();
		}

		private void actionPressed(string button)
		{
			// Runs once per hold because actionRelease clears the flag. _player is dereferenced
			// only when _isReadyCannon is true, which OnTriggerEnter2D sets only after caching the
			// player.
			if (_actionPressedFlag || _dragon.currentLife <= 0)
			{
				return;
			}
			_actionPressedFlag = true;
			if (_isReadyCannon && _player.canStartSniperMode () ) 
			{
				_isFPS = true;
				// Flips a left-facing player once per aiming session; actionRelease clears
				// _flipChanged.
				if (_player.isLeft && !_flipChanged)
				{
					_flipChanged = true;
					_player.setFlip ();
				}
				// Needs a TargetViewPivots child with two nested child levels; actionRelease moves
				// this pivot back to zero.
				_player.transform.FindChild("TargetViewPivots").GetChild(0).GetChild(1).transform.localPosition = new Vector3(0.063f,0.186f, 0f);
				_player.activateSniper(true);
				_player.sniperMode.startSniperMode("20 20", false);
				_player.showCannonIdle ();
				// Hides the held item while aiming; actionRelease shows it again.
				_player.currentHandItem.gameObject.SetActive (false);
			}
		}

		private void actionRelease(string button)
		{
			if (_player == null)
			{
				return;
			}
			_isFPS = false;
			_flipChanged = false;
			transform.localRotation	= Quaternion.identity;
			_player.sniperMode.endSniperMode ();
			_player.transform.FindChild("TargetViewPivots").GetChild(0).GetChild(1).transform.localPosition = new Vector3(0f,0f, 0f);
			_actionPressedFlag = false;
			if (_player.currentHandItem != null) 
			{
				_player.currentHandItem.gameObject.SetActive (true);
			}
		}

		void OnTriggerEnter2D(Collider2D col)
		{
			if (col.tag == "Player") 
			{
				if (_player == null) 
				{
					// The player is taken from the collider's parent on first contact and then
					// kept.
					_player = col.transform.parent.GetComponent<Player>();
				}
				if (_player.currentHandItem != null && _player.currentHandItem.name == "Torch(Clone)" ) 
				{
					// Readiness is checked only on entry, so picking the item up while already
					// inside does not set it.
					_isReadyCannon = true;
				}
			}
		}

		void OnTriggerExit2D(Collider2D col)
		{
			// Any exit clears readiness. Sniper mode is switched off only when the player holds
			// the cannon item or nothing, not a crossbow or any other item.
			_isReadyCannon = false;
			if (_player == null)
			{
				return;
			}
			if (_player.currentHandItem != null && _player.currentHandItem.name == "Crossbow(Clone)") 
			{
				return;
			}
			if (_player.currentHandItem != null && _player.currentHandItem.name != "Torch(Clone)") 
			{
				return;
			}
			_player.activateSniper (false);
		}

		private void dragonDeath()
		{
			if (_player != null && _player.currentHandItem != null) 
			{
				_player.currentHandItem.gameObject.SetActive (true);
			}
			// Halts Update for good and hands the HUD back, cleared and hidden.
			_stopUseCannon = true;
			HUDAmmo.externalChange = false;
			HUDAmmo.setImage (null);
			HUDAmmo.setText(string.Empty);
			HUDAmmo.enabledHud (false);
		}

		void OnDisable()
		{
			if (HUDAmmo.imageHudUp != null) 
			{
				HUDAmmo.imageHudUp.fillAmount = 1f;
			}
		}

		void OnDestroy()
		{
			// Unsubscribes so the dragon's death event no longer calls into this destroyed cannon.
			if (_dragon != null) 
			{
				_dragon.deathEvent -= dragonDeath;
			}
		}

	}
}
