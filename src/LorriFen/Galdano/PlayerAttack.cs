/*
 * Handles the action button, index 3. A press either works the current action zone or artifact,
 * starts a timed use of the hand item on a nearby danger, or starts a melee combo of up to three
 * hits. Update polls the control only while canAttack is true. A press goes to selectUseOrAttack
 * and a release goes to cancelUseOrAttack. Animation-completion callbacks chain the next step and
 * give back the movement, flip, jump or throw locks set on the shared PlayerBase at the start. The
 * combo counts presses in _counter, reads it when each hit ends, and clears it in resetAttack.
 */
using UnityEngine;

namespace LorriFen.Galdano{
public class PlayerAttack : MonoBehaviour
{
	//---------------------
	//	variables
	//---------------------
	
	protected Flip _flip;
	
	/// <summary>
	/// True from the start of a hit or custom attack until completedAttack or resetAttack. While it
	/// is set, the plain item and hand branches of initAttack only raise _counter and start no new
	/// animation.
	/// </summary>
	protected bool _isAttack = false;
	
	protected PlayerBase _player;
	
	/// <summary>
	/// Armed by the StateEvent callbacks enableSecondAttack and enableThirdAttack during
	/// initAttack2's clips. Cleared when the next hit uses them, or by completedAttack.
	/// </summary>
	protected bool _secondAttack = false;
	protected bool _thirdAttack = false;
	
	/// <summary>
	/// Presses counted since the last resetAttack. Example: three quick presses give 3, so
	/// AttackHand1 ends into AttackHand2 (3 &gt; 1), AttackHand2 into AttackHand3 (3 &gt; 2), and
	/// AttackHand3 resets.
	/// </summary>
	protected int _counter = 0;
	
	/// <summary>
	/// Starts false, so no button is polled until another component sets canAttack.
	/// </summary>
	private bool _canAttack = false;
	
	//---------------------
	//	getters/setters
	//---------------------
	
	public bool isAttack
	{
		get
		{
			return _isAttack;
		}
	}
	
	public bool canAttack
	{
		set
		{
			_canAttack = value;
		}
		get
		{
			return _canAttack;
		}
	}
	//---------------------
	//	override functions
	//---------------------
	
	protected virtual void Start()
	{
		// Both components must be on the same GameObject; every handler below uses _player without
		// a null check.
		_player = GetComponent<PlayerBase>();
		_flip = GetComponent<Flip>();	
	}
	
	protected void OnDisable()
	{
		
	}
	
