/*
 * Finalizes the first entity in the sibling WordEntity's existing references, once, when that
 * WordEntity raises the event chosen by activatorEvent. Awake subscribes, and the handler
 * unsubscribes before it acts, so it runs a single time.
 */
using UnityEngine;
using LorriFen.Galdano;

public class ExternalEntityFinalizer : MonoBehaviour
{
	public EntityEventType activatorEvent = EntityEventType.INITIALIZED;
	public enum EntityEventType {INITIALIZED, FINALIZED};

	// Use this for initialization
	void Awake ()
	{
		if (activatorEvent == EntityEventType.INITIALIZED)
		{
			GetComponent<WordEntity>().initializedEvent += finalizeExternalEntity;
		}
		else if (activatorEvent == EntityEventType.FINALIZED)
		{
			GetComponent<WordEntity>().finalizedEvent += finalizeExternalEntity;
		}
	}
	
	void finalizeExternalEntity(WordEntity entity)
	{
		if (activatorEvent == EntityEventType.INITIALIZED)
		{
			GetComponent<WordEntity>().initializedEvent -= finalizeExternalEntity;
		}
		else if (activatorEvent == EntityEventType.FINALIZED)
		{
			GetComponent<WordEntity>().finalizedEvent -= finalizeExternalEntity;
		}

		// Assumes existingEntityReferences holds at least one element; a reference that is already
		// finalized is skipped.
		if (entity.existingEntityReferences[0].initialized)
		{
			entity.existingEntityReferences[0].finalize();
		}
	}
}
