/*
 * Adds two arrow renderers to the ranged weapon. Index 0 shows on the weapon itself. Index 1 is
 * reparented in initialize to a bone of the player's left arm and shows while target mode is
 * active. The code shows only the renderer matching the current mode, and only while ammo remains.
 * Shooting, resupplying and switching target mode all hide both renderers, or the one in use, and
 * then let enableArrowSprite show the right one again. finalize returns sprite 1 to the weapon, so
 * initialize and finalize must be called in pairs.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class Crossbow : LongRangeWeapon
    {
        [SerializeField]
        protected Renderer[] _arrowSprites;
        Transform _playerBone;

        public Crossbow()
            : base()
        {

        }

        protected override void Awake()
        {
            base.Awake();
        }

        public override void initialize(string instanceParameters = "")
        {
            base.initialize(instanceParameters);
            // Runs after base.initialize has set ammo to _initialAmmunition, so a number given in
            // the parameters takes precedence.
            processInstanceParameters(instanceParameters);

            // The bone is found by a fixed hierarchy path under the player. Transform.Find returns
            // null if any name along that path differs.
            _playerBone = _player.transform.Find(
                "Haimrik_Avatar/Haimrik_Root/GaldanoBody/HaimrikLeftArm/" +
                "HaimrikLeftArmLateral/HaimrikLeftForearmLateral/HaimrikLeftCloseLateral");

            _arrowSprites[0].gameObject.SetActive((_ammunitions > 0) ? true : false);
            _arrowSprites[1].gameObject.SetActive(false);
            _arrowSprites[1].transform.SetParent(_playerBone);
            // Sprite 1 is given a fixed pose relative to the arm bone, so it moves with the arm.
            _arrowSprites[1].transform.localPosition = new Vector3(0, 0.23f, 0);
            _arrowSprites[1].transform.localRotation = new Quaternion();
            _arrowSprites[1].transform.localScale = new Vector3(0.9f, 0.8f, 1f);
        }

        protected virtual void processInstanceParameters(string parameters)
        {
            if ((parameters.Length == 0) || (parameters.Trim().Length == 0))
            {
                return;
            }
            // The whole string must be one integer, otherwise int.Parse throws.
            _ammunitions = int.Parse(parameters.Trim());
        }

        public override void finalize()
        {
            base.finalize();

            // Moves sprite 1 back under the weapon with unit scale, so it no longer follows the
            // player after finalize.
            _arrowSprites[1].transform.SetParent(this.transform);
            _arrowSprites[1].transform.localScale = Vector3.one;

            _targetModeActivated = false;
        }

        public override bool resolveSupplyRelation(Supply supply)
        {
            bool result = base.resolveSupplyRelation(supply);

            // Hiding both sprites first lets enableArrowSprite show only the one for the current
            // mode. This is also what makes a sprite reappear once a refill brings ammo back above
            // zero.
            _arrowSprites[0].gameObject.SetActive(false);
            _arrowSprites[1].gameObject.SetActive(false);

            enableArrowSprite();

            return result;
        }

        public override void targetViewActivated(bool option)
        {
            base.targetViewActivated(option);

            _renderer.enabled = !option;
            _targetModeActivated = option;

            // Hides both sprites so the sprite of the mode just left does not stay visible.
            _arrowSprites[0].gameObject.SetActive(false);
            _arrowSprites[1].gameObject.SetActive(false);

            enableArrowSprite();
        }

        protected override void activateShootEffect()
        {
            if (_targetModeActivated)
            {
                _arrowSprites[1].gameObject.SetActive(false);
            }
            else
            {
                _arrowSprites[0].gameObject.SetActive(false);
            }
            // Invoke calls the method by name after a fixed 0.5 s. Subclasses may use their own
            // delay.
            Invoke("enableArrowSprite", 0.5f);
        }

        protected virtual void enableArrowSprite()
        {
            if (_ammunitions <= 0)
            {
                return;
            }

            if (_targetModeActivated)
            {
                _arrowSprites[1].gameObject.SetActive(true);
            }
            else
            {
                _arrowSprites[0].gameObject.SetActive(true);
            }

        }
    }
}
