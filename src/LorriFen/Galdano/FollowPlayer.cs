/*
 * Drives a follower group, the parent of this object, which carries a Baldwin animator and an
 * optional Jelena animator and trails the player horizontally. Two instances are paired through
 * otherCol, one with isLeft set and one without. Touching either trigger with an Activator
 * collider turns the sprites toward that side and copies the facing to the partner. Each Update
 * first handles a distance-based catch-up run, then stops the group while the player is locked or
 * walks against the facing, and otherwise moves the parent with the player. The partner reads
 * isRun so that neither instance switches both characters to idle while the other is running.
 */
using UnityEngine;
using System;

namespace LorriFen.Galdano
{
    public class FollowPlayer : MonoBehaviour
    {
        private Player _playerComponent;
        private GameObject _parentObject;
        private Transform _generalParent;
        private Transform _parentJel;
        private Transform _parentBal;

        private bool _jelenaFollow = true;
        private bool _lookLeft;
        /// <summary>
        /// Set on entering an Activator trigger, or again while still inside it; cleared when the
        /// player is locked or walks against the facing. It gates the movement block at the end of
        /// Update.
        /// </summary>
        private bool _followPlayer;
        /// <summary>
        /// True between entering and leaving an Activator trigger, so following can resume after
        /// the player turns back without leaving the trigger.
        /// </summary>
        private bool _isInColl;
        /// <summary>
        /// Records whether the run animations were started, so Play is called once per transition
        /// rather than every frame.
        /// </summary>
        private bool _isRun;
        private bool _runAway;
        private bool _firstTouch;

        private float _dis;

        public bool isLeft = true;
        public Animator jelenaAnim;
        public Animator baldwinAnim;
        public FollowPlayer otherCol;
        public bool canAnimBaldwin = true;
        /// <summary>
        /// Multiplies every parent displacement; with zero the group never moves.
        /// </summary>
        public float velHaimrik;
        public bool activePlayerGrab;
        public bool isDownBaldwin;

        /// <summary>
        /// Allows the right-hand catch-up run only after the component has been enabled a second
        /// time (see OnEnable).
        /// </summary>
        private bool _isDownInit;
        private int _count;

        private float velBalJel = 5f;
        /// <summary>
        /// The speed actually applied each frame. The isLeft instance scales it by distance, while
        /// the other instance only ever copies velBalJel into it, so for that instance it holds 5.
        /// </summary>
        private float velBalJelTemp = 5f;

        /// <summary>
        /// Signed horizontal gap, player x minus this x; it is negative when the player is to the
        /// left.
        /// </summary>
        private float _distancia = 5f;

        public bool lookLeft
        {
            get { return _lookLeft; }
            set { _lookLeft = value; }
        }

        public bool JelenaFollow
        {
            get { return _jelenaFollow; }
            set { _jelenaFollow = value; }
        }

        public bool firstTouch
        {
            get { return _firstTouch; }
        }

        public bool isRun
        {
            get { return _isRun; }
        }

        /// <summary>
        /// baldwinAnim must be assigned and this object must have a parent. jelenaAnim may be null,
        /// and every Jelena branch checks for that. The parent cached here is what Update moves.
        /// </summary>
        private void Start()
        {
            _playerComponent = FindObjectOfType<Player>();
            if (activePlayerGrab)
            {
                _playerComponent.GetComponent<PlayerGrab>().enabled = true;
            }
            _parentObject = transform.parent.gameObject;
            _parentBal = baldwinAnim.transform.parent;
            if (jelenaAnim != null)
            {
                _parentJel = jelenaAnim.transform.parent;
            }
            _generalParent = _parentObject.transform.parent;
        }

        /// <summary>
        /// With isDownBaldwin, the first enable only raises _count from 0 to 1, and the second
        /// enable sets _isDownInit. _count then stays 1, so any later enable also sets it.
        /// </summary>
        private void OnEnable()
        {
            baldwinAnim.Play("villager_idle");
            if (isDownBaldwin)
            {
                if (_count == 1)
                {
                    _isDownInit = true;
                }
                else
                {
                    _count++;
                }
            }
        }

