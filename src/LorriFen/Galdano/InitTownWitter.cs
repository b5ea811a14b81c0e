/*
 * Scripts the two garden cutscenes of this town scene as a chain of coroutines and fade callbacks,
 * picked by typeOfScene when initConversation is called. Each stage opens a ConversationController
 * and then polls the player's canMove every frame, taking its return to true as the cue to lock
 * the player again and move on. Between stages the main camera, which carries the Fade and
 * MoveCamereTown components, is faded, moved to fixed coordinates and faded back, with wallToPast
 * swapped in as the fade's covering renderer. The first garden ends by loading a battle scene; the
 * second ends with the player running off to the right.
 */
namespace LorriFen.Galdano
{
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.SceneManagement;

	public class InitTownWitter : MonoBehaviour
	{
		private Player _playerComponent;

		private GameController _gameController;
		/// <summary>
		/// Selects which of the two cutscene chains initConversation runs; any other value makes it
		/// do nothing beyond moving the chains.
		/// </summary>
		public enum typeOfSceneTownWitter
		{
			FirstGarden = 0,
			SecondGarden
		}

		public typeOfSceneTownWitter typeOfScene;

		public Animator witterPast, witterPastMadeleine, witterPresent, kingPast, madeleinePast, gryphow, book;
		/// <summary>
		/// Moved as one group by moving this transform; in the first garden every direct child must
		/// carry an Animator, in the second the first Animator found beneath it is driven with the
		/// Jester clips.
		/// </summary>
		public Transform vampires;

		/// <summary>
		/// Swapped into the fade as its blackFade and pinned to the camera for the fades into and
		/// out of the past scenes.
		/// </summary>
		public Renderer wallToPast;

		public GameObject pjsPresentPast, fireOff, fireOffTwo;

		public ConversationController firstConversationPast;

		public ConversationController firstConversationPresent;

		public ConversationController firstConversationPastMadeleine;

		public Animator chains;

		public Transform bodyHaimrik;

		public Animator witterCam;

		public MusicEventController eventsMusicController;

		public WordEntitySounds soundPortal;
		/// <summary>
		/// Entry point for both cutscenes: it first reparents the chains' parent to bodyHaimrik at
		/// a fixed local offset so the chains move with Haimrik's body, then branches on
		/// typeOfScene.
		/// </summary>
		public void initConversation()
		{
			this.chains.transform.parent.parent = this.bodyHaimrik;
			this.chains.transform.parent.localPosition = new Vector3(0.048f, -0.45f, 0);

			switch (this.typeOfScene)
			{
				case typeOfSceneTownWitter.FirstGarden:
					this.initFirstGarden();
					break;
				case typeOfSceneTownWitter.SecondGarden:
					this.initSecondGarden();
					break;
			}
		}

		/// <summary>
		/// Caches the camera's Fade and MoveCamereTown, the original fade renderer, the player and
		/// its skin, then locks the player in the chained pose and sets the opening clips. Every
		/// later stage reads these caches, so they must be filled before the coroutine starts.
		/// </summary>
		private void initFirstGarden()
		{
			this._fade = Camera.main.GetComponent<Fade>();

			this._originalWallFade = _fade.blackFade;

			this._gameController = GameController.instance;

			this._playerComponent = this._gameController.playerComponent;

			this._moveCamera = this._fade.GetComponent<MoveCamereTown>();

			this._skin = this._playerComponent.GetComponentInChildren<SkinManager>();

			this._skin.changeValidate(true);

			this._playerComponent.setCanMove(false);

			this._playerComponent.animationManager.play("Haimrik_chained", null);

			this.witterPast.Play("WitterYoung_idle");

			witterPresent.Play("Witter_idleB");

			this.kingPast.Play("KingYoung_agonize");

			this.witterPastMadeleine.Play("WitterYoung_idle");

			this.pjsPresentPast.SetActive(true);

			this.witterCam.Play("WitterBackside_Idle");

			this.StartCoroutine(this.conversationPastWitter());
		}

