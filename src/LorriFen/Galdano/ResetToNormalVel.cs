using UnityEngine;
using System.Collections;

namespace LorriFen.Galdano{
	/// <summary>
	/// Resetea la velocidad de movimiento a la normal de Haimrik cuando sale de un area específica
	/// </summary>
	public class ResetToNormalVel : MonoBehaviour {
		/// <summary>
		/// Indica si el Player se encuentra fuera o dentro de la sección que lo resetea
		/// </summary>
		public bool isOut;
		/// <summary>
		/// Indica si el Player se encontraba fuera o dentro cuando salió de la sección que lo resetea, cuando esta activo el trigger
		/// </summary>
		public bool isOutTemp;

		/// <summary>
		/// Referencia al componente encargado de controlar el movimiento X, velocidad al correr
		/// </summary>
		PlayerMovement _tempPlayerMove;
		/// <summary>
		/// Referencia al componente encargado de controlar el movimiento X, velocidad del dash
		/// </summary>
		PlayerDash _tempPlayerDash;
		/// <summary>
		/// Refeerencis al componente encargado de controlar el movimiento Y (salto)
		/// </summary>
		PlayerJump _tempPlayerJump;
		/// <summary>
		/// Referencia al componente que contiene la información de Haimrik
		/// </summary>
		PlayerBase _tempPlayer;
		public WordsLevel level;

		/// <summary>
		/// The initialize and finalize handlers are subscribed even when the object is deactivated
		/// here, so finalice still runs on a disabled zone.
		/// </summary>
		void Awake(){
			//Comprueba si la sección regular está dentro del nivel, de lo contrario será desactivada
			if (isOut) {
				this.gameObject.SetActive (false);
			}
			level.initializeEvent += initialize;
			level.finalizeEvent += finalice;
		}

		/// <summary>
		/// Se obtienen variables de referencia al Player para las velocidades cuando el player está dentro de la sección que lo resetea
		/// </summary>
		/// <param name="level">Level.</param>
		public void initialize(WordsLevel level){
			// Caches the player parts from the level's manager, so convertPlayer can read
			// playerAppear before any trigger has fired.
			_tempPlayer = level.levelsManager.player.GetComponent<PlayerBase>();
			_tempPlayerMove = level.levelsManager.player.GetComponent<PlayerMovement> ();
			_tempPlayerDash = level.levelsManager.player.GetComponent<PlayerDash> ();
			_tempPlayerJump = level.levelsManager.player.GetComponent<PlayerJump> ();
		}
	
		/// <summary>
		/// Se resetean las velocidades cuando se está saliendo del nivel Above
		/// </summary>
		/// <param name="level">Level.</param>
		public void finalice(WordsLevel level){
			// Same values as the exit branch of convertPlayer: leaving the level always restores
			// land speeds, wherever the player stood.
			_tempPlayerMove.onlyRun = true;
			_tempPlayerMove.onlyWalk = false;
			_tempPlayerMove.speed = 500;
			_tempPlayerDash.forceX = 700;
			_tempPlayerDash.forceY = 300;
			_tempPlayerJump.jumpPower = 600;
			_tempPlayerJump.jumpPowerX = 15;
		}

		/// <summary>
		/// Se detecta si el player entró en el trigger, se le resetean las velocidades
		/// </summary>
		void OnTriggerEnter2D(Collider2D other){
			if (other.tag == "Player") {
				// Fills the references lazily from the collider's parents, for the case where the
				// player enters before initialize has run. _tempPlayer is not filled here, so
				// convertPlayer still needs initialize to have run.
				if(_tempPlayerMove == null)_tempPlayerMove = other.GetComponentInParent<PlayerMovement> ();
				if(_tempPlayerDash == null)_tempPlayerDash = other.GetComponentInParent<PlayerDash> ();
				if(_tempPlayerJump == null)_tempPlayerJump = other.GetComponentInParent<PlayerJump> ();

				// isOutTemp keeps the latest side so that a deferred waitExitPortal applies the
				// newest state, not the one it was started with.
				isOutTemp = false;
				convertPlayer (false);
			}
		}

