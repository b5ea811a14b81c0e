/*
 * Aiming mode for a PlayerBase character that reuses SniperMode's input polling but overrides how
 * aiming starts and stops. Starting reads two camera scaling values from a space-separated string,
 * turns off movement and flipping, plays the held item's sniper idle animation and starts the
 * camera's target view. Ending reverses the camera and animator changes and restores flipping, and
 * restores movement only when the damage component is off. The component starts disabled, so its
 * inherited polling runs only after disableTargetModeByEvent(false).
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class PlayerSniperMode : SniperMode
    {
        /// <summary>
        /// Base Awake is not called, so the fields are set here instead. The component disables
        /// itself so no input is read until it is enabled.
        /// </summary>
        protected override void Awake()
        {
            _control = new Control();
            _player = this.GetComponent<PlayerBase>();

            _cameraWordsLevel = Camera.main.GetComponent<CameraWordsLevel>();
            this.enabled = false;

            // Components
            _animator = this.GetComponentInChildren<Animator>();
        }

        public override void startSniperMode(string parameters)
        {
            //Recibo un string para concatenar angulo y velocidad
            string[] player = new string[2];
            // The array allocated above is replaced by the split result, with one entry per
            // space-separated token.
            player = parameters.Split(' ');
            float scalingX;
            float scalingY;

            // Example: "60 30" gives 60 and 30, while an empty or non-numeric first token falls
            // back to 75 and 45. Once the first token parses, a numeric second token must follow.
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

            // A refusal here returns without using the parsed values or changing any state.
            if (!_player.canStartSniperMode())
            {
                Debug.Log("------>Entro al canStartSniperMode y quedo en falso ");
                return;
            }

            Debug.Log("------>Entro al canStartSniperMode y quedo en verdadero ");
            _isAiming = true;
            _player.activeMovement(false);
            _player.activeFlip(false);
            _player.tutorialDetector.isAiming(true);

            // Unlike SniperMode, any held item with a sniper idle animation is shown aiming,
            // whatever its name.
            if (_player.currentHandItem != null)
            {

                if (_player.currentHandItem.playerCustomAnimations.sniperModeIdleAnimation != null)
                {
                    _player.currentHandItem.targetViewActivated(true);
                    _player.animationManager.play(_player.currentHandItem.playerCustomAnimations.sniperModeIdleAnimation);

                }


            }

            // El personaje viaja a la posicion deseada
            // (Se le aplica una fuerza para llegar y se le impide que siga caminando mientras lo hace)
            _animator.applyRootMotion = true;
            _cameraWordsLevel.viewTargetMovementStart(scalingX, scalingY);

        }

        public override void startSniperMode(string parameters, bool makeValidation)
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

            // With makeValidation false, canStartSniperMode is skipped and aiming starts
            // unconditionally.
            if (makeValidation)
            {
                if (!_player.canStartSniperMode())
                {
                    Debug.Log("------>Entro al canStartSniperMode y quedo en falso ");
                    return;
                }

            }

            Debug.Log("------>Entro al canStartSniperMode y quedo en verdadero ");

            _isAiming = true;
            _player.activeMovement(false);
            _player.activeFlip(false);
            _player.tutorialDetector.isAiming(true);

            if (_player.currentHandItem != null)
            {
                if (_player.currentHandItem.playerCustomAnimations.sniperModeIdleAnimation != null)
                {
                    _player.currentHandItem.targetViewActivated(true);
                    _player.animationManager.play(_player.currentHandItem.playerCustomAnimations.sniperModeIdleAnimation);
                }


            }
            // El personaje viaja a la posicion deseada
            // (Se le aplica una fuerza para llegar y se le impide que siga caminando mientras lo hace)
            _animator.applyRootMotion = true;
            _cameraWordsLevel.viewTargetMovementStart(scalingX, scalingY);

        }

        public override void endSniperMode(string parameter)
        {
            Debug.Log("<color=yellow>endSniperMode: " + _isAiming + "</color>");
            // Ending while not aiming does nothing, so repeated calls have no effect.
            if (!_isAiming)
            {
                return;
            }

            _animator.applyRootMotion = false;
            _cameraWordsLevel.viewTargetMovementEnd();

            _isAiming = false;
            _player.inCustomAttackAnimation = _player.inCustomUpAttack = false;

            // Movement is restored only when the damage component is off, so control stays locked
            // during a damage reaction.
            if (_player.playerDamage.enabled == false)
                _player.activeMovement(true);

            _player.activeFlip(true);
            _player.tutorialDetector.isAiming(false);

            if (_player.currentHandItem != null)
            {
                _player.currentHandItem.targetViewActivated(false);
            }

        }

        public override void endTargetModeByDeath(string parameter)
        {
            // Death teardown only clears aiming, disables the component, finalizes the held item
            // and resets the animator and camera. Movement, flip and the tutorial flag are left as
            // they are.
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

            _animator.applyRootMotion = false;
            // Regreso la camara a su posicion original y su zoom a su estado original
            _cameraWordsLevel.viewTargetMovementEnd();
        }

        public override void disableTargetModeByEvent(bool option)
        {
            // Passing true disables the component and its input polling; passing false enables
            // them.
            this.enabled = !option;
        }

        public override void endSniperMode()
        {
            // The override does not read the parameter, so an empty string is enough.
            endSniperMode(string.Empty);

        }

        /// <summary>
        /// This property hides SniperMode.isAiming instead of overriding it. Callers holding a
        /// SniperMode reference therefore get the base getter, which does not log.
        /// </summary>
        public bool isAiming
        {
            get
            {
                Debug.Log("isAiming Player: " + _isAiming);
                return _isAiming;
            }
        }
    }
}
