/*
 * Applies hits to the player's health and plays the matching reaction. A survivable hit plays a
 * hurt animation whose completion callback gives back control. A fatal hit starts dying, throws
 * the held item and disables the component. showDamage and killHimself are the entry points, and
 * doDamage splits boss levels from normal ones. The component disables itself in Start and after
 * each reaction, and stopVibration or the completion callbacks stop the controller vibration that
 * a hit starts.
 */
using UnityEngine;

namespace LorriFen.Galdano{
public class PlayerDamage : MonoBehaviour
{	
	public GameObject hitEffect;
	protected PlayerBase _player;
	protected SoundController _soundController;

	protected WordEntitySounds _soundControllerEntity;
	
	protected Control _control;
	
	//---------------------
	//	override functions
	//---------------------
	
	void Start()
	{
		_player = GetComponent<PlayerBase>();
		_soundControllerEntity = GetComponent<WordEntitySounds>();
		_soundController = SoundController.Instance;
		// This Control instance is only used for vibration.
		_control = new Control();
		
		this.enabled = false;
	}
	
	//---------------------
	//	Functions
	//---------------------
	
	public virtual void showDamage(WordEntity.Element damageType,int hitpoint = 1, bool showAnim = true)
	{
		if(showAnim)
		{
			doDamage(damageType,hitpoint);	
		}
		else
		{
			// Without animation, health drops directly. Example: health 2 with hitpoint 1 gives 1,
			// the bar shows 1 and the player lives. At 0 or below, dying starts and the component
			// disables. During isAppear no effect plays, and during playerAppear only a vibration
			// follows.
			_player.health -= hitpoint;
			Debug.Log("<color=red>Damage Before Dead: "+_player.health+"</color>");
			
			// v 0.1.7 Movimiento de sprites al lado de vida para Game Over.
			if (_player.health > 0)
              _player.nameLifeBar.show(_player.health);
            else
              _player.nameLifeBar.hide();
			
			if(_player.health < 1)
			{
				Debug.Log("<color=red>Damage Before Dead</color>");
				_player.showDying(true);
				
				_player.isDying = _player.isDead = true;
			
				this.enabled = false;
				return;
			}
			
			Debug.Log("<color=red>showDamage fin</color>");
			if(_player.isAppear) return;
			
			SystemEffects.instance.showEffect(transform, damageType, _soundController.volEffect);
			
			
			if(_player.playerAppear.enabled)
			{
				damageWithoutAnimation();
				return;
			}
		}
        
	}
	
	protected virtual void doDamage(WordEntity.Element damageType,int hitpoint = 1)
	{
		Debug.Log("<color=lime>show Damage por componente</color>");
		
		if(hitEffect != null)
		{
			hitEffect.SetActive(true);
			Invoke("hideEffect",0.3f);
		}

		_soundControllerEntity.play(WordEntityState.HURT, 0);
		
		// Any running combo is cancelled and movement locked before health changes, so a hit
		// interrupts attacks.
		_player.resetAttack();
		
		_player.activeMovement(false);
		
		_player.health -= hitpoint;
		
		// A downed player loses the held item: it is finalized and cleared from the hand.
		if(_player.isDown)
		{
			if(_player.currentHandItem != null)
			{
				_player.currentHandItem.finalize();
				_player.currentHandItem = null;
			}
		}
        
		
        // v 0.1.7 Movimiento de sprites al lado de vida para Game Over.
		if(_player.health > 0)
		{
			_player.nameLifeBar.show(_player.health);
		}
        else
        { 
			_player.nameLifeBar.hide();
        }
		
		// On a boss level, a fatal hit makes Dragon_2 use the standard dying display and every
		// other boss level use customDying; stopVibration runs after .5. A survivable hit plays
		// Damage, or the held item's sniper damage clip while aiming, which needs an item in hand.
		if (_player.levelsManager.currentLevel.isBossLevel)
		{
			if(_player.health < 1)
			{
				if (_player.levelsManager.currentLevel.levelName == "Dragon_2")
				{
					_player.showDying(true);
				}
				else
				{
					_player.customDying();
				}
				
				_player.isDying = _player.isDead = true;
				
				throwHandItemByDead();
				
				SystemEffects.instance.showEffect(transform, damageType, _soundController.volEffect);
				_player.sniperMode.enabled = false;
				Invoke("stopVibration",.5f);
				
				this.enabled = false;
			}
			else
			{
				if(_player.playerAppear.enabled)
				{
					damageWithoutAnimation();
					return;
				}

				if(!_player.sniperMode.isAiming)
				{
					_player.animationManager.play("Damage",completedDamage);	
				}
				else
				{
					_player.animationManager.play(_player.currentHandItem.playerCustomAnimations.sniperModeDamageAnimation
					                           ,completedCustomDamage);	
				}
			}
		}
		else
		{
			// On a normal level a fatal hit starts dying, and the Death clip also plays when
			// showEffect returns false. This branch returns before the vibration at the end of the
			// method.
			if(_player.health < 1)
			{
				_player.isDamage = false;
				
				showAnimDying();
				
				throwHandItemByDead();

				bool stateEffect = SystemEffects.instance.showEffect(transform, damageType, _soundController.volEffect);

				if(!stateEffect)
				{
					showAnimDeath();
				}
				
				this.enabled = false;
				return;
			}
			
			if(_player.isAppear) return;
			
			_player.isDamage = true;
			
			SystemEffects.instance.showEffect(transform, damageType, _soundController.volEffect);
			
			if(_player.playerAppear.enabled)
			{
				damageWithoutAnimation();
				return;
			}
			
			if(!_player.sniperMode.isAiming)
			{
				_player.animationManager.play("Damage",completedDamage);	
			}
			else
			{
				_player.animationManager.play(_player.currentHandItem.playerCustomAnimations.sniperModeDamageAnimation,
				                              completedCustomDamage);	
			}

		}
		// The hurt animation's callback, completedDamage or completedCustomDamage, stops this
		// vibration.
		_control.setVibration(0.5f);
	}
	
