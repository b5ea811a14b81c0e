/*
 * Opens and closes a door by playing its child Animator and a GenericAudioController. Proximity
 * sensors report trigger enters and exits, wired up in Awake. A hit counts if it is the player
 * (when _requirePlayer is set), or one of the word entities spawned from the listed prefabs (when
 * the door sits inside a WordsLevel), or otherwise one of the listed scene objects. Entity
 * references are collected once, when the level raises its entities-created event, and subclasses
 * can add a check per entity. An enter opens the door; an exit closes it unless _remainOpened is
 * set, and _isOpen makes repeated opens or closes do nothing.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using LorriFen.Galdano;

public class GenericDoorController : MonoBehaviour
{
    [Header("Open Requirements")]
    [SerializeField]
    protected bool _remainOpened;

    [SerializeField]
    protected ColliderEventsController[] _proximitySensor;
    
    [SerializeField]
    protected bool _requirePlayer;

    [SerializeField]
    protected WordEntity[] _entitiesPrefabs;

    [SerializeField]
    protected GameObject[] _sceneObjects;

    protected Animator _animator;
    protected List<WordEntity> _requiredEntities;
    protected GenericAudioController _audio;
    protected bool _requireWordEntity;
    protected bool _isOpen;

    void Awake()
    {
        _animator = GetComponentInChildren<Animator>();
        _audio = GetComponent<GenericAudioController>();

        for (int i = 0; i < _proximitySensor.Length; i++)
        {
            // Each sensor forwards its trigger enter and exit callbacks to proximityHandler.
            _proximitySensor[i].triggerEventHandler = proximityHandler;
        }

        // A serialized array is normally non-null even when empty, so only a non-empty list turns on
        // the word-entity rule inside a level.
        if (_entitiesPrefabs != null && _entitiesPrefabs.Length > 0)
        {
            WordsLevel level = GetComponentInParent<WordsLevel>();
            if (level != null)
            {
                // getEntityReference unsubscribes itself, so the entity list is built only once.
                level.entitiesCreatedEvent += getEntityReference;
                _requireWordEntity = true;
            }
        }
    }

    /// <summary>
    /// Checks run in order: player, then word entities, then scene objects. A Player hit while
    /// _requirePlayer is false falls through to the later checks. Once word entities are required,
    /// every other hit returns before reaching _sceneObjects, so that array is ignored in that
    /// mode.
    /// </summary>
    private void proximityHandler(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId)
    {
        if (_requirePlayer == true && hitObject.tag == "Player")
        {
            validateDoorState(onEnter);
            return;
        }

        if (_requireWordEntity == true)
        {
            if (hitObject.tag == "WordEntity")
            {
                WordEntity entity = hitObject.GetComponentInParent<WordEntity>();
                Debug.Log("_requiredEntities: " + _requiredEntities);
                // Relies on the entities-created event having already filled _requiredEntities.
                if (entity != null && _requiredEntities.Contains(entity) == true)
                {
                    // A subclass can veto; an entity that fails the check neither opens nor closes
                    // the door.
                    if (validateEntityInternalRequirement(entity))
                        validateDoorState(onEnter);
                    return;
                }
            }
            return;
        }

        for (int i = 0; i < _sceneObjects.Length; i++)
        {
            if (_sceneObjects[i] == hitObject)
            {
                validateDoorState(onEnter);
            }
        }
    }

    private void getEntityReference(WordsLevel level)
    {
        level.entitiesCreatedEvent -= getEntityReference;

        // A prefab whose lookup returns null adds nothing, while one prefab can add several
        // spawned entities.
        _requiredEntities = new List<WordEntity>();
        for (int i = 0; i < _entitiesPrefabs.Length; i++)
        {
            if (level.levelsManager.getEntityReferencesByPrefab(_entitiesPrefabs[i]) != null)
            { 
                _requiredEntities.AddRange(level.levelsManager.getEntityReferencesByPrefab(_entitiesPrefabs[i]));
            }
        }
    }

    /// <summary>
    /// By default every listed entity qualifies; subclasses override this to inspect the entity's
    /// own state.
    /// </summary>
    protected virtual bool validateEntityInternalRequirement(WordEntity entity)
    {
        return true;
    }
    
    private void validateDoorState(bool onEnter)
    {
        if (onEnter == true)
        {
            openDoor();
        }
        else
        {
            // With _remainOpened set, exit events never close the door.
            if (_remainOpened == false)
            {
                closeDoor();
            }
        }
    }

    public void openDoor()
    {
        // Stops repeated enters from restarting the animation and sound; for example, two sensors
        // both reporting an enter play "Opening" only once.
        if (_isOpen == true)
            return;
        
        _isOpen = true;
        _animator.Play("Opening");
        _audio.playSound(1);
    }

    public void closeDoor()
    {
        if (_isOpen == false)
            return;

        _isOpen = false;
        _animator.Play("Closing");
        _audio.playSound(0);
    }
}
