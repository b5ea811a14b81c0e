/*
 * Base for projectiles with a timed lifetime. Enabling schedules endProjectileLifetime after
 * lifeTime seconds and disabling cancels it, so a pooled projectile gets a fresh timer each time
 * it is reactivated. At expiry, a pooled projectile is deactivated through resetValue and any
 * other is destroyed. Subclasses can override Awake, init, resetValue and endProjectileLifetime.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LorriFen.Galdano
{
    public class Projectile : MonoBehaviour
    {
        public float damageToEntities;
        public int damageToPlayer;
        public bool piercingDamage;
        public bool bouncingDamage;
        /// <summary>
        /// Chooses deactivation for reuse over destruction when the lifetime ends.
        /// </summary>
        public bool isInPool;

        public float lifeTime;

        [Space]
        public List<WordEntity.Element> elementalAttackStrength;

        protected RunnerLevelController _runnerLevel;
        protected bool _inRunnerLevel;

        protected UnityEngine.Rigidbody2D _rigidbody2D;
        protected Rigidbody _rigidbody;

        public bool initialize;

        protected Vector3 initScale;

        protected virtual void Awake()
        {
            _rigidbody2D = GetComponent<UnityEngine.Rigidbody2D>();
        }

        public virtual void init()
        {
            initialize = true;
        }

        public virtual void init(CrossbowRunner.Direction2D direction)
        {
            // The base version ignores the direction and just marks the projectile initialized.
            init();
        }

        void OnDisable()
        {
            CancelInvoke();
        }

        void OnEnable()
        {
            Invoke("endProjectileLifetime", lifeTime);
        }

        public virtual void resetValue()
        {
            // Deactivating also triggers OnDisable, which cancels any pending lifetime call.
            gameObject.SetActive(false);
            initialize = false;
        }

        protected virtual void endProjectileLifetime()
        {
            if (!isInPool)
            {
                DestroyImmediate(gameObject);
                return;
            }

            resetValue();
        }

        public void setRunnerLevelReferences(RunnerLevelController runnerLevel)
        {
            _runnerLevel = runnerLevel;
            _inRunnerLevel = true;
        }

        public RunnerLevelController runnerLevel
        {
            get
            {
                return _runnerLevel;
            }
        }

        public Rigidbody rigidbody
        {
            get
            {
                return _rigidbody;
            }
        }
        public Rigidbody2D rigidbody2D
        {
            get
            {
                return _rigidbody2D;
            }
        }
    }
}
