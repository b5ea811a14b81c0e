/*
 * Shows a bar sprite and its marker at full opacity, scales the bar's width to life over max
 * health, and fades both out five seconds later. Each show cancels any pending fade and running
 * coroutines before restarting the five-second timer, so repeated hits keep the bar visible. Start
 * must run before any width update, because widths are fractions of the width captured there.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;

namespace LorriFen.Galdano
{
	public class LifeBar2 : MonoBehaviour
	{
		public SpriteRenderer bar;
		public SpriteRenderer mark;
		public float durat = 1f;
		private int _pointsLife;
		private float _scaleX;
		private float _maxHealth = 12f;
		private bool _isTween;

		void Start ()
		{
			// Full-health width, read once; for example _scaleX 2, max 12 and life 6 give width 1.
			_scaleX = bar.transform.localScale.x;
		}

		public float maxHealth {
			set {
				_maxHealth = value;
			}
			get {
				return _maxHealth;
			}
		}
		
		public void resetLifeBar()
		{
			updateWidth(_maxHealth);
			hide();
		}
		
		public void hide(bool withTween = false)
		{
			// Stops the pending timer and any fade in progress so nothing writes the colors after
			// they are cleared.
			CancelInvoke("tweenHide");
			StopAllCoroutines();

			Color barCol = bar.color;
			Color markCol = mark.color;
			
			barCol.a = 0;
			markCol. a = 0;

			bar.color = barCol;
			mark.color = markCol;
		}
		
		public void show(int life)
		{
			CancelInvoke("tweenHide");
			StopAllCoroutines();
			_isTween = false;
			
			Color barCol = bar.color;
			Color markCol = mark.color;

			barCol.a = 1;
			markCol. a = 1;

			bar.color = barCol;
			mark.color = markCol;
			
			Invoke("tweenHide", 5f);
			updateWidth(life);
		}
		
		private void tweenHide()
		{
			// Coroutines cannot start on an inactive object, so the fade is skipped and the bar
			// keeps its alpha.
			if(gameObject.activeInHierarchy == false)
			{
				return;
			}

			StartCoroutine(tweenAlpha(bar.color.a, 0f, 1, bar, 0f));
			StartCoroutine(tweenAlpha(mark.color.a, 0, 1, mark, 0f));
		}

		private void updateWidth(float life)
		{
			// Life outside 0..max leaves the width unchanged instead of clamping it.
			if(life <= _maxHealth && life >= 0)
			{
				Vector3 scale = bar.transform.localScale;
			
				scale.x = (_scaleX * life/_maxHealth);
				bar.transform.localScale = scale;
			}
		}

		private IEnumerator tweenAlpha(float from,float to,float duration,SpriteRenderer renderer, float delay)
		{
			_isTween = true;

			var col = renderer.color;
			col.a = from;
			renderer.color = col;
			float start = Time.time;
			// Stops once alpha is within 0.01 of the target, so the last value is close to the
			// target but not exact.
			while(Mathf.Abs(col.a - to) > .01f) 
			{
				float elapsed = Time.time - start;
				float normalisedTime = elapsed/duration * Time.deltaTime;
				col.a = Mathf.Lerp(col.a, to, normalisedTime);
				renderer.color = col;
				yield return new WaitForSeconds(.01f);
			}
			renderer.color = col; //to be sure
			yield return true;
		}
	}
}
