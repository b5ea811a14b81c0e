using UnityEngine;

namespace LorriFen.Galdano
{
    /// <summary>
    /// ScenaryPackage es un componente que representa un conjunto 
    /// de ScenaryObjects disponibles para colocar en cualquier nivel.
    /// </summary>
    public class ScenaryPackage : MonoBehaviour
    {
        public ScenaryObject[] objects;
    }
}
