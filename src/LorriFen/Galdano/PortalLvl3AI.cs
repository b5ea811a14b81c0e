/*
 * A linked portal that sends the player on to the next portal in a chain. Awake saves the first
 * sensor's transform, and initialize puts it back. startUseFinalized works only in the use-start
 * state: it either completes the use and teleports, or marks the use as failed. The receiving
 * portal places the player at its word plus the level's offsets. If rebound is on, it passes the
 * player on to its own destination 0.5 s later. Its sensor is nudged up and back down across two
 * frames.
 */
using UnityEngine;
using System.Collections;

namespace LorriFen.Galdano
{
    public class PortalLvl3AI : ArtifactAI
    {
        private int _id;
        private PortalLvl3AI _destinePortal;
        private bool _teleportRebound;
        private TransformBackup _activatorBackup;

        protected override void Awake()
        {
            base.Awake();
            // Saved once here so that each initialize can undo any movement of the sensor.
            _activatorBackup = new TransformBackup(_entity.sensor[0].transform, true);
        }

        public override void initialize()
        {
            base.initialize();
            _activatorBackup.pasteTransformData(_entity.sensor[0].transform);
        }

        public void setExternalReferences(int id, PortalLvl3AI destinePortal)
        {
            _id = id;
            _destinePortal = destinePortal;
            // Appends the id to the object name, so a portal named "Portal" with id 2 becomes
            // "Portal - 2".
            this.name = this.name + " - " + id;
        }

        public void setTeleportRebound(bool teleportRebound)
        {
            _teleportRebound = teleportRebound;
        }

        public override void startUseFinalized()
        {            
            Debug.Log("Start Use Finalized: " + currentState + " - _playerCompletedUse: " + _playerCompletedUse);
            if (currentState != WordEntityState.USE_START)
                return;
            if (_playerCompletedUse)
            {
                proposeNextState(WordEntityState.USE_COMPLETED, currentSubStateId);
                // The state is proposed first, then the use-ended handler runs, and only then does
                // the player move.
                _usingEndedHandler(_currentUseIndex);
                teleportPlayer();
            }
            else
                proposeNextState(WordEntityState.USE_FAILED, currentSubStateId);
            // Cleared in both outcomes, so the next use needs a fresh completion.
            _playerCompletedUse = false;
        }

        private void teleportPlayer()
        {
            _destinePortal.receivePlayer(_player);
        }

        public void receivePlayer(Player player)
        {
            _player = player;
            Vector3 finalPos = _entity.word.transform.position;
            finalPos.y += _entity.level.playerSetup.offsetY;
            finalPos.z += _entity.level.playerSetup.offsetZ;
            player.transform.position = finalPos;
            if (_teleportRebound)
            {
                _animations.animator.Play("Use_Completed", 0, 0f);
                // This calls teleportPlayer on this receiving portal, so with rebound on the
                // player goes on to its destination. In the controller's ring, the last portal
                // sends the player to the first.
                Invoke("teleportPlayer", 0.5f);
            }
            // The sensor is 200 units higher for one frame and then returns to its place.
            StartCoroutine("translateActivator");                
        }

        private IEnumerator translateActivator()
        {
            yield return new WaitForEndOfFrame();
            _entity.sensor[0].transform.Translate(0, 200f, 0);
            yield return new WaitForEndOfFrame();
            _entity.sensor[0].transform.Translate(0, -200f, 0);
        }
    }
}
