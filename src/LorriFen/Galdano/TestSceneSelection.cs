/*
 * Holds a selection flag that Start clears; Update returns early once it is set and otherwise does
 * nothing.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class TestSceneSelection : MonoBehaviour
    {

        bool _optionSelected;

        void Start()
        {
            _optionSelected = false;
        }

        void Update()
        {
            if (_optionSelected)
            {
                return;
            }
        }




    }
}
