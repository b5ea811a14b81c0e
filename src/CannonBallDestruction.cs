/*
 * When the ball enters a trigger tagged Shield, it hides itself and plays its particle burst in
 * place. Two seconds later it stops the particles and puts them back under the ball.
 */
using UnityEngine;

public class CannonBallDestruction : MonoBehaviour 
{
	public ParticleSystem _particles;

	void OnTriggerEnter(Collider col)
	{
		if (col.tag == "Shield") 
		{
			_particles.gameObject.SetActive (true);
			// Unparenting keeps the burst visible, because deactivating this object below would
			// also deactivate its children.
			_particles.transform.parent = null;
			_particles.Play ();
			gameObject.SetActive (false);
			Invoke("disableParticles",2f);
		}
	}

	private void disableParticles()
	{
		_particles.Stop();
		_particles.transform.parent = transform;
		_particles.transform.localPosition = Vector3.zero;
		_particles.gameObject.SetActive (false);
	}
}