        /// <summary>
        /// Colliders not tagged Activator are ignored. The left trigger flips only when the group
        /// is not already facing left, and the right trigger only when it is, so repeated entries
        /// on one side leave the sprites unchanged.
        /// </summary>
        private void OnTriggerEnter2D(Collider2D col)
        {
            if (col.tag != "Activator")
                return;

            _followPlayer = true;
            _isInColl = true;
            if (!_firstTouch)
            {
                _firstTouch = true;
            }

            if (isLeft)
            {
                if (!_lookLeft)
                {
                    Debug.Log("Entro a left");
                    if (jelenaAnim != null && _jelenaFollow)
                    {
                        // Negating localScale.x mirrors the sprite. A second negation would
                        // restore the old facing, which is why the _lookLeft check guards it.
                        _parentJel.localScale = new Vector3(-_parentJel.localScale.x, _parentJel.localScale.y, _parentJel.localScale.z);
                    }
                    if (canAnimBaldwin)
                    {
                        _parentBal.localScale = new Vector3(-_parentBal.localScale.x, _parentBal.localScale.y, _parentBal.localScale.z);
                    }
                    _lookLeft = true;
                    // Sharing the facing keeps the partner's trigger from flipping the sprites
                    // again toward the same side.
                    otherCol.lookLeft = true;
                }
            }
            else
            {
                if (_lookLeft)
                {
                    Debug.Log("Entro a rigth");
                    if (jelenaAnim != null && _jelenaFollow)
                    {
                        _parentJel.localScale = new Vector3(-_parentJel.localScale.x, _parentJel.localScale.y, _parentJel.localScale.z);
                    }
                    if (canAnimBaldwin)
                    {
                        _parentBal.localScale = new Vector3(-_parentBal.localScale.x, _parentBal.localScale.y, _parentBal.localScale.z);
                    }
                    _lookLeft = false;
                    otherCol.lookLeft = false;
                }
            }
        }

        /// <summary>
        /// Only _isInColl is cleared; _followPlayer stays set until Update changes it.
        /// </summary>
        private void OnTriggerExit2D(Collider2D col)
        {
            if (col.tag != "Activator")
                return;

            _isInColl = false;
        }