		/// <summary>
		/// Se detecta si el player salió del trigger, se le resetean las velocidades
		/// </summary>
		void OnTriggerExit2D(Collider2D other){
			if (other.tag == "Player") {
				if(_tempPlayerMove == null)_tempPlayerMove = other.GetComponentInParent<PlayerMovement> ();
				if(_tempPlayerDash == null)_tempPlayerDash = other.GetComponentInParent<PlayerDash> ();
				if(_tempPlayerJump == null)_tempPlayerJump = other.GetComponentInParent<PlayerJump> ();
				isOutTemp = true;
				convertPlayer (true);
			}
		}
		/// <summary>
		/// Espera a que termine la animacion de aparicion para volver a correr la funcion que resetea las velocidades
		/// </summary>
		IEnumerator waitExitPortal(){
			//Comprueba si tiene que esperar a que finalice la animacion de aparicion
			while (_tempPlayer.playerAppear.enabled) {
				// Polls once per frame until the appear animation turns PlayerAppear off.
				yield return new WaitForEndOfFrame ();
			}
			//Llama por segunda vez a esta funcion para reasignar las velocidades. Esto para evitar un error en una animacion
			convertPlayer (isOutTemp);
		}

		/// <summary>
		/// Resetea las velocidades del player dependiendo si el player esta dentro o fuera del trigger
		/// </summary>
		/// <param name="isOutPlayer">If set to <c>true</c> is out player.</param>
		private void convertPlayer(bool isOutPlayer){
			//Comprueba si tiene que esperar a que finalice la animacion de aparicion del Player
			if (_tempPlayer.playerAppear.enabled) {
				// Started by name so it can be stopped by name. Every call made while appearing
				// starts another coroutine, and each of them reapplies isOutTemp when it ends.
				StartCoroutine ("waitExitPortal");
				return;
			}

			//Si la animacion de aparicion ya finalizo se prosigue a resetear las velocidades del Player
			_tempPlayerDash.cancelDash ();
			// Zeroes velocity before the speeds change, so momentum gained at one speed does not
			// carry into the other zone.
			_tempPlayer.rigibody.velocity = Vector2.zero;//Resetea la velocidad en los ejes x,y del player si esta corriendo o dasheando por el agua
			_tempPlayer.canMove = true;
			_tempPlayer.activeMovement (true);
			_tempPlayer.activeFlip (true);
			// Disabling and then enabling the jump makes the component's OnDisable and OnEnable
			// handlers run, so its state is reinitialised.
			_tempPlayer.activeJump (false);
			_tempPlayer.activeJump (true);
			_tempPlayer.isGrounded = true;

			// Outside uses the full values and inside uses half of them: speed 500 to 250, dash
			// 700/300 to 350/150, jump 600 to 300. Horizontal jump push drops to 0 inside.
			if (isOutPlayer) {//Player salió
				_tempPlayerMove.onlyRun = true;
				_tempPlayerMove.onlyWalk = false;
				_tempPlayerMove.speed = 500;
				_tempPlayerDash.forceX = 700;
				_tempPlayerDash.forceY = 300;
				_tempPlayerJump.jumpPower = 600;
				_tempPlayerJump.jumpPowerX = 15;
			} else {//Player entró
				_tempPlayerMove.onlyRun = false;
				_tempPlayerMove.onlyWalk = true;
				_tempPlayerMove.speed = 250;
				_tempPlayerDash.forceX = 350;
				_tempPlayerDash.forceY = 150;
				_tempPlayerJump.jumpPower = 300;//La velocidad del jump ya se está manejando en el AutoJump.cs, pero por si acaso se validan los dos lados.
				_tempPlayerJump.jumpPowerX = 0;
			}
			// Dash is enabled last, after cancelDash and the new forces, so it starts again with
			// the zone's values.
			_tempPlayer.activeDash (true);
		}

	}

}
