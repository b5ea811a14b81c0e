/*
 * Drives a bucket entity by building a BucketLechesFSM and turning finished animations into
 * proposed state changes: appear and hurt return to IDLE, and dying leads to DEAD. initialize
 * records the transform's current parent and requests IDLE directly. Element and tool hits are
 * only logged, so damage never changes state here.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class BucketLechesAI : FSMBasedAI
    {

        public Transform parent;

        protected override void Awake()
        {
            base.Awake();
            // The machine must exist before initialize proposes IDLE, so it is built here in
            // Awake.
            initializeFSM();
        }

        protected override void initializeFSM()
        {
            _statesMachine = new BucketLechesFSM(_entity, this, _animations, _sounds);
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
                    proposeNextState(WordEntityState.IDLE);
                    break;
            }
        }

        public override void initialize()
        {
            _initialized = true;
            // Stored so the state machine's ATTACK handling can later put the entity back under
            // this parent.
            parent = transform.parent;
           proposeNextState(WordEntityState.IDLE);
        }

        /*
     *  Begin Collider Behaviour
     */
        protected override void entityHitByElement(WordEntity.Element element)
        {
            Debug.Log("<color=blue>EntityHitByElement</color>");
        }

        protected override void hitByUsing(WordEntity tool)
        {
            Debug.Log("<color=blue>hitByUsing</color>");
        }

    }
}
