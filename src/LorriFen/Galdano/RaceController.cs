/*
 * Runs a race minigame between the player and a RaceNpc runner. Enabling the component starts a
 * 3-second countdown that keeps the player locked and facing left. It then frees the player and
 * calls startRace 2 s later, which starts the NPC, shows five obstacles, hides three doors and
 * starts a timer that drops the obstacles one after another. RaceNpc calls endRace when it
 * finishes. endRace unlocks the achievement, shows the doors again and plays a win or loss
 * reaction chosen by _haimrikWin before the closing conversation.
 */
using UnityEngine;
using System.Collections;


using System.Collections.Generic;


namespace LorriFen.Galdano
{
    public class RaceController : MonoBehaviour
    {
        public Player player;
        public RaceNpc raceNpc;
        public Rigidbody2D pigHead;
        public Rigidbody2D banana;
        public Rigidbody2D shield;
        public Rigidbody2D birdCage;
        public Rigidbody2D pumpkin;
        public TextMesh couting;
        public ConversationController _conversationRace;
        public AchievementsController _achievementsController;
        public MusicEventController musicEvent;
        public float pigHeadDeltaTime;
        public float bananaDeltaTime;
        public float shieldDeltaTime;
        public float cageDeltaTime;
        public float pumpkinDeltaTime;
        public GameObject doorPet;
        public GameObject doorBlack;
        public GameObject doorGaldano;
        public GameObject spriteDirection;
        private bool _canMovePlayer;
        private Animator _directionAnim;
        public Color changeColor;
        private WordEntitySounds _soundController;

        /// <summary>
        /// Set by doFinalAnimation when the NPC had not yet reached its finish turn. It is never
        /// cleared, so it keeps its value for any later race on this instance.
        /// </summary>
        private bool _haimrikWin;

        /// <summary>
        /// Obstacles start hidden and are shown only by enableRaceElements.
        /// </summary>
        void Start()
        {
            pigHead.gameObject.SetActive(false);
            banana.gameObject.SetActive(false);
            shield.gameObject.SetActive(false);
            birdCage.gameObject.SetActive(false);
            pumpkin.gameObject.SetActive(false);
            _conversationRace.GetComponent<TownNPC>().init(null);
            _soundController = GetComponent<WordEntitySounds>();



        }

        /// <summary>
        /// OnEnable runs before Start the first time, which is why coutingDown fetches the sound
        /// controller itself if it is still null. The coroutine is started by its name as a string,
        /// so renaming it breaks this call.
        /// </summary>
        private void OnEnable()
        {
            StartCoroutine("coutingDown");
            player.setCanMove(false);
        }

        IEnumerator coutingDown()
        {

            // Makes the player face left by flipping its x scale, but only when it is not already
            // marked as facing left, so the flip is never applied twice.
            if (!(player.GetComponent<Player>().isLeft))
            {
                Vector3 temp = player.transform.localScale;
                temp.x *= -1;
                player.transform.localScale = temp;
                player.GetComponent<Player>().isLeft = true;
            }


            couting.gameObject.SetActive(true);

            couting.fontSize = 100;
            couting.GetComponent<MeshRenderer>().material.color = new Color32(107, 9, 9, 255);

            int cont = 3;
            couting.text = cont.ToString();
            player.setCanMove(false);

            if (_soundController == null)
            {
                _soundController = GetComponent<WordEntitySounds>();
            }
            _soundController.play(WordEntityState.TURN);

            // Counts 3, 2, 1, 0 with a tick sound each second and locks the player again on each
            // step; the whole loop takes 3 s.
            while (cont > 0)
            {
                player.setCanMove(false);
                yield return new WaitForSeconds(1f);

                player.setCanMove(false);
                _soundController.play(WordEntityState.TURN);
                cont--;
                couting.text = cont.ToString();
            }
            // Shifts the label 55 units left before showing the localized go text from the
            // PresentInTown node.
            couting.transform.localPosition = new Vector2(couting.transform.localPosition.x - 55f, couting.transform.localPosition.y);
            couting.text = GameController.locationExtraNode["PresentInTown"]["go"];
            _soundController.play(WordEntityState.APPEAR);
            musicEvent.changeMusic("CarreraBaldwin");

            player.lockLeft = false;
            player.setCanMove(true);
            player.canJump = true;
            player.detectCollision.stopMovement = false;
            // startRace runs 2 s after go, called by method name. In the meantime the label is
            // hidden at 0.5 s and the direction arrow plays.
            Invoke("startRace", 2);

            yield return new WaitForSeconds(.5f);
            couting.gameObject.SetActive(false);
            //Child sprite to direcction
            spriteDirection.SetActive(true);
            spriteDirection.SetActive(true);
            _directionAnim = spriteDirection.GetComponent<Animator>();
            _directionAnim.Play("ArrowGo");
        }


        public void startRace()
        {
            spriteDirection.SetActive(false);
            _directionAnim.gameObject.SetActive(false);
            couting.text = string.Empty;
            couting.gameObject.SetActive(false);
            raceNpc.startRunning();

            enableRaceElements(true);
            doorBlack.SetActive(false);
            doorPet.SetActive(false);
            doorGaldano.SetActive(false);
        }

