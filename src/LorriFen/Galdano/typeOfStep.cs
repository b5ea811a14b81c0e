/*
 * Surface types for steps: Default is zero, then Wood and Concrete.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public enum typeOfStep
    {
        Default = 0,
        Wood = 1,
        Concrete = 2,
    }
}
