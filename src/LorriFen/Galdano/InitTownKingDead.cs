/*
 * Scripts two town cutscenes as Unity coroutines. initConversation plays the carriage arrival and
 * cannon shot. rewardCallFunctionKing plays a longer sequence that ends by passing a scene-loading
 * callback to the camera's fade. rewardCallFunction only walks the player forward. Each dialogue
 * is opened through a ConversationController; the coroutine then polls the player's canMove flag
 * once per frame, treats it turning true as the end of that dialogue, and calls setCanMove(false)
 * before the next scripted step. Actors move frame by frame by adding speed times Time.deltaTime
 * to a coordinate, and enterTheCastleKing stops its parallel moveKing coroutine through the shared
 * _moveKing flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace LorriFen.Galdano
{
	/// <summary>
	/// Every public reference must be set in the inspector; enterTheCastleKing indexes soilderAnims
	/// from 0 to 7, so that list needs at least eight animators for the king sequence.
	/// </summary>
	public class InitTownKingDead : MonoBehaviour
	{
        public Transform carriage;
        public ConversationController conversationJeAndBa;
        public ConversationController secondConversation;
        public ConversationController thirdConversation;
        public ConversationController fourConversation;
        public ConversationController fiveConversation;
        public ConversationController sixConversation;
        public Transform soldierMove;
        public Transform specialJester;
        /// <summary>
        /// Holds more than soldiers: in the king sequence, indices 0 and 1 walk with the player, 2
        /// and 3 play dying clips, 4, 5 and 6 play clips named KingCape or KingUdolf and are moved
        /// through their parent transforms, and 7 plays FallFlowe.
        /// </summary>
        public List<Animator> soilderAnims;
        public Animator jelenaWar;
        public Animator baldwinWar;
        public GameObject pictureKing;
        public GameObject clothesJester;
        public GameObject stickJester;

        public MusicEventController eventsMusicController;
        public WordEntitySounds windSound;

        /// <summary>
        /// Read from this same GameObject in initConversation, so a ConversationController has to
        /// sit beside this component.
        /// </summary>
        private ConversationController _firstConversation;
        private Player _playerComponent;
        private GameController _gameController;
        private Transform _camera;
        private Transform _playerTransform;
        private Animator _carriageAnim;
        private Animator _jesterAnim;
        private SkinManager _skin;
        /// <summary>
        /// Loop condition of moveKing; it starts true and is only set false in enterTheCastleKing,
        /// which makes moveKing exit at its next check.
        /// </summary>
        private bool _moveKing = true;
        /// <summary>
        /// The Fade component's blackFade object, switched on and off directly to make a flash
        /// rather than going through a fade call.
        /// </summary>
        private GameObject _wallBlack;
        private WordEntitySounds _carriageSound;
        /// <summary>
        /// Caches scene references before starting the coroutine, because conversationAndCarriage
        /// uses these fields from its first step.
        /// </summary>
        public void initConversation()
        {
            _firstConversation = GetComponent<ConversationController>();
            _gameController = GameController.instance;
            _playerComponent = _gameController.playerComponent;
            _camera = Camera.main.transform;
            _carriageAnim = carriage.GetComponentInChildren<Animator>();
            _skin = _playerComponent.GetComponentInChildren<SkinManager>();
            _skin.changeValidate(true);
            _carriageSound = _carriageAnim.GetComponent<WordEntitySounds>();

            StartCoroutine(conversationAndCarriage());
        }

        private IEnumerator conversationAndCarriage()
        {
            // Opening a dialogue always follows this pair: enable canShowConversationEvent, then
            // call showConversation.
            _firstConversation.canShowConversationEvent = true;
            _firstConversation.showConversation(string.Empty);

            // Stays here until canMove turns true, read as the dialogue having closed; checked
            // once per frame, so if canMove never turns true the cutscene stops at this point.
            while (!_playerComponent.canMove)
            {
                yield return new WaitForEndOfFrame();
            }
            // Locks the player again right away so input cannot move them during the scripted
            // steps that follow.
            _playerComponent.setCanMove(false);
            yield return new WaitForSeconds(1.0f);

            // Places the camera at fixed world x and y while keeping its current z.
            _camera.transform.position = new Vector3(-673.0f, 4000.0f, _camera.transform.position.z);

            eventsMusicController.changeMusic("JelenaBaldwin");

            float distCarriage = 0.0f;
            bool wasCall = false;

            for (int i = 0; i < soilderAnims.Count; i++)
            {
                soilderAnims[i].Play("SoldierReal_brooming");
                soilderAnims[i].GetComponent<WordEntitySounds>().play(WordEntityState.APPEAR, 0);
            }

            _carriageSound.play(WordEntityState.CHASE, 0);
            _carriageAnim.Play("Carruage_trot");
            for (int i = 0; i < soilderAnims.Count; i++)
            {
                soilderAnims[i].Play("SoldierReal_brooming");
                soilderAnims[i].GetComponent<WordEntitySounds>().play(WordEntityState.APPEAR, 0);
            }
            // Drives the carriage right at 500 units per second until its local x reaches -1213;
            // at 60 fps that is about 8.3 units a frame. If the carriage already starts at or
            // beyond -1213, the loop is skipped.
            while (carriage.localPosition.x < -1213.0f)
            {
                distCarriage = carriage.localPosition.x + 500.0f * Time.deltaTime;
                carriage.localPosition = new Vector3(distCarriage, carriage.localPosition.y, carriage.localPosition.z);
                // The first frame the carriage passes local x -3000, the camera is parented to it
                // so it follows the carriage; wasCall makes this reparenting happen once instead
                // of every frame.
                if (!wasCall)
                {
                    if (carriage.localPosition.x > -3000.0f)
                    {
                        wasCall = true;

                        _camera.transform.parent = carriage;
                    }
                }

                yield return new WaitForEndOfFrame();
            }
            _carriageAnim.Play("Carruage_idle");
            _carriageSound.stopSound();
            yield return new WaitForSeconds(1.0f);
            jelenaWar.Play("JelenaRebel_idle");
            baldwinWar.Play("villagerRebel_idle");
            _carriageAnim.Play("Carruage_opening");
            yield return new WaitForSeconds(2.0f);
            
            conversationJeAndBa.canShowConversationEvent = true;
            conversationJeAndBa.showConversation(string.Empty);

            // Same wait as before, now for the second dialogue; the rebels' fire clips only start
            // once it has closed.
            while (!_playerComponent.canMove)
            {
                yield return new WaitForEndOfFrame();
            }
            jelenaWar.Play("JelenaRebel_fire");
            baldwinWar.Play("villagerRebel_fire!");
            _playerComponent.setCanMove(false);
            // Soldiers switch to the surprised clip with sound index 1 while the carriage fire
            // clip is still a second away.
            for (int i = 0; i < soilderAnims.Count; i++)
            {
                soilderAnims[i].Play("SoldierReal_surprised");
                soilderAnims[i].GetComponent<WordEntitySounds>().play(WordEntityState.APPEAR, 1);
            }
            yield return new WaitForSeconds(1.0f);
            // The cannon clip is given 0.2 s before the carriage returns to idle.
            _carriageAnim.Play("Carruage_cannonFire");

            yield return new WaitForSeconds(0.2f);
            _carriageAnim.Play("Carruage_idle");

            // Centres the camera on the carriage while it is still its child, since localPosition
            // is relative to the parent; z is kept.
            _camera.transform.localPosition = new Vector3(0.0f, 0.0f, _camera.transform.localPosition.z);

            eventsMusicController.changeMusic("JelenaBaldwinFinal");

            // Reparents the camera to the carriage's root so it stops following the carriage;
            // Unity keeps the world position on this kind of reparenting, so the view does not
            // jump.
            _camera.transform.parent = carriage.root;

           
            // Shakes the camera by up to 5 units on x and y for 1.5 s; the picture falls 0.75 s
            // into the shake.
            iTween.ShakePosition(_camera.gameObject, new Vector3(5.0f, 5.0f, 0.0f), 1.5f);

            yield return new WaitForSeconds(0.75f);

            // Target is 170 units below the picture's current position. The move and the 11 degree
            // z rotation both take 0.3 s with linear easing, so they finish together.
            Vector3 tempVectorPicture = new Vector3(pictureKing.transform.position.x, pictureKing.transform.position.y - 170.0f, pictureKing.transform.position.z);
            Vector3 tempRotation = new Vector3(0.0f, 0.0f, 11.0f);

            iTween.RotateTo(pictureKing, iTween.Hash("rotation", tempRotation, "time", 0.3f, "easetype", iTween.EaseType.linear));
            iTween.MoveTo(pictureKing, iTween.Hash("position", tempVectorPicture, "time", 0.3f, "easetype", iTween.EaseType.linear));
            pictureKing.GetComponent<WordEntitySounds>().play(WordEntityState.DYING, 1);
          
            // After the second dialogue is opened, the coroutine ends without waiting for it.
            yield return new WaitForSeconds(0.75f);

            secondConversation.canShowConversationEvent = true;
            secondConversation.showConversation(string.Empty);
        }

        /// <summary>
        /// Fills the same cached fields that initConversation uses, so it can run without that
        /// method; the player is locked before the walk starts.
        /// </summary>
        public void rewardCallFunction()
        {
            _gameController = GameController.instance;
            _playerComponent = _gameController.playerComponent;
            _playerTransform = _playerComponent.transform;
            _camera = Camera.main.transform;
            _playerComponent.setCanMove(false);
            StartCoroutine(enterTheCastle());
        }

        private IEnumerator enterTheCastle()
        {
            float distCarriage = 0.0f;
            float initPos = _playerTransform.position.x;

            _playerComponent.animationManager.play("Walk", null);
            // Walks the player 1500 units right at 200 units per second, about 7.5 s, keeping y
            // and z.
            while (_playerTransform.position.x < initPos + 1500.0f)
            {
                distCarriage = _playerTransform.position.x + 200.0f * Time.deltaTime;
                _playerTransform.localPosition = new Vector3(distCarriage, _playerTransform.position.y, _playerTransform.position.z);

                yield return new WaitForEndOfFrame();
            }
            _playerComponent.setCanMove(false);
        }

        /// <summary>
        /// Caches the player, the camera, the jester's animator and the fade overlay object from
        /// the main camera's Fade component, then starts the king sequence.
        /// </summary>
        public void rewardCallFunctionKing()
        {
            _gameController = GameController.instance;
            _playerComponent = _gameController.playerComponent;
            _playerTransform = _playerComponent.transform;
            _camera = Camera.main.transform;
            _playerComponent.setCanMove(false);
            _jesterAnim = specialJester.GetComponentInChildren<Animator>();
            _wallBlack = _camera.GetComponent<Fade>().blackFade.gameObject;
            StartCoroutine(enterTheCastleKing());
        }
        private IEnumerator enterTheCastleKing()
        {
            float distSoldier = 0.0f, distHaimrik = 0.0f, distJester = 0.0f;
            float initPosH = _playerTransform.position.x;
            _playerComponent.animationManager.play("Walk", null);
            soilderAnims[0].Play("WalkTown");
            soilderAnims[1].Play("WalkTown");
            // GameObject.Find returns null when no active object has this exact name, so the
            // objective UI clone has to exist and be active when the sequence starts.
            GameObject.Find("CurrentObjectiveUI(Clone)").SetActive(false);
            // Moves the player, the soldier group and the jester right together at 200 units per
            // second until the player is 1650 units on, about 8.25 s. The soldier and jester get
            // fixed local y and z each frame: 0 and 0 for the soldiers, 30 and 0 for the jester.
            while (_playerTransform.position.x < initPosH + 1650.0f)
            {
                distHaimrik = _playerTransform.position.x + 200.0f * Time.deltaTime;
                _playerTransform.localPosition = new Vector3(distHaimrik, _playerTransform.position.y, _playerTransform.position.z);

                distSoldier = soldierMove.position.x + 200.0f * Time.deltaTime;
                soldierMove.localPosition = new Vector3(distSoldier, 0.0f, 0.0f);
                distJester = specialJester.position.x + 200.0f * Time.deltaTime;
                specialJester.localPosition = new Vector3(distJester, 30.0f, 0.0f);

                // If the player's animation has fallen back to Idle during the walk, the walk
                // clips are restarted on the player and on soldiers 0 and 1.
                if (_playerComponent.animationManager.currentAnimation == "Idle")
                {
                    _playerComponent.animationManager.play("Walk", null);
                    soilderAnims[0].Play("WalkTown");
                    soilderAnims[1].Play("WalkTown");
                }
                yield return new WaitForEndOfFrame();
            }

            _playerComponent.animationManager.play("Idle", null);
            soilderAnims[0].Play("Idle");
            soilderAnims[1].Play("Idle");
            _playerComponent.setCanMove(false);
            // Clears isHorizontal on MoveCamereTown, then pans the camera 450 units right over 2
            // s; the dialogue opens after 1.5 s, while the pan is still running.
            _camera.GetComponent<MoveCamereTown>().isHorizontal = false;
            iTween.MoveTo(_camera.gameObject, new Vector3(_camera.position.x + 450.0f, _camera.position.y, _camera.position.z), 2.0f);
            yield return new WaitForSeconds(1.5f);


            conversationJeAndBa.canShowConversationEvent = true;
            conversationJeAndBa.showConversation(string.Empty);

            while (!_playerComponent.canMove)
            {
                yield return new WaitForEndOfFrame();
            }
            _playerComponent.setCanMove(false);

            yield return new WaitForSeconds(1.5f);
            // Soldier 2's attack sound and a 1.5 s camera shake start together, just before the
            // jester's run.
            soilderAnims[2].GetComponent<WordEntitySounds>().play(WordEntityState.ATTACK, 0);
            iTween.ShakePosition(_camera.gameObject, new Vector3(5.0f, 5.0f, 0.0f), 1.5f);
            // Takes a new start point at the jester's x and runs it 1600 units right at 500 units
            // per second, about 3.2 s.
            distJester = 0.0f;
            initPosH = specialJester.position.x;
            _jesterAnim.Play("Jester_run");
            while (specialJester.position.x < initPosH + 1600.0f)
            {
                distJester = specialJester.position.x + 500.0f * Time.deltaTime;
                specialJester.localPosition = new Vector3(distJester, 30.0f, 0.0f);

                yield return new WaitForEndOfFrame();
            }
            // A negative x scale mirrors the jester to face back the way it came; scale is set to
            // positive 100 again near the end of the sequence.
            _jesterAnim.transform.localScale = new Vector3(-100.0f, 100.0f, 100.0f);
            _jesterAnim.Play("Jester_scared");
            _jesterAnim.GetComponent<WordEntitySounds>().play(WordEntityState.TURN, 0);
            secondConversation.canShowConversationEvent = true;
            secondConversation.showConversation(string.Empty);

            while (!_playerComponent.canMove)
            {
                yield return new WaitForEndOfFrame();
            }

            _playerComponent.setCanMove(false);
            distSoldier = 0.0f;
            initPosH = soldierMove.position.x;
            soilderAnims[0].Play("Run");
            // Soldiers 0 and 1 are mirrored by negating their current x scale, so they face left
            // for the run back.
            soilderAnims[0].transform.localScale = new Vector3(-soilderAnims[0].transform.localScale.x, soilderAnims[0].transform.localScale.y, soilderAnims[0].transform.localScale.z);
            soilderAnims[1].Play("Run");
            soilderAnims[1].transform.localScale = new Vector3(-soilderAnims[1].transform.localScale.x, soilderAnims[1].transform.localScale.y, soilderAnims[1].transform.localScale.z);

            // Runs the soldier group 550 units left at 500 units per second, about 1.1 s.
            while (soldierMove.position.x > initPosH - 550.0f)
            {
                distSoldier = soldierMove.position.x - 500.0f * Time.deltaTime;
                soldierMove.localPosition = new Vector3(distSoldier, 0.0f, 0.0f);

                yield return new WaitForEndOfFrame();
            }
            soilderAnims[0].Play("Idle");
            soilderAnims[1].Play("Idle");

            _jesterAnim.Play("Jester_lol");
            _jesterAnim.GetComponent<WordEntitySounds>().play(WordEntityState.TURN, 1);

            yield return new WaitForSeconds(0.5f);

            // Sets the overlay material to opaque white, then toggles the object every 0.05 s to
            // flash. It is left on for 0.25 s, which hides the switch to the new poses, and is
            // turned off after them.
            _camera.GetComponent<Fade>().blackFade.material.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            _wallBlack.SetActive(true);
            yield return new WaitForSeconds(0.05f);
            _wallBlack.SetActive(false);
            yield return new WaitForSeconds(0.05f);
            _wallBlack.SetActive(true);
            yield return new WaitForSeconds(0.05f);
            _wallBlack.SetActive(false);
            yield return new WaitForSeconds(0.05f);
            _wallBlack.SetActive(true);
            yield return new WaitForSeconds(0.25f);
            _jesterAnim.Play("JesterRoom_idle");
            soilderAnims[2].Play("ElitSoilder_copperDying2");
            soilderAnims[2].GetComponent<WordEntitySounds>().play(WordEntityState.DYING, 0);
            soilderAnims[3].Play("ElitSoilder_copperDying1");
            soilderAnims[5].Play("KingUdolf_surprised");
            _playerComponent.animationManager.play("Haimrik_HorseReaction", null);
            _wallBlack.SetActive(false);

            // The music change and the third dialogue come straight after the flash, with no wait.
            eventsMusicController.changeMusic("killKing");

            thirdConversation.canShowConversationEvent = true;
            thirdConversation.showConversation(string.Empty);

            while (!_playerComponent.canMove)
            {
                yield return new WaitForEndOfFrame();
            }
            _playerComponent.setCanMove(false);
            _jesterAnim.Play("Jester_drop");
            _jesterAnim.GetComponent<WordEntitySounds>().play(WordEntityState.TURN, 1);

            yield return new WaitForSeconds(1.1f);
            // The stick appears 1.1 s after the drop clip starts.
            stickJester.SetActive(true);
            yield return new WaitForSeconds(0.5f);

            soilderAnims[5].Play("KingUdolf_scaryIdle");
            _playerComponent.animationManager.play("Idle", null);

            distJester = 0.0f;
            initPosH = specialJester.position.x;
            _jesterAnim.Play("Jester_menaceWalk");
            // The jester walks 150 units right at 200 units per second, about 0.75 s.
            while (specialJester.position.x < initPosH + 150.0f)
            {
                distJester = specialJester.position.x + 200.0f * Time.deltaTime;
                specialJester.localPosition = new Vector3(distJester, 30.0f, 0.0f);

                yield return new WaitForEndOfFrame();
            }
            _jesterAnim.Play("Jester_menaceIdle");
            fourConversation.canShowConversationEvent = true;
            fourConversation.showConversation(string.Empty);

            while (!_playerComponent.canMove)
            {
                yield return new WaitForEndOfFrame();
            }

            _playerComponent.setCanMove(false);
            _jesterAnim.Play("Jester_toCopper");
            _jesterAnim.GetComponent<WordEntitySounds>().play(WordEntityState.TURN, 2);
            yield return new WaitForSeconds(1.2f);
            clothesJester.SetActive(true);
            yield return new WaitForSeconds(0.8f);

            fiveConversation.canShowConversationEvent = true;
            fiveConversation.showConversation(string.Empty);

            while (!_playerComponent.canMove)
            {
                yield return new WaitForEndOfFrame();
            }
            _playerComponent.setCanMove(false);
            // moveKing runs alongside the rest of this coroutine, moving the parents of indices 4
            // and 5 until _moveKing is cleared 2.5 s later.
            StartCoroutine(moveKing());
            

            _jesterAnim.Play("Jester_mask");
            _jesterAnim.GetComponent<WordEntitySounds>().play(WordEntityState.TURN, 3);
            _playerComponent.animationManager.play("Haimrik_HorseReaction", null);
            // Child 1 of the jester is hidden during the mask clip and shown again after the
            // jester is moved.
            specialJester.GetChild(1).gameObject.SetActive(false);
            yield return new WaitForSeconds(2.5f);
            // The animator object is disabled while the jester is moved to local x 1950 and
            // enabled before Jester_maskIdle is played.
            _jesterAnim.gameObject.SetActive(false);
            // Clearing the flag here ends moveKing before the king is given the next clips and
            // movement below.
            _moveKing = false;
            specialJester.transform.localPosition = new Vector3(1950.0f, 30.0f, specialJester.transform.localPosition.z);
            _jesterAnim.gameObject.SetActive(true);
            _jesterAnim.Play("Jester_maskIdle");
            specialJester.GetChild(1).gameObject.SetActive(true);
            soilderAnims[5].Play("KingUdolf_cutedIdle");
            yield return new WaitForSeconds(0.2f);
            soilderAnims[4].Play("KingCape_cuting");
            yield return new WaitForSeconds(0.5f);
            _playerComponent.animationManager.play("Haimrik_idleAngry", null);

            distJester = 0.0f;
            // Walks the parent of index 5 400 units right at 100 units per second, about 4 s.
            initPosH = soilderAnims[5].transform.parent.localPosition.x;
            soilderAnims[5].Play("KingUdolf_cutedWalk");

            while (soilderAnims[5].transform.parent.localPosition.x < initPosH + 400.0f)
            {
                distJester = soilderAnims[5].transform.parent.localPosition.x + 100.0f * Time.deltaTime;
                soilderAnims[5].transform.parent.localPosition = new Vector3(distJester, soilderAnims[5].transform.parent.localPosition.y, soilderAnims[5].transform.parent.localPosition.z);
                yield return new WaitForEndOfFrame();
            }
            // Stores the field of view and camera local position so the close-up can be undone;
            // both are restored after the fall.
            float tempCameraFieldView = Camera.main.fieldOfView;
            Camera.main.fieldOfView = 51.0f;
            Vector3 tempCameraPos = _camera.localPosition;
            _camera.localPosition = new Vector3(4716.0f, 2.0f, 0.0f);
            // Wind is set to full volume scaled by the effects setting, on both the stored clip
            // data and the AudioSource; with volEffect 0.8 both become 0.8.
            windSound.getListAudios(0).audioClipData.volume = 1.0f * SoundController.Instance.volEffect;
            windSound.GetComponent<AudioSource>().volume = 1.0f * SoundController.Instance.volEffect;
            windSound.transform.localPosition = new Vector2(1200, -178);
            yield return new WaitForSeconds(1.0f);
            soilderAnims[5].Play("KingUdolf_cutedIdle");

            distJester = 0.0f;
            initPosH = soilderAnims[6].transform.parent.localPosition.x;
            soilderAnims[6].Play("KingUdolf_cutedWalk");

            // Walks index 6 450 units, starts FallFlowe on index 7, then walks 120 more units
            // before the fall clip; at 100 units per second the flower starts 1.2 s before the
            // fall.
            while (soilderAnims[6].transform.parent.localPosition.x < initPosH + 450.0f)
            {
                distJester = soilderAnims[6].transform.parent.localPosition.x + 100.0f * Time.deltaTime;
                soilderAnims[6].transform.parent.localPosition = new Vector3(distJester, soilderAnims[6].transform.parent.localPosition.y, soilderAnims[6].transform.parent.localPosition.z);
                yield return new WaitForEndOfFrame();
            }
            soilderAnims[7].Play("FallFlowe");
            while (soilderAnims[6].transform.parent.localPosition.x < initPosH + 570.0f)
            {
                distJester = soilderAnims[6].transform.parent.localPosition.x + 100.0f * Time.deltaTime;
                soilderAnims[6].transform.parent.localPosition = new Vector3(distJester, soilderAnims[6].transform.parent.localPosition.y, soilderAnims[6].transform.parent.localPosition.z);
                yield return new WaitForEndOfFrame();
            }
            soilderAnims[6].Play("KingUdolf_cutedFall");

            yield return new WaitForSeconds(4.0f);

            iTween.ShakePosition(_camera.gameObject, new Vector3(2.5f, 2.5f, 0.0f), 0.8f);

            yield return new WaitForSeconds(1.0f);

            // Hides the whole object under index 5's parent before the camera and wind are put
            // back.
            soilderAnims[5].transform.parent.gameObject.SetActive(false);

            _jesterAnim.transform.localScale = new Vector3(100.0f, 100.0f, 100.0f);
            Camera.main.fieldOfView = tempCameraFieldView;
            _camera.localPosition = tempCameraPos;

            // Lowers the wind to 0.5 times the effects volume on the clip data and 0.75 on the
            // AudioSource, and moves it to local x 1800.
            windSound.getListAudios(0).audioClipData.volume = 0.5f * SoundController.Instance.volEffect;
            windSound.GetComponent<AudioSource>().volume = 0.75f * SoundController.Instance.volEffect;
            windSound.transform.localPosition = new Vector2(1800, -178);
            yield return new WaitForSeconds(1.0f);
            

            sixConversation.canShowConversationEvent = true;
            sixConversation.showConversation(string.Empty);

            while (!_playerComponent.canMove)
            {
                yield return new WaitForEndOfFrame();
            }
            _playerComponent.setCanMove(false);
            // Passes changeCs to the camera Fade's startFade, which is how this sequence reaches
            // the boss fight scene.
            _camera.GetComponent<Fade>().startFade(false, 5.0f, 0.0f, changeCs, null);
        }
        /// <summary>
        /// Runs in parallel with enterTheCastleKing, moving the parents of indices 5 and 4 right at
        /// 50 units per second each frame while _moveKing is true. If the flag is already false,
        /// the walk clip is set but nothing moves.
        /// </summary>
        private IEnumerator moveKing()
        {
            float distJester = 0.0f;
            soilderAnims[5].Play("KingUdolf_scaryWalk");
            while (_moveKing)
            {
                distJester = soilderAnims[5].transform.parent.localPosition.x + 50.0f * Time.deltaTime;
                soilderAnims[5].transform.parent.localPosition = new Vector3(distJester, soilderAnims[5].transform.parent.localPosition.y, soilderAnims[5].transform.parent.localPosition.z);
                distJester = soilderAnims[4].transform.parent.localPosition.x + 50.0f * Time.deltaTime;
                soilderAnims[4].transform.parent.localPosition = new Vector3(distJester, soilderAnims[4].transform.parent.localPosition.y, soilderAnims[4].transform.parent.localPosition.z);

                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// Loads the scene asynchronously by name; the name has to be in the build's scene list.
        /// </summary>
        private void changeCs()
        {
            SceneManager.LoadSceneAsync("WordStage_X_CooperBossFight_1");
        }
    }
}
