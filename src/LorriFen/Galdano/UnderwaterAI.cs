/*
 * Turns the trap into an underwater zone. Once initialized, it deals 1 point of NONE-element
 * damage to the scene's Player every 10 seconds. On IDLE, the FSM calls changeState to put that
 * player into water movement.
 */
using UnityEngine;

namespace LorriFen.Galdano
{

    public class UnderwaterAI : TrapAI
    {
        public bool state = false;
        private Player _player;
        protected override void initializeFSM()
        {
            _player = FindObjectOfType<Player>();
            _statesMachine = new UnderwaterFSM(_entity, this, _animations, _sounds);
        }
        public override void initialize()
        {
            state = true;
            InvokeRepeating("hurt",10,10);
            Debug.Log("Se Activo Initialize");
        }
        public void changeState()
        {
            PMWater wtrpm = _player.GetComponent<PMWater>();
            _player.GetComponent<PlayerWater>().activeMovement(false);
            wtrpm.changeState("Water");
            _player.GetComponent<PlayerWater>().activeMovement(true);
        }
        private void hurt()
        {
            _player.showDamage(WordEntity.Element.NONE, 1, true);
        }
        public void restart()
        {
            
        }
        public override void finalize()
        {
            // CancelInvoke stops the repeating damage and any pending attack recheck.
            base.CancelInvoke();
            base.finalize();
        }
    }
}