        /// <summary>
        /// The catch-up branches return early, so the lock and facing checks below are skipped on
        /// frames where they move the group.
        /// </summary>
        private void Update()
        {
            if (isLeft)
            {
                // Example: player at x 100 and this at 70 gives 30, which is below 60, so the
                // group runs left at velHaimrik*5 units per second whatever the player input.
                _distancia = _playerComponent.transform.position.x - transform.position.x;
                if (_distancia < 60)
                {
                    if (jelenaAnim != null && _jelenaFollow)
                    {
                        jelenaAnim.Play("JalennaHurryRun");
                    }
                    if (canAnimBaldwin)
                    {
                        baldwinAnim.Play("villager_run");
                    }

                    velBalJelTemp = velBalJel;
                    // Leftward movement uses the negated speed, scaled by smoothDeltaTime so the
                    // step follows frame time.
                    _dis = _parentObject.transform.localPosition.x + velHaimrik * (-velBalJelTemp) * Time.smoothDeltaTime;
                    _parentObject.transform.localPosition = new Vector2(_dis, _parentObject.transform.localPosition.y);
                    return;
                }
                else if (!_isRun && !otherCol.isRun)
                {
                    // Idle is forced only when neither partner reports running, so it does not
                    // override a run started by the other instance.
                    if (jelenaAnim != null && _jelenaFollow)
                    {
                        jelenaAnim.Play("JalennaAngryIdle");
                    }
                    if (canAnimBaldwin)
                    {
                        baldwinAnim.Play("villager_idle");
                    }
                }
            }
            else
            {
                // The right-hand instance catches up only when it has no Jelena animator and
                // _isDownInit is set. Example: a player 40 units to the right gives 40 > 10, so
                // the parent moves right until the gap is 10 or less.
                if (jelenaAnim == null && _isDownInit)
                {
                    _distancia = _playerComponent.transform.position.x - transform.position.x;
                    if (_distancia > 10)
                    {
                        if (canAnimBaldwin)
                        {
                            baldwinAnim.Play("villager_run");
                        }

                        velBalJelTemp = velBalJel;
                        _dis = _parentObject.transform.localPosition.x + velHaimrik * (velBalJelTemp) * Time.smoothDeltaTime;
                        _parentObject.transform.localPosition = new Vector2(_dis, _parentObject.transform.localPosition.y);
                        return;
                    }
                    else if (!_isRun && !otherCol.isRun)
                    {
                        if (canAnimBaldwin)
                        {
                            baldwinAnim.Play("villager_idle");
                        }
                    }
                }
            }

            // A locked player stops the group and resets both flags. The return means no movement
            // is applied this frame.
            if (_playerComponent.lockLeft || _playerComponent.lockRight)
            {
                _isRun = false;
                _followPlayer = false;
                if (jelenaAnim != null && _jelenaFollow)
                {
                    jelenaAnim.Play("JalennaAngryIdle");
                }
                if (canAnimBaldwin)
                {
                    baldwinAnim.Play("villager_idle");
                }
                return;
            }

            // Walking against the facing ends following. Otherwise, still being inside the trigger
            // is enough to turn it back on.
            if ((_playerComponent.isMovingLeft && !_lookLeft) || (_playerComponent.isMovingRight && _lookLeft))
            {
                _followPlayer = false;
                _isRun = false;
                if (jelenaAnim != null && _jelenaFollow)
                {
                    jelenaAnim.Play("JalennaAngryIdle");
                }
                if (canAnimBaldwin)
                {
                    baldwinAnim.Play("villager_idle");
                }
            }
            else if (_isInColl)
            {
                _followPlayer = true;
            }

            if (_followPlayer)
            {
                // Animations change only when _isRun changes. The movement below still runs on
                // every frame the player moves.
                if (!_isRun && (_playerComponent.isMovingLeft || _playerComponent.isMovingRight))
                {
                    if (jelenaAnim != null && _jelenaFollow)
                    {
                        jelenaAnim.Play("JalennaHurryRun");
                    }
                    if (canAnimBaldwin)
                    {
                        baldwinAnim.Play("villager_run");
                    }
                    _isRun = true;
                }
                else if ((!_playerComponent.isMovingLeft && !_playerComponent.isMovingRight) && _isRun)
                {
                    _isRun = false;
                    if (jelenaAnim != null && _jelenaFollow)
                    {
                        jelenaAnim.Play("JalennaAngryIdle");
                    }
                    if (canAnimBaldwin)
                    {
                        baldwinAnim.Play("villager_idle");
                    }
                }

                if (_playerComponent.isMovingLeft)
                {
                    if (isLeft)
                    {
                        // The gap here is at least 60, since smaller gaps already returned in the
                        // catch-up branch. From 60 to under 70 the speed is 5+1 = 6, from 70 to
                        // under 90 it is 5*2 = 10, and from 90 up it is 5. For example, a gap of
                        // 80 moves at velHaimrik*10 per second.
                        _distancia = _playerComponent.transform.position.x - transform.position.x;
                        if (_distancia < 90)
                        {
                            if (_distancia < 70)
                            {
                                velBalJelTemp = velBalJel + 1;
                            }
                            else
                            {
                                velBalJelTemp = velBalJel * 2;
                            }
                        }
                        else
                        {
                            velBalJelTemp = velBalJel;
                        }
                        _dis = _parentObject.transform.localPosition.x + velHaimrik * (-velBalJelTemp) * Time.smoothDeltaTime;
                        _parentObject.transform.localPosition = new Vector2(_dis, _parentObject.transform.localPosition.y);
                    }
                }
                else if (_playerComponent.isMovingRight)
                {
                    // Only the right-hand instance moves right and only the left-hand one moves
                    // left, so each instance pushes the parent in its own direction.
                    if (!isLeft)
                    {
                        // velBalJelTemp is not recomputed here; for this instance it is 5.
                        _dis = _parentObject.transform.localPosition.x + velHaimrik * velBalJelTemp * Time.smoothDeltaTime;
                        _parentObject.transform.localPosition = new Vector2(_dis, _parentObject.transform.localPosition.y);
                    }
                }
            }
        }
    }
}
