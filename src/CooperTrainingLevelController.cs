/*
 * Builds a ring of teleport portals from the serialized words and turns the last portal's rebound
 * on or off, driven by the level's events. Once the entities exist, each portal gets its index and
 * the next portal as its destination, and the last portal points back to the first. The first
 * torch-portal instance found is then watched for its death. Initialization turns rebound on for
 * the last portal, the torch's death turns it off, and achieving the level drops every
 * subscription.
 */
using UnityEngine;
using LorriFen.Galdano;

public class CooperTrainingLevelController : MonoBehaviour
{
    [SerializeField]
    private LorriFen.Galdano.Word[]         _teleportWords;
    [SerializeField]
    private LorriFen.Galdano.WordEntity     _torchPortalPrefab;

    private LorriFen.Galdano.WordsLevel _level;
    private LorriFen.Galdano.WordEntity _torchInstance;

    void Awake()
    {
        _level = GetComponent<LorriFen.Galdano.WordsLevel>();
        _level.initializeEvent += initialize;
        _level.levelAchievedEvent += achieved;
        _level.entitiesCreatedEvent += entitiesCreated;
    }

    private void entitiesCreated(LorriFen.Galdano.WordsLevel level)
    {
        PortalLvl3AI base_portal, other_portal, first_portal;
        // Needs at least one word, and each word's first entity must carry a PortalLvl3AI. With
        // three words the chain is 0→1, 1→2 and 2→0.
        first_portal = base_portal = _teleportWords[0].entitiesData[0].entity.GetComponent<PortalLvl3AI>();
        for (int i = 0; i < _teleportWords.Length; i++)
        {
            if (i < _teleportWords.Length-1)
            {
                other_portal = _teleportWords[i + 1].entitiesData[0].entity.GetComponent<PortalLvl3AI>();
                base_portal.setExternalReferences(i, other_portal);
                base_portal = other_portal;
            }
            else
                base_portal.setExternalReferences(i, first_portal);
        }
        // Only the first instance is watched; if none is found, nothing ever turns the last
        // portal's rebound off.
        var torchInstances = _level.levelsManager.getEntityReferencesByPrefab(_torchPortalPrefab);
        if (torchInstances != null && torchInstances.Count > 0)
        {
            _torchInstance = torchInstances[0];
            _torchInstance.ToAutonomousEntity().deadEvent += torchDeathEvent;
        }
    }

    private void initialize(LorriFen.Galdano.WordsLevel level)
    {
        // With rebound on, a player who arrives at the last portal is sent on again to its
        // destination, which is the first portal.
        _teleportWords[_teleportWords.Length - 1].entitiesData[0].entity.GetComponent<PortalLvl3AI>().setTeleportRebound(true);
    }

    private void torchDeathEvent(LorriFen.Galdano.WordEntity entity)
    {
        _teleportWords[_teleportWords.Length - 1].entitiesData[0].entity.GetComponent<PortalLvl3AI>().setTeleportRebound(false);
    }

    private void achieved(LorriFen.Galdano.WordsLevel level)
    {
        _level.initializeEvent -= initialize;
        _level.levelAchievedEvent -= achieved;
        _level.entitiesCreatedEvent -= entitiesCreated;
        // The torch may never have been found, so it is only unsubscribed when it exists.
        if (_torchInstance != null)
        {
            _torchInstance.ToAutonomousEntity().deadEvent -= torchDeathEvent;
        }
    }
}
