/*
 * On Start, reuses an active scene object named "SoundController" if one is found and otherwise
 * instantiates the assigned prefab in its place.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class CreateSoundController : MonoBehaviour
    {
        GameObject _soundController;
        public GameObject _prefagSoundController;

        // Use this for initialization
        void Start()
        {
            // GameObject.Find only sees active objects, so an inactive SoundController still leads
            // to a new copy.
            _soundController = GameObject.Find("SoundController");

            if (_soundController == null)
            {
                _soundController = Instantiate(_prefagSoundController);
            }
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
