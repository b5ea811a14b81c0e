/*
 * Shows and hides town name labels from trigger zones chosen by typeOfName. Types 0 and 1 fill
 * onecName or btgName with localized text, and types 2 and 3 hide them. Type 3 also fades the
 * haimrikName sprite in and out through fadeSprite, which then deactivates this object. Types 0 to
 * 3 react only to the first entry, while other values never set the flag.
 */
using UnityEngine;
using System.Collections;

namespace LorriFen.Galdano{
public class ShowGameName : MonoBehaviour {

	private bool _wasEnter;
	private Vector3 _startVector;
	private Transform _initParent;
	
	public int typeOfName;
	public GameObject onecName;
	public GameObject btgName;
	public GameObject haimrikName;
	public Renderer haimrikRender;
	
	public float fadeTime = 3f;
	
	// Use this for initialization
	void Start () {
		_startVector = haimrikName.transform.position;
		_initParent = haimrikName.transform.parent;
		haimrikName.GetComponent<SpriteRenderer>().enabled = false;
	}
	
	IEnumerator fadeSprite(){
		Color tempColor = haimrikRender.material.color;		
		float endAlpha = 1; 	
		haimrikRender.material.color = new Color(1,1,1,0);
		haimrikName.GetComponent<SpriteRenderer>().enabled = true;
		float tempAlpha;
		// Lerping by 2.5 × deltaTime each frame closes the gap exponentially. At 60 fps that is
		// about 4% of the gap per frame, so getting within 0.01 takes roughly 110 frames, close to
		// 1.8 s. Both fades use the RGB read before the reset to white.
		while(Mathf.Abs(haimrikRender.material.color.a - endAlpha) > 0.01f){
			tempAlpha = Mathf.Lerp(haimrikRender.material.color.a,endAlpha,2.5f*Time.deltaTime);
			tempColor.a = tempAlpha;
			haimrikRender.material.color = tempColor;				
			yield return new WaitForEndOfFrame();
		}
		yield return new WaitForSeconds(fadeTime);
		endAlpha = 0; 
		while(Mathf.Abs(haimrikRender.material.color.a - endAlpha) > 0.01f){
			tempAlpha = Mathf.Lerp(haimrikRender.material.color.a,endAlpha,2.5f*Time.deltaTime);
			tempColor.a = tempAlpha;
			haimrikRender.material.color = tempColor;				
			yield return new WaitForEndOfFrame();
		}
		haimrikName.SetActive(false);
		gameObject.SetActive(false);
	}		   

	void OnTriggerEnter2D (Collider2D collider) {
		// Any collider triggers this, because no tag is checked.
		if(_wasEnter == true){
			return;
		}			
		switch (typeOfName) {
		case 0:
			_wasEnter = true;
			onecName.GetComponent<TextMesh>().text = (string)GameController.locationExtraNode["PresentInTown"]["1C"];
			break;
		case 1:
			_wasEnter = true;
			btgName.GetComponent<TextMesh>().text = (string)GameController.locationExtraNode["PresentInTown"]["btg"];
			break;
		case 2:
			_wasEnter = true;
			onecName.SetActive(false);
			break;
		case 3:
			_wasEnter = true;
			btgName.SetActive(false);
			// Parenting to the camera keeps the name fixed on screen during the fade, and the
			// parent check stops it being reparented twice.
			if(haimrikName.transform.parent == _initParent){
				haimrikName.transform.parent = Camera.main.transform;
			}
			StartCoroutine(fadeSprite());
			break;
		default:			
			break;
		}
	}	
}
}
