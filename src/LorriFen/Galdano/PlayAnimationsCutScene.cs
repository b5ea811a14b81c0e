/*
 * Freezes the listed animators at start and registers playAnimation with the sibling WordFunction.
 * When that callback runs, the animators resume at normal speed and the first child object is
 * hidden.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
  public class PlayAnimationsCutScene : MonoBehaviour 
  {
    public Animator[] _animator;

    private WordFunction _Word;

    private GameObject _hiddeParticles;

    private WordsLevel _level;


    private void Start()
    {
      _Word = GetComponent<WordFunction>();
      _Word.setFuctionAnimation(playAnimation);

      for (int i = 0; i < _animator.Length; i++) 
      {
        _animator[i].speed = 0;
      }

      _level = GetComponentInParent<WordsLevel>();
    }

    private void playAnimation()
    {
      Debug.Log("<color=red> entro a playanimation de cutScene </color>");
      for (int i = 0; i < _animator.Length; i++) 
      {
        _animator[i].speed = 1;
      }
      _hiddeParticles = transform.GetChild(0).gameObject;
      _hiddeParticles.SetActive(false);
    }
  }
}