	protected void Update()
	{
		if(!_canAttack) return;
		
		//ATAQUE CALLBACK
		_player.control.detectButtonDown(3, selectUseOrAttack, false);
		// Releasing the same button goes to cancelUseOrAttack, which aborts a timed use started by
		// the press.
		_player.control.detectButtonUp(3, cancelUseOrAttack);
	}
	
	
	/// <summary>
	/// Priority order: an action zone comes first. Next, a hand item usable on the current danger
	/// starts a timed square process. An item that can't be used, or an empty hand, turns the press
	/// into an attack.
	/// </summary>
	protected void selectUseOrAttack(string message)
	{
		if(_player.inActionZone)
    	{
    		activateActionZone();
    	}
    	else
    	{
    		//VERIFICA ITEM DE MANO
    		if(_player.currentHandItem != null)
    		{
    			if(_player.currentHandItem.canActivateUse(_player.overDanger))
    			{
    				// The player faces the danger when it lies to the right and isLeft is false,
    				// or to the left and isLeft is true. At equal x, or while dashing, the press
    				// does nothing and does not fall back to an attack.
    				Debug.Log("Entro a !_currentHandItem.registerDamage");
    				//VERIFICA QUE NO ESTE DE ESPALDAS
					if(
						(transform.position.x < _player.overDanger.position.x && !_player.isLeft) ||
						(transform.position.x > _player.overDanger.position.x && _player.isLeft)
					)
					{
						//VERIFICA QUE NO ESTE DASHEANDO
						if(!_player.isDashing)
						{
    						// showUseItem runs only if the square process completes; releasing the
    						// button first cancels it through cancelUseOrAttack.
    						_player.processButtons.playSquareProcess(1, showUseItem);
							_player.showingProcessButton = true;
							
							// Items with a custom using animation play it and only lock movement;
							// all other items go through activeMovementAndIdle(false).
							if(_player.currentHandItem.hasCustomPlayerAnimations)
							{
								if (_player.currentHandItem.playerCustomAnimations.hasCustomUsingAnimation)
								{						
									// The result of this state check only decides whether to log;
									// the animation below plays either way.
									if (PlayerMachine.instace.checkState(PlayerMachine.PlayerMachineState.USING))
									{
										Debug.Log("Coloca el use");
									}

									_player.animator.Play(_player.currentHandItem.playerCustomAnimations.usingAnimation);	
									_player.activeMovement(false);
								}
								else
								{
									_player.activeMovementAndIdle(false);
								}
								
							}
							else
							{
								_player.activeMovementAndIdle(false);
							}
							
							// These stay locked until showUseItem, completedUsing or
							// cancelUseOrAttack gives them back.
							_player.activeFlip(false);
							_player.activeJump(false);
							_player.activeThrow(false);
						}
					}
    			}
    			else
    			{
    				Debug.Log("Attack With item");
	    			// An item whose use isn't available here is swung as a weapon instead.
	    			initAttack(string.Empty);	
    			}
    			
    		}
    		else if(_player.currentHandItem == null)
    		{
    			Debug.Log("Attack Hand");
    			initAttack(string.Empty);
    		}
    		
    	}
	}
	
	/// <summary>
	/// Returns early unless the player machine accepts USE and the player is not jumping. The zone
	/// switch and the artifact block are independent, so one press can run both. Zone types not
	/// listed do nothing in the switch.
	/// </summary>
	public virtual void activateActionZone()
	{		
		//Verificar estado Player
        if (!PlayerMachine.instace.checkState(PlayerMachine.PlayerMachineState.USE))
        {
            return;
        }

        //Verificar salto
        if (_player.isJump)
        {
            return;
        }
        
        switch (_player.currentActionZone)
		{
			case ActionZones.WINCH:
				//LookTo Zone
				if(_player.isLeft)
				{
					// The winch is worked facing right, so a left-facing player is flipped first.
					_flip.flipWithoutRestrict();
				}
				
				// Sequence: Winch_Start, then completedWinch, then Winch_Activation if the action
				// delegate returns true, then Winch_End, then completedWinchEnd, which restores
				// flip, dash and movement.
				_player.animationManager.play("Winch_Start",completedWinch);
				_player.activeFlip(false);
				_player.activeMovement(false);
			break;
			case ActionZones.ENTITY_PICKER_COLLECTOR:
				Debug.Log("PlayerAttack.Entity_picker");
				_player.startEntityPickerProcessing();
				_player.activeFlip(false);
				_player.activeMovement(false);
				break;
			case ActionZones.CHAINS:
				_player.startChainsProcessing();
				_player.activeFlip(false);
				_player.activeMovement(false);
			break;
		}
		
		//Artifacts
        if (_player.currentArtifact != null)
        {
        	//Verificar si cumple los requerimientos para el uso del artefacto
        	if(!_player.currentArtifact.canUse(_player.currentHandItem))
        	{
        		Debug.Log("_currentArtifact.meetUseRequirements = false");
        		// Unmet requirements lock movement and play the generic Failed clip, because the
        		// empty word text takes the default case; completedFail then gives back jump and
        		// movement.
        		_player.activeMovement(false);
        		showFailedAnimation(string.Empty);
        		return;
        	}
        	
        	
        	// The returned data carries the player animation name, whether the use succeeded, and
        	// whether it is timed (isProcessingUsing with usingTime) or step-based (isStepUsing).
        	var data = _player.currentArtifact.use(_player, _player.currentHandItem);
        	
        	_player.customAnimationName = data.playerAnimation;

        	if(data.useSucessfull)
        	{
	        	if(data.isProcessingUsing)
	        	{
		        	_player.animationManager.play(_player.customAnimationName,null);
		        	// A positive usingTime shows a timed square process that ends in
		        	// finalizePlayerProcess. Zero or a negative time finishes at once.
		        	if(data.usingTime > 0)
		        	{
		        		_player.processButtons.playSquareProcessTime(data.usingTime, finalizePlayerProcess);
		        		_player.showingProcessButton = true;
		        	}	
		        	else
		        	{
		        		Debug.Log("tiempo cero");
		        		finalizePlayerProcess();
		        	}
	        	}
	        	else if(data.isStepUsing)
	        	{
	        		Debug.Log("<color=purple>isStepUsing</color>");
		        	// A step use ends when its animation completes, in finalizePlayerStep.
		        	_player.animationManager.play(_player.customAnimationName,finalizePlayerStep);
	        	}
        	}
	        	
        	// These locks apply whether or not the use succeeded. An empty animation name also
        	// sends the player to idle.
        	_player.activeFlip(false);
        	
        	if(_player.customAnimationName == string.Empty)
        	{
        		_player.activeMovementAndIdle(false);	
        	}
        	else
        	{
        		_player.activeMovement(false);
        	}
        	
        }	
	}
	
