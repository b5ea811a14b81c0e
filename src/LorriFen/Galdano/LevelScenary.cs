using UnityEngine;

namespace LorriFen.Galdano
{
    /// <summary>
    /// Keeps a level's object spots and fills them with pooled ScenaryObjects taken from the
    /// ScenaryManager.
    /// </summary>
    public class LevelScenary : MonoBehaviour
    {
        ScenaryObjectSpot[] _objectSpots;
        ScenaryObject[] _placedObjects;
        ScenaryManager _manager;

        bool _initialized = false;
        bool _assembled = false;

        [SerializeField]
        bool _objectsLoaded = false;


        //  PROPERIES

        public ScenaryObjectSpot[] objectSpots
        {
            get
            {
                return _objectSpots;
            }
        }

        public bool initialized
        {
            get
            {
                return _initialized;
            }
        }

        //  FUNCTIONS ............................................

        /// <summary>
        /// Prepara el ScenaryConstructor del nivel, obteniendo los datos necesarios
        /// para posteriormente montar el escenario.
        /// </summary>
        public void initialize(ScenaryManager manager)
        {
            if (_initialized)
                return;

            _manager = manager;
            // Spots are read once at initialization; spots added later are not seen until
            // loadScenaryObjectsInEditorMode reads them again.
            _objectSpots = GetComponentsInChildren<ScenaryObjectSpot>();

            // Clears objects placed while editing so that pooled objects are the only ones filling
            // the spots.
            deleteScenaryObjectsInEditorMode();

            _initialized = true;
        }

        /// <summary>
        /// Monta el escenario del nivel. Para ello, debe haberse inicializado el 
        /// constructor del nivel antes.
        /// </summary>
        public void assembleScenary()
        {
            if (!_initialized)
            {
                Debug.LogError("LevelScenary.assembleScenary: " + "El ScenaryConstructor no se ha inicializado.");
                return;
            }

            if (_assembled) return;

            // IMPORTANTE:
            // En el caso de visualizar el nivel antes de acceder a él, se aconseja inicializar
            // por un lado el constructor del nivel (esto es, llamar a initialize() ), y 
            // justamente antes de jugar con el nivel, ensamblar su escenario (assembleScenary() ).

            _placedObjects = new ScenaryObject[_objectSpots.Length];

            for (int i = 0; i < _objectSpots.Length; i++)
            {
                // Buscamos en el manager un objeto libre del tipo correspondiente,
                // y si es asi,  y configuramos su posición.
                ScenaryObject available = _manager.findAvailableScenaryObject(
                    _objectSpots[i]);
                // When no object is free the spot is left empty; no error is reported.
                if (available != null)
                {
                    available.configureObjectInScenary(_objectSpots[i]);
                    _placedObjects[i] = available;
                }
            }

            _assembled = true;
        }

        /// <summary>
        /// Establecemos todos los prefabs usados en la escena como disponibles para otros niveles.
        /// </summary>
        public void levelFinalized()
        {
            // Each placed object goes back to the pool (deactivated and re-parented), so
            // assembleScenary can place it again later.
            for (int i = 0; i < _placedObjects.Length; i++)
            {
                // _placedObjects can hold nulls for unfilled spots, which finalizeObject then
                // receives.
                _manager.finalizeObject(_placedObjects[i]);
            }

            _assembled = false;
        }



        //  CREACION DE ENEMIGOS PRECOLOCADOS EN EL NIVEL DURANTE EL EDITOR .........................
        // Con estas funciones permitimos la creacion de los ScenaryObjects precolocados
        // en el nivel usando un ScenaryManager suministrándole directamente la referencia
        // de los objetos Prefab de la escena.

        /// <summary>
        /// Carga todos los ScenaryObjects de este nivel directamente usando el 
        /// prefab del componente ScenaryObjectSpot.
        /// </summary>
        public void loadScenaryObjectsInEditorMode()
        {
            // Editor path: instances are made straight from prefabs, not taken from the pool.
            if (_manager == null) _manager = FindObjectOfType<ScenaryManager>();

            // Buscamos todos los spots.
            _objectSpots = GetComponentsInChildren<ScenaryObjectSpot>();
            _placedObjects = new ScenaryObject[_objectSpots.Length];
            for (int i = 0; i < _objectSpots.Length; i++)
            {
                // Instanciamos su prefab y le indicamos su posición.
                ScenaryObject prefabObject = _manager.getObjectPrefab(_objectSpots[i].stringID);

                if (prefabObject == null) continue;

                string prefabName = prefabObject.name;
                prefabObject = Instantiate(prefabObject);
                prefabObject.configureObjectInScenary(_objectSpots[i]);
                // The spot index is added to the name to tell copies of the same prefab apart, for
                // example "Tower 3".
                prefabObject.name = prefabName + " " + i;

                

                _placedObjects[i] = prefabObject;
            }

            _objectsLoaded = true;
        }

        /// <summary>
        /// Elimina todos los objetos instanciados en el ScenaryConstructor de este 
        /// nivel.
        /// </summary>
        public void deleteScenaryObjectsInEditorMode()
        {
            // When nothing has been tracked yet, only the spots are cleaned.
            if (_placedObjects != null)
            {
                for (int i = 0; i < _placedObjects.Length; i++)
                {
                    if (_placedObjects[i] == null) continue;

                    DestroyImmediate(_placedObjects[i].gameObject);
                }
            }

            _objectsLoaded = false;

            // Uses the objectSpots property; nothing is cleaned if _objectSpots is not filled yet.
            if (objectSpots != null)
            {
                for (int i = 0; i < objectSpots.Length; i++)
                {
                    if (objectSpots[i] == null) continue;

                    // Also removes leftover children under the spots that were not tracked in
                    // _placedObjects.
                    objectSpots[i].destroyChilds();
                }
            }
        }
    }
}
