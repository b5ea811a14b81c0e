/*
 * Passes every object that collides with this floor to the parent's GolemLevelController with the
 * value 3, except an object tagged "Player" or named "Troll_Masamba(Clone)".
 */
using LorriFen.Galdano;
using UnityEngine;

public class GetObjectsFloor : MonoBehaviour
{
    private GolemLevelController _witterLevel;
	
    // Use this for initialization
    void Start()
    {
        _witterLevel = transform.parent.GetComponent<GolemLevelController>();
    }

    private void OnCollisionEnter2D(Collision2D col)
    {
        if (col.gameObject.tag ==  "Player" || col.gameObject.name == "Troll_Masamba(Clone)")
        {
            return;
        }

        _witterLevel.addObject(col.transform, 3);
    }
}
