/*
 * Watches a level for its first boulder and unlocks an achievement when that boulder dies from an
 * instance of the pickaxe prefab. Awake subscribes to the level's entity-creation event. That
 * handler unsubscribes itself, so it runs once, and hooks only the first boulder's death event.
 * The death handler then checks which entity the boulder recorded as its killer.
 */
using UnityEngine;
using System.Collections.Generic;
using LorriFen.Galdano;

public class BlacksmithLevel1Controller : MonoBehaviour 
{
	[SerializeField] private WordEntity _boulderPrefab;
	[SerializeField] private WordEntity _pickaxePrefab;

	private WordsLevel _level;



	private void Awake()
	{
		_level = GetComponent<WordsLevel>();		
		_level.entitiesCreatedEvent += entitiesCreated;
	}

	private void entitiesCreated(WordsLevel level)
	{
		_level.entitiesCreatedEvent -= entitiesCreated;
		List<WordEntity> boulders = level.levelsManager.getEntityReferencesByPrefab(_boulderPrefab);

		if (boulders != null && boulders.Count > 0) boulders[0].ToAutonomousEntity().deadEvent += boulderKilled;


	}

	private void boulderKilled(WordEntity entity)
	{
		entity.ToAutonomousEntity().deadEvent -= boulderKilled;

		BoulderAI bouldder = entity.GetComponent<BoulderAI>();

		// The killer can be null, so it is checked before the prefab test; a boulder killed by
		// anything other than a pickaxe instance unlocks nothing.
		if (bouldder.killedByEntity != null && _level.levelsManager.instanceIsFromPrefab(bouldder.killedByEntity, _pickaxePrefab))
		{
			GameController.instance.achievementsManager.unlockAchievement(8);
		}
	}


	
}
