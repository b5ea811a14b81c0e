using System.Linq;
using UnityEngine;

namespace LorriFen.Galdano
{
    /// <summary>
    /// ScenaryObjects representan un vector posición en la escena de un nivel en el que
    /// pueda instanciarse un tipo concreto de objetos (ScenaryObject). Estos vectores posición
    /// serán dados durante el editor y por tanto insertados con el script en los niveles.
    /// Solo hay un tipo de objeto por cada script de ScenaryObject, pero luego pueden insertarse tantos
    /// scripts de ScenaryObjects como se precise por cada nivel.
    /// </summary>
    public class ScenaryObjectSpot : MonoBehaviour
    {
        public ScenaryObject.Type type;
        public int id;
        public string[] parameters;

        private ScenePositionIndicator _indicator;

        // PROPERTIES .........................................

        public bool hasParameters
        {
            get
            { return parameters != null && parameters.Length > 0; }
        }

        /// <summary>
        /// Key shared with ScenaryObject.stringID and used by the pool dictionary.
        /// </summary>
        public string stringID
        { get { return type.ToString() + "_" + id; } }


        // FUNCTIONS

        /// <summary>
        /// Comprueba si dos spot tienen los mismos id y tipo de objeto asociado.
        /// Al poder tener parámetros, también comprueba estos.
        /// </summary>
        public bool isSameObjectAs(ScenaryObjectSpot otherSpot)
        {
            // Parameters are compared element by element; a null parameters array on either spot
            // makes SequenceEqual throw.
            return type == otherSpot.type && id == otherSpot.id &&
                parameters.SequenceEqual(otherSpot.parameters);
        }

        // EDITOR FUNCTIONS.............

        /// <summary>
        /// Usado dentro del editor de Unity.
        /// Dejamos el objeto del spot lo más limpio posible, eliminando cualquier componente
        /// que no necesitemos(Para poder instanciar los prefabs de los objetos necesarios posteriormente
        /// en este hueco).
        /// </summary>
        public void transformToScenarySpot()
        {
            if (gameObject.GetComponent<ScenePositionIndicator>() == null)
            {
                _indicator = gameObject.AddComponent<ScenePositionIndicator>();
                _indicator.initialize(ScenePositionIndicator.SymbolColor.Yellow,false);
            }

            // Every component except Transform, the position indicator and this script is destroyed,
            // so the prefab's visuals stay only as the placed object.
            Component[] components = GetComponents<Component>();
            
            for (int i = 0; i < components.Length; i++)
            {
                // Components that were destroyed earlier in the loop compare equal to null, so
                // they are skipped.
                if (components[i] == null) continue;

                if (!(components[i] is Transform) &&
                    !(components[i] is ScenePositionIndicator) &&
                    !(components[i] is ScenaryObjectSpot))
                {
                    DestroyImmediate(components[i]);
                }
            }

            destroyChilds();
        }

        /// <summary>
        /// Usado solo dentro del editor. 
        /// Destruimos los hijos del spot, si los hubiera (excepto si es un ScenaryObjectSpot).
        /// </summary>
        public void destroyChilds()
        {
            // The loop runs backwards because DestroyImmediate shifts the child indices.
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                // Nested spots are kept so that their own objects survive.
                if (transform.GetChild(i).GetComponent<ScenaryObjectSpot>() != null)
                    continue;
 
                DestroyImmediate(transform.GetChild(i).gameObject);
            }
        }
    }
}
