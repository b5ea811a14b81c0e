/*
 * Scrolling level controller for two cooperative players, Madeleine and the first PlayerBase
 * found, that advances to the next level once both reach their own finish triggers. Awake finds
 * both players, makes them the actors of the first two floor elements and hooks the finish
 * triggers. initialize clears the end flags and counters, then reinitializes Madeleine at her
 * start position, the water tank and the player-switching component. moveFloor adds handling for
 * Npc-tagged actors: when Madeleine pushes toward an edge side, the word line scrolls instead of
 * her moving, unless the floor is locked.
 */
using UnityEngine;
using LorriFen.Galdano;

public class LevelWitterMadeleineTheGarden : ScrollableLevelController
{
    [SerializeField]
    private PlayerMadeleine _playerMadeleine;
    [SerializeField]
    private ColliderEventsController _madeleineFinal;
    [SerializeField]
    private ColliderEventsController _witterFinal;
    [SerializeField]
    private WordEntity _halberdierSoldierPrefab;
    [SerializeField]
    private WaterTank _waterTank;
    public System.Action portcullisWasClosed;

    private bool _madeleineReachFinal;
    private bool _witterReachFinal;
    private bool _levelEndActivated;
    private Summon _halberdierSoldier;
    private Summon _waterTankSoldier;
    private bool _winterActivated;
    private int _numHalberdierSoldierKilled;
    private Vector3 _madeleineInitialPosition;

    protected void Awake()
    {
        // This class declares its own Awake, so the base setup runs only through this explicit
        // call.
        base.Awake();
        _playerMadeleine = GameObject.FindObjectOfType<PlayerMadeleine>();
        secondPlayer=_playerMadeleine;
        firstPlayer=GameObject.FindObjectOfType<PlayerBase>();
        // Index 0 follows Madeleine and index 1 follows the first player, so the serialized floor
        // list needs at least two entries.
        _floorElements[0].actor=secondPlayer.transform;
        _floorElements[1].actor=firstPlayer.transform;
        _madeleineFinal.triggerEventHandler=madeleineReachFinal;
        _witterFinal.triggerEventHandler=witterReachFinal;
        // Captured once, so each initialize can put Madeleine back at this spot.
        _madeleineInitialPosition=_playerMadeleine.transform.position;
    }

    protected override void initialize(WordsLevel level)
    {
        base.initialize(level);
        _waterTank.initialize(_level);
        _playerReference=_level.levelsManager.player;
        _madeleineReachFinal=false;
        _witterReachFinal=false;
        _levelEndActivated=false;
        _winterActivated=false;
        _numHalberdierSoldierKilled=0;
        _playerMadeleine.initialize(_level);
        _playerMadeleine.transform.position=_madeleineInitialPosition;
        GetComponent<SwitchCooperativePlayers>().initialize(firstPlayer, secondPlayer);
        _initialized=true;

    }

    protected override void finalize(WordsLevel level)
    {
        base.finalize(level);
        _playerMadeleine.finalize();
        _waterTank.finalize();
    }

    protected void Update()
	{
        base.Update();
		if (!_initialized){
			return;
		}
    }

    /// <summary>
    /// Runs after the base scrolling, and only while Madeleine is alive and the actor is tagged
    /// Npc. floorMovementType is -1, 1 or 0 from her input and goes to floorIsLocked;
    /// getMovementSide on the actor's x picks the edge. Example: side -1, moving left, floor not
    /// locked sets her multiplier to 0 and shifts the word line right by speed times deltaTime, so
    /// the world scrolls instead of her. A locked floor or other input sets the multiplier to 1.
    /// Side 1 mirrors this toward the left.
    /// </summary>
    protected override void moveFloor(ScrollingFloorInfo info)
    {
        base.moveFloor(info);
        if (_playerMadeleine.isDead())
        {
            return;
        }
        if (info.actor.tag == "Npc")
        {
            int actorDirection = (int)Mathf.Sign(info.actor.transform.localScale.x);
            int floorMovementType = 0;
            if (_playerMadeleine.isMovingLeft)
            {
                floorMovementType = -1;
            }
            else if (_playerMadeleine.isMovingRight)
            {
                floorMovementType = 1;
            }
            bool isFloorLocked = floorIsLocked(info, floorMovementType);
            int movementSide = getMovementSide(info.actor.position.x);
            if (movementSide == -1)
            {
                if (_playerMadeleine.isMovingLeft)
                {
                    if (isFloorLocked)
                    {
                        _playerMadeleine.setMovementMultiplierTo_1();
                    }
                    else
                    {
                        _playerMadeleine.setMovementMultiplierTo_0();
                        info.wordline.transform.position += Vector3.right * info.speed * Time.deltaTime;
                        moveOtherLineElements(Vector3.right, info);
                    }
                }
                else
                {
                    _playerMadeleine.setMovementMultiplierTo_1();
                }
            }
            else if (movementSide == 1)
            {
                if (_playerMadeleine.isMovingRight)
                {
                    if (isFloorLocked)
                    {
                        _playerMadeleine.setMovementMultiplierTo_1();
                    }
                    else
                    {
                        _playerMadeleine.setMovementMultiplierTo_0();
                        info.wordline.transform.position += Vector3.left * info.speed * Time.deltaTime;
                        moveOtherLineElements(Vector3.left, info);
                    }
                }
                else
                {
                    _playerMadeleine.setMovementMultiplierTo_1();
                }
            }
        }
    }
    /// <summary>
    /// Undoes the 0 multiplier that moveFloor may have set on Madeleine.
    /// </summary>
    protected override void setNPCSpeedToNormal()
    {
        _playerMadeleine.setMovementMultiplierTo_1();
    }

    /// <summary>
    /// Only enter events from a Player-tagged object count; the flag stays set until the next
    /// initialize clears it.
    /// </summary>
    private void madeleineReachFinal(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId)
    {
        if(!onEnter)
        {
            return;
        }
        Debug.Log("<color=red>madeleineReachFinal</color>");
         if (hitObject.tag == "Player")
        {
            _madeleineReachFinal=true;
            validateLevelAchievedConditions();
        }
    }

    private void witterReachFinal(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId)
    {
        if(!onEnter)
        {
            return;
        }
        Debug.Log("<color=red>witterReachFinal</color>");
         if (hitObject.tag == "Player")
        {
            _witterReachFinal=true;
            validateLevelAchievedConditions();
        }
    }

    /// <summary>
    /// _levelEndActivated stops a second activateNextLevel when another enter event arrives after
    /// both flags are already true.
    /// </summary>
    private void validateLevelAchievedConditions()
    {
        if(_levelEndActivated)
        {
            return;
        }
        if(_madeleineReachFinal && _witterReachFinal)
        {
            activateNextLevel();
            _levelEndActivated=true;
        }
    }

    /// <summary>
    /// True only when the level has a current environment whose first elemental attack strength
    /// entry is ICE. It reads the environment and does not use _winterActivated.
    /// </summary>
    public bool winterActivated{
        get{return _level.currentEnvironment!=null && _level.currentEnvironment.elementalAttackStrength[0]==WordEntity.Element.ICE;}
    }
}
