/*
 * Deep water pool that becomes a walkable floor when hit with ice. Only the first ICE hit that the
 * state machine accepts as HURT counts; every later hit is ignored. When the hurt animation
 * completes, the pool goes to IDLE substate 3, shows the floor object and hides the water splash.
 * initialize restores the unfrozen water and clears the flag.
 */
using Rewired;
using UnityEngine;

namespace LorriFen.Galdano
{
    public class DeepPoolAI : WallAI
    {
        [SerializeField]
        private GameObject _floor;
        [SerializeField]
        private WaterSplashPlayerBase _waterSplash;

        private bool _hittedWithWinter;

        public override void initialize()
        {
            base.initialize();
            proposeNextState(WordEntityState.IDLE);
            _floor.SetActive(false);
            _waterSplash.gameObject.SetActive(true);
            _waterSplash.initialize();
            _entity.enableSensors(true);
            _entity.enableEffectors(true);
            _hittedWithWinter = false;
        }

        public override void finalize()
        {
            base.finalize();
            _waterSplash.finalize();
        }

        protected override void hitWithElement(float points, WordEntity.Element element, WordEntity hitEntity)
        {
            // After freezing, all hits return here.
            if (_hittedWithWinter == true)
            {
                return;
            }

            if (element == WordEntity.Element.ICE)
            {
                // The flag is set only if HURT was accepted, and hit points are never deducted.
                if (proposeNextState(WordEntityState.HURT))
                {
                    _hittedWithWinter = true;
                    if (_changeColorWord != null)
                    {
                        _changeColorWord.updateDamageMobWord(points);
                    }
                }
            }
        }

        protected override void animationCompletedEvent(string animationName)
        {
            Debug.Log("<color=green>SE COMPLETO LA ANIMACION: </color>" + animationName + " " + name);
            switch (animationName)
            {
                case "appear":
                    proposeNextState(WordEntityState.IDLE);
                    break;
                case "dying":
                    proposeNextState(WordEntityState.DEAD);
                    break;
                case "hurt":
                    // Substate 3 is the frozen idle; the floor appears at the same moment.
                    proposeNextState(WordEntityState.IDLE, 3);
                    _floor.SetActive(true);
                    _waterSplash.gameObject.SetActive(false);
                    break;
            }
        }
    }
}