		/// <summary>
		/// Walks young Witter's parent 550 units left at 150 units per second, one step per frame,
		/// so about 3.7 seconds, then plays the farewell and opens the first past conversation.
		/// </summary>
		private IEnumerator conversationPastWitter()
		{
			this._witterPastRun = this.witterPast.transform.parent;

			var initposWitter = this._witterPastRun.position.x;
			var distWitter = 0f;
			this.witterPast.Play("WitterYoung_walk");

			while (this._witterPastRun.position.x > initposWitter - 550)
			{
				distWitter = this._witterPastRun.position.x + (-150 * Time.deltaTime);
				this._witterPastRun.position = new Vector3(distWitter, this._witterPastRun.position.y, this._witterPastRun.position.z);

				yield return new WaitForEndOfFrame();
			}

			this.witterPast.Play("WitterYoung_farewell");

			this.firstConversationPast.canShowConversationEvent = true;
			this.firstConversationPast.showConversation(string.Empty);

			// Waits for canMove to become true again, then relocks the player at once so they
			// cannot walk during the fade that follows.
			while (!this._playerComponent.canMove)
			{
				yield return new WaitForEndOfFrame();
			}

			this._playerComponent.setCanMove(false);

			// Makes wallToPast the fade's renderer and pins it to the camera at local x and y
			// zero, keeping its own z, so it covers the view wherever the camera moves next.
			this._fade.blackFade = this.wallToPast;
			this.wallToPast.transform.parent = this._fade.transform;
			this.wallToPast.transform.localPosition = new Vector3(0, 0, this.wallToPast.transform.localPosition.z);

			// afterFadePast runs only once this fade completes.
			this._fade.startFade(false, 4, 1, this.afterFadePast);
		}

		/// <summary>
		/// Runs while the view is covered: jumps the camera to a fixed x, hides the present and
		/// past characters and the portal sound, and turns the player left by negating the x scale
		/// if isLeft is false, before fading back with startPresent as the next step.
		/// </summary>
		private void afterFadePast()
		{
			this._fade.transform.position = new Vector3(6000, this._fade.transform.position.y, this._fade.transform.position.z);
			this.pjsPresentPast.SetActive(false);
			this.soundPortal.gameObject.SetActive(false);

			if (!this._playerComponent.isLeft)
			{
				var scaleAux = this._playerComponent.transform.localScale;
				scaleAux.x *= -1;
				this._playerComponent.transform.localScale = scaleAux;
				this._playerComponent.isLeft = true;
			}
			this._fade.startFade(true, 4, 0.1f, startPresent);
		}

		/// <summary>
		/// Opens the present conversation and starts the coroutine that waits for it to end.
		/// </summary>
		private void startPresent()
		{
			this.firstConversationPresent.canShowConversationEvent = true;
			this.firstConversationPresent.showConversation(string.Empty);

			this.StartCoroutine(this.conversationPresentWitter());

		}

		private IEnumerator conversationPresentWitter()
		{
			while (!this._playerComponent.canMove)
			{
				yield return new WaitForEndOfFrame();
			}

			this._playerComponent.setCanMove(false);

			// Once that conversation ends, Witter activates the book and a fade leads into the
			// Madeleine flashback.
			this.witterPresent.Play("Witter_activeBook");

			this._fade.startFade(false, 4, 1, this.fadeToPastMadeleine);
		}

		/// <summary>
		/// Moves the camera to the flashback spot while covered. The music change runs as soon as
		/// the fade back starts, not when it ends.
		/// </summary>
		private void fadeToPastMadeleine()
		{
			this._fade.transform.position = new Vector3(5700, 4000, this._fade.transform.position.z);
			this.pjsPresentPast.SetActive(true);

			this.witterCam.Play("WitterBackside_Idle");

			this.madeleinePast.Play("MomWarrior_crying");

			this._fade.startFade(true, 4, 0.1f, this.conversationMadeleine);
			this.eventsMusicController.changeMusic("FlashBack");

		}

