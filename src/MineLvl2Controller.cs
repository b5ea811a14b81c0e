/*
 * Handles the bandits of a mine level through the WordsLevel events. It listens for the death of
 * every bandit entity except the last and records which machine killed each one. On the third
 * death it unlocks an achievement if one machine killed all three. After 1.5 s it zooms the camera
 * to the bandits' wordline, and 1 s later it hits the entity at index 3 with fire.
 * changeBanditToStalkers sets playerHasRuby and switches each bandit's intelligence.
 */
using UnityEngine;
using LorriFen.Galdano;

public class MineLvl2Controller : MonoBehaviour
{
    [SerializeField] Word _banditsWord;

    public bool playerHasRuby { get; private set; }

    WordsLevel _level;

    int _banditDeadCounter;
    /// <summary>
    /// Filled in order of death, using the current death count as the index.
    /// </summary>
    ArtifactMineLevel2AI.MachineID[] killerMachines = new ArtifactMineLevel2AI.MachineID[3];

    protected void Awake()
    {
        _level = GetComponent<WordsLevel>();
        _level.initializeEvent += initialize;
        _level.finalizeEvent += finalize;
        _level.levelAchievedEvent += levelAchieved;
        _level.entitiesCreatedEvent += entitiesCreated;
    }

    void entitiesCreated(WordsLevel level)
    {
        _level.entitiesCreatedEvent -= entitiesCreated;

        // Length - 1 leaves the last entity without a subscription; levelAchieved removes the same
        // range.
        for (int i = 0; i < _banditsWord.entitiesData.Length - 1; i++)
        {
            _banditsWord.entitiesData[i].entity.ToAutonomousEntity().dyingEvent += banditDeadEvent;
        }
    }

    protected virtual void initialize(WordsLevel level)
    {
        // The count restarts on each level start, but the recorded killer machines are not
        // cleared.
        _banditDeadCounter = 0;
        playerHasRuby = false;
    }

    protected virtual void finalize(WordsLevel level)
    {
        CancelInvoke();
        playerHasRuby = false;
    }

    public void changeBanditToStalkers()
    {
        // Unity's bool conversion of an Object is false when it is null or destroyed.
        if (!_banditsWord)
            return;

        playerHasRuby = true;

        // The same range as the subscriptions, so the last entity keeps its intelligence.
        for (int i = 0; i < _banditsWord.entitiesData.Length - 1; i++)
        {
            BanditAI banditAI = _banditsWord.entitiesData[i].entity.GetComponent<BanditAI>();
            if (banditAI != null)
            {
                banditAI.swapIntelligenceToBanditAI();
            }
            else
            {
                Debug.Log("<color=red>BanditAI es nulo.</color>");
            }
        }
    }

    void banditDeadEvent(WordEntity entity)
    {
        // The killer is read from the dying entity's BanditAI, which it must have.
        killerMachines[_banditDeadCounter] = entity.GetComponent<BanditAI>().killedByMachine;

        _banditDeadCounter++;
        Debug.Log("<color=purple>banditDeadEvent - _banditDeadCounter: </color>" + _banditDeadCounter);
        if (_banditDeadCounter >= 3)
        {
            Invoke("startCameraMovement", 1.5f);

            Debug.Log("killerMachines [0]: " + killerMachines[0]);
            Debug.Log("killerMachines [1]: " + killerMachines[1]);
            Debug.Log("killerMachines [2]: " + killerMachines[2]);

            // The achievement needs the same machine for all three deaths, for example three kills
            // by one machine.
            if (killerMachines[0] == killerMachines[1] && killerMachines[1] == killerMachines[2])
            {
                GameController.instance.achievementsManager.unlockAchievement(16);
            }
        }
    }

    void startCameraMovement()
    {
        CameraWordsLevel camera = Camera.main.GetComponent<CameraWordsLevel>();
        // completedCameraMovement runs when the zoom ends and releases the player from the zoom
        // state that the line below starts.
        camera.zoomToPointEffect(camera.wordlinesTargets[_banditsWord.lineIndex], 2, 0.5f, 3, completedCameraMovement);

        Invoke("startBossBanditEscape", 1f);

        _level.levelsManager.player.initZoomCameraEffect ();
    }

    /// <summary>
    /// Called 1 s after the zoom starts; a fire hit of 1000 on the entity at index 3 starts its
    /// escape.
    /// </summary>
    void startBossBanditEscape()
    {
        ((Summon)_banditsWord.entitiesData[3].entity.ToAutonomousEntity()).hitWithElement(1000, WordEntity.Element.FIRE);
    }

    void completedCameraMovement()
    {
        _level.levelsManager.player.finishedZoomCameraEffect ();
    }

    void levelAchieved(WordsLevel level)
    {
        _level.initializeEvent -= initialize;
        _level.finalizeEvent -= finalize;
        _level.levelAchievedEvent -= levelAchieved;

        // Removes exactly the handlers added in entitiesCreated.
        for (int i = 0; i < _banditsWord.entitiesData.Length - 1; i++)
        {
            _banditsWord.entitiesData[i].entity.ToAutonomousEntity().dyingEvent -= banditDeadEvent;
        }
    }
}
