/*
 * Shows the custom sprite of the TutorialSpot trigger the object is in, on a child SpriteRenderer
 * created in Awake. Entering a spot first clears the previous one, so only the latest spot shows.
 * Exiting any spot clears the display, even if another spot still overlaps.
 */
using UnityEngine;

#pragma warning disable 0649

[RequireComponent(typeof(BoxCollider2D))]
[RequireComponent(typeof(Rigidbody2D))]
public class PlayerActionsTutorial : MonoBehaviour
{
	#region Fields
	
	[SerializeField]
	Transform[] displayPosition;
	TutorialSpot _tutorialSpot;
	SpriteRenderer _displayObject;
	#endregion

	#region unity_lifecycle

	void Awake()
	{
		_displayObject = new GameObject("display object").AddComponent<SpriteRenderer>();
		_displayObject.transform.parent = this.transform;
		_displayObject.transform.localScale = Vector3.one;
		_displayObject.sortingLayerName = "FirstPlane";
		_displayObject.enabled = false;

		//Agrego un script donde verifico la direccion en la que esta mirando el objeto display 
		_displayObject.gameObject.AddComponent<LorriFen.Galdano.ChangeFlip>();

		// Making the body kinematic lets the trigger callbacks fire while physics does not move
		// the object.
		GetComponent<Rigidbody2D>().isKinematic = true;
	}

	void OnTriggerEnter2D(Collider2D collider)
	{
		if (collider.tag != "TutorialSpot") { return; }
		Debug.Log("OntriggerEnter2D");
		TutorialSpot spot = collider.GetComponent<TutorialSpot>();
		processTutorialSpotEnter(spot);
	}

	void OnTriggerExit2D(Collider2D collider)
	{
		if (collider.tag != "TutorialSpot") { return; }
		TutorialSpot spot = collider.GetComponent<TutorialSpot>();
		processTutorialSpotExit(spot);
	}

	#endregion

	#region Execution

	void processTutorialSpotEnter(TutorialSpot spot)
	{
		if (_tutorialSpot != null) { finalizeTutorial(_tutorialSpot); }
		_tutorialSpot = spot;
		activateTutorial();
	}

	void processTutorialSpotExit(TutorialSpot spot)
	{
		finalizeTutorial(_tutorialSpot);
		_tutorialSpot = null;
	}

	void finalizeTutorial(TutorialSpot spot)
	{
		// Clears the display whichever spot is passed in.
		_displayObject.sprite = null;
		_displayObject.enabled = false;
	}

	void activateTutorial()
	{
		// Precondition: `displayPosition` must have at least one element; only element 0 is used.
		_displayObject.transform.position = displayPosition[0].position;
		_displayObject.sprite = _tutorialSpot.customSprite;
		_displayObject.enabled = true;
	}
	#endregion
}
