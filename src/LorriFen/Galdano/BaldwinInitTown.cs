/*
 * Drives the Baldwin introduction when baldwinInitTown is called. Baldwin's conversation comes
 * first, then the camera slides to a fixed point and Haimrik's conversation plays. Last,
 * moveBaldwin walks Baldwin through three legs while the two FollowPlayer scripts are kept from
 * animating him. startBaldwinEvent waits on _canMovePlayer, which moveBaldwin sets after its first
 * leg. The final legs depend on which FollowPlayer reports firstTouch first.
 */
using UnityEngine;
using System.Collections;

namespace LorriFen.Galdano
{
    /// <summary>
    /// Clase para inicializar a baldwin en el townGaldano
    /// </summary>
    public class BaldwinInitTown : MonoBehaviour
    {
        public Transform baldwinNpc;

        public ConversationController _conversationBaldwin;

        public ConversationController _conversationHaimrik;

        private Player _player;

        private bool _canMovePlayer;

        public FollowPlayer[] followPlayer;

        private MoveCamereTown _camera;

        private Animator _baldwinAnim;

        /// <summary>
        /// Metodo llamado desde el fog of war para inicializar el town
        /// </summary>
        public void baldwinInitTown()
        {
            // All references are found here, so the coroutines rely on this method having been
            // called first.
            _player = FindObjectOfType<Player>();
            _camera = Camera.main.GetComponent<MoveCamereTown>();
            _baldwinAnim = baldwinNpc.GetComponentInChildren<Animator>();
            StartCoroutine(startBaldwinEvent());
        }


        IEnumerator startBaldwinEvent()
        {
            yield return new WaitForEndOfFrame();
            _conversationBaldwin.canShowConversationEvent = true;
            _conversationBaldwin.showConversation(string.Empty);

            // Waits until the conversation gives movement back, then locks it again so the event
            // keeps control.
            while (!_player.canMove)
            {
                yield return new WaitForEndOfFrame();
            }

            _player.setCanMove(false);

            Vector3 targetPosition = new Vector3(10700f, 0, 5);

            // Each frame the camera moves 5 × deltaTime of the remaining way to the target. The
            // loop ends once the squared distance is 3 or less, about 1.7 units.
            while (Vector3.SqrMagnitude(targetPosition - _camera.transform.position) > 3)
            {
                _camera.transform.position = Vector3.Lerp(_camera.transform.position, targetPosition, 5f * Time.deltaTime);
                yield return new WaitForEndOfFrame();
            }

            _conversationHaimrik.canShowConversationEvent = true;
            _conversationHaimrik.showConversation(string.Empty);

            while (!_player.canMove)
            {
                yield return new WaitForEndOfFrame();
            }

            _player.setCanMove(false);

            StartCoroutine(moveBaldwin());

            // Keeps the player locked until Baldwin finishes his first leg. moveBaldwin gives
            // movement back later, after its second leg.
            while(!_canMovePlayer)
            {
                yield return new WaitForEndOfFrame();
            }

            _player.setCanMove(false);
        }

