/*
 * Keeps an object from showing mirrored. In LateUpdate, after other scripts have set scales for
 * the frame, a negative world x scale is undone by negating the local x scale; maintainRotation
 * also resets the world rotation to zero.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    /// <summary>
    /// cambia el dibujo del enemigo o flipea el input en la clase CharacterActions 
    /// </summary>
    public class ChangeFlip : MonoBehaviour
    {
        private Vector3 _scale;


        Vector3 _currentRootScale;
        public bool maintainRotation;

        void Start()
        {
            _scale = transform.localScale;
            _currentRootScale = transform.root.localScale;
        }

        void LateUpdate()
        {
            if (transform.lossyScale.x < 0)
            {
                // With a parent at -1 and a child at 1 the world x scale is -1; the child becomes
                // -1 and the world scale becomes 1.
                transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
            }

            if (maintainRotation)
            {
                transform.eulerAngles = Vector3.zero;
            }
        }
    }
}
