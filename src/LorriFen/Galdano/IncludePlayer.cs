/*
 * Drops a coat sprite and plays two sounds when a collider tagged "Grab" enters this trigger. The
 * coat is swapped to fallCoat, moved three levels up the hierarchy and tweened 1000 units down
 * over 6 seconds, but only on the first hit, which _generalCount records. Sounds are throttled by
 * _canDoSound, and resetSound restores it 2 seconds after each play.
 */
using UnityEngine;
using Rewired;

namespace LorriFen.Galdano
{
    public class IncludePlayer : MonoBehaviour
    {
        public bool isTrigger;
        GameController _gameController;
        Transform _player;
        public SpriteRenderer coat;
        public Sprite fallCoat;
        bool wasMove;
        int _generalCount;
        GenericAudioController _generic;
        AudioSource _audioSource;
        bool _canDoSound = true;

        void Start()
        {
            _generic = GetComponent<GenericAudioController>();
            _audioSource = _generic.GetComponent<AudioSource>();
        }

        void OnTriggerEnter2D(Collider2D col)
        {
            // Once a Grab hit has happened, later entries are ignored unless isTrigger is set.
            // With isTrigger, the sounds can repeat but the coat still falls only once.
            if (!isTrigger && wasMove)
            {
                return;
            }
            if (col.gameObject.tag == "Grab")
            {
                wasMove = true;
                if(!_audioSource.isPlaying && canDoSound())
                {
                    _generic.playSound(0);
                    _generic.playSound(1);
                    _canDoSound = false;
                    Invoke("resetSound",2);
                }
                if (_generalCount == 0)
                {
                    _generalCount = 1;
                    coat.sprite = fallCoat;
                    // Reparenting to the great-grandparent detaches the coat from its current
                    // holder, so the tween moves it without following that holder.
                    coat.transform.parent = coat.transform.parent.parent.parent;
                    iTween.MoveTo(coat.gameObject, new Vector3(coat.transform.position.x, coat.transform.position.y - 1000, coat.transform.position.z), 6);
                }
            }
        }

        bool canDoSound()
        {
            return _canDoSound;
        }

        void resetSound()
        {
            _canDoSound = true;
        }
    }
}
