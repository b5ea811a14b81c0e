using UnityEngine;

namespace LorriFen.Galdano
{
    /// <summary>
    /// This class is on charge of managing the Sniper Mode, which means
    /// the funcionality Player have when is aiming with a long range weapon.
    /// </summary>
    public class SniperMode : MonoBehaviour
    {

        [SerializeField]
        protected Animator _animator;

        protected bool _isAiming;
        protected Control _control;
        protected Player _player;
        protected CameraWordsLevel _cameraWordsLevel;


        protected virtual void Awake()
        {
            _control = new Control();
            _player = this.GetComponent<Player>();
            _cameraWordsLevel = Camera.main.GetComponent<CameraWordsLevel>();

           

        }

        /// <summary>
        /// Button 7 is hold-to-aim. Aiming starts while it is held, and it ends on release. Button
        /// 3 fires only while aiming.
        /// </summary>
        protected void targetViewModeUpdate()
        {
            if (!_isAiming)
            {
                _control.detectButton(7, startSniperMode);
            }
            else
            {
                _control.detectButtonUp(7, endSniperMode);
                _control.detectButton(3, showEquipmentAttack);


            }
        }

       

        protected void showEquipmentAttack(string parameter)
        {
          
            // No attack is allowed while hurt, dying or dead.
            if (_player.isDamage || _player.isDying || _player.isDead)
                return;

            if (_player.currentHandItem != null && !_player.currentHandItem.canActivateCustomAttack())
            {
                return;
            }

            if (_isAiming&& _player.currentHandItem!=null)
            {
                // Only long-range weapons play the sniper attack animation. Other items do nothing
                // here.
                if (_player.currentHandItem.isLongRangeWeapon())
                {
                    
                    _player.animationManager.play(_player.currentHandItem.playerCustomAnimations.sniperModeAttackAnimation);
                 
                }


            }
        }



        /// <summary>
        /// This method is the only one allowed to start aiming.  It sets the states and
        /// parameters the player needs to start aiming with a long range weapon or item.
        /// </summary>
        public virtual void startSniperMode(string parameters)
        {
            //Recibo un string para concatenar angulo y velocidad
            string[] player= new string[2];
            // This uses the same "X Y" format as the overload below. A numeric first token with a
            // missing or non-numeric second token throws.
            player = parameters.Split(' ');

            float scalingX;
            float scalingY;

            if (float.TryParse(player[0], out scalingX))
            {
                scalingX = float.Parse(player[0]);
                scalingY = float.Parse(player[1]);

            } else
            {
                scalingX = 75f;
                scalingY = 45f;
            }


            if (!_player.canStartSniperMode())
            {
                return;
            }
            _isAiming = true;
            _player.canIdle = false;
            _player.tutorialDetector.isAiming(true);

            if (_player.currentHandItem != null)
            {

                // The aim idle animation and target view are enabled only for crossbow instances,
                // which are matched by their instantiated object names.
                if (_player.currentHandItem.name== "Crossbow(Clone)" || _player.currentHandItem.name == "Crossbow_NoAmmo(Clone)")
                {

                    if (_player.currentHandItem.playerCustomAnimations.sniperModeIdleAnimation != null)
                    {
                        _player.currentHandItem.targetViewActivated(true);
                        _player.animationManager.play(_player.currentHandItem.playerCustomAnimations.sniperModeIdleAnimation);
                    }
                }


            }

            // El personaje viaja a la posicion deseada
            // (Se le aplica una fuerza al personaje y se le impide que se mueva mientras hace eso)
            _animator.applyRootMotion = true;
            // This is reached only after the validation passes, so the camera zoom and _isAiming
            // stay in step.
            _cameraWordsLevel.viewTargetMovementStart(scalingX, scalingY);

        }

        /// <summary>
        /// This method is the along with the one that doesnt have parameters, the ones allowed to
        /// start aiming.  It sets the states and parameters the player needs to aim with a 
        /// long range weapon or item.  It starts a validation of states before doing any action.
        /// </summary>
        public virtual void startSniperMode(string parameters, bool makeValidation)
        {

            //Recibo un string para concatenar angulo y velocidad
            string[] player = new string[2];
            player = parameters.Split(' ');

            float scalingX;
            float scalingY;

            if (float.TryParse(player[0], out scalingX))
            {
                scalingX = float.Parse(player[0]);
                scalingY = float.Parse(player[1]);

            }
            else
            {
                scalingX = 75f;
                scalingY = 45f;
            }

            Debug.Log("------>Entro al canStartSniperMode del clasico" + _player.canStartSniperMode());
            if (!_player.canStartSniperMode())
            {
                return;
            }
            _isAiming = true;
            _player.canIdle = false;
            _player.tutorialDetector.isAiming(true);


            if (_player.currentHandItem != null)
            {
                if (_player.currentHandItem.name == "Crossbow(Clone)" || _player.currentHandItem.name == "Crossbow_NoAmmo(Clone)")
                {

                    if (_player.currentHandItem.playerCustomAnimations.sniperModeIdleAnimation != null)
                    {
                        _player.currentHandItem.targetViewActivated(true);
                        _player.animationManager.play(_player.currentHandItem.playerCustomAnimations.sniperModeIdleAnimation);
                    }
                }

            }


            // El personaje viaja a la posicion deseada
            // (Se le aplica una fuerza al personaje y se le impide que se mueva mientras hace eso)
            _animator.applyRootMotion = true;
            _cameraWordsLevel.viewTargetMovementStart(scalingX,scalingY);

        }

         /// <summary>
         /// This method is the only one allowed to end aiming.  It sets the states and
        /// parameters the player needs to stop aiming with a long range weapon or item.
         /// </summary>

        public virtual void endSniperMode(string parameter)
        {
            // Nothing is reset unless aiming is active, so a button-up without a prior start does
            // nothing.
            if (!_isAiming)
            {
                return;
            }
            _animator.applyRootMotion = false;
            // Regreso la camara a su posicion original y su zoom a su estado original
            _cameraWordsLevel.viewTargetMovementEnd();

            // Ending the aim clears the damage, attack, run and idle flags and restores movement,
            // which leaves the player in a neutral state.
            _isAiming = false;
            _player.isDamage = false;
            _player.isAttack = false;

            _player.canIdle = true;
            _player.setCanMove(true);
            _player.tutorialDetector.isAiming(false);

            _player.isRun = false;
            _player.isIdle=false;

            _player.inCustomAttackAnimation = _player.inCustomUpAttack = false;

            // Hide cross hair
            if (_player.currentHandItem != null)
            {
                _player.currentHandItem.targetViewActivated(false);
            }
        }


        /// <summary>
        /// Ending by death disables this component and finalizes the held item, but it does not
        /// restore movement or idle.
        /// </summary>
        public virtual void endTargetModeByDeath(string parameter)
        {
            if (!_isAiming)
            {
                return;
            }

            _isAiming = false;

            this.enabled = false;


            if (_player.currentHandItem != null)
            {
                _player.currentHandItem.finalize();
            }
          
            // Regreso la camara a su posicion original y su zoom a su estado original
            _cameraWordsLevel.viewTargetMovementEnd();

        }

        /// <summary>
        /// When option is true the component is disabled, so aiming input stops being polled.
        /// </summary>
        public virtual void disableTargetModeByEvent(bool option)
        {
            this.enabled = !option;
        }



        protected void Update()
        {
            targetViewModeUpdate();

        }

        public virtual void endSniperMode()
        {

            endSniperMode(string.Empty);

        }


        public bool isAiming
        {
            get
            {
                return _isAiming;
            }
        }
    }
}
