/*
 * On every enable, restarts the Animator at "Idle_1" at speed 0.3, or does nothing without an
 * Animator.
 */
using UnityEngine;

    public class OceanBackground : MonoBehaviour {	

    void OnEnable()
    {
        Animator ani = GetComponent<Animator>();
        if (ani != null)
        {
            ani.Play("Idle_1");
            ani.speed = 0.3f;
        }

    }
}
