/*
 * Runs a stationary archer that fires arrow volleys at the player. Other code calls starAttack to
 * set _canShoot, and while it is set Update calls idleState every frame. Once the base rest check
 * passes, a coroutine fires three arrows one second apart and a new rest period is set. endAttack
 * clears the flag and stops any volley in progress. Arrows are also fired from the attack
 * animation's trigger, and LateUpdate reorients the archer relative to the camera every frame.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Serialization;

namespace LorriFen.Galdano
{
    public class TowerArcherEntityAI : MobAI
    {
        public Projectile _projectilePrefab;
        protected Transform _playerTransform;
        protected Transform _arrowSpot;
        protected CameraWordsLevel _camera;
        protected Transform _animatorObject;
        protected Rigidbody _rigidBody;
        protected bool _isDeath;
        protected bool _canShoot;
        protected float _arrow_Strenght = 1500.0f;
        /// <summary>
        /// Half-width of the random jitter added to each axis of the aim point, so each component
        /// lands in [-75, 75] world units.
        /// </summary>
        protected float _max_Innacuracy = 75.0f;

        protected override void Awake()
        {
            base.Awake();

            // This is only the starting spawn point; trowArrow replaces it with a random effector
            // on every shot.
            _arrowSpot = _entity.effector[0].transform;

            _camera = Camera.main.GetComponent<CameraWordsLevel>();

            _animatorObject = GetComponentInChildren<Animator>().transform;
        }

        public override void initialize()
        {
            Debug.Log("Entro a llamar el initialice");
            base.initialize();

            _timeToRestAfterAttack = 2f;
            // _player must already be set by base.initialize, since its transform is cached here
            // for aiming.
            _playerTransform = _player.transform;
        }

        protected override void initializeFSM()
        {
            _statesMachine = new MobFSM(_entity, this, _animations, null, _sounds);
        }

        protected override void initializeCollidersEventHandlers()
        {
            _arrowSpot = _entity.effector[0].transform;
        }

        public override void finalize()
        {
            base.finalize();
        }

        protected virtual void attackSensorEvent(bool isTrigger, bool onEnter, GameObject objectDetected, int colliderIndex)
        {
            if (objectDetected.tag == "Player")
            {
                _perception.playerInAttackZone = onEnter;
            }
        }

        protected override void animationCompletedEvent(string animationName)
        {
            _animationCompletedName = animationName;

            switch (animationName)
            {
                case "appear":
                case "hurt":
                case "attack":
                    proposeNextState(WordEntityState.IDLE);
                    break;
                case "dying":
                    proposeNextState(WordEntityState.DEAD);
                    break;
                default:
                    break;
            }
        }

        protected override void animationTriggerEvent(string animationName, int triggerIndex)
        {
            switch (animationName)
            {
                case "attack":
                    trowArrow();
                    break;
                default:
                    break;
            }
        }

        protected virtual void trowArrow()
        {
            // Random.Range with int arguments excludes the upper bound, so this picks effector 0,
            // 1 or 2. The entity therefore needs at least three effectors.
            _arrowSpot = _entity.effector[UnityEngine.Random.Range(0,3)].transform;

            // Aims above the player by 0.4 × distance + 100. At distance 500 that is 300 units up,
            // so farther targets get a higher aim point.
            Vector3 targetPoint = _playerTransform.position + Vector3.up * calculatePlayerVerticalOffset(_perception.distanceToTarget.magnitude);

            Vector3 randomVector = new Vector3(UnityEngine.Random.Range(-_max_Innacuracy, _max_Innacuracy), UnityEngine.Random.Range(-_max_Innacuracy, _max_Innacuracy), UnityEngine.Random.Range(-_max_Innacuracy, _max_Innacuracy));
            Vector3 direction = targetPoint + randomVector - _arrowSpot.position;
            direction.Normalize();

            Debug.Log("distanceToPlayer: " + _perception.distanceToTarget.magnitude);

            GameObject obj = UnityEngine.Object.Instantiate(_projectilePrefab.gameObject);
            obj.transform.position = _arrowSpot.position;
            obj.transform.forward = direction;
            // Puts the prefab's first child on the EntityAttack layer, so the prefab must have at
            // least one child.
            obj.transform.GetChild(0).gameObject.layer = LayerMask.NameToLayer("EntityAttack");
            obj.GetComponent<Rigidbody>().AddForce(_arrow_Strenght * direction, ForceMode.Impulse);
        }

        /// <summary>
        /// Empty override: hits routed through hitWithElement change nothing on the archer.
        /// </summary>
        protected override void hitWithElement(float points, WordEntity.Element element, WordEntity hitEntity = null)
        {
        }

        protected override void idleState()
        {
            // Update calls this every frame while _canShoot is set, so the rest period set right
            // after starting a volley is what spaces volleys apart.
            if (restTimeCompleted())
            {
                StartCoroutine(startAttack());
                setAttackRestTime();
            }
        }

        IEnumerator startAttack()
        {
            // Shots fire at 0 s, 1 s and 2 s after the start. The last wait then ends the
            // coroutine without another shot.
            var contShoot = 0;

            while (contShoot < 3)
            {
                Debug.Log("Entro a llamar el start attack");
                trowArrow();
                contShoot += 1;
                yield return new WaitForSeconds(1f);
            }
        }

        private float calculatePlayerVerticalOffset(float distance)
        {
            return 0.4f * distance + 100f;
        }

        public void starAttack()
        {
            _canShoot = true;
        }
        public void endAttack()
        {
            _canShoot = false;
            StopAllCoroutines();
        }

        private void Update()
        {
            if (_canShoot)
                idleState();
        }

        private void LateUpdate()
        {
            // In target mode, forward points from the camera towards the archer, along the view
            // direction. Otherwise it snaps to world forward.
            if (_camera.onTargetMode)
            {
                transform.forward = transform.position - _camera.transform.position;
            } else
            {
                transform.forward = Vector3.forward;
            }
        }

        /// <summary>
        /// Parses "x, y, z" into a Vector3; for example "0, -9.8, 0" gives (0, -9.8, 0). Empty
        /// input, or a part count other than three, logs and returns Vector3.zero. A non-numeric
        /// part makes float.Parse throw, and parsing follows the current culture's decimal
        /// separator.
        /// </summary>
        Vector3 getFallingForceVector(string instanceParameters)
        {
            if (instanceParameters.Length == 0)
            {
                Debug.Log("<color=red>Error en Archer3DAI: El string de parametros esta vacio.</color>");
                return Vector3.zero;
            }

            string[] vectorComponents = instanceParameters.Split(',');

            if (vectorComponents.Length != 3)
            {
                Debug.Log("<color=red>Error en Archer3DAI: El vector de parametros no posee el tamaño adecuado</color>");
                return Vector3.zero;
            }

            Vector3 newVector = new Vector3();

            newVector.x = float.Parse(vectorComponents[0].Trim());
            newVector.y = float.Parse(vectorComponents[1].Trim());
            newVector.z = float.Parse(vectorComponents[2].Trim());

            Debug.Log("se devuelve el vector: " + newVector);

            return newVector;
        }
    }
}
