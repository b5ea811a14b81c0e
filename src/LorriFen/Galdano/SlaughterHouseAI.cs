/*
 * Runs a slaughterhouse trap that fires once. A sensor touched by the player proposes ATTACK, and
 * the animation trigger then either finalizes the artifact in the player's minecart or freezes and
 * damages the player, and draws the door sprites in front. The _canAttackSlau flag lets that
 * trigger act only once per initialize. When the attack animation ends, the trap goes to DEAD and
 * shows the leather picker, and picking the leather proposes DEAD again, which SlaughterFSM
 * allows. SlaughterFSM sits at namespace level and only overrides the transition table.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class SlaughterHouseAI :CrocodileAI
	{
		/// <summary>
		/// True until the first attack trigger; once false, sensor events and further triggers are
		/// ignored until initialize sets it again.
		/// </summary>
		private bool _canAttackSlau = true;

		public EntityPicker leatherPicker;
		public GameObject blockPlayer;
		public GameObject doorSlaughter;
		public SpriteRenderer door;
		public SpriteRenderer secondPartDoor;
		
		public SlaughterHouseAI() : base ()
		{
			
		}
		
		protected override void initializeFSM()
		{
			_statesMachine = new SlaughterFSM( _entity , this , _animations , _sounds );
		}
		
		/// <summary>
		/// Resets the one-shot setup after the base: the second door part goes behind at sorting
		/// order -2, the player blocker, leather picker and door object are hidden, and the picker
		/// is tied to this level and to letherPicked.
		/// </summary>
		public override void initialize()
		{
			base.initialize();

			secondPartDoor.sortingOrder = -2;
			_canAttackSlau = true;
			blockPlayer.SetActive( false );

			leatherPicker.setLevelReference( _entity.level );
			leatherPicker.pickActionDelegate = letherPicked;
			leatherPicker.gameObject.SetActive( false );
			doorSlaughter.SetActive( false );
		}

		/// <summary>
		/// Callback from the leather picker; only a positive pick proposes DEAD, substate 1, which
		/// SlaughterFSM accepts even when the trap is already DEAD.
		/// </summary>
		private void letherPicked ( bool picked )
		{
			if( picked ) {
				Debug.Log ( "<color=blue> ---->Entro a llamar el pick es decir la muerte </color>" );
				proposeNextState ( WordEntityState.DEAD, 1 );
			}
		}

		/// <summary>
		/// Before the attack, every sensor event makes the player drop the held item and turns off
		/// the sniper, whatever touched the sensor. A word entity only schedules finalizeHitObject
		/// after 0.2 s when it is a thrown hand item and the trap is already attacking. Anything
		/// else whose root is tagged Player proposes ATTACK.
		/// </summary>
		protected override void sensorTriggerEvent ( bool isTrigger , bool onEnter , GameObject hitObject , int colliderIndex )
		{
			if ( !_canAttackSlau )
				return;
			_entity.word.level.levelsManager.player.discardHandItem();
			_entity.word.level.levelsManager.player.activateSniper( false );

			if(hitObject.tag == "WordEntity"){
				_hitObject = hitObject.GetComponentInParent<WordEntity>();
				Debug.Log ("<---- Va a realizar un ataque --->" + hitObject.name);
				if(_hitObject.ToHandEquipment().isThrow && currentState == WordEntityState.ATTACK){
					Invoke("finalizeHitObject", 0.2f );
				}
			}
			
			else if( hitObject.transform.root.tag == "Player" )
				proposeNextState ( WordEntityState.ATTACK , 0 );
		}
		
		/// <summary>
		/// The appear and attack animations share this trigger. The first trigger clears
		/// _canAttackSlau and shows the blocker. If the player's minecart carries an artifact, the
		/// cart stops, its artifact is cleared and finalized and attack sound 0 plays; otherwise
		/// the player is frozen, registerDamageToTargets runs and attack sound 1 plays. Either way
		/// the door object is shown, and the door sprites move to sorting orders 50 and 49, so the
		/// front part draws over the second part.
		/// </summary>
		protected override void animationTriggerEvent( string animationName , int triggerIndex )
		{

			switch( animationName ) {
				
				case "appear":
				case "attack":
					if ( !_canAttackSlau )
						return;

					blockPlayer.SetActive ( true );
					_canAttackSlau = false;
					
					PlayerMinecart playerMinecart = player.GetComponent<PlayerMinecart>();
					if( playerMinecart.artifactMinecart != null ) {
						Debug.Log("<color=blue> ---Entro a matar a la vaca--- </color>");

						WordEntity MinecarVaca = playerMinecart.artifactMinecart.GetComponent<WordEntity>();
						playerMinecart.stopPlayerMinecartInPosition(true);
						playerMinecart.currentArtifact = null;
						MinecarVaca.finalize();
						_sounds.play( WordEntityState.ATTACK , 0 );

					}else {
						Debug.Log("<color=blue> ---Entro a matar al jugador--- </color>");
						player.setCanMove ( false );
						registerDamageToTargets();
						_sounds.play( WordEntityState.ATTACK , 1 );
					}

					doorSlaughter.SetActive ( true );
					door.sortingOrder = 50;
					secondPartDoor.sortingOrder = 49;
					break;
			}
		}

		private void killPlayer(){
			registerDamageToTargets();
		}

		/// <summary>
		/// Every sensor reports to sensorTriggerEvent, and only effector 0 gets a handler; effector
		/// 1 is switched on later by animationCompletedEvent after the attack. The rest time
		/// between attacks is set to 0.2.
		/// </summary>
		protected override void initializeCollidersEventHandlers()
		{
			for( int i = 0; i < _entity.sensor.Length; ++i )
				_entity.sensor[i].triggerEventHandler = sensorTriggerEvent;
			
			_entity.effector[0].triggerEventHandler = effectorTriggerEvent;

			_attackRestTime = 0.2f;
		}

		/// <summary>
		/// After the attack animation the trap goes to DEAD, substate 0, and shows the leather
		/// picker and effector 1. SlaughterFSM allows ATTACK to DEAD and DEAD to DEAD, so
		/// letherPicked can still propose DEAD afterwards.
		/// </summary>
		protected override void animationCompletedEvent( string animationName )
		{
			_animationCompletedName = animationName;

			switch( animationName )
			{
				case "appear":
				case "hurt":
							proposeNextState ( WordEntityState.IDLE , 0 );
						break;
				case "attack":
							proposeNextState ( WordEntityState.DEAD, 0);

							leatherPicker.gameObject.SetActive ( true );
							_entity.effector[1].gameObject.SetActive ( true );
						break;
				case "dying":
							proposeNextState ( WordEntityState.DEAD , 0 );
						break;
			}
		}
	}
	
	public class SlaughterFSM : TrapFSM
	{
		public SlaughterFSM( WordEntity entity , WordEntityAI ai , WordEntityAnimations animations , WordEntitySounds soundController ) : base ( entity, ai , animations , soundController )
		{
			
		}
		
		/// <summary>
		/// Transition table: NONE goes only to APPEAR, APPEAR to IDLE or ATTACK, IDLE to ATTACK,
		/// HURT or DYING, HURT to IDLE or DYING, ATTACK to IDLE, HURT, DYING or DEAD, DYING to
		/// DEAD, and DEAD only to itself.
		/// </summary>
		protected override bool validateNextState( WordEntityState newState , int nextSubstateIndex )
		{
			switch( currentState ) {
				
				case WordEntityState.NONE:
					if( newState == WordEntityState.APPEAR )
						return true;		
					break;

				case WordEntityState.APPEAR:
					if( newState == WordEntityState.IDLE || newState == WordEntityState.ATTACK )
						return true;
					break;

				case WordEntityState.IDLE:
					if( newState == WordEntityState.ATTACK  || newState == WordEntityState.HURT ||  newState == WordEntityState.DYING )
					{
						return true;
					}
					break;

				case WordEntityState.HURT:
					if(  newState == WordEntityState.IDLE || newState == WordEntityState.DYING )
						return true;
					break;
				
				case WordEntityState.ATTACK:
					if ( newState == WordEntityState.IDLE || newState == WordEntityState.HURT || newState == WordEntityState.DYING || newState == WordEntityState.DEAD )
						return true;
					break;
				
				case WordEntityState.DYING:
					if ( newState == WordEntityState.DEAD )
						return true;
					break;

				case WordEntityState.DEAD:
					if( newState == WordEntityState.DEAD )
						return true;
					break;

				default:
					showDefaultStateMessage<SlaughterFSM>();
					break;
			}
			
			return false;
		}
	}
}
