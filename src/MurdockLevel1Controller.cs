/*
 * Unlocks achievement 2 when both soldiers die, provided each death has either no recorded killer
 * or a killer spawned from the sword prefab. After the level creates its entities, the first
 * instance of each soldier prefab is looked up and its death event hooked. initialize resets the
 * count of valid kills, and achieving the level unhooks the handlers.
 */
using UnityEngine;
using LorriFen.Galdano;

public class MurdockLevel1Controller : MonoBehaviour
{
	[SerializeField] private WordEntity _soldier1Prefab;
	[SerializeField] private WordEntity _soldier2Prefab;
	[SerializeField] private WordEntity _swordPrefab;

	private int _validKillCounter;

    private WordEntity _soldier1;
    private WordEntity _soldier2;

    private WordsLevel _level;

	private void Awake()
	{
		this._level = GetComponent<WordsLevel>();

		this._level.entitiesCreatedEvent += entitiesCreated;
		this._level.initializeEvent += initialized;
		this._level.levelAchievedEvent += achieved;
	}

	private void initialized(WordsLevel level)
	{
		this._validKillCounter = 0;
	}

	private void achieved(WordsLevel level)
	{
        this._level.initializeEvent -= initialized;
        this._level.levelAchievedEvent -= achieved;

        this._soldier1.ToAutonomousEntity().deadEvent -= soldierKilled;
        this._soldier2.ToAutonomousEntity().deadEvent -= soldierKilled;

	}

	private void entitiesCreated(WordsLevel level)
	{
		// Unhooks itself first, so the lookup and death-event hookup happen only once even if the
		// event fires again.
		this._level.entitiesCreatedEvent -= entitiesCreated;

		// Takes the first instance found for each prefab, so each prefab must have at least one
		// spawned instance.
		this._soldier1 = level.levelsManager.getEntityReferencesByPrefab(this._soldier1Prefab)[0];
		this._soldier2 = level.levelsManager.getEntityReferencesByPrefab(this._soldier2Prefab)[0];

		this._soldier1.ToAutonomousEntity().deadEvent += soldierKilled;
		this._soldier2.ToAutonomousEntity().deadEvent += soldierKilled;
	}

	private void soldierKilled(WordEntity entity)
	{
        SoldierAI ogre = entity.GetComponent<SoldierAI>();

        // A death with no recorded killer also counts as valid, unlike in the troll level.
        if (ogre.killedByEntity == null || ( ogre.killedByEntity != null && this._level.levelsManager.instanceIsFromPrefab(ogre.killedByEntity, this._swordPrefab))) {
            this._validKillCounter++;

            // The check is for exactly 2, so the unlock fires on the second valid kill only. The
            // counter is reset only by initialize, while the death hooks stay in place across
            // restarts.
            if (this._validKillCounter == 2)
            {
                GameController.instance.achievementsManager.unlockAchievement(2);
            }
        }
	}
}