		/// <summary>
		/// startFade takes a parameterless method as its callback, so this wrapper is what starts
		/// the coroutine.
		/// </summary>
		private void conversationMadeleine()
		{
			this.StartCoroutine(this.conversationPastMadeleine());
		}

		/// <summary>
		/// Plays the book and crying clips on a fixed timeline, 4.8 seconds in all, before the
		/// conversation; after it ends and one more second passes, the camera moves.
		/// </summary>
		private IEnumerator conversationPastMadeleine()
		{
			yield return new WaitForSeconds(1);
			this.witterPastMadeleine.Play("WitterYoung_book");
			yield return new WaitForSeconds(0.8f);
			this.madeleinePast.Play("MomWarrior_cryBook");
			yield return new WaitForSeconds(3);

			this.firstConversationPastMadeleine.canShowConversationEvent = true;
			this.firstConversationPastMadeleine.showConversation(string.Empty);

			while (!this._playerComponent.canMove)
			{
				yield return new WaitForEndOfFrame();
			}

			this._playerComponent.setCanMove(false);
			yield return new WaitForSeconds(1);

			this.moveCamera();
		}

		private void moveCamera()
		{

			var posToMove = new Vector3(6150, 4000, this._fade.transform.position.z);

			// afterMoveCamera is the completion callback, so the vampires start running only once
			// this camera move finishes.
			this._moveCamera.zoomToZ(posToMove, 2, 0, 0, false, this.afterMoveCamera);
		}

		private void afterMoveCamera()
		{
			this.StartCoroutine(this.moveVampires());
		}

		/// <summary>
		/// Sets every direct child of vampires running, then moves the group 800 units left at 200
		/// units per second, about 4 seconds. GetComponent is called on each child, so each needs
		/// an Animator.
		/// </summary>
		private IEnumerator moveVampires()
		{
			var initposWitter = this.vampires.position.x;
			var distWitter = 0f;

			foreach (Transform vampire in this.vampires)
			{
				vampire.GetComponent<Animator>().Play("Run");
			}

			while (this.vampires.position.x > initposWitter - 800)
			{
				distWitter = this.vampires.position.x + (-200 * Time.deltaTime);
				this.vampires.position = new Vector3(distWitter, this.vampires.position.y, this.vampires.position.z);

				yield return new WaitForEndOfFrame();
			}

			foreach (Transform vampire in this.vampires)
			{
				vampire.GetComponent<Animator>().Play("Idle");
			}

			this.madeleinePast.Play("MomWarrior_cryActivation");

			yield return new WaitForSeconds(2);

			// This fade has no callback; the scene load is timed by the fixed three-second wait
			// after it.
			this._fade.startFade(false, 4, 0.1f);

			yield return new WaitForSeconds(3);

			SceneManager.LoadSceneAsync("WordStage_X_WitterMadeleine_the_battle");
		}

		/// <summary>
		/// Same caching and player lock as initFirstGarden, with the second garden's opening poses,
		/// the book open and Madeleine already in her crying idle.
		/// </summary>
		private void initSecondGarden()
		{
			this._fade = Camera.main.GetComponent<Fade>();

			this._originalWallFade = this._fade.blackFade;

			this._gameController = GameController.instance;

			this._playerComponent = this._gameController.playerComponent;

			this._moveCamera = this._fade.GetComponent<MoveCamereTown>();

			this._skin = this._playerComponent.GetComponentInChildren<SkinManager>();

			this._skin.changeValidate(true);

			this._playerComponent.setCanMove(false);

			this._playerComponent.animationManager.play("Haimrik_chained", null);

			this.witterPast.Play("WitterYoung_idle");

			this.witterPresent.Play("Witter_idleB");

			this.madeleinePast.Play("MomWarrior_cryIdle");

			this.book.Play("BookOpen_idle");

			this.pjsPresentPast.SetActive(true);

			this.witterCam.Play("WitterBackside_Idle");

			this.StartCoroutine(this.conversationPastGardenMadeleine());
		}

