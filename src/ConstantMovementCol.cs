using UnityEngine;

/// <summary>
/// Moves one unit right and straight back each frame, leaving the position unchanged.
/// </summary>
public class ConstantMovementCol : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        transform.Translate(new Vector3(1, 0, 0));
        transform.Translate(new Vector3(-1, 0, 0));
    }
}
