using UnityEngine;
using System.Collections;

namespace LorriFen.Galdano
{

	/// <summary>
	/// Drives a full-screen black renderer's material alpha: fade in goes from 1 to 0, fade out
	/// from 0 to 1.
	/// </summary>
	public class Fade : MonoBehaviour
	{
		// Fade in and Out Management
		public Renderer blackFade;

		// Private
		
		private bool _isInFade;
		private System.Action _completeHandler;
		private System.Action _startHandler;
		private float _endAlpha;

		/// <summary>
		/// The private constructor keeps plain code from calling new; instances come from the
		/// component system.
		/// </summary>
		private Fade(){}

		private void Awake()
		{
			init();			
		}

		private void init()
		{
			if (blackFade == null)
			{
				Debug.LogError("no hay imagen negra");
				return;
			}
			else
			{
				// The black renderer is switched on at Awake so that later fades only need to
				// change its alpha.
				blackFade.gameObject.SetActive(true);
			}

		}

		public void cancelAll()
		{
			// Stops every running fade coroutine, including chained fade-out-in steps, so none of
			// their handlers run.
			StopAllCoroutines();
			iTween.Stop(gameObject);
			Debug.Log ("### Enter cancelAll ###");
		}

		public void reset()
		{
			cancelAll();
			Color imageAlpha = blackFade.material.color;
			imageAlpha.a = 0;
			blackFade.material.color = imageAlpha;
		}

		// Inicia el proceso de fade
		public void startFade(bool isFadeIn, float fadeSpeed, float StartDelay, System.Action fadeCompleteHandler = null, System.Action fadeStartHandler = null)
		{
			Debug.Log ("startFade");
			if (blackFade == null)
			{
				Debug.LogError("no hay imagen negra");
				return;
			}
			else
			{
				Debug.Log ("<color=blue>Aca va a iniciar un fade</color>");
				// Pausing is blocked while the fade runs; the coroutine turns it back on at the
				// end unless a save is in progress.
				GlobalValues.set(ConstValues.CAN_PAUSE, false);
				

				//Reinicar valores
				_isInFade = true;				
				
				//Se calcula el valor inicila para el Alpha del material
				float initAlpha = isFadeIn ? 1.0f : 0.0f;
				_endAlpha = isFadeIn ? 0.0f : 1.0f;
				
				//se actualiza el alpha del material
				Color imageAlpha = blackFade.material.color;
				imageAlpha.a = initAlpha;
				blackFade.material.color = imageAlpha;
				
				//guardar handlers
				_completeHandler = fadeCompleteHandler;
				_startHandler = fadeStartHandler;
				Debug.Log ("### Enter startFade Antes iTween ###");
				//se lanza la animacion
				StopAllCoroutines();
				StartCoroutine ( fadeAlphaTransition(isFadeIn, fadeSpeed*3, blackFade ,StartDelay, fadeCompleteHandler) );
			}	
		}

		// evento en inicio del fade
		private void onStartFade()
		{
				if (_startHandler != null)
				{
						_startHandler(); //Puede iniciarse ahora algo que dependia del fade.
				}
			Debug.Log ("### Enter onStartFade ###");
		}

		//evento en update
		private void changeAlpha(float alpha)
		{
			Color imageAlpha = blackFade.material.color;
			imageAlpha.a = alpha;
			blackFade.material.color = imageAlpha;
			Debug.Log ("### Enter changeAlpha ###");
		}

		//evento de fin del fade
		private void completeFade()
		{
			//actualiza a color con alpha final
			Color imageAlpha = blackFade.material.color;
			imageAlpha.a = _endAlpha;
			blackFade.material.color = imageAlpha;
			
			
			_isInFade = false;			
			
			if(_completeHandler != null)
			{
				// Only completeFade calls the stored handler, and the coroutine calls its own
				// copy, so this path does not run it a second time.
				_completeHandler();	//Invoca al que termino con el fade	
			}
			Debug.Log ("### Enter completeFade ###");
			Debug.Log ("<color=red>complete Fade</color>");
		}

		//fade con corrutina
		private IEnumerator fadeAlphaTransition(bool isFadeIn, float fadeSpeed, Renderer renderer, float startDelay, System.Action fadeCompletedHandler = null)
		{
			Debug.Log ("### Enter fadeAlphaTransition ###");

			//Se calcula el valor inicila para el Alpha del material
			float initAlpha = isFadeIn ? 1.0f : 0.0f;
			float endAlpha = isFadeIn ? 0.0f : 1.0f;

			// Re-enables the renderer in case something turned it off after Awake.
			if(!blackFade.gameObject.activeInHierarchy)
				blackFade.gameObject.SetActive(true);

			//se actualiza el alpha del material
			Color tempColor = renderer.material.color;
			tempColor.a = initAlpha;
			renderer.material.color = tempColor;

			//inicia despues de un delay
			yield return new WaitForSeconds(startDelay);

			//realizar la transicion en los alphas
			while(Mathf.Abs(renderer.material.color.a- endAlpha) > 0.01f)
			{
				//cambiar el valor del alpha
				float tempAlpha = Mathf.Lerp(renderer.material.color.a, endAlpha, fadeSpeed* Time.deltaTime);

				//se asigna el nuevo alpha
				tempColor.a = tempAlpha;
				renderer.material.color = tempColor;

				//pausar frame
				yield return new WaitForSeconds(0.016667f);
			}

			//se asigna el alpha final
			tempColor.a = endAlpha;
			renderer.material.color = tempColor;

			//comprobar si se guardo el juego.
			if(!GlobalValues.getBool(ConstValues.IS_SAVING))
			{
				GlobalValues.set(ConstValues.CAN_PAUSE, true);
			}

			//se finalizo el proceso de fade
			if(fadeCompletedHandler != null)
			{
				fadeCompletedHandler();
			}

			// Cleared only after the handler runs, so a handler that starts a new fade has that
			// flag reset here; startFadeOutIn sets it again for the fade-in.
			_isInFade = false;

		}
		
		//Metodo que realiza una transicion de Fade In y la otra de fade Out
		public void startFadeOutIn(float fadeOutStartDelay, float fadeOutSpeed, float fadeInStartDelay, float fadeInSpeed, System.Action fadeOutCompleteHandler = null, System.Action fadeInCompleteHandler = null)
		{
			//se notifica que esta en un fade.
			_isInFade = true;
			
			//se inicia el fade out y al finalizar se inicia el fadein.
			StartCoroutine( fadeAlphaTransition(false, fadeOutSpeed, blackFade, fadeOutStartDelay, () => 
			               {
				//se notifica que el fadeOut ha finalizado.
				if(fadeOutCompleteHandler != null)
				{
					fadeOutCompleteHandler();
				}
				//se inicia el fade in
				endFadeOutIn(fadeInStartDelay, fadeInSpeed, fadeInCompleteHandler);
			} ));
		}
		//proceso del fadein de fadeOutIn
		private void endFadeOutIn(float fadeInStartDelay, float fadeInSpeed, System.Action fadeInCompleteHandler = null)
		{
			//posiblemente no se ha quitado la notificacion de que esta en fade.
			_isInFade = true;
			
			//iniciar en fade in
			StartCoroutine( fadeAlphaTransition(true, fadeInSpeed, blackFade, fadeInStartDelay, fadeInCompleteHandler) );
		}

		//getters
		public bool isInFade { 
			get{return _isInFade;} 
		}
	}
}