	/// <summary>
	/// Does nothing while the player machine is in DYING, so control is not handed back to a dying
	/// player. Otherwise it tells the artifact the step ended and restores movement and flip.
	/// </summary>
	protected void finalizePlayerStep(string animName)
	{
		Debug.Log("<color=purple>FINALIZE PLAYER STEPS</color>");
		if(PlayerMachine.instace.currentState == PlayerMachine.PlayerMachineState.DYING)
		{
			Debug.Log("No puede finalizar el step porque el player está muerto.");
			return;
		}
		
		if(_player.currentArtifact != null)
    	{
    		_player.currentArtifact.finalizedPlayerProcess();
    	}
    	else
    	{
    		Debug.Log("<color=red>PlayerAttack.finalizePlayerStep, artifact es nulo !</color>");
    	}
    		
    	_player.activeMovementAndIdle(true);	
    	_player.activeFlip(true);
	}
	
	
	/// <summary>
	/// Only clears the process flag; the button animation and the locks are left as they are.
	/// </summary>
	public void restartPlayerProcess()
	{
		_player.showingProcessButton = false;
	}
	
	/// <summary>
	/// Flip comes back only when there is no mine cart or the mine cart has no artifact, so riding
	/// a minecart artifact keeps flip locked.
	/// </summary>
	protected void finalizePlayerProcess()
	{
		if(_player.currentArtifact != null)
    	{
    		_player.currentArtifact.finalizedPlayerProcess();
    	}
    	else
    	{
    		Debug.Log("<color=red> el currentArtifact es nulo!!!! </color>");
    	}
    	if(_player.toPlayerMineCart() == null || _player.toPlayerMineCart().artifactMinecart == null)
    	{
    		_player.activeFlip(true);
    	}
    	
    	
    	_player.activeMovement(true);	
    	_player.activeMovementAndIdle(true);
    	_player.showingProcessButton = false;		
	}
	
	protected void completedWinch(string name)
	{
		if (executeActionDelegate())
		{
			_player.animationManager.play("Winch_Activation", completedWinchActivation);
		}
		else
		{
			_player.animationManager.play("Winch_End", completedWinchEnd);
		}
	}

	/// <summary>
	/// With no actionDelegate the winch counts as not activated, and completedWinch goes straight
	/// to Winch_End.
	/// </summary>
	protected bool executeActionDelegate()
	{
		if (_player.actionDelegate != null)
		{
			return _player.actionDelegate();
        }

		return false;
    }
	
	protected void completedWinchActivation(string name)
	{
		_player.animationManager.play("Winch_End", completedWinchEnd);
	}
	
