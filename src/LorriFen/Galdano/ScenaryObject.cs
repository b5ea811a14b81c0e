using UnityEngine;

namespace LorriFen.Galdano
{
    /// <summary>
    /// Los scripts ScenaryObject son usados para construir los escenarios de los niveles.
    /// El nivel tendrá(n) uno o varios vectores posición en los que se podrá instanciar los
    /// ScenaryObjects. Para construir esos escenarios de manera optimizada, no instanciamos
    /// los nuevos objetos, sino que estos se cojen de un pool de objetos generado al inicio
    /// del nivel.
    /// </summary>
    public class ScenaryObject : MonoBehaviour
    {
        public enum Type
        {
            PLATFORM,
            PASSAGE,
            BACKGROUND_TOWER,
            CHAIN,
            DOOR,
            PLATFORM_ELEMENT,
        }

        public Type type;
        public int id;
        public string uniqueName;

        //FUNCTIONS ................................

        public string stringID
        { get { return type.ToString() + "_" + id; } }

        /// <summary>
        /// Configuramos este ScenaryObject en la posición del ScenaryObjectSpot indicada.
        /// </summary>
        public void configureObjectInScenary(ScenaryObjectSpot spot)
        {
            // The object is parented to the spot and its local transform reset, so it sits exactly
            // on the spot's position, rotation and scale.
            transform.parent = spot.transform;
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;
            // Activating the object is what marks it as taken in the pool.
            gameObject.SetActive(true);
        }
    }
}
