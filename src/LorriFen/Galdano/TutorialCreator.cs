/*
 * Builds on-screen control hints from a prefab with left, central and right background pieces.
 * `createTutorial` turns an action name into text, puts a button sprite on the left piece and the
 * text on the right, then stretches or shrinks the central piece in fixed steps against 140% of
 * the content width. A hint made while an earlier one is kept is placed beside it, and the earlier
 * one shifts left. `_tutorial` and `_previousTutorial` are shared by `createTutorial`, `showTuto`
 * and `removeTutorials`. Unless `independentPlayer` is set, no hint is made for a dying or dead
 * `Player`.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class TutorialCreator : MonoBehaviour 
	{
		public GameObject tutorialPrefab;

		public Sprite testImage;
		public string testText;

		public Sprite testImage2;
		public string testText2;

		/// <summary>
		/// Pixel width of the prefab's central background sprite, read once in `Start`. Each
		/// `createTutorial` call resets `_totalSize` and `_sizeCentral` from these values.
		/// </summary>
		private float _startTotalSize;
		private float _startCentralSize;
		private float _sizeLeft;
		private float _sizeCentral;

		private float _totalSize;

		private GameObject _tutorial;
		private GameObject _previousTutorial;

		/// <summary>
		/// Set from `createTutorial`'s `destroyTuto` argument; while true, `removeTutorials`
		/// returns without destroying anything.
		/// </summary>
		private bool _dontDestroyTuto = false;

		private SpriteRenderer _previousCentralSprite;

		private Player _player;

		void Start () 
		{
			_startCentralSize = tutorialPrefab.transform.FindChild ("CentralBackGround").gameObject.GetComponent<SpriteRenderer> ().sprite.rect.size.x;
			_startTotalSize = _startCentralSize;

			_player = GetComponentInParent<Player> ();
		}

		/// <summary>
		/// Recursive widening that always runs at least one step. Each step stretches the central
		/// piece by 0.03, moves the left piece 0.05 left and adds 10 to the width count, stopping
		/// once the count reaches `finalSize`. Example: from 100 with `finalSize` 125 the count
		/// goes 110, 120, 130, so three steps.
		/// </summary>
		private void adjustTutorial(Transform left, Transform central, Transform right, float finalSize){
			central.localScale += new Vector3 (0.03f, 0, 0);
			left.localPosition -= new Vector3 (0.05f, 0, 0);

			_sizeCentral += 10;

			_totalSize = _sizeCentral;

			if (_totalSize < finalSize) {
				adjustTutorial (left, central, right, finalSize);
			} 
		}

		/// <summary>
		/// Shrinking counterpart that also always runs at least one step. Each step takes 0.1 off
		/// the central scale and 10 off the count, then tests 80% of the count against `finalSize`.
		/// Example: from 200 with `finalSize` 140 the count goes 190 (152), 180 (144), 170 (136),
		/// stopping after three steps.
		/// </summary>
		private void adjustNegativeTutorial(Transform left, Transform central, Transform right, float finalSize){
			central.transform.localScale -= new Vector3 (0.1f, 0, 0);
			left.transform.localPosition += new Vector3 (0.05f, 0, 0);
			_sizeCentral -= 10;

			_totalSize = _sizeCentral;
			_totalSize = (80 * _totalSize) / 100;

			if (_totalSize > finalSize) {
				adjustNegativeTutorial (left, central, right, finalSize);
			}
		}

		/// <summary>
		/// Trims '=' and spaces from both ends, then looks up the matching key under
		/// `locationExtraNode["Tutorial"]` and appends it to " = ". An unrecognised name is logged
		/// and returns only " = ".
		/// </summary>
		private string getTextTutorial(string textOriginal){
			string text = " = ";
			textOriginal = textOriginal.Trim (new char[] {'=',' '});
			switch(textOriginal){
			case "Dash":
				text += (string)GameController.locationExtraNode["Tutorial"]["dash"];			
				break;
			case "Throw":
				text += (string)GameController.locationExtraNode["Tutorial"]["throw"];			
				break;
			case "Activate":
				text += (string)GameController.locationExtraNode["Tutorial"]["activate"];			
				break;
			case "Attack":
				text += (string)GameController.locationExtraNode["Tutorial"]["attack"];			
				break;
			case "Move":
				text += (string)GameController.locationExtraNode["Tutorial"]["move"];			
				break;
			case "Use":
				text += (string)GameController.locationExtraNode["Tutorial"]["use"];			
				break;
			case "Jump":
				text += (string)GameController.locationExtraNode["Tutorial"]["jump"];			
				break;
			case "Down":
				text += (string)GameController.locationExtraNode["Tutorial"]["down"];			
				break;
			case "Aim":
				text += (string)GameController.locationExtraNode["Tutorial"]["aim"];			
				break;
			case "Shoot":
				text += (string)GameController.locationExtraNode["Tutorial"]["shoot"];			
				break;
			case "Change Player":
				text += (string)GameController.locationExtraNode["Tutorial"]["change"];			
				break;
			case "Aim Collar":
				text += (string)GameController.locationExtraNode["Tutorial"]["aimCollar"];			
				break;
			case "Down To Dodge":
				text += (string)GameController.locationExtraNode["Tutorial"]["downDoge"];			
				break;
			case "Jump To Dodge":
				text += (string)GameController.locationExtraNode["Tutorial"]["jumpDodge"];		
				break;
			case "Shoot Up":
				text += (string)GameController.locationExtraNode["Tutorial"]["shootUp"];			
				break;
			case "Skip":
				text += (string)GameController.locationExtraNode["Tutorial"]["skip"];			
				break;
			default:
				Debug.Log ("<color=red>texto tutorial no añadido: </color>" + textOriginal);
				break;
			}

			return text;
		}

		/// <summary>
		/// Returns the new hint, or null when it was skipped because of the player's state.
		/// </summary>
		public GameObject createTutorial (Sprite buttonImage, string text, Transform transformParent = null, float posZ = -50, float posX = 0, float posY = 0, bool destroyTuto = false, bool independentPlayer = false) {
			Debug.Log ("createTutorial");
			if(!independentPlayer){
				if (_player != null){
					if(_player.isDying || _player.isDead){
						Debug.Log ("_player: " + _player);
						Debug.Log ("_player.isDying: " + _player.isDying);
						Debug.Log ("_player.isDead: " + _player.isDead);
						return null;
					}
				}
			}
			text = getTextTutorial (text);
			_dontDestroyTuto = destroyTuto;
			_totalSize = _startTotalSize;
			_sizeCentral = _startCentralSize;

			_tutorial = GameObject.Instantiate (tutorialPrefab);

			// Without a given parent, the hint hangs under this object.
			if (transformParent == null) {
				_tutorial.transform.parent = transform;
			} else {
				_tutorial.transform.parent = transformParent;
			}

			_tutorial.transform.localPosition = Vector3.zero;
			// The hint sits 60 units above `posY` in the parent's local space.
			_tutorial.transform.localPosition += new Vector3 (posX, posY + 60, posZ);


			Transform left = _tutorial.transform.FindChild ("LeftBackGround");
			Transform central = _tutorial.transform.FindChild ("CentralBackGround");
			Transform right = _tutorial.transform.FindChild ("RightBackGround");

			GameObject textTuto = right.FindChild ("Text").gameObject;

			GameObject but = new GameObject ("Button");
			but.transform.parent = left.transform;
			but.transform.localPosition = Vector3.zero;
		
			but.transform.localPosition += new Vector3 (0, 0, 0);
			but.transform.localScale = Vector3.one;

			SpriteRenderer but1 = but.AddComponent<SpriteRenderer> ();
			but1.sortingLayerName = "FirstPlane";
			but1.sortingOrder = 2;
			but1.sprite = buttonImage;

			// World width of the button sprite; the button is moved right by half of it.
			float butTempSize = but1.bounds.size.x;

			but.transform.position += new Vector3 (butTempSize /2, 0, 0);

			textTuto.GetComponent<TextMesh> ().text = text;

			float textSize = textTuto.GetComponent<MeshRenderer> ().bounds.size.x; 

			// The text is moved left by half its rendered width.
			textTuto.transform.position -= new Vector3 (textSize /2, 0, 0);

			// Content width padded by 40%. Example: text 3 plus button 1 gives 4, which becomes
			// 5.6.
			float sizeNecesary = textSize + butTempSize;
			sizeNecesary = (140 * sizeNecesary) / 100;

			if (_totalSize < sizeNecesary) {
				adjustTutorial (left, central, right, sizeNecesary);
			} else {
				adjustNegativeTutorial (left, central, right, sizeNecesary);
			}

			// The right piece is placed past the button and text widths, measured from the left
			// piece.
			right.position = new Vector3 (left.position.x + butTempSize + textSize, right.position.y, right.position.z);

			// When there is an earlier hint, it moves left by half its central sprite width and
			// the new hint is placed to its right. `_previousTutorial` keeps the first hint until
			// `removeTutorials` clears it.
			if (_previousTutorial != null) {
				_previousTutorial.transform.position -= new Vector3 (_previousCentralSprite.bounds.extents.x, 0, 0);

				_tutorial.transform.position = new Vector3 (_previousTutorial.transform.position.x + _previousCentralSprite.bounds.extents.x + 
					central.GetComponent<SpriteRenderer> ().bounds.extents.x / 2, _tutorial.transform.position.y, _tutorial.transform.position.z);
			} else {
				_previousTutorial = _tutorial;
				_previousCentralSprite = central.GetComponent<SpriteRenderer> ();
			}

			// Widths above were measured before this ×40 scale is applied.
			_tutorial.transform.localScale = Vector3.one * 40;

			return _tutorial;
		}

		public void showTuto(bool show){
			if(_tutorial != null)
				_tutorial.SetActive (show);
			if(_previousTutorial != null)
				_previousTutorial.SetActive (show);
		}

		public void removeTutorials(){
			Debug.Log ("removeTutorials");
			if (_dontDestroyTuto)
				return;

			if(_previousTutorial != null)
				Destroy (_previousTutorial);

			// `_previousTutorial` is reset only inside this branch, and `_tutorial` itself is not
			// reset.
			if (_tutorial != null) {
				Destroy (_tutorial);
				_previousTutorial = null;
			}
		}
	}
}
