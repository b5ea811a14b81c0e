/*
 * Waterfall artifact that, on a completed use, discards the player's hand item, disables its first
 * sensor and calls LevelWaterfall.poisonWater. It also tints every child sprite to newColorWater
 * over one second and fades them back after 12 seconds. finalize cancels a pending fade, restores
 * the start color instantly and re-enables the sensor.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class WaterfallAI : ArtifactAI
    {
        public Color newColorWater;
        
        private LevelWaterfall _levelWater;
        private Color _initColor;

        void Start()
        {
            // Taken from the first child sprite only, and later reused to restore every child
            // sprite.
            _initColor=GetComponentInChildren<SpriteRenderer>().material.color;
        }

        public override void initialize()
        {
            base.initialize();
            proposeNextState(WordEntityState.IDLE);
        }
        public override void finalize()
        {
            base.finalize();
            CancelInvoke();
            foreach(SpriteRenderer sp in GetComponentsInChildren<SpriteRenderer>())
            {
                sp.material.color=_initColor;
            }
            _entity.sensor[0].gameObject.SetActive(true);
        }
        protected override void useCompletedStart()
        {
                    Debug.Log("change color of water");
                    _player.discardHandItem();
        
                    // The sensor stays off until finalize turns it back on.
                    _entity.sensor[0].gameObject.SetActive(false);

                    _entity.level.GetComponent<LevelWaterfall>().poisonWater();
                    foreach(SpriteRenderer sp in GetComponentsInChildren<SpriteRenderer>())
                    {
                        iTween.ColorTo(sp.gameObject, newColorWater, 1f);
                    }
                    proposeNextState(WordEntityState.IDLE);
                    // Invoke looks the method up by name, so colorBackToNormal must keep its name.
                    Invoke("colorBackToNormal", 12f);
        }
        private void colorBackToNormal()
        {
            foreach(SpriteRenderer sp in GetComponentsInChildren<SpriteRenderer>())
            {
                iTween.ColorTo(sp.gameObject, _initColor, 1f);
            }
        }

        protected override void useFailedStart()
        {
            base.useFailedStart();
                    proposeNextState(WordEntityState.IDLE);
        }
    }
}
