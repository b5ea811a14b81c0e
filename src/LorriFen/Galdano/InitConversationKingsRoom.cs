/*
 * Runs the king's-room cutscene as a chain of coroutines, where each finished step starts the next
 * through a moveFromTo callback or a direct call. initKingsRoom opens the first conversation, and
 * secuenceProgramed freezes the player and starts the chain. The chain walks masamba, has cooper
 * jump onto him, cuts the camera to witter's climb and fall, returns the camera, then runs masamba
 * off-screen and opens secondConversation. changeScreenWitter stores the camera field of view and
 * position that changeScreenHaimrik restores, so those two must run in that order.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace LorriFen.Galdano
{
    public class InitConversationKingsRoom : MonoBehaviour
    {
        public Player player;
        public ConversationController secondConversation;
        public Animator solider1;
        public Animator solider2;
        public Animator cooper;
        public Animator masamba;
        public Animator kingCape;
        public Animator grypholw;
        public Animator witter;
        public WordEntitySounds windSound;

        private float _initFOV;
        private Vector3 _initCameraPos;

        /// <summary>
        /// Sets the opening poses each time the object is enabled, before any scripted step.
        /// </summary>
        private void OnEnable()
        {
            solider1.Play("ElitSoilder_copperDead1");
            solider2.Play("ElitSoilder_copperDead2");
            kingCape.Play("KingCape_cuted");
            witter.Play("Witter_idleB");
        }

        public void initKingsRoom()
        {
            cooper.Play("Idle");
            masamba.Play("Idle");
            windSound.play(WordEntityState.APPEAR, 0);
            player.GetComponentInChildren<SkinManager>().changeValidate(true);
            // The first conversation comes from the ConversationController on this same object,
            // and canShowConversationEvent is raised before showConversation is called.
            ConversationController cc = GetComponent<ConversationController>();
            cc.canShowConversationEvent = true;
            cc.showConversation(string.Empty);
        }

        public void secuenceProgramed()
        {
            Debug.Log("---secuenceProgramed---");
            player.setCanMove(false);
            StartCoroutine(cutHand());
        }

        /// <summary>
        /// Keeps a constant speed by turning it into a Lerp fraction per physics step: step = speed
        /// / distance * fixedDeltaTime. Example: 520 units at 150 with fixedDeltaTime 0.02 gives
        /// about 0.0058 per step, roughly 174 steps or 3.5 seconds. With zero distance the step is
        /// infinite, so t passes 1 on the first pass and Lerp clamps to posEnd. endAction runs
        /// once, after the final snap.
        /// </summary>
        private IEnumerator moveFromTo(Transform objectMove, Vector3 posStart, Vector3 posEnd, float speed, Action endAction = null)
        {
            objectMove.position = posStart;
            var step = (speed / (posStart - posEnd).magnitude) * Time.fixedDeltaTime;
            var t = 0f;
            while (t <= 1f)
            {
                t += step;
                objectMove.position = Vector3.Lerp(posStart, posEnd, t);
                yield return new WaitForFixedUpdate();
            }
            objectMove.position = posEnd; //Without this, the object will (may) stop a little short
            if (endAction != null)
            {
                endAction();
            }
        }

        private IEnumerator cutHand()
        {
            cooper.Play("Copper_cutHand");
            yield return new WaitForSeconds(4f);
            masamba.Play("Masamba_walk");
            // Each target is computed from the current position, so every walk is relative to
            // where the previous step ended.
            StartCoroutine(moveFromTo(masamba.transform.parent, masamba.transform.parent.position, new Vector3(masamba.transform.parent.position.x + 520f, masamba.transform.parent.position.y, masamba.transform.parent.position.z), 150f, lickBlood));
        }

        private void lickBlood()
        {
            masamba.Play("Masamba_preLick");
            StartCoroutine(moveToCooper());
        }

        private IEnumerator moveToCooper()
        {
            yield return new WaitForSeconds(4f);
            // A speed of -1 plays the preLick clip backwards for 0.3 seconds before normal speed
            // resumes.
            masamba.speed = -1;
            masamba.Play("Masamba_preLick");
            yield return new WaitForSeconds(0.3f);
            masamba.speed = 1;
            masamba.Play("Masamba_walk");
            StartCoroutine(moveFromTo(masamba.transform.parent, masamba.transform.parent.position, new Vector3(masamba.transform.parent.position.x + 450f, masamba.transform.parent.position.y, masamba.transform.parent.position.z), 150f, turnAroundMasamba));
        }

        private void turnAroundMasamba()
        {
            masamba.Play("Idle");
            masamba.transform.localScale = new Vector3(-1f * masamba.transform.localScale.x, masamba.transform.localScale.y, masamba.transform.localScale.z);
            StartCoroutine(cooperJumpToMasamba());
        }

        private IEnumerator cooperJumpToMasamba()
        {
            yield return new WaitForSeconds(1.5f);
            player.animationManager.play("Haimrik_masambaReaction");
            cooper.Play("Copper_jumpMasamba");
            StartCoroutine(moveFromTo(cooper.transform.parent, cooper.transform.parent.position, new Vector3(cooper.transform.parent.position.x - 80f, cooper.transform.parent.position.y + 100f, cooper.transform.parent.position.z), 200f, null));
            yield return new WaitForSeconds(0.3f);
            // An animation speed of 0 holds the player's reaction pose until changeScreenHaimrik
            // sets it back to 1.
            player.animationManager.setSpeedAnimation(0f);
            yield return new WaitForSeconds(0.7f);
            cooper.Play("Copper_idleMasamba");
            // Putting cooper's holder under masamba's first child makes cooper follow every later
            // masamba move and be hidden with him in disapearCooper.
            cooper.transform.parent.parent = masamba.transform.GetChild(0);
            yield return new WaitForSeconds(2.5f);
            changeScreenWitter();
        }

        private void changeScreenWitter()
        {
            _initFOV = Camera.main.fieldOfView;
            _initCameraPos = Camera.main.transform.localPosition;
            Camera.main.fieldOfView = 51;
            Camera.main.transform.localPosition = new Vector3(4950, 2, 0);
            // Wind volume is set on both the clip data and the AudioSource, scaled by the effects
            // volume: 1 here and 0.75 on return.
            windSound.getListAudios(0).audioClipData.volume = 1 * SoundController.Instance.volEffect;
            windSound.GetComponent<AudioSource>().volume = 1 * SoundController.Instance.volEffect;
            windSound.transform.localPosition = new Vector2(1300f, -178f);
            witter.Play("Witter_climb");
            grypholw.Play("Gryphowl_idleFly");
            StartCoroutine(moveFromTo(witter.transform.parent, witter.transform.parent.position, new Vector3(witter.transform.parent.position.x - 1140f, witter.transform.parent.position.y + 1780f, witter.transform.parent.position.z), 800f, witterFall));
        }

        private void witterFall()
        {
            witter.Play("Witter_falling");
            // The fall moves witter itself rather than its parent, as the climb did, and the later
            // walk does the same.
            StartCoroutine(moveFromTo(witter.transform, witter.transform.position, new Vector3(witter.transform.position.x, witter.transform.position.y - 868, witter.transform.position.z), 800f, witterFallEnd));
        }

        private void witterFallEnd()
        {
            witter.transform.position = new Vector3(witter.transform.position.x, witter.transform.position.y + 50f, witter.transform.position.z);
            witter.Play("Witter_fallend");
            StartCoroutine(witterWalkToRoom());
        }

        private IEnumerator witterWalkToRoom()
        {
            yield return new WaitForSeconds(1.10f);
            witter.Play("Witter_walkA");
            StartCoroutine(moveFromTo(witter.transform, witter.transform.position, new Vector3(witter.transform.position.x - 550f, witter.transform.position.y, witter.transform.position.z), 200f, changeScreenHaimrik));
        }

        private void changeScreenHaimrik()
        {
            Camera.main.fieldOfView = _initFOV;
            Camera.main.transform.localPosition = _initCameraPos;
            windSound.getListAudios(0).audioClipData.volume = 0.75f * SoundController.Instance.volEffect;
            windSound.GetComponent<AudioSource>().volume = 0.75f * SoundController.Instance.volEffect;
            windSound.transform.localPosition = new Vector2(2200f, -178f);
            player.animationManager.setSpeedAnimation(1f);
            player.animationManager.play("Idle");
            // Scale and position are set to fixed values, so witter's place in the return shot
            // does not depend on where the fall and walk ended.
            witter.transform.localScale = new Vector3(-100f, 100f, 1f);
            witter.transform.position = new Vector3(2500, -342, witter.transform.position.z);
            witter.Play("Witter_idleB");
            StartCoroutine(runCooper());
        }

        private IEnumerator runCooper()
        {
            yield return new WaitForSeconds(2f);
            // Each flip negates scale x, so the second flip one second later restores the facing
            // set in changeScreenHaimrik.
            witter.transform.localScale = new Vector3(-1f * witter.transform.localScale.x, witter.transform.localScale.y, witter.transform.localScale.z);
            witter.speed = 1.5f;
            witter.Play("Witter_alert");
            masamba.Play("Run");
            player.animationManager.play("Haimrik_masambaReaction");
            // 3000 units at 800 per second take about 3.75 seconds before disapearCooper fires, so
            // the two one-second waits below finish first.
            StartCoroutine(moveFromTo(masamba.transform.parent, masamba.transform.parent.position, new Vector3(masamba.transform.parent.position.x - 3000, masamba.transform.parent.position.y, masamba.transform.parent.position.z), 800, disapearCooper));
            yield return new WaitForSeconds(1f);
            witter.transform.localScale = new Vector3(-1f * witter.transform.localScale.x, witter.transform.localScale.y, witter.transform.localScale.z);
            witter.Play("Witter_idleB");
            yield return new WaitForSeconds(1f);
            player.animationManager.play("Idle");
        }

        private void disapearCooper()
        {
            // Deactivating masamba's parent also hides cooper, which was attached beneath it
            // earlier.
            masamba.transform.parent.gameObject.SetActive(false);
            secondConversation.canShowConversationEvent = true;
            secondConversation.showConversation(string.Empty);
        }

        public void returnCameraToPlayer()
        {
            Debug.Log("---returnCameraToPlayer---");
            Camera.main.GetComponent<MoveCamereTown>().isHorizontal = true;
        }
    }
}
