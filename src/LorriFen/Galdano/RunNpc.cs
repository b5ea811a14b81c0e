/*
 * Keeps an NPC still until an object tagged Player enters its trigger. It then moves the NPC right
 * by speedNpc units per second each frame and deactivates it once its world x passes 12264.
 */
using UnityEngine;



namespace LorriFen.Galdano
{
    public class RunNpc : MonoBehaviour
    {

        private bool _canRun;
        public float speedNpc;

        void Start()
        {
            _canRun = false;
            // The handler added here removes itself on the first beforeSave event and does nothing
            // else.
            DataController.beforeSave += this.deactiveGO;
        }

        void OnTriggerEnter2D(Collider2D col)
        {
            if (!_canRun && col.tag == "Player")
            {
                _canRun = true;
            }
        }


        void deactiveGO()
        {
            DataController.beforeSave -= this.deactiveGO;
        }

        void Update()
        {
            if (!_canRun)
            {
                return;
            }

            if (transform.position.x > 12264)
            {
                this.gameObject.SetActive(false);
            }

            Vector3 temp = this.transform.localPosition;
            temp.x += speedNpc * Time.deltaTime;
            this.gameObject.transform.localPosition = temp;
        }



    }
}
