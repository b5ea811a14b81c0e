/*
 * Fades a chosen sprite's material alpha when the player enters this trigger: toward 0 when isHide
 * is set, toward 1 otherwise. The alpha changes by speedFade per second. A new fade starts only
 * when the alpha sits exactly at the opposite end, so a fade cut short by StopAllCoroutines is not
 * restarted by that entry.
 */
using UnityEngine;
using System.Collections;

namespace LorriFen.Galdano
{
public class HideWallCave : MonoBehaviour {
	public SpriteRenderer objectToHide;
	public float speedFade;
	public bool isHide;
	private Renderer _objectHide;

	// Use this for initialization
	void Awake () {
		_objectHide = objectToHide.GetComponent<Renderer> ();
	}

	void OnTriggerEnter2D(Collider2D col)
	{
		if (col.tag == "Player") 
		{
			StopAllCoroutines ();
			if (isHide) {
				if (_objectHide.material.color.a == 1) {
					StartCoroutine (fadeAlphaTransition ());
				}
			} else if(!isHide) {
				if (_objectHide.material.color.a == 0)
				 {
						StartCoroutine (fadeAlphaTransition());
		   		 }
			}
		}

	}
	IEnumerator fadeAlphaTransition () {
		// The alpha is snapped to the start value, then stepped each frame until it is within 0.01
		// of the end. For example, speedFade 2 at 60 fps changes about 0.033 per frame, which
		// takes about 30 frames.
		var initAlpha = (isHide) ? 1f : 0.0f;
		var endAlpha = (isHide) ? 0.0f : 1f;

		var tempColor = _objectHide.material.color;
		tempColor.a = initAlpha;
		_objectHide.material.color = tempColor;

		var waitForEndOfFrame = new WaitForEndOfFrame();
		var tempAlpha = 0.0f;
		while (Mathf.Abs(_objectHide.material.color.a - endAlpha) > 0.01f) 
		{
			if (isHide) {
				tempAlpha = _objectHide.material.color.a - (speedFade * Time.deltaTime);
			} else {
				tempAlpha = _objectHide.material.color.a + (speedFade * Time.deltaTime);
			}
			tempColor.a = Mathf.Clamp01(tempAlpha);
			_objectHide.material.color = tempColor;
			yield return waitForEndOfFrame;
		}

		tempColor.a = endAlpha;
		_objectHide.material.color = tempColor;
		Debug.Log ("alpha final coroutine "+_objectHide.material.color.a);
	}
}
}
