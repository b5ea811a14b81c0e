using UnityEngine;

namespace LorriFen.Galdano
{

	//Script para las antenas y cualquier proyectil del jefe final que interactue con el entorno
	public class Rod : MonoBehaviour {
		
		/// <summary>
		/// Falls back to the boss held by a BossLevelManager among the parents when none is
		/// assigned in the inspector.
		/// </summary>
		public Boss boss;
		private Animator _animator;
		private GameObject _imageSprite;
		private bool _showAppear = true;

		void Start () 
		{
			if(boss == null)
			{
				boss = this.GetComponentInParent<BossLevelManager>().boss;
			}
			_animator = this.GetComponent<Animator>();
			_imageSprite = this.transform.GetChild(0).gameObject;
		}

		private void OnTriggerEnter2D(Collider2D col)
		{
			// Only hits from an object named "detector" count, and none once the boss is dead.
			if(col.name == "detector" && boss.currentHealth > 0)//comprobar que el detector es uno suyo y tambien que el boss no esta muerto
			{
				// The damage animation plays only while the sprite is fully opaque, so a hit
				// during a fade does not restart it.
				if(_imageSprite.GetComponent<SpriteRenderer>().color.a == 1)
				{
					_imageSprite.SetActive(true);
					_animator.Play("rodFloor_damage", 0, 0);//reproducir la animacion de daño.
				}
			}
		}

		void Update () 
		{
			// While the rod projectile is the boss's current word entity the floor prop hides and
			// arms a single replay of its appear animation.
			if(boss.currentWordEntity != null && boss.currentWordEntity.name == "Murdock_Metal_Rod(Clone)")
			{
				_imageSprite.SetActive(false);
				_showAppear = true;
			}
			if(boss.currentWordEntity == null || boss.currentWordEntity.name != "Murdock_Metal_Rod(Clone)")
			{
				// The flag makes the appear animation start once per time the rod entity goes
				// away, not every frame.
				if(_showAppear)
				{
					_showAppear = false;
					playAppear();
				}
			}
		}

		private System.Collections.IEnumerator playAppear2()
		{
			yield return new WaitForSeconds(2);
			if(boss.currentHealth > 0)
			{
				_imageSprite.SetActive(true);
				_animator.Play("rodFloor_appear", -1, 0);//reproducir animacion de appear
			}
		}

		private void playAppear()
		{
			if(boss.currentHealth > 0)
			{
				_imageSprite.SetActive(true);
				_animator.Play("rodFloor_appear", 0, 0);//reproducir animacion de appear
			}
		}
	}
}
