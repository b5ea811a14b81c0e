/*
 * Finds a child Animator in Awake, which can be one on this object itself, and plays its
 * "BloodSplash" state on request, so showBloodSplash depends on Awake having run.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace LorriFen.Galdano
{
    public class WordEntityEffects : MonoBehaviour
    {
        private Animator _animator;

        private void Awake()
        {
            _animator = GetComponentInChildren<Animator>();
        }

        public void showBloodSplash()
        {
            _animator.Play("BloodSplash");
        }
    }
}
