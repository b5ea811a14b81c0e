/*
 * Keeps a pool of 25 rocks and drops one rock at the position of each of its other children on
 * request. Start must run first, because it builds the "PoolRocks" parent that every other method
 * walks. Start creates each rock under that parent, configures it and deactivates it. fallRock
 * activates a pooled rock at a spawn point and registers it with the parent's
 * GolemLevelController. The cancel and layer methods act on every pooled rock, whether it is
 * active or not.
 */
using LorriFen.Galdano;
using UnityEngine;
using Random = UnityEngine.Random;

public class FallingRocks : MonoBehaviour
{
    public GameObject prefabRock;
    private GolemLevelController _witterLevel;
    private GameObject _poolParentRocks;
    // Use this for initialization
    private void Start()
    {
        // GetComponent gives null if the parent has no GolemLevelController, and then addObject in
        // fallRock throws.
        _witterLevel = transform.parent.GetComponent<GolemLevelController>();
        _poolParentRocks = new GameObject("PoolRocks");
        _poolParentRocks.transform.parent = transform;
        _poolParentRocks.transform.localPosition = Vector3.zero;
        // The pool is fixed at 25 rocks. Once every rock is active, fallRock finds no free rock
        // and that spawn point drops nothing.
        for (int i = 0; i < 25; i++)
        {
            GameObject j = Instantiate(prefabRock);
            j.transform.parent = _poolParentRocks.transform;
            j.GetComponent<Rock>().setFallingRock(true, true, false, 5, _witterLevel);
            j.SetActive(false);
        }
    }

    public void attackFallingRocks(int numberRocks = 8)
    {
        // The pool parent is itself a child, so it is skipped and not treated as a spawn point;
        // numberRocks is not used.
        foreach (Transform i in transform)
        {
            if (i == _poolParentRocks.transform)
            {
                continue;
            }
            fallRock(i);
        }
    }

    public void cancelRocks()
    {
        StopAllCoroutines();
        foreach (Transform i in _poolParentRocks.transform)
        {
            i.GetComponent<Rock>().dissaperRock();
        }
    }

    public void eventPlayerDeath()
    {
        foreach (Transform i in _poolParentRocks.transform)
        {
            // While the player is dead, the rocks sit on "EntityPhysic"; resetCollider puts them
            // back on "Projectile".
            i.gameObject.layer = LayerMask.NameToLayer("EntityPhysic");
        }
    }

    public void resetCollider()
    {
        foreach (Transform i in _poolParentRocks.transform)
        {
            i.gameObject.layer = LayerMask.NameToLayer("Projectile");
        }
    }

    private void fallRock(Transform pos)
    {
        foreach (Transform i in _poolParentRocks.transform)
        {
            // Only inactive rocks are reused, so a rock that is still falling is never moved. The
            // break takes just the first free rock for each spawn point.
            if (!i.gameObject.activeSelf)
            {
                i.transform.position = pos.position;
                i.gameObject.SetActive(true);
                _witterLevel.addObject(i, 5);
                break;
            }
        }
    }

    private void disableRock(GameObject rock)
    {
        _witterLevel.removeObject(rock.transform);
        rock.SetActive(false);
    }

    // Update is called once per frame
    private void Update()
    {
    }
}
