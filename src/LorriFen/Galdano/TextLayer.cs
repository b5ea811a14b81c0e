/*
 * Applies an inspector-chosen sorting layer and order to this object's MeshRenderer at Start.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    [System.Serializable]
    public class TextLayer : MonoBehaviour
    {
        public enum SortingLayers
        {
            Default = 0,
            Background = 1,
            Player = 2,
            Enemies = 3,
            FirstPlane = 4,
            Camera = 5
        }

        public SortingLayers sortingLayer;
        public int orderLayer;

        void Start()
        {
            // Only the enum's name is used, so it must equal a sorting layer name exactly. The
            // numeric values play no part.
            GetComponent<MeshRenderer>().sortingLayerName = sortingLayer.ToString();
            GetComponent<MeshRenderer>().sortingOrder = orderLayer;
        }
    }
}
