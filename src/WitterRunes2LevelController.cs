/*
 * Drives a four-lock runic gate. Locks 0 and 1 open when the fire and ice rune summons die, and
 * locks 2 and 3 open when rune words 2 and 3 are activated. After entity creation it finds the
 * gates and the first instance of each rune prefab, then hooks the dying events of both summons.
 * initialize and finalize switch every rune word's glow, blinking and activation handler on and
 * off. Reaching the level unhooks the level events and both dying events.
 */
using UnityEngine;
using LorriFen.Galdano;
using System.Collections.Generic;

public class WitterRunes2LevelController : MonoBehaviour
{
    [SerializeField]
    private Word[] _runeWords;
    [SerializeField]
    private WordEntity _runicGatesPrefab;
    [SerializeField]
    private WordEntity _fireRunePrefab;
    [SerializeField]
    private WordEntity _iceRunePrefab;
    private WordsLevel _level;
    private RunicGatesAI _runicGates;
    private Summon _fireInstance;
    private Summon _iceInstance;

    private void Awake()
    {
        _level = GetComponent<WordsLevel>();
        _level.initializeEvent += initialize;
        _level.finalizeEvent += finalize;
        _level.entitiesCreatedEvent += entitiesCreated;
        _level.levelAchievedEvent += levelAchieved;
    }

    private void entitiesCreated(WordsLevel level)
    {
		_level.entitiesCreatedEvent -= entitiesCreated;
        List<WordEntity> entities = _level.levelsManager.getEntityReferencesByPrefab(_runicGatesPrefab);
		if (entities != null && entities.Count > 0)
		{
			_runicGates = entities[0].GetComponent<RunicGatesAI>();
		}
        entities = _level.levelsManager.getEntityReferencesByPrefab(_fireRunePrefab);
        // An empty list leaves _fireInstance null and no fire handler hooked.
        if(entities.Count>0)
        {
            _fireInstance=entities[0].ToSummon();
            Debug.Log("---------->Entro a crear evento del fuego");
            _fireInstance.dyingEvent+=fireKilled;
        }

        entities = _level.levelsManager.getEntityReferencesByPrefab(_iceRunePrefab);
        if(entities.Count>0)
        {
            _iceInstance=entities[0].ToSummon();
             Debug.Log("---------->Entro a crear evento del hielo");
            _iceInstance.dyingEvent+=iceKilled;
        }
    }



    private void initialize(WordsLevel level)
    {
        for (int i = 0; i < _runeWords.Length; i++)
        {
            _runeWords[i].effects.showRuneEffect(true);
            _runeWords[i].effects.showBlinkingEffect(true,0f);
            _runeWords[i].wordActivatedEvent += wordActivatedEvent;
        }
    }

    private void finalize(WordsLevel level)
    {
        for (int i = 0; i < _runeWords.Length; i++)
        {
            _runeWords[i].effects.showRuneEffect(false);
            _runeWords[i].effects.showBlinkingEffect(false, 0f);
            _runeWords[i].wordActivatedEvent -= wordActivatedEvent;
        }
    }

    private void levelAchieved(WordsLevel level)
    {
        _level.initializeEvent -= initialize;
        _level.finalizeEvent -= finalize;
        _level.levelAchievedEvent -= levelAchieved;
        // Both summons must have been found at entity creation for these removals to run.
        _fireInstance.dyingEvent-=fireKilled;
        _iceInstance.dyingEvent-=iceKilled;
        
    }

    private void wordActivatedEvent(Word word)
    {
        word.effects.showRuneEffect(false);
        word.effects.showBlinkingEffect(false, 0f);
        // Only words 2 and 3 open locks here; any other word just stops glowing, since locks 0 and
        // 1 open through the summon deaths.
        if (word == _runeWords[2])
        {
            _runicGates.openRuneLock(2);
        }
        else if (word == _runeWords[3])
        {
            _runicGates.openRuneLock(3);
        }
    }

    /// <summary>
    /// The dying entity is not checked; any dying event from the fire summon opens lock 0.
    /// </summary>
    private void fireKilled(WordEntity entity)
    {
        Debug.Log("FIRE KILLED");
        _runicGates.openRuneLock(0);
    }
    private void iceKilled(WordEntity entity)
    {
        Debug.Log("ICE KILLED");
        _runicGates.openRuneLock(1);
    }
}
