/*
 * Drives a 3D archer mob. A MobFSM with no movement moves it from idle to attack each time the
 * rest time runs out, and the attack animation's trigger fires an arrow aimed at the player with
 * random scatter. A lethal hit makes the rigidbody dynamic, pushes it with a force parsed from the
 * entity's instance parameters, and adds extra gravity every physics step until finalize restores
 * a kinematic, unrotated pose. Each late update turns the body to face away from the camera in
 * target mode, or along world forward otherwise. Awake must run before initialize, which reads the
 * player transform and the parameters.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class Archer3DAI : MobAI 
	{
		public Projectile _projectilePrefab;
		protected Vector3 _fallingForce;
		/// <summary>
		/// Impulse applied along the unit aim direction, so how fast the arrow flies also depends
		/// on the mass of the prefab's rigidbody.
		/// </summary>
		protected float _arrow_Strenght = 1500f;
		/// <summary>
		/// Half-width, in world units, of the uniform random offset added to each axis of the aim
		/// point.
		/// </summary>
		protected float _max_Innacuracy = 75f;
		protected Transform _playerTransform;
		protected Transform _arrowSpot;
		protected CameraWordsLevel _camera;
		protected Transform _animatorObject;
		protected Rigidbody _rigidBody;


		protected bool _isFalling;

		protected override void Awake ()
		{
			base.Awake ();
			// Arrows spawn from the entity's first effector. initializeCollidersEventHandlers
			// assigns the same transform again.
			_arrowSpot = _entity.effector[0].transform;
			_camera = Camera.main.GetComponent<CameraWordsLevel>();
			_animatorObject = GetComponentInChildren<Animator>().transform;
			_rigidBody = GetComponent<Rigidbody>();
		}

		public override void initialize ()
		{
			base.initialize ();
			_playerTransform = _player.transform;
			_isFalling = false;
			// Parsed on every initialize. An empty string or one without exactly three parts gives
			// a zero vector, and the dying mob then falls only under the extra gravity.
			_fallingForce = getFallingForceVector(_entity.instanceParameters);
		}

		protected override void initializeFSM ()
		{
			// Passes null for movement, unlike ArcherCooperTrainingLvl3AI, which hands its
			// _movement to its machine.
			_statesMachine = new MobFSM(_entity,this,_animations, null,_sounds);
		}

		protected override void initializeCollidersEventHandlers ()
		{
			_arrowSpot = _entity.effector[0].transform;
		}

		public override void finalize ()
		{
			// Sets velocity to zero, makes the body kinematic and clears its rotation before the
			// base cleanup, so it is not left tumbling or tilted.
			finishFalling();
			base.finalize ();
		}

		protected virtual void attackSensorEvent(bool isTrigger, bool onEnter, GameObject objectDetected, int colliderIndex)
		{
			if(objectDetected.tag == "Player")
			{
				_perception.playerInAttackZone = onEnter;
			}
		}

		protected override void animationCompletedEvent (string animationName)
		{
			_animationCompletedName = animationName;

			// Appear, hurt and attack all go back to idle, where the rest timer decides when the
			// next attack starts. Dying ends in DEAD.
			switch(animationName)
			{
			case "appear":
			case "hurt":	
			case "attack":
				proposeNextState(WordEntityState.IDLE);
				break;

			case "dying":
				proposeNextState(WordEntityState.DEAD);
				break;
			}
		}

		protected override void animationTriggerEvent (string animationName, int triggerIndex)
		{
			switch(animationName)
			{
			case "attack":
				// The arrow leaves on the animation's trigger event, not when ATTACK is entered.
				trowArrow();
				break;
			}
		}

		protected virtual void trowArrow()
		{
			Vector3 tempRandomVector;
			Vector3 tempSpawnMovement;
			// The aim point is raised by 0.4*distance-100. At distance 250 the offset is 0, at 500
			// it is +100 and at 100 it is -60. Near shots therefore aim below the player's origin
			// and far shots above it.
			Vector3 tempTarget = _playerTransform.position + Vector3.up * calculatePlayerVerticalOffset(_perception.distanceToTarget.magnitude);

			// Each axis gets its own offset in [-75, 75]. The vector from the spawn spot to the
			// scattered point is then normalized, so only its direction is kept.
			tempRandomVector = new Vector3(UnityEngine.Random.Range(-_max_Innacuracy, _max_Innacuracy), 
				UnityEngine.Random.Range(-_max_Innacuracy, _max_Innacuracy), UnityEngine.Random.Range(-_max_Innacuracy, _max_Innacuracy));
			tempSpawnMovement = tempTarget +  tempRandomVector - _arrowSpot.position;
			tempSpawnMovement.Normalize();

			GameObject arrow = Instantiate(_projectilePrefab.gameObject) as GameObject;
			arrow.transform.position = _arrowSpot.position;
			arrow.transform.forward = tempSpawnMovement;

			// Only the arrow's first child is put on the EntityAttack layer. The root keeps the
			// prefab's layer.
			arrow.transform.GetChild(0).gameObject.layer = LayerMask.NameToLayer("EntityAttack");
			arrow.GetComponent<Rigidbody>().AddForce(_arrow_Strenght*tempSpawnMovement, ForceMode.Impulse);
		}

		protected virtual void setFallingConfiguration()
		{
			_rigidBody.isKinematic = false;
			// This impulse is applied once. The steady pull comes from FixedUpdate for as long as
			// _isFalling stays true.
			_rigidBody.AddForce(_fallingForce,ForceMode.Impulse);
			_isFalling = true;
		}

		public void stopFalling()
		{
			// Finalize is delayed by four seconds, so the falling body stays in the scene for that
			// time before finishFalling resets the rigidbody.
			Invoke("finalize",4f);
		}

		private void finishFalling()
		{
			_rigidBody.velocity = Vector3.zero;
			_rigidBody.isKinematic = true;
			transform.eulerAngles = Vector3.zero;
		}

		protected override void hitWithElement (float points, WordEntity.Element element, WordEntity hitEntity = null)
		{
			// Damage that leaves hit points above zero hurts, and damage that reaches zero or
			// below starts dying. Hit points change only if the FSM accepts the proposed state, so
			// a hit whose transition is refused does nothing. Example: 3 points against 3 hit
			// points gives 0, which is not above 0, so the mob dies.
			if (_entity.hitPoints - points > 0f) 
			{
				if (proposeNextState (WordEntityState.HURT)) 
				{
					//Si existe un cambiador de colores:
					if(_changeColorWord != null)
					{
						_changeColorWord.updateDamageMobWord(points);
					}
					
					_entity.modifyHitPoints(-points);
				}
			} 
			else 
			{
				if (proposeNextState (WordEntityState.DYING)) 
				{
					// The fall starts in the same step as DYING is accepted, before hit points are
					// reduced.
					setFallingConfiguration();					
					_entity.modifyHitPoints(-points);
					//Si existe un cambiador de colores:
					if(_changeColorWord != null)
					{
						_changeColorWord.updateDamageMobWord(points);
					}
					
				}
			}
		}

		protected override void idleState()
		{
			if(restTimeCompleted ())
			{
				proposeNextState(WordEntityState.ATTACK);
			}
		}

		float calculatePlayerVerticalOffset(float distance)
		{
			return 0.4f*distance-100;
		}

		void LateUpdate()
		{
			if(_camera.onTargetMode)
			{
				transform.forward = transform.position - _camera.transform.position;
			}
			else
			{
				transform.forward = Vector3.forward;
			}
		}

		void FixedUpdate()
		{
			if(_isFalling)
			{
				// Adds 99 times Physics.gravity every physics step, on top of any gravity the
				// rigidbody applies itself, so the dying mob drops very fast.
				_rigidBody.AddForce(99*Physics.gravity);
			}
		}

		/// <summary>
		/// Este metodo toma un string de parametros de instancia y crea un vector de velocidad para ejercer la caida del mob
		/// </summary>
		/// <param name="instanceParameters">el string debe tener la forma: "x,y,z" con cada una de estas variables </param>
		/// <returns>Devuelve el vector velocidad.</returns>
		private Vector3 getFallingForceVector(string instanceParameters)
		{
			// An empty string is logged and gives zero. Each part is trimmed before parsing, so "
			// 2, 5 ,0" gives (2, 5, 0). A part that is not a number makes float.Parse throw, and
			// the parse follows the current culture.
			if(instanceParameters.Length == 0)
			{
				Debug.Log("<color=red>Error en Archer3DAI: El string de parametros esta vacio.</color>");
				return Vector3.zero;
			}
			
			string[] parameters = instanceParameters.Split(new char[]{','});
			
			if(parameters.Length != 3)
			{
				Debug.Log("<color=red>Error en Archer3DAI: El vector de parametros no posee el tamaño adecuado</color>");
				return Vector3.zero;
			}
			return new Vector3{x = float.Parse(parameters[0].Trim()), y = float.Parse(parameters[1].Trim()), z = float.Parse(parameters[2].Trim())};
		}
	}
}
