/*
 * Places one rain splash per word line of the level. The existing splash is moved 80 units above
 * the first line, and a copy under the same parent is made 80 units above each further line. Where
 * the level and splash are found depends on whether an Environment component sits on the same
 * object.
 */
using UnityEngine;
namespace LorriFen.Galdano
{
    public class RainSplashCreator : MonoBehaviour
    {
        GameObject _splash;
        WordsLevel _level;
        void Start()
        {
            Environment isEnvironment = GetComponent<Environment>();
            if (isEnvironment != null)
            {
                _level = isEnvironment.level;
                // This branch expects a fixed child layout: the splash is the third child of the
                // first child.
                _splash = transform.GetChild(0).GetChild(2).gameObject;
            }
            else
            {
                _level = GetComponentInParent<WordsLevel>();
                _splash = transform.GetChild(0).gameObject;
            }

            // At least one word line must exist, because the first is read without a check.
            _splash.transform.position = new Vector3(_splash.transform.position.x, _level.wordlines[0].transform.position.y + 80,
                _level.wordlines[0].transform.position.z);
            if (_level.wordlines.Count > 1)
            {
                for (int i = 1; i < _level.wordlines.Count; i++)
                {
                    GameObject temp = Instantiate(_splash, _splash.transform.parent);
                    temp.transform.position = new Vector3(_splash.transform.position.x, _level.wordlines[i].transform.position.y + 80,
                _level.wordlines[i].transform.position.z);
                }

            }
        }
    }
}