	protected void completedWinchEnd(string name)
	{
		Debug.Log("<color=green>Name: "+name+"</color>");
		_player.activeFlip(true);
		_player.activeDash(true);
		_player.activeMovement(true);
	}
	
	/// <summary>
	/// 'mud' and 'gunpower' have their own failure clips; any other text, the empty string
	/// included, gets the generic one. All of them end in completedFail.
	/// </summary>
	protected void showFailedAnimation(string wordText)
	{
		switch(wordText)
		{
			case "mud":
				_player.animationManager.play("FailedMud",completedFail);
			break;
			case "gunpower":
				_player.animationManager.play("FailedGunPower",completedFail);
			break;
			default:
				_player.animationManager.play("Failed",completedFail);
			break;
		}
	}
	
	/// <summary>
	/// Callback of the square process. It checks the state, the item, the danger, the first
	/// entity's isLive and the facing again, because these may have changed during the process.
	/// entitiesData must hold at least one entry.
	/// </summary>
	protected void showUseItem()
	{	
		if(!PlayerMachine.instace.checkState(PlayerMachine.PlayerMachineState.USE))
		{
			return;
		}
		if(_player.currentHandItem != null)
		{
			if(_player.overDanger != null)
			{
				if (_player.overDanger.entitiesData[0].entity.isLive)
				{
					//VERIFICA QUE NO ESTE DE ESPALDAS
					if(
						(transform.position.x < _player.overDanger.position.x && !_player.isLeft) ||
						(transform.position.x > _player.overDanger.position.x && _player.isLeft)
						)
					{
						//En caso que el player esté rodando por el piso.
						_player.detectCollision.stopMovement = false;
						
						// The use is applied and then deactivated straight away, and the item then
						// leaves the hand when currentHandItem is cleared.
						_player.currentHandItem.activateUse(_player.overDanger);
						
						_player.currentHandItem.deactivateUse();
						
						_player.currentHandItem = null;
						_player.activeMovement(false);
						_player.activeJump(false);
						_player.activeFlip(false);
						_player.activeThrow(false);
						_player.tutorialDetector.tutorialF(false);
						
						if (_player.currentHandItem != null && _player.currentHandItem.hasCustomPlayerAnimations
						    && _player.currentHandItem.playerCustomAnimations.hasCustomUsingAnimation)
						{
							_player.animationManager.play(_player.currentHandItem.playerCustomAnimations.usingAnimation,completedUsing);
						}
						else
						{
							// With the hand now empty, movement, flip, jump and throw come back at
							// once and the process flag is cleared.
							_player.activeMovement(true);
							_player.activeFlip(true);
							_player.activeJump(true);
							_player.activeThrow(true);
							_player.showingProcessButton = false;
						}
					}
				}
			}
		}
	}
	
	protected void completedUsing(string name)
	{
		_player.activeMovement(true);
		_player.activeFlip(true);
		_player.activeJump(true);
		_player.activeThrow(true);
	}
	
	/// <summary>
	/// Button-up handler. It restores throw, dash, flip and jump only if a process button was
	/// showing. Movement comes back only if stopMovementSquareProcess is off and the player is not
	/// already moving, dashing or jumping. The release is always forwarded to the current artifact
	/// and to any minecart artifact.
	/// </summary>
	public virtual void cancelUseOrAttack( string parameter = "")
	{
		if(_player.showingProcessButton)
		{
			_player.showingProcessButton = false;
			_player.processButtons.cancelAnimations();
			
			//ACTIVA PROPIEDADES
			_player.activeThrow(true);
			_player.activeDash(true);
			_player.activeFlip(true);
			_player.activeJump(true);
			
			
			if(!_player.stopMovementSquareProcess)
			{
				if(
				   !_player.playerMovement.enabled &&
				   !_player.isDashing &&
				   !_player.isJumping)
				{
					_player.activeMovement(true);	
				}
			}
			

		}
		
		if(_player.currentArtifact != null)
        {
        	_player.currentArtifact.releaseActionButton(Artifact.ActivationButton.Action);
        }

		if(_player.toPlayerMineCart() != null)
		{
			Artifact c_artifactMinecart = null;

			c_artifactMinecart = _player.toPlayerMineCart().artifactMinecart;
			if(c_artifactMinecart != null)
			{
				c_artifactMinecart.releaseActionButton(Artifact.ActivationButton.Action);
			}
		}
	}
	
	
	//----------------------
	//		ATTACKS
	//----------------------
	
