using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using LorriFen.Galdano;

namespace LorriFen.Galdano
{
    /// <summary>
    /// Object pool for scenery. Each stringID gets as many instances as the largest count any
    /// single level needs, not the total across all levels.
    /// </summary>
    public class ScenaryManager : MonoBehaviour
    {
        public ScenaryPackage scenaryPackage;

        bool _initialized;
        Dictionary<string, List<ScenaryObject>> _scenaryObjects;
        List<ScenaryObject> _configuredObjects;
        Transform _scenaryObjectsContainer;
        List<WordsLevel> _wordsLevelArray;

        // ..................

        /// <summary>
        /// Prepara todos los ScenaryConstructor de los niveles y crea el pool de objetos
        /// con los ScenaryObjects del array del ScenaryPackage del manager.
        /// </summary>
        public IEnumerator initialize(List<WordsLevel> wordsLevelArray)
        {
            _wordsLevelArray = wordsLevelArray;

            if (scenaryPackage == null)
            {
                Debug.Log(
                    "<color=orange>" +
                        "ScenaryConstructor: No se va a optimizar el escenario " +
                        "porque no existe un paquete de ScenaryObjects asignado." +
                    "</color>");
                yield break;
            }


            if (scenaryPackage.objects == null || scenaryPackage.objects.Length == 0)
            {
                Debug.LogError(
                    "ScenaryConstructor: El ScenaryPackage asignado no contiene ningun elemento de tipo ScenaryObject.");
                yield return null;
            }

            _scenaryObjectsContainer = new GameObject("Scenary Object Container").transform;
            _configuredObjects = new List<ScenaryObject>();
            _scenaryObjects = new Dictionary<string, List<ScenaryObject>>();


            // Generamos, uno a uno, los ScenaryObjects necesarios en todos los niveles.

            // Buscamos el número necesario de cada objeto en cada nivel.
            Dictionary<string, int> levelObjects = new Dictionary<string, int>();

            // Counts are gathered per level and cleared afterwards. With three "PLATFORM_1" spots
            // in one level and five in another, the pool ends with five.
            for (int l = 0; l < _wordsLevelArray.Count; l++)
            {
                _wordsLevelArray[l].setScenaryReferences(this);

                if (!_wordsLevelArray[l].hasScenaryAssembler) // Si no tiene constructor, es porque no le hemos puesto uno y porque por tanto no va a tener objetos.
                    continue;

                ScenaryObjectSpot[] objectSpots = _wordsLevelArray[l].scenaryObjectSpots;

                for (int a = 0; a < objectSpots.Length; a++)
                {
                    if (levelObjects.ContainsKey(objectSpots[a].stringID))
                        levelObjects[objectSpots[a].stringID]++;
                    else
                        levelObjects.Add(objectSpots[a].stringID, 1);
                }

                // Si nos faltan objetos del tipo actual, añadimos los faltantes a la lista.
                foreach (KeyValuePair<string, int> entry in levelObjects)
                {
                    string spotID = entry.Key;

                    if (_scenaryObjects.ContainsKey(spotID)) // La lista ya contiene objetos de ese tipo.
                    {
                        // New instances are added only when this level needs more than are already
                        // pooled.
                        if (levelObjects[spotID] > _scenaryObjects[spotID].Count)
                        {
                            addInstancesToList(
                                _scenaryObjects[spotID], spotID,
                                levelObjects[spotID] - _scenaryObjects[spotID].Count);
                        }
                    }
                    else
                    {
                        _scenaryObjects.Add(spotID, new List<ScenaryObject>());
                        addInstancesToList(_scenaryObjects[spotID], spotID, levelObjects[spotID]);
                    }

                    // Waits about one 60 FPS frame per type, so the pool is built over several
                    // frames instead of one.
                    yield return new WaitForSeconds(0.01666f); // <- Cargamos con un 60 FPS.
                }

                // Preparamos para el siguiente nivel.
                levelObjects.Clear();
            }

            _initialized = true;
        }

        /// <summary>
        /// Clones start inactive under the container, and being inactive is what marks them free
        /// for findAvailableScenaryObject.
        /// </summary>
        void addInstancesToList(List<ScenaryObject> list, string spotID, int numInstances)
        {
            ScenaryObject prefab = getObjectPrefab(spotID);
            if (prefab == null) return;

            string prefabName = prefab.name;

            for (int i = 0; i < numInstances; i++)
            {
                // Each loop clones the clone made on the previous pass; the saved prefabName keeps
                // the name from growing.
                prefab = Instantiate(prefab);
                prefab.gameObject.SetActive(false);
                prefab.transform.parent = _scenaryObjectsContainer;
                prefab.name = prefabName + " " + i;
                list.Add(prefab);


            }
        }

        /// <summary>
        /// Devuelve el prefab del script indicado, buscándolo entre los prefabs del
        /// ScenaryPackage.
        /// </summary>
        public ScenaryObject getObjectPrefab(string spotID)
        {
            // Linear search, so the first package entry with a matching stringID wins.
            for (int i = 0; i < scenaryPackage.objects.Length; i++)
            {
                if (scenaryPackage.objects[i].stringID == spotID)
                {
                    return scenaryPackage.objects[i];
                }
            }

            return null;
        }

        // ..................

        /// <summary>
        /// Busca en la lista un ScenaryObject libre del tipo indicado y lo devuelve.
        /// Si no hay objetos disponibles, devolvemos null.
        /// </summary>
        public ScenaryObject findAvailableScenaryObject(ScenaryObjectSpot spot)
        {
            // Returns null for types that no level counted during initialize.
            if (!_scenaryObjects.ContainsKey(spot.stringID))
                return null;

            List<ScenaryObject> list = _scenaryObjects[spot.stringID];

            for (int i = 0; i < list.Count; i++)
            {
                // An object counts as free when it is inactive in the hierarchy; an active object,
                // or one under an inactive parent, is skipped.
                if (!list[i].gameObject.activeInHierarchy)
                    return list[i];
            }
            return null;
        }

        public void finalizeObject(ScenaryObject scenaryObject)
        {
            // Re-parenting moves the object out of the level hierarchy, so unloading the level
            // does not destroy it with it.
            scenaryObject.gameObject.SetActive(false);
            scenaryObject.transform.parent = _scenaryObjectsContainer;
        }
    }
}
