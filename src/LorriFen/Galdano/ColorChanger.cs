/*
 * Pulses a SpriteRenderer's color between its starting color and a target color while started, and
 * restores the starting color on stop.
 */
using UnityEngine;

namespace LorriFen.Galdano {
public class ColorChanger : MonoBehaviour {
	private SpriteRenderer _spriteComponent;

	private bool _changeColor;

	private float _speed;

	private Color _finalColor;

	private Color _initColor;

	// Use this for initialization
	void Awake () {
		_spriteComponent = GetComponent<SpriteRenderer> ();
		_initColor =  _spriteComponent.color; //initial color need for restart
	}

	public void startChangeColor(Color color, float speed){
		_changeColor = true;
		_finalColor = color;
		_speed = speed;
	}

	public void stopChangeColor(){
		_changeColor = false;
		_spriteComponent.color = _initColor;
	}

	// Update is called once per frame
	void Update () {
		if (!_changeColor) return;
		// PingPong sweeps 0 to 1 and back, so at speed 0.5 one round trip from the initial color
		// to the final color and back takes 4 seconds.
		_spriteComponent.color= Color.Lerp(_initColor, _finalColor, Mathf.PingPong(Time.time*_speed, 1));
	}
}
}