	protected void initAttack2(string message)
	{
		// This combo uses timed StateEvents instead of the press counter. AttackHand1 arms
		// _secondAttack and AttackHand2 arms _thirdAttack, so the next call plays whichever hit is
		// armed.
		if(_secondAttack)
		{
			Debug.Log("secondAttack");
			_player.animationManager.play("AttackHand2",new StateEvent(enableThirdAttack,0.2f),completedAttack);
			_secondAttack = false;
		}
		else if(_thirdAttack)
		{
			Debug.Log("thirdAttack");
			_player.animationManager.play("AttackHand3",completedAttack);
			_thirdAttack = false;
		}
		else if (_player.currentHandItem != null && _player.currentHandItem.registerDamage)
		{
			
			_player.currentHandItem.activateDamage(true);
			
			
			if(!_isAttack)
			{
				_player.soundControllerEntity.play(WordEntityState.ATTACK, 0);
				
				Debug.Log("Segundo Ataque");
				_isAttack = true;
				_player.activeMovement(false);
				
				
				_player.animationManager.play("Haimrik_harpoonAttack",completedAttack);
			}
			
		} else {
			
			if(!_isAttack)
			{
				_isAttack = true;
				_player.activeMovement(false);
				
				_player.animationManager.play("AttackHand1",new StateEvent(enableSecondAttack,0.4f),completedAttack);
				_player.handCollision.gameObject.SetActive(true);
				
				_player.handCollision.generateDamage();
			}
		}
		
	}
	
	protected void enableSecondAttack()
	{
		Debug.Log("SecondAttack");
		_secondAttack = true;
	}
	
	protected void enableThirdAttack()
	{
		Debug.Log("ThirdAttack");
		_thirdAttack = true;
	}
	
	/// <summary>
	/// Clears the attack flags but leaves _counter as it is.
	/// </summary>
	protected void completedAttack(string name)
	{
		Debug.Log("completedAttack: "+name);
		_player.activeMovement(true);
		_isAttack = false;
		_secondAttack = false;
		_thirdAttack = false;
	}
	
