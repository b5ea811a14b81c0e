/*
 * Slides an achievement banner up, holds it, slides it back down, and plays its exit animation.
 * achievementUnlocked sets isMoveUp and schedules the "Achievement_out" animation two seconds
 * later. Update then moves the object by speedMove units per second until its local y reaches
 * limitUp. At that point it schedules the descent two seconds later, which runs until local y is
 * at or below limitDown. The isMoveUp and isMoveDown flags carry the motion state between frames.
 */
using UnityEngine;
namespace LorriFen.Galdano
{
    public class AchievementsController : MonoBehaviour
    {

        public GameObject achivementObject;

        private Animator _animAchivement;
        public float limitUp;
        public float limitDown;

        private bool isMoveDown;
        private bool isMoveUp;
        /// <summary>
        /// Units per second; each frame steps Time.deltaTime times this, so at 60 fps one step is
        /// about 1.7 units.
        /// </summary>
        private float speedMove = 100;

        void Start()
        {
            _animAchivement = achivementObject.GetComponentInChildren<Animator>();

        }

        public void achievementUnlocked()
        {
            moveUpArchivement();
            Invoke("finishAnim", 2);
        }

        void finishAnim()
        {
            _animAchivement.Play("Achievement_out");
        }

        void moveUpArchivement()
        {
            isMoveUp = true;
        }

        void moveDownArchivement()
        {
            isMoveDown = true;
        }

        // Update is called once per frame
        void Update()
        {
            if (isMoveUp)
            {
                if (achivementObject.transform.localPosition.y < limitUp)
                {
                    achivementObject.transform.Translate(Vector3.up * Time.deltaTime * speedMove);
                }
                else
                {
                    isMoveUp = false;
                    // Stepping by frame time can carry the banner slightly past limitUp before
                    // this branch stops it.
                    Invoke("moveDownArchivement", 2);
                }
            }

            if (isMoveDown)
            {
                if (achivementObject.transform.localPosition.y > limitDown)
                {
                    achivementObject.transform.Translate(Vector3.up * Time.deltaTime * -speedMove);
                }
                else
                {
                    isMoveDown = false;
                }
            }
        }
    }
}