	protected virtual void showAnimDeath()
	{
		_player.animationManager.play("Death",null);
	}
	
	protected virtual void showAnimDying()
	{
		_player.showDying(true);
		
		_player.isDying = _player.isDead = true;
	}
	
	/// <summary>
	/// Subtracts 100 and goes straight to dying without checking the result, so health 3 becomes
	/// -97.
	/// </summary>
	public void killHimself(bool showAnim = true)
	{
		Debug.Log("<color=lime>show killHimself por componente - showAnim: "+showAnim+"</color>");

		_soundControllerEntity.play(WordEntityState.HURT, 0);
		
		_player.resetAttack();
		
		_player.activeMovement(false);
        
		_player.health -= 100;
		
		if(_player.isDown)
		{
			if(_player.currentHandItem != null)
			{
				_player.currentHandItem.finalize();
				_player.currentHandItem = null;

			}
		}
		
		Debug.Log("<color=lime>show Damage 1</color>");
		
		_player.isDamage = false;
		
		_player.showDying(showAnim);
		
		_player.isDying = _player.isDead = true;
		
		throwHandItemByDead();
		
		this.enabled = false;
		_control.setVibration(0.5f);
		Invoke("stopVibration",.5f);
	}
	
	protected void damageWithoutAnimation()
	{
		_control.setVibration(0.5f);
		Invoke("stopVibration",.5f);
	}
	
	private void stopVibration()
	{
		_control.stopVibration();
		this.enabled = false;
	}
	
	protected void throwHandItemByDead()
	{
		// Throws only if the hand has a child object. The spin comes from Random.Range(-360,
		// -720), and its sign follows localScale.x so a mirrored player spins the other way.
		if(_player.hand.transform.childCount > 0)
		{
			float rotation = Mathf.Sign(transform.localScale.x) * Random.Range(-360,-720);
			
			if(_player.currentHandItem != null)
			{
				_player.currentHandItem.startLaunchSettings(Vector2.zero, rotation, true);
			}
		}
	}
	
	//---------------------------
	//	Completed Custom Damage
	//---------------------------
	
	protected void completedCustomDamage(string name)
	{
		// Only CrossbowDamage is handled: if still aiming, the player goes back to the sniper idle
		// clip and SNIPER state, and otherwise it finishes as a normal hurt. Vibration stops and
		// the component disables in every case.
		_player.isDamage = false;
		
		
		if(_player.health > 0 && !_player.isWaiting)
		{
			_player.activeAttack(true);
			
			_player.playerDown.cancelDown(string.Empty);
			
			switch (name)
			{
				case "CrossbowDamage":
					if(_player.sniperMode.isAiming)
					{
						_player.animationManager.play(_player.currentHandItem.playerCustomAnimations.sniperModeIdleAnimation,null);
						PlayerMachine.instace.checkState(PlayerMachine.PlayerMachineState.SNIPER);
					}
					else
					{
						completedDamage(string.Empty);
					}
					break;
			}
		}
		
		_control.stopVibration();
		this.enabled = false;
	}

	

	//---------------------
	//	completed functions
	//---------------------
	protected virtual void completedDamage(string name)
	{
		// Clears the dash, throw, cover, down and custom-attack flags so none survive the hit.
		// Control comes back only if the player is alive and not waiting; a waiting player returns
		// to its waiting idle.
		_player.isDamage = _player.isCover = _player.inCustomUpAttack = _player.inCustomAttackAnimation = _player.isDashing = _player.isThrow = false;
		_player.doingAction = _player.isDown = false;
		
		_player.canJump = true;
		_player.isJump = false;
		
		if(_player.health > 0 && !_player.isWaiting)
		{
			Debug.Log("completedDamage 1");
			_player.activeMovement(true);
			
			_player.activeAttack(true);
			_player.activeFlip(true);
			_player.playerDown.cancelDown(string.Empty);
			_player.activeDown(true);
			
		}
		else if (_player.isWaiting)
		{
			Debug.Log("completedDamage 2");
			_player.showIdleWaiting();
		}
		
		_control.stopVibration();
		this.enabled = false;
	}
}}