	protected void initAttack(string message)
	{
		// Presses are ignored while aiming in sniper mode or while playerAppear is enabled.
		if(_player.sniperMode.isAiming)
		{
			return;
		}
		if(_player.playerAppear.enabled) return;
		//Verificar si custom
		
		//Verificar si puede usar custom
		//Ejecutar custom	
		
		if(_player.currentHandItem != null && _player.currentHandItem.hasCustomPlayerAnimations
		   && _player.currentHandItem.playerCustomAnimations.hasCustomAttackAnimation)
		{
			if(_player.currentHandItem.canActivateCustomAttack())
			{
				if(!PlayerMachine.instace.checkState(PlayerMachine.PlayerMachineState.ATTACK))
				{
					return;
				}
			
				// Long-range weapons that ask for it have their sprite hidden during the attack;
				// completedCustomAttack shows it again for the clips it handles.
				if (_player.currentHandItem.isLongRangeWeapon() && _player.currentHandItem.ToLongRangeWeapon().hideWeaponInAttackAnimation)
				{
					_player.currentHandItem.GetComponentInChildren<SpriteRenderer>().enabled = false;
				}
				
				_isAttack = true;
				_player.activeMovement(false);
				
				
				//Verificar si hay custom up
				if(_player.inputX < 0.5f && _player.inputX > -0.5f && _player.inputY > 0.5f && _player.currentHandItem.playerCustomAnimations.hasCustomUpAnimation)
				{
					// An up attack needs the stick mostly vertical: |inputX| < 0.5 and inputY >
					// 0.5. Input (0.2, 0.9) plays the up clip; (0.6, 0.9) plays the normal attack
					// clip.
					_player.inCustomUpAttack = true;
					_player.animationManager.play(_player.currentHandItem.playerCustomAnimations.sniperModeAttackUpAnim,completedCustomAttack);	
				}
				else
				{
					_player.animationManager.play(_player.currentHandItem.playerCustomAnimations.attackAnimation,completedCustomAttack);	
				}
				//Finalizar custom	
			}	
			else
			{
				return;
			}
		}
		
		if(!PlayerMachine.instace.checkState(PlayerMachine.PlayerMachineState.ATTACK))
		{
			return;
		}


		// Control reaches here after the custom block too, so every accepted press counts, even
		// during an animation. From the fourth press on, nothing new starts here and
		// completedAttack1 alone decides the chain.
		_counter++;

        if (_counter < 4)
		{
			// Items that register damage use the Attack1 to Attack3 chain, and an empty hand uses
			// AttackHand1 to AttackHand3. Both chains advance in completedAttack1.
			if(_player.currentHandItem != null && _player.currentHandItem.registerDamage)
			{
				if(!_isAttack)
				{
					_player.soundControllerEntity.play(WordEntityState.ATTACK, 0);
					
					Debug.Log("Ataque Con Item");
					
					_isAttack = true;
					_player.activeMovement(false);
					
					_player.currentHandItem.activateDamage(true);
					_player.animationManager.play("Attack1",completedAttack1);
				}
				
			}
			else
			{
				if(_player.currentHandItem != null && _player.currentHandItem.hasCustomPlayerAnimations
				   && _player.currentHandItem.playerCustomAnimations.hasCustomAttackAnimation)
				{
					if(_player.currentHandItem.canActivateCustomAttack())
					{
						if (_player.currentHandItem.isLongRangeWeapon() && _player.currentHandItem.ToLongRangeWeapon().hideWeaponInAttackAnimation)
						{
							_player.currentHandItem.GetComponentInChildren<SpriteRenderer>().enabled = false;
						}
						
						Debug.Log("Ataque Custom");
						_isAttack = true;
						_player.activeMovement(false);
						
												//Verificar si hay custom up
						if(_player.inputX < 0.5f && _player.inputX > -0.5f && _player.inputY > 0.5f && _player.currentHandItem.playerCustomAnimations.hasCustomUpAnimation)
						{
							_player.inCustomUpAttack = true;
							_player.animationManager.play(_player.currentHandItem.playerCustomAnimations.sniperModeAttackUpAnim,completedCustomAttack);	
						}
						else
						{
							_player.animationManager.play(_player.currentHandItem.playerCustomAnimations.attackAnimation,completedCustomAttack);	
						}
						
					}
					
					return;
				}
				if(!_isAttack)
				{
					Debug.Log("Ataque Sin Item");
					_isAttack = true;
					_player.activeMovement(false);
					_player.soundControllerEntity.play(WordEntityState.ATTACK, 0);
					_player.animationManager.play("AttackHand1",completedAttack1);
					_player.handCollision.gameObject.SetActive(true);
					// Invoke calls handDamage by name 0.1 s after the swing starts, so renaming
					// that method stops the hit.
					Invoke("handDamage",0.1f);
				}
			}
		}
	}
	
	protected void handDamage()
	{
		_player.handCollision.generateDamage();
	}
	
	protected void completedFail(string name)
	{
		_player.activeJump(true);
		_player.activeMovement(true);
		_player.showIdle();
	}
	
