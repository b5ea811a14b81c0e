/*
 * Runs a puzzle of two rune words, each opening one lock on a runic gates entity. After entity
 * creation it finds the first instance of the gates prefab. Each initialize makes every rune word
 * glow and blink and subscribes to its activation, and finalize undoes both. Rune 0 opens lock 0;
 * rune 1 also notifies its HoleRuneAI and discards the player's hand item before opening lock 1.
 */
using UnityEngine;
using LorriFen.Galdano;
using System.Collections.Generic;

public class WitterRunes1LevelController : MonoBehaviour
{
    [SerializeField]
    private Word[] _runeWords;
    [SerializeField]
    private WordEntity _runicGatesPrefab;
    private WordsLevel _level;
    private RunicGatesAI _runicGates;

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
		// With no gates instance, _runicGates stays null.
		if (entities != null && entities.Count > 0)
		{
			_runicGates = entities[0].GetComponent<RunicGatesAI>();
		}
		
    }



    private void initialize(WordsLevel level)
    {
        for (int i = 0; i < _runeWords.Length; i++)
        {
            _runeWords[i].effects.showRuneEffect(true);
            _runeWords[i].effects.showBlinkingEffect(true,0f);
            // finalize removes this handler again; without that, each initialize would add one
            // more.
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

    /// <summary>
    /// After the level is achieved, later initialize and finalize events are no longer handled.
    /// </summary>
    private void levelAchieved(WordsLevel level)
    {
        _level.initializeEvent -= initialize;
        _level.finalizeEvent -= finalize;
        _level.levelAchievedEvent -= levelAchieved;
        
    }

    private void wordActivatedEvent(Word word)
    {
        word.effects.showRuneEffect(false);
        word.effects.showBlinkingEffect(false, 0f);
        // Indexes 0 and 1 are read, so _runeWords needs at least two entries.
        if (word == _runeWords[0])
        {
            _runicGates.openRuneLock(0);
        }
        if (word == _runeWords[1])
        {
            _runeWords[1].entitiesData[0].entity.GetComponent<HoleRuneAI>().wordActivated();
            _level.levelsManager.player.discardHandItem();
            _runicGates.openRuneLock(1);
        }
    }
}
