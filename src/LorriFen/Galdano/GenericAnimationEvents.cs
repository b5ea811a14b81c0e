/*
 * Lets an animation event hide the menu canvas on the assigned MenuActions.
 */
using UnityEngine;

namespace LorriFen.Galdano {
    public class GenericAnimationEvents : MonoBehaviour {
        public MenuActions m;

        public void completedAnimationSetting() {
            m.hideCanvasMenu();
        }
    }
}
