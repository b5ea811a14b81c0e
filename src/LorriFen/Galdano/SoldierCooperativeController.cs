/*
 * Puts every soldier animator in "Idle" on start, on enable and on initialize. Any 2D trigger
 * entry shows the puff object and switches every soldier to "Dying".
 */
using System.Collections.Generic;
using LorriFen.Galdano;
using UnityEngine;

namespace LorriFen.Galdano
{
	public class SoldierCooperativeController : MonoBehaviour
	{
		private bool onceHit;

		public GameObject puffExplotion;

		public List<Animator> soldierAim;

		public SoldierCooperativeController()
		{
		}

		private void Start()
		{
			Debug.Log("Entro a llamar el start");
			for (int i = 0; i < this.soldierAim.Count; i++)
			{
				this.soldierAim[i].Play("Idle");
			}
		}

		private void OnEnable()
		{
			for (int i = 0; i < this.soldierAim.Count; i++)
			{
				this.soldierAim[i].Play("Idle");
			}
		}

		public void initialize()
		{
			for (int i = 0; i < this.soldierAim.Count; i++)
			{
				this.soldierAim[i].Play("Idle");
			}
		}

		/// <summary>
		/// Any collider that enters fires this, and each later entry replays "Dying".
		/// </summary>
		private void OnTriggerEnter2D(Collider2D other)
		{
			this.puffExplotion.SetActive(true);
			for (int i = 0; i < this.soldierAim.Count; i++)
			{
				this.soldierAim[i].Play("Dying");
			}
		}
	}
}
