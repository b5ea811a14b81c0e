/*
 * Relays the state short-name hashes that AnimationController passes on entry and exit to
 * whichever delegates are assigned, and States.getName can turn those hashes back into names.
 * Setting a property replaces the delegate, while += on a property still combines through its get
 * and set.
 */
using LorriFen.Galdano;
using UnityEngine;

namespace LorriFen.Galdano
{
    public class AnimationStateManager : MonoBehaviour
    {

        System.Action<int> onEnterEvent;
        public System.Action<int> OnEnterEvent
        {
            get => onEnterEvent;
            set => onEnterEvent = value;
        }

        System.Action<int> onExitEvent;
        public System.Action<int> OnExitEvent
        {
            get => onExitEvent;
            set => onExitEvent = value;
        }

        public void onEnter(int hashName)
        {
            if (onEnterEvent != null) onEnterEvent(hashName);
        }

        public void onExit(int hashName)
        {
            // An exit with no listener logs a warning, while an enter with no listener stays
            // silent.
            if (onExitEvent != null) onExitEvent(hashName);
            else Debug.LogWarning("<color=red>AnimationStateManager.onExit No se ha asignado el evento onExit</color>");
        }
    }
}
