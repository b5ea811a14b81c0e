/*
 * Turns the player to face the direction of horizontal input by flipping the sign of its x scale
 * and toggling the player's isLeft flag.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class Flip : MonoBehaviour 
	{
		private PlayerBase _player;

		private float _inputX;
		private float _inputY;

		private void Start () 
		{
			_player=GetComponent<PlayerBase>();
		}
		
		private void Update () 
		{
			_inputX=_player.control.detectAxisRaw(RewiredActions.Horizontal, false);

			// With mixed input, vertical input stands in when horizontal input is zero, so
			// pressing up or down also turns the player.
			if(_player.mixInputMovement)
			{
				_inputY=_player.control.detectAxisRaw(RewiredActions.Vertical, false);
				if(_inputX==0)
				{
					_inputX=_inputY;
				}
				else
				{
					_inputY=0;
				}
			}

			checkFlip();
		}

		private void checkFlip()
		{
			if(_inputX==0)
			{
				return;
			}

			if(Mathf.Sign(_inputX)>0 && Mathf.Sign(transform.localScale.x)<0 || Mathf.Sign(_inputX)<0 && Mathf.Sign(transform.localScale.x)>0)
			{
				flipWithoutRestrict();
			}
		}

		public void flipWithoutRestrict()
		{
			Vector3 theScale=gameObject.transform.localScale;
			theScale.x*=-1;
			gameObject.transform.localScale=theScale;
			_player.isLeft=!_player.isLeft;
		}
	}
}
