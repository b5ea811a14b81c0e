/*
 * Runs a fire rune that dies instead of attacking when the current environment was built from
 * _winterPrefab. It also dies on meeting an ice rune and kills that rune too. Sensor entries are
 * collected in _detectedTargets, and each entry restarts a 0.2-second timer, so a burst of entries
 * leads to one waitForAttack call. Otherwise it attacks detected players, or damages them directly
 * while still appearing.
 */
using UnityEngine;
using System.Collections.Generic;

namespace LorriFen.Galdano
{
    /// <summary>
    /// Fire rune ai.
    /// </summary>
    public class FireRuneAI : FireAI
    {
        [SerializeField]
        WordEntity _winterPrefab;
        WordsLevel _level;
        /// <summary>
        /// Every sensor enter is appended, duplicates included; the list is emptied only in
        /// initialize.
        /// </summary>
        List<GameObject> _detectedTargets = new List<GameObject>();


        public override void initialize()
        {
            base.initialize();
            _level = _entity.level;
            _detectedTargets.Clear();
        }


        protected override void animationCompletedEvent(string animationName)
        {
            _animationCompletedName = animationName;
            switch (animationName)
            {
                case "appear":
                    resolveStateAfterAppear();
                    break;
                case "hurt":
                case "attack":
                    proposeNextState(WordEntityState.IDLE);
                    break;
                case "dying":
                    proposeNextState(WordEntityState.DEAD);
                    // The entity is finalized one second after DEAD is proposed.
                    Invoke("finalizeForDead", 1);
                    break;
            }
        }


        /// <summary>
        /// Moves to IDLE after appearing, then straight to DYING in a winter environment.
        /// </summary>
        void resolveStateAfterAppear()
        {
            Debug.Log("<color=magenta>resolveStateAfterAppear 1</color>");
            proposeNextState(WordEntityState.IDLE);
            Debug.Log("<color=magenta>resolveStateAfterAppear 2</color>");
            if (_level.currentEnvironment != null && _level.levelsManager.instanceIsFromPrefab(_level.currentEnvironment, _winterPrefab))
            {
                proposeNextState(WordEntityState.DYING);
            }
        }


        protected override void sensorTriggerEvent(bool isTrigger, bool onEnter, GameObject triggedObject, int colliderIndex)
        {
            if(!onEnter)
            {
                return;
            }
            Debug.Log("<color=magenta>EL FUEGO DETECTA: " + triggedObject.tag + "</color>");
            _detectedTargets.Add(triggedObject);
            validateAttackConditions();
        }


        public override void validateAttackConditions()
        {
            Debug.Log("<color=magenta>validateAttackConditions</color>");
            if (_level.currentEnvironment != null && _level.levelsManager.instanceIsFromPrefab(_level.currentEnvironment, _winterPrefab))
            {
                Debug.Log("<color=magenta>FUEGO DEBE MORIR POR ESTAR EN INVIERNO.</color>");
                return;
            }
            // Cancelling before invoking keeps a single pending waitForAttack, 0.2 seconds after
            // the latest call.
            CancelInvoke("waitForAttack");
            Invoke("waitForAttack", 0.2f);
        }


        void waitForAttack()
        {
            if (currentState == WordEntityState.DYING)
            {
                return;
            }
            bool detectIceRune = false;
            GameObject iceRuneObject = null;
            Debug.Log("<color=magenta>waitForAttack.</color>");
            // The first entry tagged WordEntity or Npc counts as an ice rune, and its IceRuneAI is
            // looked up on a parent.
            for (int i = 0; i < _detectedTargets.Count; i++)
            {
                if (_detectedTargets[i].tag == "WordEntity" || _detectedTargets[i].tag == "Npc")
                {
                    Debug.Log("<color=magenta>Va a cambiar detectIceRune.</color>");
                    detectIceRune = true;
                    iceRuneObject = _detectedTargets[i];
                    break;
                }
            }
            if (detectIceRune)
            {
                proposeNextState(WordEntityState.DYING);
                iceRuneObject.GetComponentInParent<IceRuneAI>().killByFireRune();
                return;
            }
            // While the rune is still in APPEAR, the FSM refuses ATTACK until the appear animation
            // completes, so damage is registered directly instead.
            if(_detectedPlayers.Count > 0 && player.isLive)
            {
                if (currentState == WordEntityState.APPEAR)
                {
                    registerDamageToTargets();
                }
                else
                {
                    proposeNextState(WordEntityState.ATTACK);
                }
            }
        }


        void finalizeForDead()
        {
            _entity.finalize();
        }
    }
}
