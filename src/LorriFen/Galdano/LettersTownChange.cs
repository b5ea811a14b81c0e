/*
 * Fills a TextMesh with one localized line from GameController.locationExtraNode's Nigthmare node,
 * chosen by typeOfText 1 to 3, after shrinking the font for some languages.
 */
using UnityEngine;

namespace LorriFen.Galdano{
public class LettersTownChange : MonoBehaviour {
	
	public int typeOfText;
	
	private TextMesh _text;
	
	// Use this for initialization
	void Start () {	
		_text = GetComponent<TextMesh>();
		selectIdiom();
	}
	
	public void selectIdiom(){
		Debug.Log("----->selectIdiom: "+(string)GameController.locationExtraNode["Nigthmare"]["firstText"]);
		if(GameController.instance.currentLanguage == GameController.LanguageGame.rus ||
		   GameController.instance.currentLanguage == GameController.LanguageGame.fre){
			// The font size is reduced again on every call, so calling selectIdiom a second time
			// shrinks it further. German shrinks only types 2 and 3.
			_text.fontSize =  _text.fontSize - 4;
			
		}else if(GameController.instance.currentLanguage == GameController.LanguageGame.ger){
			if(typeOfText == 2 ||  typeOfText == 3){
				_text.fontSize =  _text.fontSize - 5;
			}				
		}					
		switch (typeOfText) {
			case 1:
			_text.text = (string)GameController.locationExtraNode["Nigthmare"]["firstText"];
			break;
			case 2:
			_text.text = (string)GameController.locationExtraNode["Nigthmare"]["secondText"];
			break;	
			case 3:
			_text.text = (string)GameController.locationExtraNode["Nigthmare"]["finalText"];
			break;	
			// Any other typeOfText keeps the existing text but still gets the font change.
			default:
			break;
		}
	}
}
}