        /// <summary>
        /// Called by RaceNpc when it finishes. The achievement is unlocked whoever won.
        /// </summary>
        public void endRace()
        {
            StartCoroutine(finalRace());
            _achievementsController.achievementUnlocked();
            doorBlack.SetActive(true);
            doorPet.SetActive(true);
            doorGaldano.SetActive(true);
        }

        IEnumerator finalRace()
        {
            Player _playerComponent = FindObjectOfType<Player>();
            // A win plays a 3 s celebration and a loss a 2.2 s sad animation; both then go to idle
            // and the race conversation. The NPC's final animation waits for that conversation to
            // release the player.
            if (_haimrikWin)
            {
                _playerComponent.animationManager.play("Celebration");
                yield return new WaitForSeconds(3);
            }
            else
            {
                _playerComponent.animationManager.play("Haimrik_sad");

                yield return new WaitForSeconds(2.2f);
            }

            _playerComponent.animationManager.play("Idle");
            _conversationRace.canShowConversationEvent = true;
            _conversationRace.showConversation(string.Empty);


            raceNpc.endRaceEvent();

        }

        /// <summary>
        /// Shows or hides all five obstacles. Only showing them starts the drop timer, and hiding
        /// them does not stop a timer already running.
        /// </summary>
        public void enableRaceElements(bool option)
        {
            pigHead.gameObject.SetActive(option);
            banana.gameObject.SetActive(option);
            shield.gameObject.SetActive(option);
            birdCage.gameObject.SetActive(option);
            pumpkin.gameObject.SetActive(option);

            if (option)
            {
                StartCoroutine("obstacleActivationTimer");
            }
        }

        /// <summary>
        /// Releases each obstacle by turning off isKinematic, then plays a hurt sound 0.4 s later.
        /// That 0.4 s is taken off the next delay, so each delta is the time between releases. With
        /// pigHeadDeltaTime 1 and bananaDeltaTime 2, the pig head drops at 1 s, its sound plays at
        /// 1.4 s and the banana drops at 3 s.
        /// </summary>
        IEnumerator obstacleActivationTimer()
        {
            yield return new WaitForSeconds(pigHeadDeltaTime);
            pigHead.isKinematic = false;
            pigHead.GetComponent<ColorChanger>().startChangeColor(changeColor, 3f);
            StartCoroutine(setKinematicTrue(pigHead, 3f));
            yield return new WaitForSeconds(.4f);
            _soundController.play(WordEntityState.HURT);
            yield return new WaitForSeconds(bananaDeltaTime - .4f);
            banana.isKinematic = false;
            banana.GetComponent<ColorChanger>().startChangeColor(changeColor, 3f);
            StartCoroutine(setKinematicTrue(banana, 3f));
            yield return new WaitForSeconds(.4f);
            _soundController.play(WordEntityState.HURT);
            yield return new WaitForSeconds(shieldDeltaTime - .4f);
            shield.isKinematic = false;
            shield.GetComponent<ColorChanger>().startChangeColor(changeColor, 3f);
            StartCoroutine(setKinematicTrue(shield, 3f));
            yield return new WaitForSeconds(.4f);
            _soundController.play(WordEntityState.HURT);
            yield return new WaitForSeconds(cageDeltaTime - .4f);
            birdCage.isKinematic = false;
            birdCage.GetComponent<ColorChanger>().startChangeColor(changeColor, 3f);
            StartCoroutine(setKinematicTrue(birdCage, 3f));
            yield return new WaitForSeconds(.4f);
            _soundController.play(WordEntityState.HURT);
            yield return new WaitForSeconds(pumpkinDeltaTime - .4f);
            pumpkin.isKinematic = false;
            pumpkin.GetComponent<ColorChanger>().startChangeColor(changeColor, 3f);
            StartCoroutine(setKinematicTrue(pumpkin, 3f));
            yield return new WaitForSeconds(.4f);
            _soundController.play(WordEntityState.HURT);
        }

        /// <summary>
        /// Three seconds after release, stops the obstacle and lowers its gravityScale to 5.
        /// isKinematic stays false, so it keeps falling slowly.
        /// </summary>
        IEnumerator setKinematicTrue(Rigidbody2D obstacle, float time)
        {
            yield return new WaitForSeconds(time);
            obstacle.velocity = Vector2.zero;
            obstacle.gravityScale = 5;
        }

        /// <summary>
        /// Two hurt sounds for the NPC's pumpkin fall: one with argument 1 at once, and a second
        /// 0.4 s later.
        /// </summary>
        public void soundBaldwinFall()
        {
            _soundController.play(WordEntityState.HURT, 1);
            Invoke("soundBaldwinFallFloor", 0.4f);
        }

        private void soundBaldwinFallFloor()
        {
            _soundController.play(WordEntityState.HURT);
        }

        /// <summary>
        /// Marks a player win only if the NPC has not yet reached its finish point at x 1646.
        /// </summary>
        public void doFinalAnimation()
        {
            if (!raceNpc.isFinishHaimrik)
            {
                _haimrikWin = true;
            }
        }
    }
}
