/*
 * Base for hand equipment that fires ammunition. The class tracks an ammo count capped at
 * _maxAmmunition and a cooldown of _shootPeriod between shots. It keeps a list of supply items
 * that can refill it, and an arrow pool created once per weapon on the first initialize. When the
 * player's sniper mode is aiming, activateCustomAttack fires a 3D arrow toward the camera's aim.
 * Otherwise it fires a 2D arrow in the direction the player faces, or straight up during a custom
 * up attack. Subclasses change the aim through calculateProjectile3DForce and the visuals through
 * activateShootEffect. canActivateCustomAttack runs the same ammo and cooldown tests without
 * firing, and it is the only method that raises outOfAmmunition.
 */
using UnityEngine;
using System.Collections.Generic;

namespace LorriFen.Galdano
{
    public class LongRangeWeapon : HandEquipment
    {
        [SerializeField]
        protected int _initialAmmunition;

        [SerializeField]
        protected int _maxAmmunition;

        [SerializeField]
        protected float _shootPeriod;

        [SerializeField]
        protected List<Supply> _supplyItems;

        [SerializeField]
        protected Projectile[] _projectiles;
                
        [SerializeField]
        protected bool _hideWeaponInAttackAnimation;

        [SerializeField]
        protected bool _canEnableSniperMode = true;
        
        public event entityEventDelegate outOfAmmunition;

        [SerializeField]
        protected Sprite _hudImage;

        [SerializeField]
        protected float _force2DShoot = 140000f;


        /// <summary>
        /// Current ammo. It is reset from _initialAmmunition on every initialize and kept at zero
        /// or above after each shot.
        /// </summary>
        protected int _ammunitions;
        
        protected Transform _camera;
        protected Player _player;
        /// <summary>
        /// Time.time of the last shot. It starts at 0, so the first shot waits until Time.time
        /// reaches _shootPeriod.
        /// </summary>
        protected float _lastShoot;
        protected WordEntitySounds _soundController;
        protected Renderer _renderer;
        protected bool _targetModeActivated;
        
        protected LayerMask _projectileLayer = 4096;
        
        protected const int MODE_2D = 0;
        protected const int MODE_3D = 1;

        protected GameObject _parentPoolsProjectile;
        protected PoolForArrows _parentPoolsProjectileClass;
        protected List<GameObject> _listParentsProjectiles;
        
        protected override void Awake()
        {
            base.Awake();
            _renderer = GetComponent<Renderer>();
            _soundController = GetComponent<WordEntitySounds>();
            _camera = Camera.main.transform;
        }

        public override void setExistingEntityReferences(List<WordEntity> entityReferences)
        {
            // Each entity is cast to Supply, so any other type throws. The entries are appended,
            // so repeated calls add duplicates.
            for (int i = 0; i < entityReferences.Count; ++i)
            {
                _supplyItems.Add((Supply)entityReferences[i]);
            }
        }
        
        public override void initialize(string instanceParameters = "")
        {
            base.initialize(instanceParameters);
            // Reuses the existing pool if one was already created, so repeated initialize calls do
            // not build new arrows.
            createPoolProjectiles();
            _type = WordEntity.Type.SPECIALIZED_HAND_EQUIPMENT;
            _ammunitions = _initialAmmunition;
            _player = _level.levelsManager.player;
            _renderer.enabled = true;
            _hasPlayerCustomAnimations = true;
        }

        public override bool hasSupplyRelation( Supply supply )
        {
            return _supplyItems.Contains( supply );
        }

        public override bool resolveSupplyRelation(Supply supply)
        {
            if ( !_supplyItems.Contains( supply ) )
            {
                return false;
            }
            // Refills only below the maximum and clamps the result. For example, with a maximum of
            // 10, ammo 8 and a supply of 5, ammo becomes 10 and the method returns true. At the
            // maximum it returns false and ammo is unchanged.
            if ( _ammunitions < _maxAmmunition )
            {
                _ammunitions += supply.numUnitsSupplied;
                if ( _ammunitions > _maxAmmunition )
                {
                    _ammunitions = _maxAmmunition;
                }
                return true;
            }
            return false;
        }

        public List<WordEntity> supplyEntities
        {
            get
            {
                return _existingEntityReferences;
            }
        }

        public override void targetViewActivated( bool option )
        {
            // Hides the weapon model while target view is active.
            _renderer.enabled = !option;
            _targetModeActivated = option;
        }

