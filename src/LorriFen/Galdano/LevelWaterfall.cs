/*
 * Scripts a waterfall scene. Once the level's entities exist, it links the two portals to each
 * other and grabs the soldier and people transforms. poisonWater zooms the camera, clears the
 * player's artifact, stops both characters' AI, turns them and runs them to the waterfall, where
 * SoldierWaterfall.dyingDrink kills them. Every level reset after the first stops those coroutines
 * and clears the turn; reaching this level unhooks the reset and achievement handlers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace LorriFen.Galdano
{
public class LevelWaterfall : MonoBehaviour
{
    public Transform waterFall;
    public Word soldier;
    public Word people;
    public Word[] portalsWords;
    private WordsLevel _level;
    private bool _firstReset=false;
    private Transform _soldier;
    private Transform _people;
    private List<PortalAI> _portals =new List<PortalAI>();

    void Awake()
    {
        _level = GetComponent<WordsLevel>();
        _level.entitiesCreatedEvent+=init;
        _level.initializeEvent+=resetLevel;
    }
    private void init(WordsLevel level)
    {
        // Unsubscribes at once, so the portal and transform setup runs a single time.
        _level.entitiesCreatedEvent-=init;
        _level.levelsManager.levelAchievedEvent+=levelAchieved;

        for (int i = 0; i < portalsWords.Length; i++)
        {
            _portals.Add(portalsWords[i].entitiesData[0].entity.GetComponent<PortalAI>());
        }  
        // Portal 0 leads to the word of portal 1 and the reverse. portalsWords needs at least two
        // entries, each with a created entity.
        _portals[0].init(portalsWords[1],null);
        _portals[1].init(portalsWords[0],null);
        
        _soldier=soldier.entitiesData[0].entity.transform;
        _people=people.entitiesData[0].entity.transform;
    }
    private void resetLevel(WordsLevel level)
    {
        // The first initializeEvent only sets the flag; rotations and coroutines are reset from
        // the second one on.
        if(!_firstReset)
        {
            _firstReset = true;
            return;
        }
        StopAllCoroutines();
        _soldier.rotation=Quaternion.identity;
        _people.rotation=Quaternion.identity;
    }
    private void levelAchieved(WordsLevel level)
    {
        // levelAchievedEvent comes from the shared levels manager, so achievements of other levels
        // are ignored.
        if(_level!=level)
        {
            return;
        }
        _level.initializeEvent-=resetLevel;
        _level.levelsManager.levelAchievedEvent-=levelAchieved;
    }

    public void poisonWater()
    {
        Camera.main.GetComponent<CameraWordsLevel>().zoomToPointEffect(Camera.main.transform.position+new Vector3(0f,-380f,0f), 2f, 5f,2f,finishCamreMove);
        _level.levelsManager.player.currentArtifact = null;
        _level.levelsManager.player.inActionZone = false;
        _level.levelsManager.player.initZoomCameraEffect();

        soldier.entitiesData[0].entity.ai.finalize();
        people.entitiesData[0].entity.ai.finalize();

        // A character gets turned 180 degrees about Y when its scale sign matches its side of the
        // waterfall. Example: waterfall at x 0 and soldier at x 100 with scale x -1 meets the
        // first case and is turned.
        if( (waterFall.position.x < _soldier.position.x && _soldier.localScale.x < 0f) || (waterFall.position.x > _soldier.position.x && _soldier.localScale.x > 0f))
        {
            _soldier.rotation=Quaternion.Euler(0f, 180f, 0f);
        }
        if( (waterFall.position.x < _people.position.x && _people.localScale.x < 0f) || (waterFall.position.x > _people.position.x && _people.localScale.x > 0f))
        {
            _people.rotation=Quaternion.Euler(0f, 180f, 0f);
        }

        // Each target stops 80 units short on the character's own side: waterfall at 0 and soldier
        // at 100 gives a target of 80; a soldier at -100 gives -80.
        if(waterFall.position.x < _soldier.position.x)
        {
            StartCoroutine(moveToWater(_soldier, 130f, waterFall.position.x+80f));
        }
        else
        {
            StartCoroutine(moveToWater(_soldier, 130f, waterFall.position.x-80f));
        }
        if(waterFall.position.x < _people.position.x)
        {
            StartCoroutine(moveToWater(_people, 130f, waterFall.position.x+80f));
        }
        else
        {
            StartCoroutine(moveToWater(_people, 130f, waterFall.position.x-80f));
        }

        _soldier.GetComponentInChildren<Animator>().Play("Run");
        _people.GetComponentInChildren<Animator>().Play("Run");
    }

    private IEnumerator moveToWater( Transform person, float speed, float posX)
    {
        Vector3 start=person.position;
        Vector3 end=new Vector3(posX, person.position.y, person.position.z);
        var runningTime = 0.0f;
        // Duration is distance over speed, so 130 units at 130 per second takes 1 second. With
        // zero distance the loop is skipped, and the final assignment snaps exactly to end.
        var totalRunningTime = Vector3.Distance(start, end) / speed;
        while (runningTime < totalRunningTime)
        {
            runningTime += Time.deltaTime;
            person.position=Vector3.Lerp(start,end,runningTime / totalRunningTime);
            yield return 0;
        }
        person.position=end;
        // The moved object must carry a SoldierWaterfall component.
        person.GetComponent<SoldierWaterfall>().dyingDrink();
    }

    private void finishCamreMove()
    {
        _level.levelsManager.player.finishedZoomCameraEffect();
    }
}
}
