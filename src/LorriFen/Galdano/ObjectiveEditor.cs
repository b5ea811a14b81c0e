/*
 * Holds a set of quest objectives on a scene object, filled in through the Unity inspector.
 */
using UnityEngine;

namespace LorriFen.Galdano{
    public class ObjectiveEditor : MonoBehaviour {

        public Objective[] objectives; 
    }
}