        public override bool canActivateCustomAttack()
        {
            // Same tests as activateCustomAttack, but an empty weapon also raises outOfAmmunition
            // here.
            if (_ammunitions <= 0)
            {
                if (!_soundController.isPlayingSound())
                {
                    _soundController.play(WordEntityState.ATTACK, 2);
                }
                launchOutOfAmmunutionEvent();
                return false;
            }
            if (_lastShoot + _shootPeriod > Time.time)
            {
                return false;
            }
            return true;
        }

       
        public override void activateCustomAttack()
        {
            if ( _ammunitions <= 0 )
            {
                // This version plays the empty sound on every call, even while a sound is already
                // playing.
                _soundController.play( WordEntityState.ATTACK , 2 );
                Debug.Log( "<color=blue>Entro a ammo 0</color>" );
                return;
            }
            if ( _lastShoot + _shootPeriod > Time.time )
            {
                return;
            }
            _lastShoot = Time.time;
            if ( _player.sniperMode.isAiming )
            {
                // calculateProjectile3DForce returns an offset, not a direction, so it is
                // normalized and then scaled by a fixed 300000.
                Vector3 forceArrow = calculateProjectile3DForce();
                forceArrow.Normalize();
                GameObject newArrow = _parentPoolsProjectileClass.shootProjectilePool(1);
                newArrow.GetComponent<Arrow3D>().init();
                newArrow.transform.position = _effector[1].transform.position;
                // Pooled arrows keep their last state when reused, so motion is cleared before the
                // new force is applied.
                newArrow.GetComponent<Rigidbody>().velocity = Vector3.zero;
                newArrow.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
                newArrow.transform.forward = forceArrow;
                newArrow.GetComponent<Rigidbody>().AddForce( 300000f * forceArrow );
            }
            else
            {
                Debug.Log( "----> Va a disparar: " );
                // The sign of the player's x scale gives the facing direction. With dir = -1, (-8,
                // 1) normalizes to about (-0.992, 0.124), which with the default force of 140000
                // is roughly (-138900, 17370).
                float dir = Mathf.Sign( _player.transform.localScale.x );
                Vector3 forceArrow = new Vector2( dir * 8f , 1 );
                forceArrow.Normalize();
                GameObject newArrow = _parentPoolsProjectileClass.shootProjectilePool( 0 );
                newArrow.GetComponent<Arrow2D>().init();

                // A sideways shot mirrors the arrow through its x scale, while an up shot is
                // rotated 90° instead.
                if (!_player.inCustomUpAttack)
                {
                    newArrow.transform.localScale = new Vector3(dir * newArrow.transform.localScale.x, newArrow.transform.localScale.y, newArrow.transform.localScale.z);
                }

                newArrow.GetComponent<Rigidbody2D>().velocity = Vector3.zero;
                newArrow.GetComponent<Rigidbody2D>().angularVelocity = 0;
                newArrow.transform.position = _effector[ 0 ].transform.position;
                if ( _player.inCustomUpAttack )
                {
                    Debug.Log( "----> if(_player.inCustomUpAttack)" );
                    // An up attack replaces the aimed direction, so the arrow rises straight up
                    // with the full _force2DShoot.
                    forceArrow = Vector2.up;
                    newArrow.transform.Rotate( new Vector3( 0f , 0f , 90f ) );
                }
                Debug.Log( "----->Flecha 2D: localScale: " + newArrow.transform.localScale );
                Debug.Log( "----->Flecha 2D: Pos: " + newArrow.transform.position );
                Debug.Log( "----->Flecha 2D: Quaternion: " + newArrow.transform.rotation );
                Debug.Log( "----->Flecha 2D: velocity: " + newArrow.GetComponent<Rigidbody2D>().velocity );
                newArrow.GetComponent<Rigidbody2D>().AddForce( _force2DShoot * forceArrow );
            }
            activateShootEffect();
            // Sound 0 plays while more arrows remain after this shot, and sound 1 plays for the
            // last arrow.
            if ( _ammunitions > 1 )
            {
                _soundController.play( WordEntityState.ATTACK , 0 );
            }
            else
            {
                _soundController.play( WordEntityState.ATTACK , 1 );
            }
            _ammunitions--;
            if ( _ammunitions < 0 )
            {
                _ammunitions = 0;
            }
        }

        protected virtual Vector3 calculateProjectile3DForce()
        {
            RaycastHit rayHit;
            Vector3 forceArrow;
            // The ray runs from the camera up to 2000 units, against _projectileLayer. On a hit,
            // the offset runs from the 3D launch point to the hit point.
            if ( Physics.Raycast( _camera.position , _camera.forward , out rayHit , 2000 , _projectileLayer ) == true )
            {
                forceArrow = rayHit.point - _effector[ 1 ].transform.position;
            }
            else
            {
                // On a miss, the offset targets the point 1200 units ahead of the camera, since
                // camera.forward × 1200 − (effector − camera) = (camera + forward × 1200) −
                // effector.
                forceArrow = _camera.forward * 1200f - ( _effector[ 1 ].transform.position - _camera.position );
            }
            return forceArrow;
        }
        
        /// <summary>
        /// Empty hook, called after every successful shot.
        /// </summary>
        protected virtual void activateShootEffect()
        {
        }

        private void launchOutOfAmmunutionEvent()
        {
            // The event is null when nobody has subscribed.
            if (outOfAmmunition != null)
            {
                outOfAmmunition(this);
            }
        }

        protected void createPoolProjectiles()
        {
            if (_parentPoolsProjectileClass != null )
            {
                return;
            }
            _parentPoolsProjectileClass = new GameObject( "ParentProjectiles" ).AddComponent<PoolForArrows>();
            _parentPoolsProjectileClass.createPoolProjectiles( _projectiles );
        }

        /// <summary>
        /// Takes effect only at the next initialize, which copies this value into the current ammo.
        /// </summary>
        public void setInitAmmunitions(int ammo)
        {
            this._initialAmmunition = ammo;
        }

        public int numAmmunitions
        {
            get
            {
                return _ammunitions;
            }
        }

        public Projectile[] projectiles
        {
            get
            {
                return _projectiles;
            }
        }
        public int maxAmmunition
        {
            get
            {
                return _maxAmmunition;
            }
        }

        public bool hideWeaponInAttackAnimation
        {
            get
            {
                return _hideWeaponInAttackAnimation;
            }
        }

        public bool canEnableSniperMode
        {
            get
            {
                return _canEnableSniperMode;
            }
        }

        public Sprite hudImage
        {
            get
            {
                return _hudImage;
            }
        }
    }
}