		private IEnumerator conversationPastGardenMadeleine()
		{
			// Places the camera at a fixed spot, here also setting its z to zero, before a
			// two-second pause and the opening conversation.
			this._fade.transform.position = new Vector3(0, 3000, 0);

			yield return new WaitForSeconds(2);

			this.firstConversationPast.canShowConversationEvent = true;
			this.firstConversationPast.showConversation(string.Empty);

			while (!this._playerComponent.canMove)
			{
				yield return new WaitForEndOfFrame();
			}

			this._playerComponent.setCanMove(false);

			// Same wallToPast swap as in the first garden, leading to afterFadePastGarden.
			this._fade.blackFade = this.wallToPast;
			this.wallToPast.transform.parent = this._fade.transform;
			this.wallToPast.transform.localPosition = new Vector3(0, 0, this.wallToPast.transform.localPosition.z);

			this._fade.startFade(false, 4, 1, this.afterFadePastGarden);
		}

		private void afterFadePastGarden()
		{
			// Returns the camera to zero in x and y while covered, keeping its z, and hides the
			// past characters.
			this._fade.transform.position = new Vector3(0, 0, this._fade.transform.position.z);
			this.pjsPresentPast.SetActive(false);

			this._fade.startFade(true, 4, 0.1f, this.startPresentGarden2);
		}

		private void startPresentGarden2()
		{
			this.firstConversationPresent.canShowConversationEvent = true;
			this.firstConversationPresent.showConversation(string.Empty);

			this.StartCoroutine(this.conversationPresentGarden());
		}

