using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace LorriFen.Galdano
{
/// <summary>
/// Drives one level: the aqueduct hit by the cannon ball, rain, the player's beam attack, soldier
/// respawns and a kill-count achievement.
/// </summary>
public class Sheryan2Controller : MonoBehaviour
{

    // true if the aqueduct is broke
    public bool aqueductBroke = false;

    //Effect of the weather change
    public GameObject rain;

    // Detects the projectile hitting the aqueduct
    public ColliderEventsController aqueductCol;

    // Control the lazer to attack soldier
    public ColliderEventsController beamMurdock;

    // The words of the level
    public Word wandWord;   
    public Word soldierWord;
    public Word guardWord;

    // The cannon instance
    public CannonController cannonContr;

    // The controller of Murdock`s anthem
    public GameObject flagAqueduct;
    public Animator aqueductAnim;

    List<AutonomousEntity> _listSoldier;
    List<WordEntity> _deadSoldier;
    List<GameObject> _attackSoldier;

    // Level mission
    WordsLevel _level;
    GameObject _tempSoilder;
    
    // Levels manager component
    WordsLevelsManager _levelManager;

    // player component
    PlayerBase _playerComponent;
    Animator _animBeam;
    Transform _beamTransform;
    float _directionBeam;

    // to avoid the soldiers
    bool _canRebirthSoldier = false;

    // Counter of the kills to soldiers
    private int _soldierKilledCounter;

    /*
    * gets the references and registers to the level events
    */
    void Awake()
    {
        // We detect wordsLevel events
        _level = GetComponent<WordsLevel>();
        _levelManager = WordsLevelsManager.getInstance();

        // We establish the events
        _level.initializeEvent += initialize;
        _level.finalizeEvent += finalice;
        _level.entitiesCreatedEvent += entitiesCreated;
        // Handlers are hooked in Awake, so they stay bound for every run of the level.
        _level.levelAchievedEvent += levelAchieved;

        // We get the player component
        _playerComponent = _levelManager.player.GetComponent<PlayerBase>();

        // We reference the beam transform
        _beamTransform = beamMurdock.transform;
        _animBeam = _beamTransform.GetComponentInChildren<Animator>();
    }

    /*
    * the entities of the level are ready
    */
    void entitiesCreated(WordsLevel level)
    {
        // We get the references of the soldiers to follow their deaths and send them to the hell
        guardWord.entitiesData[0].entity.ToAutonomousEntity().deadEvent += soldierKilled;

        // Assumes the soldier word holds at least three entities and the guard word at least one.
        soldierWord.entitiesData[0].entity.ToAutonomousEntity().deadEvent += soldierKilled;
        soldierWord.entitiesData[1].entity.ToAutonomousEntity().deadEvent += soldierKilled;
        soldierWord.entitiesData[2].entity.ToAutonomousEntity().deadEvent += soldierKilled;
    }

    /*
   * the level has been achieved
   */
    void levelAchieved(WordsLevel level)
    {
        // We get the references of the soldiers
        guardWord.entitiesData[0].entity.ToAutonomousEntity().deadEvent -= soldierKilled;

        soldierWord.entitiesData[0].entity.ToAutonomousEntity().deadEvent -= soldierKilled;
        soldierWord.entitiesData[1].entity.ToAutonomousEntity().deadEvent -= soldierKilled;
        soldierWord.entitiesData[2].entity.ToAutonomousEntity().deadEvent -= soldierKilled;
    }
    /*
	* Initializes the level
	*/
	public void initialize(WordsLevel level)
    {
        // We set the aqueduct breaking
        aqueductBroke = false;
        aqueductAnim.Play("aqueduct_idle");

        //We enable the flag of Murdock`s anthem
        flagAqueduct.SetActive(true);

        // We set the possibilities of the soldiers come to sample
        _canRebirthSoldier = true;

        // We disable the rain
        activateRain(false);

        // We detect the Murdock`s anthem statement
        aqueductCol.triggerEventHandler -= collidedWithBall;
        aqueductCol.triggerEventHandler += collidedWithBall;
        // Both handlers are removed before being added on each initialize, so repeated
        // initializations keep a single binding.
        beamMurdock.triggerEventHandler -= beamDetectEnemy;
        beamMurdock.triggerEventHandler += beamDetectEnemy;

        _listSoldier = new List<AutonomousEntity>();
        _deadSoldier = new List<WordEntity>();

        // We reset the counter
        _soldierKilledCounter = 0;

        for (int i = 0; i < soldierWord.entitiesData.Length; i++)
        {
            _listSoldier.Add(soldierWord.entitiesData[i].entity.GetComponent<AutonomousEntity>());
        }

        // We update them at position
        for (int i = 0; i < _listSoldier.Count; i++)
        {
            // Each death respawns the soldier through setMonsterPosition while rebirth is allowed.
            _listSoldier[i].deadEvent -= setMonsterPosition;
            _listSoldier[i].deadEvent += setMonsterPosition;
        }
    }

    // We set the position of the soldiers in the entry
    void setMonsterPosition(WordEntity entity)
    {
        // In this moment, we can not allow to these soldiers to sample again in the entry
        if (!_canRebirthSoldier)
        {
            return;
        }

        // We add them to a new list
        _deadSoldier.Add(entity);

        entity.finalize();
        // Each death queues its own one-second respawn; initiEntity takes the oldest queued
        // soldier first.
        Invoke("initiEntity", 1f);
    }

    // To call the entity
    void initiEntity()
    {
        if (_deadSoldier != null && _deadSoldier.Count != 0)
        {
            // The soldier is brought back at the spot where it died.
            _deadSoldier[0].initialize(_deadSoldier[0].transform.position);
            _deadSoldier.RemoveAt(0);
        }
    }

    // We restart the actions of the level
    public void finalice(WordsLevel level)
    {
        aqueductBroke = false;
        _deadSoldier.Clear();
        _listSoldier.Clear();

        // Cancels every pending Invoke on this component, including rain and beam timers.
        CancelInvoke();
    }

    /*
    * We detect the collider of the element with the ball attack of the player
    */
    void collidedWithBall(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId)
    {

        if (hitObject.tag == "Projectile" && onEnter)
        {           
            //We active the rain little
            Invoke("onlyActiveRain",2f);
            cannonContr.disapearBall();
            aqueductBroke = true;
            aqueductAnim.Play("aqueduct_dying");

            //We disable the flag of Murdock`s anthem
            flagAqueduct.SetActive(false);
        }
    }

    // To detect the enemies
    void beamDetectEnemy(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId)
    {
        if (hitObject.tag == "WordEntity" && onEnter)
        {
            // To clear another events
            StopAllCoroutines();

            // We active the beam animation
            _animBeam.Play("Attack");

            // We activate the hurt item
            Invoke("hurtEnemy", 1f);

            //We disactive the beam idle
            Invoke("deactiveBeam", 1.1f);

            // We save the enemy who we`ve in range
            _tempSoilder = hitObject;
        }
    }

    // Force hit to the enemy
    void hurtEnemy()
    {
        if (_tempSoilder != null && _tempSoilder.GetComponentInParent<SoldierAI>() != null)
        {
            _tempSoilder.GetComponentInParent<SoldierAI>().forcedHitWithElement(60f, WordEntity.Element.ICE);
        }
    }

    // We desactive the beam
    void deactiveBeam()
    {
        _beamTransform.gameObject.SetActive(false);
    }

    /*
    * To attack with the beam
    */
    public void attackBeam()
    {
        Debug.Log("---->Entro a ver el attackBeam: "+ _beamTransform.gameObject.activeInHierarchy);

        // if when we attack with beam, the attack doesn't finish, we return
        if (_beamTransform.gameObject.activeInHierarchy)
        {
            return;
        }

        _beamTransform.gameObject.SetActive(true);
        // The local y depends on the player's line, then x is moved to the player.
        _beamTransform.localPosition = new Vector3( -35, calculateLine(), 0);      

        // We get the player position
        _beamTransform.position = new Vector3(_playerComponent.transform.position.x, _beamTransform.position.y, _beamTransform.position.z);

        // We calculate the direction
        float tempSign = Mathf.Sign(_playerComponent.transform.localScale.x);
        
        _directionBeam = tempSign;

        StartCoroutine(moveBeam());
    }

    float calculateLine()
    {
        // Lines 0 to 4 map to fixed heights; any other line gets 0.
        switch (_playerComponent.currentLine)
        {
            case 0:
                return 7.5f;
            case 1:
                return -9.7f;
            case 2:
                return -26.8f;
            case 3:
                return -43.9f;
            case 4:
                return -59.6f;
            default:
                return 0f;
        }

    }

    // To enable the beam
    IEnumerator moveBeam()
    {
        // Waits one frame so the position set in attackBeam is applied before moving.
        yield return new WaitForEndOfFrame();

        // calculated movement
        if (_directionBeam > 0)
        {
            float tempDistance = 40f;
            while (_beamTransform.localPosition.x < tempDistance)
            {
                // Moves 20 units per second along the facing sign until it passes 40 to the right
                // or -35 to the left.
                float tempMove = _beamTransform.localPosition.x + 20 * _directionBeam * Time.deltaTime;
                _beamTransform.localPosition = new Vector3(tempMove, _beamTransform.localPosition.y, _beamTransform.localPosition.z);
                yield return new WaitForEndOfFrame();
            }
        }
        else
        {
            float tempDistance = -35f;
            while (_beamTransform.localPosition.x > tempDistance)
            {
                float tempMove = _beamTransform.localPosition.x + 20 * _directionBeam * Time.deltaTime;
                _beamTransform.localPosition = new Vector3(tempMove, _beamTransform.localPosition.y, _beamTransform.localPosition.z);
                yield return new WaitForEndOfFrame();
            }
        }

        deactiveBeam();
    }

    /*
    * To controll the entity of the level
    */
    public void tryToKillSoldier()
    {
        // We avoid the invokes previous to the time of the event
        CancelInvoke();

        // We destroy any entities previous to the time of the event
        _deadSoldier.Clear();

        // We avoid the rebirth entity
        _canRebirthSoldier = false;

        // The blizzard starts two seconds later and hits every soldier in the list and the guard.
        Invoke("rainBLizzard", 2f);
    }

    // To call the rain lightly
    void onlyActiveRain()
    {
        activateRain(true);
    }

    /*
    * To active the rain and hurt the soldier
    */
    void rainBLizzard()
    {
        activateRain(false);

        for(int i=0; i<_listSoldier.Count; i++)
        {
            Debug.Log("entro al _listSoldier!!!!!");
            // Child 9 of each soldier is turned on along with the hit; this relies on the soldier
            // prefab child order.
            _listSoldier[i].transform.GetChild(9).gameObject.SetActive(true);
            _listSoldier[i].GetComponent<SoldierAI>().forcedHitWithElement(60, WordEntity.Element.LIGHT);
        }

        guardWord.entitiesData[0].entity.GetComponent<SoldierAI>().forcedHitWithElement(60f, WordEntity.Element.LIGHT);
        guardWord.entitiesData[0].entity.transform.GetChild(9).gameObject.SetActive(true);

        // Rain returns five seconds after the blizzard.
        Invoke("rainBLizzardDeactive", 5f);
    }

    // To change to original rain
    void rainBLizzardDeactive()
    {
        activateRain(true);
    }

    /*
    * To active or unactive the rain
    */
    void activateRain(bool state)
    {
        rain.SetActive(state);
    }

    // To notify that the soldier is dead - trophy 19
    void soldierKilled(WordEntity entity)
    {
        // Counts guard and soldier deaths, respawns included.
        _soldierKilledCounter++;

        Debug.Log("soldierKilled - counter: " + _soldierKilledCounter);

        // To give the trophy 19
        if (_soldierKilledCounter >= 20)
        {
            GameController.instance.achievementsManager.unlockAchievement(19);
            // Setting -1000 keeps the counter away from 20, so the achievement unlocks at most
            // once per initialize.
            _soldierKilledCounter = -1000;
        }
    }
}
}
