using UnityEngine;

/// <summary>
/// Spins two cloud layers around Y at their own speeds, in degrees per second.
/// </summary>
public class CloudsParallax : MonoBehaviour
{


    public float speedClouds1;
    public float speedClouds2;

    private Transform _clouds1;
    private Transform _clouds2;



    // Use this for initialization
    void Start()
    {
        // Needs at least two children; the first two are used in hierarchy order.
        _clouds1 = transform.GetChild(0);
        _clouds2 = transform.GetChild(1);

    }

    // Update is called once per frame
    void Update()
    {

        // Multiplying by deltaTime keeps the rotation speed the same at any frame rate.
        _clouds1.Rotate(0, speedClouds1 * Time.deltaTime, 0);
        _clouds2.Rotate(0, speedClouds2 * Time.deltaTime, 0);
    }


}
