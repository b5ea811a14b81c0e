/*
 * Plays the IDLE sound of the attached WordEntitySounds the first time showConversation is called,
 * then behaves like ConversationController.
 */
using UnityEngine;
using LorriFen.Galdano;

namespace LorriFen.Galdano
{
    public class ConversationJewelrySounds : ConversationController
    {
        WordEntitySounds _sound;
        bool _playSound = true;

        void Start()
        {
            _sound = GetComponent<WordEntitySounds>();
        }

        public override void showConversation(string messsage)
        {
            // The flag is cleared even if the base call then returns without showing, so the sound
            // plays only once per instance.
            if (_playSound)
            {
                _sound.play(WordEntityState.IDLE, 0);
                _playSound = false;
            }

            base.showConversation(messsage);
        }
    }
}
