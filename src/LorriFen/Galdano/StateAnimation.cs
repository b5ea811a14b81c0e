/*
 * Drives an Animator through bool parameters: play clears the bools through stop and then sets the
 * named one, so the last name played is the only bool it leaves true besides CounterAttack.
 * currentName makes a repeated play with the same name do nothing, even if that bool was changed
 * elsewhere in the meantime.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class StateAnimation
    {

        private Animator _animator;
        private string currentName = string.Empty;
        private System.Action<int> _eventComplete;

        public StateAnimation(Animator animator)
        {
            _animator = animator;
        }

        public void play(string name)
        {
            if (currentName == name) return;
            currentName = name;

            stop(name);
            _animator.SetBool(name, true);
        }


        public void stop(string name)
        {
            // Walks every animator parameter and sets each to false by hash, skipping only the one
            // named CounterAttack so that bool survives state switches.
            for (int i = 0; i < _animator.parameterCount; i++)
            {
                if (_animator.parameters[i].name == "CounterAttack") continue;
                _animator.SetBool(_animator.parameters[i].nameHash, false);
            }

        }
    }
}
