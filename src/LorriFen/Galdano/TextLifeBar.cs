using UnityEngine;

namespace LorriFen.Galdano{
	/// <summary>
	/// Shows the character's name as a health bar: the letter at the health index, with every
	/// letter after it, takes a separate alpha, and a blood splash marks where the visible part
	/// ends.
	/// </summary>
	public class TextLifeBar : MonoBehaviour {
		public Color whiteColor;
		public Animator splashBlood;
		public float offsetSplashPos;
		public int damage;

		private TextMesh _textWord;
		private string _initialWord;
		private int _numberLetters;
		private float _initialHealth;
		private Vector3 _initPosSplash;
		private float _distForSplash;
		private SpriteRenderer[] _sprites;
		private string _text1;
		private string _text2;
		private string _alpha;
		private bool _initialized;

		/// <summary>
		/// Inits the life bar in full mode.
		/// </summary>
		public void init (float initHealth) {
			// Runs once; later calls keep the first health value and the first splash position.
			if (_initialized)
				return;

			_textWord = GetComponent<TextMesh>();

			//Comprueba si es una barra de vida de Galdano
			if (GetComponentInParent<Player>() != null || GetComponentInParent<MasambaRunner>() != null) {
				// The background and language name are set before _initialWord is read, so the
				// Russian name becomes the word that the letter count is based on.
				setNewBloodBG();
				setHaimrikNameByLanguage();
			}

			_sprites = GetComponentsInChildren<SpriteRenderer> ();

			// _numberLetters comes from the displayed text. An empty word gives 0 letters and an
			// empty string.
			_initialWord = _textWord.text;
			_numberLetters = _initialWord.Length;
			_initialHealth = initHealth;
			_textWord.text = _initialWord;
			_text1 = _text2 = null;

			MeshRenderer mesh = GetComponent<MeshRenderer> ();

			//Se calcula la distancia en el eje x entre las letras en world space
			_distForSplash = _numberLetters*1.0f / (_initialHealth*1.0f) + offsetSplashPos;
			// Starts the splash at the right edge of the text bounds, then moves it half a step
			// left onto the last letter.
			splashBlood.transform.position = new Vector3 (mesh.bounds.center.x + mesh.bounds.extents.x, mesh.bounds.center.y, mesh.bounds.center.z);
			//Se deja en la última letra
			splashBlood.transform.localPosition += new Vector3(-_distForSplash / 2, 0, 0);

			_initPosSplash = splashBlood.transform.localPosition;
			hide ();

			_initialized = true;
		}

		/// <summary>
		/// Sets the new blood background.
		/// </summary>
		private void setNewBloodBG(){
			// Se le quita el sprite de arriba
			transform.GetChild(0).gameObject.SetActive(false);

			GameObject paperImage = new GameObject("newBloodBG");
			paperImage.transform.parent = transform;
			paperImage.transform.localPosition = new Vector3(0.0f, 0.4f, 0.0f);
			paperImage.transform.localScale = new Vector3(10, 10, 0);

			SpriteRenderer sprite = paperImage.AddComponent<SpriteRenderer>() as SpriteRenderer;
			TextLayer textLayer = GetComponent<TextLayer>();
			sprite.sortingLayerName = textLayer.sortingLayer.ToString();
			sprite.sortingOrder = textLayer.orderLayer - 1;
			sprite.sprite = Resources.Load<Sprite>("HugeSprites/Textures/Haimrik_lifePaper");
		}

		/// <summary>
		/// Sets the Haimrik name by language.
		/// </summary>
		private void setHaimrikNameByLanguage(){
			if(GameController.instance.currentLanguage == GameController.LanguageGame.rus)
				_textWord.text = "Хаймрик";
		}

		/// <summary>
		/// Restores the initial lifeword
		/// </summary>
		public void reset(){
			// Full health takes the early branch of updateWord, which restores the plain word and
			// clears the color markers.
			updateWord (_initialHealth);
			hide ();
		}

