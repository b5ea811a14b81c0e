/*
 * Turns this object by vel degrees per second around z and turns each listed platform by the same
 * amount the other way. For platforms that are children of this object, the two turns cancel in
 * world space.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
public class WindMill : MonoBehaviour {
    public GameObject[] platform;
    public float vel;
	// Update is called once per frame
	void Update () {
        transform.Rotate(0, 0, Time.deltaTime * vel);
        for(int i = 0; i < platform.Length; i++)
        {
            platform[i].transform.Rotate(0, 0, Time.deltaTime * -vel);
        }
	}
}
}
