/*
 * Detects ledges and grabbable objects beside the player through child trigger sensors and tells
 * PlayerGrab to hang. Awake numbers each child's ColliderEventsController by child order and
 * routes its trigger events to detectCollision, which tracks what each sensor touches by tag.
 * Grabbing an object switches the player to kinematic mode with release as the callback. Calling
 * release is what allows the next no-physics grab.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class GrabLateralPlatform : MonoBehaviour
    {
        private bool _upCollider, _downCollider, _middleCollider = false;
        private bool _canGrab = true;
        private float _direction;
        private PlayerGrab _grabComponent;
        private ColliderEventsController _colliderGrab;
        
        private GameObject _objectCol;

        void Awake()
        {
            _grabComponent = transform.parent.GetComponent<PlayerGrab>();
            // Child order defines each sensor's role: index 0 is the upper sensor, 1 the middle,
            // and any later child counts as the lower one.
            int index = 0;
            foreach (Transform child in transform)
            {
                child.GetComponent<ColliderEventsController>().registerID(index);
                
                child.GetComponent<ColliderEventsController>().triggerEventHandler = detectCollision;
                index++;
                
            }
        }

        private void detectCollision(bool trigger, bool onEnter, GameObject gameObject, int index)
        {

            // Detection pauses while grabbing is disabled, while a rope is already held, or during
            // a trap fall.
            if (!_grabComponent.enabled)
            { return; }

            if (_grabComponent.grabRope)
            { return; }

            if (_grabComponent.GetComponent<Player>().isTrapFall)
            { return; }

                switch (gameObject.tag)
            {
                case "Floor":
                    if (index == 0)
                    {
                        _upCollider = onEnter;
                    }
                    else if (index == 1)
                    {
                        _middleCollider = onEnter;
                    }
                    else
                    {
                        _downCollider = onEnter;
                    }
                    // A ledge is found when the middle sensor touches floor while the upper one is
                    // clear, such as a wall top at chest height.
                    if (_middleCollider && !_upCollider)
                    {
                        _grabComponent.showHanging(gameObject);
                        _grabComponent.isGrab = true;
                    }

                    break;

                case "GrabObject":
                    if (index == 1)
                    {
                        _middleCollider = onEnter;
                    }

                    // Only the middle sensor updates the flag here, but events from any sensor
                    // re-run this block while the flag is set. grabRope then blocks later
                    // detections through the early return.
                    if (_middleCollider )
                    {
                        Debug.Log("<color=lime>Entro en el Grab con: " + gameObject.name + "</color>");
                        _grabComponent.showHanging(gameObject);
                        // A scale x of zero or more counts as facing right, so the object gets an
                        // impulse of 550 the way the player faces. The object needs a Rigidbody2D.
                        _direction = transform.parent.localScale.x >= 0 ? 1 : -1;
                        gameObject.GetComponent<Rigidbody2D>().AddForce(new Vector2(_direction * 550, 0), ForceMode2D.Impulse);
                        _grabComponent.changeKinematic(true, release);
                        _grabComponent.grabRope = true;
                        _canGrab = false;
                    }
                    break;


                case "GrabObjectNoPhysic":
                    if (index == 1)
                    {
                        _middleCollider = onEnter;
                    }


                    Debug.Log("Entro en el GrabRope con: " + _canGrab);

                    // _canGrab stays false after a grab until release is invoked, which prevents
                    // repeat grabs while hanging.
                    if (_middleCollider && _canGrab)
                    {
                        _grabComponent.showHanging(null);
                        _grabComponent.changeKinematic(true, release);
                        _canGrab = false;
                    }
                    break;




                default:
                    break;
            }


        }

        public void release()
        {
            _canGrab = true;

        }

        public GameObject objectCol
        {
            get
            {
                return _objectCol;
            }
        }

    }
}
