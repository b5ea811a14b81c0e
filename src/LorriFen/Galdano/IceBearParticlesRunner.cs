using UnityEngine;

namespace LorriFen.Galdano
{
    public class IceBearParticlesRunner : MonoBehaviour
    {
		// The floor speed of the level
        private float _floorSpeed;
		
		// The increasing speed of the ice bear particles
        private float _dyingSpeed = -10f;

	    public void initialize(float speed)
	    {
            // The object switches itself on, so it can sit inactive in the scene until the ice
            // bear is defeated.
            gameObject.SetActive(true);
		    _floorSpeed = speed;
		    
		    // The burst always hides itself 2 seconds after it starts.
		    Invoke("finalize", 2f);
	    }

        /// <summary>
        /// Movement uses plain Time.deltaTime, so slow motion does not affect it.
        /// </summary>
        private void Update()
        {
            // Move the particles
            transform.Translate(_dyingSpeed * Time.deltaTime, 0, 0);

			// Increase the speed, capped at the floor speed
            _dyingSpeed += 0.1f * _dyingSpeed;
            // Each frame the speed grows by 10 percent: -10, -11, -12.1 and so on, until it goes
            // past _floorSpeed (assumed negative) and is held there. _dyingSpeed is not reset in
            // initialize, so a reused burst starts at the capped speed.
            if (_dyingSpeed < _floorSpeed)
            {
                _dyingSpeed = _floorSpeed;
            }
        }

		public void finalize()
		{
            gameObject.SetActive(false);
		}
    }
}
