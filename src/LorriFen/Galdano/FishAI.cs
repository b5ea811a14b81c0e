/*
 * Word function that builds hidden fish and halo effects when initialized and shows every fish
 * when the function is activated. Effects are instantiated before the fish because each fish is
 * handed the effects array along with the player and the levels manager.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class FishAI : WordFunction
    {
        public int amount;
        public GameObject[] list;
        public GameObject[] effects;
        public GameObject _containerFish;
        GameObject[] _listInstances;
        WordsLevelsManager _levelManager;


        /// <summary>
        /// Initialize the specified word and level.
        /// </summary>
        public override void initialize(Word word, WordsLevel level, WordsLevelsManager levelsManager)
        {
            Debug.Log("FishAI.Player: " + levelsManager.player);
            createEffects();
            createFish(levelsManager);
            base.initialize(word, level, levelsManager);
        }


        /// <summary>
        /// Activates the function.
        /// </summary>
        /// <param name="returnEntity">Return entity.</param>
        public override void activateFunction(WordEntity returnEntity)
        {
            Debug.Log("Activate Function Fish");
            showFish();
            base.activateFunction(returnEntity);
        }


        // Los halos de los peces
        public void createEffects()
        {
            // Replaces each prefab in effects with an inactive instance of it, so afterwards the
            // array holds scene objects, not prefabs.
            for (int i = 0; i < effects.Length; i++)
            {
                GameObject effect = Instantiate<GameObject>(effects[i]);
                effect.SetActive(false);
                effects[i] = effect;
            }
        }


        /// <summary>
        /// Creates the fish.
        /// </summary>
        void createFish(WordsLevelsManager levelManager)
        {
            // Fish are built only once; later initializations keep the existing instances.
            if (_listInstances != null)
            {
                return;
            }

            _containerFish = new GameObject("ContainerFish");

            _listInstances = new GameObject[amount];
            for (int i = 0; i < amount; i++)
            {
                // Each fish takes a random prefab from list, since the integer Random.Range
                // excludes its upper bound. With amount 3, the fish are named Fish1 to Fish3 and
                // placed under the ContainerFish object.
                _listInstances[i] = Instantiate<GameObject>(list[Random.Range(0, list.Length)]);
                _listInstances[i].SetActive(false);
                _listInstances[i].name = "Fish" + (i + 1);
                _listInstances[i].transform.parent = _containerFish.transform;
                _listInstances[i].GetComponent<FishMovement>().setData(levelManager.player, effects, levelManager);
            }
        }


        /// <summary>
        /// Shows the fish.
        /// </summary>
        void showFish()
        {
            // Needs createFish to have run first, which initialize does.
            foreach (GameObject item in _listInstances)
            {
                item.SetActive(true);
            }
        }
    }
}
