/*
 * Displays a key hint through a child TutorialCreator while this object overlaps a TutorialSpot
 * trigger, tracking one current spot at a time. Entering a spot finalizes the previous one.
 * CONTACT and STAY spots show their hint on entry, but only STAY spots remove it on exit, and
 * exits from any other spot are ignored. Example: entering A (CONTACT) and then B (STAY) removes
 * A's hint and shows B's; leaving A does nothing, and leaving B removes its hint.
 */
using UnityEngine;
using LorriFen.Galdano;

[RequireComponent(typeof(BoxCollider2D))]
[RequireComponent (typeof (Rigidbody2D))]

public class SpriteDisplayController : MonoBehaviour
{
	[SerializeField]
	private Transform[] displayPosition;

	private SpriteDisplaySpot _tutorialSpot;
	private SpriteRenderer _displayObject;
	private TutorialCreator _tutorailCreator;

	private void Awake()
	{
		// inicializa el objeto q contendrá la imagen
		_displayObject = new GameObject("display object").AddComponent<SpriteRenderer>();
		_displayObject.transform.parent = transform;
		_displayObject.transform.localScale = Vector3.one;
		_displayObject.sortingLayerName = "FirstPlane";
		_displayObject.enabled = false;
		_displayObject.gameObject.AddComponent<ChangeFlip>();
		// Kinematic, so the required body lets trigger callbacks fire without physics moving the
		// object.
		GetComponent<Rigidbody2D>().isKinematic = true;
		_tutorailCreator = GetComponentInChildren<TutorialCreator>();
	}

	private void OnTriggerEnter2D(Collider2D collider)
	{
		if (collider.tag != "TutorialSpot") { return; }
		SpriteDisplaySpot spot = collider.GetComponent<SpriteDisplaySpot>();
		processTutorialSpotEnter(spot);
	}

	private void OnTriggerExit2D(Collider2D collider)
	{
		if (collider.tag != "TutorialSpot") { return; }
		SpriteDisplaySpot spot = collider.GetComponent<SpriteDisplaySpot>();
		processTutorialSpotExit(spot);
	}

	private void processTutorialSpotEnter(SpriteDisplaySpot spot)
	{
		// SUMMON_ACTIVATION and PROVIDER_ACTIVATION spots become current but show nothing here.
		if (_tutorialSpot != null) { finalizeTutorial(_tutorialSpot); }

		_tutorialSpot = spot;

		switch (_tutorialSpot.activationType)
		{
			case SpriteDisplaySpot.ActivationType.CONTACT:
			case SpriteDisplaySpot.ActivationType.STAY:
				activateTutorial();
				break;
		}
	}

	private void processTutorialSpotExit(SpriteDisplaySpot spot)
	{
		if (_tutorialSpot == null || spot != _tutorialSpot) { return; }
		if (_tutorialSpot.activationType == SpriteDisplaySpot.ActivationType.STAY)
		{
			finalizeTutorial(_tutorialSpot);
		}

		_tutorialSpot = null;
	}

	private void finalizeTutorial(SpriteDisplaySpot spot)
	{
		_displayObject.sprite = null;
		_displayObject.enabled = false;
		_tutorailCreator.removeTutorials();
	}

	private void activateTutorial()
	{
		_tutorailCreator.createTutorial(AtlasController.instance.getKeySprite(_tutorialSpot.sprite), _tutorialSpot.text, null, 0, 0, 0);
	}
}
