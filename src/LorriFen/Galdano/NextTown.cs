/*
 * afterFade loads, through Application.LoadLevel, the scene whose name is held in the public name
 * field.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class NextTown : MonoBehaviour
	{

		public string name;

		private bool _wasUsed;

		private Fade _fade;

		private Player _player;

		void Start ()
		{
			_player=FindObjectOfType<Player>();
			_fade=Camera.main.GetComponent<Fade>();
        }

        void afterFade ()
		{
			Application.LoadLevel (name);
		}

		void Update ()
		{
		
		}
	}
}
