/*
 * Plays a damage sound through the ScenaryElementSoundController on the same object whenever
 * something tagged Projectile collides with it.
 */
using UnityEngine;

public class Shield : MonoBehaviour 
{
    private ScenaryElementSoundController _soundController;

    private void Awake()
    {
        _soundController = GetComponent<ScenaryElementSoundController>();
    }

	void OnCollisionEnter(Collision collision)
    {
        if(collision.gameObject.tag == "Projectile")
        {
            _soundController.playDamage();
        }
    }

    /// <summary>
    /// Mirrors the 3D handler so that 2D physics collisions also play the sound.
    /// </summary>
    void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.tag == "Projectile")
        {
            _soundController.playDamage();
        }
    }
}
