/*
 * An ArtifactAI for a catapult: when the "attack" animation trigger fires, it disables its first
 * sensor and the player's artifact, then relaunches the guts object from its start position toward
 * the Witter with an impulse and calls stopByGuts on it. Finishing use discards the player's hand
 * item and proposes USE_COMPLETED.
 */
using System;
using UnityEngine;
using LorriFen.Galdano;

namespace LorriFen.Galdano
{
    public class CatapultAI : ArtifactAI
    {
        private Vector3 _force = new Vector3(0f, 15000, 15000);
        public GameObject guts;

        private Vector3 _initPosGuts;
        private Witter _witter;

        protected override void Awake()
        {
            base.Awake();
            // Captured once, so each launch restarts guts from the same spot relative to the
            // catapult.
            _initPosGuts = guts.transform.localPosition;
        }

        public override void playerProcessingCompleted()
        {
            _playerCompletedUse = true;
            _player.discardHandItem();
            proposeNextState(WordEntityState.USE_COMPLETED);
        }

        public override void finalize()
        {
            base.finalize();
            _entity.sensor[0].GetComponent<BoxCollider2D>().enabled = false;
        }

        void attack()
        {
            Debug.Log("attack catapult");
            if (_witter == null)
                _witter = _entity.level.GetComponent<LevelWitterBoss>().witter;
            _entity.sensor[0].GetComponent<BoxCollider2D>().enabled = false;
            _player.disableArtifact();
            // Guts is reparented so the saved local position is applied relative to the catapult,
            // then detached so it flies in world space; clearing velocity keeps the previous
            // flight out of the new impulse.
            guts.transform.parent = transform;
            guts.transform.localPosition = _initPosGuts;
            guts.GetComponent<Rigidbody>().velocity = Vector3.zero;
            guts.transform.parent = null;
            guts.SetActive(true);
            guts.GetComponent<Rigidbody>().AddForce(forceToWitter(), ForceMode.Impulse);
            _witter.stopByGuts();
        }

        Vector3 forceToWitter()
        {
            // Aims from a point 100 left and 200 above the catapult: catapult at (0,0,0) and
            // Witter at (300,500,0) give (400,300,0), normalized to (0.8,0.6,0), scaled to
            // (16000,12000,0).
            Vector3 force = _witter.transform.position - new Vector3(gameObject.transform.position.x - 100, gameObject.transform.position.y + 200, gameObject.transform.position.z);
            force.Normalize();
            force *= 20000f;
            return force;
        }

        override protected void animationTriggerEvent(string animationName, int triggerIndex)
        {
            // Only the "attack" trigger acts; every other animation name is ignored.
            switch (animationName)
            {
                case "attack":
                    attack();
                    break;
                default:
                    break;
            }
        }
    }
}