	//----------------------
	//		CUSTOM ATTACK ANIM
	//----------------------
	protected void completedCustomAttack(string name)
	{
		// Only the listed clip names are acted on; any other name passes through the switch with
		// no effect.
		switch (name)
		{
			case "Haimrik_slingshotAttack":
			case "CrossbowFrontAttack":
				_player.inCustomUpAttack = _player.inCustomAttackAnimation = false;
				resetAttack();
				
				if(_player.currentHandItem != null)
				{
					_player.currentHandItem.GetComponent<SpriteRenderer>().enabled = true;
				}
				break;
			case "Haimrik_ballestaTopShot":
				
				// If the stick is still held up when the top shot ends, the player stays in the
				// up-aim idle, provided IDLE_UP is accepted. Otherwise the attack resets and the
				// weapon sprite is shown again.
				if(_player.inputX < 0.5f && _player.inputX > -0.5f && _player.inputY > 0.5f)
				{
				 	_player.playerMovement.enabled = true;
				 	
				 	if(!PlayerMachine.instace.checkState(PlayerMachine.PlayerMachineState.IDLE_UP))
				 	{
				 		return;
				 	}
				 	
					_player.animationManager.play(_player.currentHandItem.playerCustomAnimations.sniperModeIdleUpAnim,null);
				}
				else
				{
					_player.inCustomUpAttack = _player.inCustomAttackAnimation = false;
					resetAttack();
				
					if(_player.currentHandItem != null)
					{
						_player.currentHandItem.GetComponent<SpriteRenderer>().enabled = true;
					}
				}
				
				break;
		}
	}
	
	//---------------------
	//	Functions
	//---------------------

	protected virtual void completedAttack1(string message)
	{
		Debug.Log("------>completedAttack1 en el  base!!<----------");
		// Hit n chains to hit n+1 only if _counter > n, and for item hits only while an item is
		// still in hand; otherwise the combo resets. Example: two presses give 2, so Attack1 goes
		// to Attack2, and Attack2 then resets because 2 > 2 is false.
		switch (message)
		{
			case "Attack1":

                if (_counter > 1 && _player.currentHandItem != null)
				{
					_player.currentHandItem.activateDamage(true);
					_player.soundControllerEntity.play(WordEntityState.ATTACK, 0);
					_player.animationManager.play("Attack2",completedAttack1);
				}
				else
				{
					resetAttack();
				}
				break;
			case "AttackHand1":

                if (_counter > 1)
				{
					_player.soundControllerEntity.play(WordEntityState.ATTACK, 0);
					_player.animationManager.play("AttackHand2",completedAttack1);
					
					Invoke("handDamage",0.1f);
				}
				else
				{
					resetAttack();
				}
				break;

			case "Attack2":

                if (_counter > 2 && _player.currentHandItem != null)
				{
					_player.currentHandItem.activateDamage(true);
					_player.soundControllerEntity.play(WordEntityState.ATTACK, 0);
					_player.animationManager.play("Attack3",completedAttack1);
				}
				else
				{
					resetAttack();
				}
				break;
			case "AttackHand2":

                if (_counter > 2)
				{
					_player.soundControllerEntity.play(WordEntityState.ATTACK, 0);
					_player.animationManager.play("AttackHand3",completedAttack1);
					
					Invoke("handDamage",0.1f);
				}
				else
				{
					resetAttack();
				}
				break;
			case "Attack3":
			case "AttackHand3":
                // The last hit resets the combo when _counter is 3 or more.
                if (_counter >= 3)
				{
					resetAttack();
				}
				break;
		}
	}
	
	/// <summary>
	/// Clears the counter and the attack flag, turns the hand hitbox off with its collision flag
	/// cleared, and restores movement. It also switches off the held item's damage.
	/// </summary>
	public virtual void resetAttack()
	{
		_counter = 0;
		
		_isAttack = false;
		
		_player.handCollision.isInCollision = false;
		
		
		_player.handCollision.gameObject.SetActive(false);
		_player.detectCollision.stopMovement = false;
		_player.activeMovement(true);
		
		if(_player.currentHandItem != null)
		{
			_player.currentHandItem.activateDamage(false);
		}
	}
}}