		/// <summary>
		/// Updates the lifeword to a specific amount of health
		/// </summary>
		/// <param name="currentHealth">Current health.</param>
		private void updateWord (float currentHealth) {
			// Exact float comparison: exactly full health skips the color markup here.
			if (currentHealth == _initialHealth) {
				_textWord.text = _initialWord;
				_text1 = _text2 = null;
				return;
			}
			
			// Index of the first letter to fade. Example: 8 letters and 6 of 12 health give 4, so
			// letters 4–7 are faded. When health is 0 the index is 0 and the whole word is faded.
			float indiceOfWord = (_numberLetters * currentHealth) / _initialHealth;
			indiceOfWord = Mathf.RoundToInt(indiceOfWord);
			if (indiceOfWord >= _numberLetters) {
				_textWord.text = _initialWord;
				_text1 = _text2 = null;
				return;
			}
			
			_textWord.text = "";
			// Builds the string from right to left by prepending, so the color tag lands just
			// before letter indiceOfWord.
			for(int i=_numberLetters-1; i >= 0; i-- ){
				if(indiceOfWord == i){
					_textWord.text = "<color=#" + ColorToHex (whiteColor) + ">" + _initialWord[i] + _textWord.text;
				}else{
					_textWord.text = _initialWord[i] + _textWord.text;
				}
			}
			// The closing tag is always appended. The index is below _numberLetters here, so an
			// opening tag was written and the split below finds the '&' markers.
			_textWord.text += "</color>";

			// ColorToHex wraps the alpha byte in '&' markers. The split separates text before
			// alpha, the alpha, and text after, so changeAlpha can replace only the alpha. A '&'
			// inside the word itself would break the three parts.
			string[] texts = _textWord.text.Split("&"[0]);
			_text1 = texts[0];
			_alpha = texts[1];
			_text2 = texts[2];
			_textWord.text = _text1 + _alpha + _text2;

			//Se acomoda la posicion de la gotita de sangre
			
			if (splashBlood != null) {
				//Se acomoda la posicion inicial de la gotita y se le mueve en x de acuerdo a la cantidad de vida actual
				splashBlood.transform.localPosition = _initPosSplash;
				
				// Moves the splash left one step for each faded letter. Full fade moves it
				// _numberLetters steps.
				splashBlood.transform.localPosition += new Vector3(-_distForSplash * (_numberLetters - indiceOfWord), 0, 0);
				splashBlood.Play("HealthBlood");
			}
		}

		/// <summary>
		/// Converts the color to hex.
		/// </summary>
		/// <returns>The to hex.</returns>
		/// <param name="color">Color.</param>
		private string ColorToHex(Color32 color)
		{
			// RRGGBB, then the alpha framed by '&' as split markers. The markers are removed in
			// updateWord.
			string hex = color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2") + "&" + color.a.ToString("X2") + "&";
			return hex;
		}

		/// <summary>
		/// Hides the lifeword animated
		/// </summary>
		public void hide(){
			iTween.StopByName (gameObject, "showName");

			changeAlpha (0);
		}

		/// <summary>
		/// Restores the lifeword to its original alfa and the time it will be shown
		/// </summary>
		public void show(int currentLife){
			iTween.StopByName (gameObject, "showName");
			changeAlpha (1);

			// Stays visible for 5 s, then fades over 2 s by calling changeAlpha with values from 1
			// to 0 on every tween update.
			iTween.ValueTo(gameObject, iTween.Hash("name", "showName", "from", 1.0f, "to", 0.0f, "time", 2.0f, "delay", 5.0f, "onupdate", "changeAlpha")); //Muestra la barra de vida por 7 segundos, 5 estatica y 2 fade out

			// The alpha is set before updateWord runs. The first tween tick (value 1) then
			// rewrites the faded letters using changeAlpha's alpha == 1 branch.
			updateWord (currentLife);
		}

		private void changeAlpha(float alpha){
			Color newColor = _textWord.color;
			newColor.a = alpha;
			_textWord.color = newColor;
			
			foreach(SpriteRenderer current in _sprites){
				newColor = current.color;
				newColor.a = alpha;
				current.color = newColor;
			}
			
			// When _text1 is null, the word is at full health and has no embedded alpha to
			// rewrite.
			if(_text1 != null){
				if(alpha == 1){
					// Full visibility still leaves the faded letters at hex 55, so the lost health
					// stays dimmer.
					_textWord.text = _text1 + "55" + _text2;
				}
				
				// Below whiteColor's alpha, the faded letters follow the tween. Example: 0.5 gives
				// 128, which is "80".
				if(alpha < whiteColor.a){
					int lerpAlpha = Mathf.RoundToInt(alpha * 255);
					_textWord.text = _text1 + lerpAlpha.ToString("X2") + _text2;
				}
			}
		}
	}

}
