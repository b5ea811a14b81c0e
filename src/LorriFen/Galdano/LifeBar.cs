using UnityEngine;

namespace LorriFen.Galdano
{
	/// <summary>
	/// Health bar over an entity: the bar sprite's width follows the life left. init fills it to
	/// the life given by setLife, or else the entity's initial hit points; cropSprite takes the
	/// damage off. With 12 life and a start scale of 2, 3 points of damage leave a scale of 1.5.
	/// </summary>
	public class LifeBar : MonoBehaviour
	{
		[SerializeField]
		private SpriteRenderer _bar;

		private float _maxLife;
		private float _life;
		private float _fullScaleX = -1f;

		public void setLife(float life)
		{
			_maxLife = life;
		}

		public void init()
		{
			if(_bar == null)
				_bar = GetComponentInChildren<SpriteRenderer>(true);

			if(_fullScaleX < 0f)
				_fullScaleX = _bar.transform.localScale.x;

			if(_maxLife <= 0f)
			{
				WordEntity entity = GetComponentInParent<WordEntity>();
				_maxLife = entity != null ? entity.initialHitPoints : 1f;
			}

			_life = _maxLife;
			updateWidth();
		}

		/// <summary>
		/// Shows or hides every renderer of the bar; the life is kept.
		/// </summary>
		public void show(bool show)
		{
			Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
			for(int i = 0; i < renderers.Length; i++)
				renderers[i].enabled = show;
		}

		public void cropSprite(float points)
		{
			if(_fullScaleX < 0f)
				init();

			_life = Mathf.Max(0f, _life - points);
			updateWidth();
		}

		private void updateWidth()
		{
			Vector3 scale = _bar.transform.localScale;
			scale.x = _fullScaleX * _life / _maxLife;
			_bar.transform.localScale = scale;
		}
	}
}
