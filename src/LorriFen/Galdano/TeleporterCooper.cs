/*
 * A trigger zone tied to Cooper. While the player stays inside, Cooper is kept from showing
 * himself. When the player leaves, the zone records which side they left by, lets Cooper show
 * himself again and starts his appearance at this teleporter. Cooper's AI is found from the word
 * and cached on the first stay.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class TeleporterCooper : MonoBehaviour
    {
        public int index;
        public TeleporterCooper leftTele;
        public TeleporterCooper rightTele;
        public Word cooperWord;
        private CooperFirstPhaseAI _cooper;
        private bool _exitLeft;

        void OnTriggerStay2D(Collider2D col)
        {
            // Looked up once, on the first stay by any collider, and reused afterwards.
            if (_cooper == null)
                _cooper = cooperWord.entitiesData[0].entity.GetComponent<CooperFirstPhaseAI>();
            if (col.tag == "Player")
            {
                _cooper.changeCanShowHimself(false);
            }
        }

        void OnTriggerExit2D(Collider2D col)
        {
            if (col.tag == "Player")
            {
                // Set to true when the player's x is left of this zone at exit. Example: with the
                // zone at x 50 and the player leaving at 40, exitLeft is true.
                if (transform.position.x > col.transform.position.x)            
                    _exitLeft = true;            
                else            
                    _exitLeft = false;
                _cooper.changeCanShowHimself(true);            
                _cooper.startShowTele(this);
            }
        }

        public bool exitLeft { get { return _exitLeft; } }
    }
}
