/*
 * Exposes a platform's Inspector-set slope as a read-only value: plain, up or down.
 */
using UnityEngine;

public class SnakeRunnerPlatformInfo : MonoBehaviour {

    public enum Inclination {
        PLAIN,
        UP,
        DOWN
    }

    [SerializeField]
    private Inclination _inclination;

    public Inclination inclination {
        get {
            return _inclination;
        }
    }
}
