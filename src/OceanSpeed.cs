/*
 * Sets this object's Animator to speed 0.3 once at Start, keeping its current state, or does
 * nothing without an Animator.
 */
using UnityEngine;

    public class OceanSpeed : MonoBehaviour
    {

        void Start()
        {
            Animator ani = GetComponent<Animator>();
            if (ani != null)
            {
                ani.speed = 0.3f;
            }
        }
    }