        /// <summary>
        /// Leg one moves Baldwin 200 units right in local x at 400 units per second. He is then
        /// snapped to local y -7.6 and flipped, and the camera is set horizontal. The later legs
        /// move him left in world x toward local x 450, or 300.
        /// </summary>
        IEnumerator moveBaldwin()
        {
            yield return new WaitForEndOfFrame();

            float vel = 400f;
            float dis = 0f;
            float move = 0f;
            float finalpos = baldwinNpc.localPosition.x + 200f;

            dis = finalpos - baldwinNpc.localPosition.x;

            // The FollowPlayer scripts are kept from animating Baldwin until the end of this
            // coroutine, when both flags are turned back on.
            followPlayer[0].canAnimBaldwin = false;

            followPlayer[1].canAnimBaldwin = false;

            _baldwinAnim.Play("villager_run");
            _player.setCanMove(false);

            while (dis > 5f)
            {
                yield return new WaitForEndOfFrame();
                move = baldwinNpc.localPosition.x + (vel * Time.deltaTime);
                baldwinNpc.localPosition = new Vector3(move, baldwinNpc.localPosition.y, baldwinNpc.localPosition.z);
                dis = finalpos - baldwinNpc.localPosition.x;
            }
            baldwinNpc.localPosition = new Vector3(baldwinNpc.localPosition.x, -7.6f, baldwinNpc.localPosition.z);
            baldwinNpc.localScale = new Vector3(-baldwinNpc.localScale.x, baldwinNpc.localScale.y, baldwinNpc.localScale.z);
            _camera.isHorizontal = true;
            _canMovePlayer = true;

            vel = 400f;
            dis = 0f;
            move = 0f;
            float finalPosParent = 450f;

            dis = finalPosParent - baldwinNpc.localPosition.x;

            _baldwinAnim.Play("villager_run");
            float startSign = Mathf.Sign(dis);
            // The loop stops within 10 units of the target, or as soon as the sign of dis flips.
            // For example, starting at local x 700, dis is -250 with sign -1. The loop ends when x
            // is at most 460, or once x falls below 450 and dis turns positive.
            while (Mathf.Abs(dis) > 10f && Mathf.Sign(dis) == startSign)
            {
                yield return new WaitForEndOfFrame();
                move = baldwinNpc.position.x - (vel * Time.deltaTime);
                baldwinNpc.position = new Vector3(move, baldwinNpc.position.y, baldwinNpc.position.z);
                dis = finalPosParent - baldwinNpc.localPosition.x;

                // If either FollowPlayer is touched during this leg, the target moves from 450 to
                // 300 right away.
                if (followPlayer[0].firstTouch || followPlayer[1].firstTouch)
                {
                    finalPosParent =  300f;
                }
            }
            _baldwinAnim.Play("villager_idle");
            // Movement is given back here, and Baldwin then waits idle until one of the
            // FollowPlayer scripts reports firstTouch.
            _player.setCanMove(true);
            while (!followPlayer[0].firstTouch && !followPlayer[1].firstTouch)
            {
                yield return new WaitForEndOfFrame();
            }

            // If the second FollowPlayer was touched, Baldwin flips and runs at 400. Otherwise he
            // walks on at 200 with his current facing.
            if (followPlayer[1].firstTouch)
            {
                baldwinNpc.localScale = new Vector3(-baldwinNpc.localScale.x, baldwinNpc.localScale.y, baldwinNpc.localScale.z);
                vel = 400f;
            }
            else
            {
                vel = 200f;
            }
            finalPosParent =  300f;
            dis = finalPosParent - baldwinNpc.localPosition.x;
            _baldwinAnim.Play("villager_run");
            startSign = Mathf.Sign(dis);
            while (Mathf.Abs(dis) > 10f && Mathf.Sign(dis) == startSign)
            {
                yield return new WaitForEndOfFrame();
                move = baldwinNpc.position.x - (vel * Time.deltaTime);
                baldwinNpc.position = new Vector3(move, baldwinNpc.position.y, baldwinNpc.position.z);
                dis = finalPosParent - baldwinNpc.localPosition.x;
            }

            // Flips Baldwin when the sign of his x scale differs from the scale of Jelena's
            // parent, so the two face the same way.
            float signJ = Mathf.Sign(followPlayer[0].jelenaAnim.transform.parent.localScale.x);
            float signB = Mathf.Sign(baldwinNpc.localScale.x);

            if (signJ != signB)
            {
                baldwinNpc.localScale = new Vector3(-baldwinNpc.localScale.x, baldwinNpc.localScale.y, baldwinNpc.localScale.z);
            }

            // Picks a run or idle animation to match whether either FollowPlayer is running,
            // before they take animation control back.
            if (followPlayer[0].isRun || followPlayer[1].isRun)
            {
                _baldwinAnim.Play("villager_run");
            }
            else
            {
                _baldwinAnim.Play("villager_idle");
            }

            followPlayer[0].canAnimBaldwin = true;

            followPlayer[1].canAnimBaldwin = true;
        }
    }
}
