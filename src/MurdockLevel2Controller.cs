/*
 * Unlocks achievement 3 when the level's troll dies to an entity spawned from the sword prefab.
 * The first instance of the troll prefab is looked up once after the level creates its entities,
 * its death event is hooked, and the hook is removed when the level is achieved.
 */
using UnityEngine;
using LorriFen.Galdano;
using System.Collections.Generic;

public class MurdockLevel2Controller : MonoBehaviour
{
	[SerializeField] private WordEntity _trollPrefab;
    [SerializeField] private WordEntity _swordPrefab;

    private WordsLevel _level; 
    private WordEntity _ogreEntity;

	private void Awake()
	{
		this._level = GetComponent<WordsLevel>();

		this._level.entitiesCreatedEvent += entitiesCreated;
		this._level.levelAchievedEvent += levelAchieved;
	}

	private void entitiesCreated(WordsLevel level)
	{
		this._level.entitiesCreatedEvent -= entitiesCreated;

		List<WordEntity> trollList = level.levelsManager.getEntityReferencesByPrefab(this._trollPrefab);

		// With no troll instance nothing is hooked, and _ogreEntity stays null.
		if(trollList != null && trollList.Count > 0)
		{
			this._ogreEntity = trollList[0];
			this._ogreEntity.ToAutonomousEntity().deadEvent += ogreKilled;
		}
	}

	private void ogreKilled(WordEntity entity)
	{
        TrollAI ogre = entity.GetComponent<TrollAI>();

        Debug.Log("ogreKilled: - entity: " + entity.name);
        // A death with no recorded killer does not count.
        if (ogre.killedByEntity != null && this._level.levelsManager.instanceIsFromPrefab(ogre.killedByEntity, this._swordPrefab)) {
            GameController.instance.achievementsManager.unlockAchievement(3);
        }
	}

	private void levelAchieved(WordsLevel level)
	{
		// _ogreEntity is only set when entitiesCreated found a troll.
		if (this._ogreEntity != null)
			this._ogreEntity.ToAutonomousEntity().deadEvent -= ogreKilled;
	}
}