		/// <summary>
		/// Plays the Jester's rescue sequence. Each conversation is followed by waiting for canMove
		/// and relocking; between them the clips run on fixed delays, so changing one delay shifts
		/// every step after it.
		/// </summary>
		private IEnumerator conversationPresentGarden()
		{
			this.eventsMusicController.changeMusic("FlashBack");

			while (!this._playerComponent.canMove)
			{
				yield return new WaitForEndOfFrame();
			}

			this._playerComponent.setCanMove(false);

			var initposWitter = this.vampires.position.x;
			var distWitter = 0f;
			this.eventsMusicController.changeMusic("JesterRun");
			this.vampires.GetComponentInChildren<Animator>().Play("Jester_run");

			// The first Animator under vampires runs the group 750 units left at 500 units per
			// second, about 1.5 seconds.
			while (this.vampires.position.x > initposWitter - 750)
			{
				distWitter = this.vampires.position.x + (-500 * Time.deltaTime);
				this.vampires.position = new Vector3(distWitter, this.vampires.position.y, this.vampires.position.z);

				yield return new WaitForEndOfFrame();
			}

			this.vampires.GetComponentInChildren<Animator>().Play("JesterIdle");

			this.firstConversationPastMadeleine.canShowConversationEvent = true;
			this.firstConversationPastMadeleine.showConversation(string.Empty);

			this._playerComponent.animationManager.play("Haimrik_ChainedHappyJester", null);
			this._playerComponent.setFlip();

			while (!this._playerComponent.canMove)
			{
				yield return new WaitForEndOfFrame();
			}

			this._playerComponent.setCanMove(false);
			this.vampires.GetComponentInChildren<Animator>().Play("Jester_activation");

			yield return new WaitForSeconds(1.4f);

			this.fireOff.SetActive(false);

			this.book.Play("BookOpen_OutputShining");

			yield return new WaitForSeconds(0.2f);
			this.kingPast.transform.parent.gameObject.SetActive(true);
			this.kingPast.Play("Masamba_leaveBook");

			yield return new WaitForSeconds(1);
			this.kingPast.Play("Idle");

			yield return new WaitForSeconds(2);
			this.book.Play("BookOpen_idle");
			this.vampires.GetComponentInChildren<Animator>().Play("Jester_order");
			this._playerComponent.animationManager.play("Haimrik_ChainedWorryMasamba", null);

			yield return new WaitForSeconds(0.8f);
			this._playerComponent.animationManager.play("Haimrik_ChainedScary", null);

			this.kingPast.Play("Masamba_runAttack");
			this.kingPast.GetComponent<WordEntitySounds>().play(WordEntityState.ATTACK);

			yield return new WaitForSeconds(0.5f);
			this.fireOffTwo.SetActive(false);

			// Detaching the chains' parent from the player here means the chains stop following
			// Haimrik's body from this point on.
			this.chains.transform.parent.parent = null;
			this.chains.Play("chains_broke");

			this._playerComponent.animationManager.play("DyingTown", null);
			this.kingPast.Play("Idle");

			yield return new WaitForSeconds(2);

			this.book.Play("BookOpen_OutputShining");

			yield return new WaitForSeconds(1.5f);
			this._playerComponent.animationManager.play("RebirthTown", null);

			yield return new WaitForSeconds(1.1f);
			this._playerComponent.animationManager.play("Celebration", null);

			yield return new WaitForSeconds(1.5f);
			this.vampires.GetComponentInChildren<Animator>().Play("Jester_go");

			this.conversationWitter.canShowConversationEvent = true;
			this.conversationWitter.showConversation(string.Empty);

			while (!this._playerComponent.canMove)
			{
				yield return new WaitForEndOfFrame();
			}

			this._playerComponent.setCanMove(false);

			this.witterPresent.Play("Witter_wordActivationTown");

			yield return new WaitForSeconds(0.5f);
			this._playerComponent.setFlip();
			this._playerComponent.animationManager.play("Haimrik_masambaReaction", null);

			yield return new WaitForSeconds(1);
			this._playerComponent.setFlip();

			this.witterPastMadeleine.transform.parent.gameObject.SetActive(true);
			this.witterPastMadeleine.Play("Gryphowl_appearTown");

			var initPosHaimrik = this._playerComponent.transform.position.x;
			var distHaimrik = 0f;

			this._playerComponent.animationManager.play("Run", null);

			// Restores the fade renderer saved at initialisation, undoing the wallToPast swap.
			this._fade.blackFade = this._originalWallFade;

			// Runs the player 450 units right at 500 units per second, about 0.9 seconds; z is
			// taken from vampires, not from the player.
			while (this._playerComponent.transform.position.x < initPosHaimrik + 450)
			{
				distHaimrik = this._playerComponent.transform.position.x + (500 * Time.deltaTime);
				this._playerComponent.transform.position = new Vector3(distHaimrik, this._playerComponent.transform.position.y, this.vampires.position.z);

				yield return new WaitForEndOfFrame();
			}

			this._playerComponent.animationManager.play("Haimrik_itemCatch", null);

			yield return new WaitForSeconds(0.5f);
			this.book.gameObject.SetActive(false);

			yield return new WaitForSeconds(0.5f);
			this._playerComponent.animationManager.play("Run", null);
			this.book.gameObject.SetActive(false);

			// Continues from the same starting x to 2000 units past it, a further 1550 units or
			// about 3.1 seconds; the coroutine ends when the player gets there.
			while (this._playerComponent.transform.position.x < initPosHaimrik + 2000)
			{
				distHaimrik = this._playerComponent.transform.position.x + (500 * Time.deltaTime);
				this._playerComponent.transform.position = new Vector3(distHaimrik, this._playerComponent.transform.position.y, this.vampires.position.z);

				yield return new WaitForEndOfFrame();
			}
		}

		/// <summary>
		/// Used only in the second garden, for the conversation after the Jester's final order.
		/// </summary>
		public ConversationController conversationWitter;

		private Fade _fade;

		/// <summary>
		/// Fade renderer in use before any swap, restored before the player's final run in the
		/// second garden.
		/// </summary>
		private Renderer _originalWallFade;

		private SkinManager _skin;

		/// <summary>
		/// Parent of witterPast, moved in place of the Animator's own transform during the first
		/// walk.
		/// </summary>
		private Transform _witterPastRun;

		private MoveCamereTown _moveCamera;
	}
}
