/*
 * Tracks damage as a hit count and shrinks the bar to _scaleX times (1 - hit/max); for example max
 * 12, hit 3 and _scaleX 2 give width 1.5. Every width update cancels and re-arms a five-second
 * showTween, and showTween calls updateWidth again, so the timer keeps re-arming every five
 * seconds. showTween fades the sprite and frame only while the sprite is fully opaque. show makes
 * the bar visible only once some damage is recorded.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;

namespace LorriFen.Galdano
{
	public class LifeBarSprites : MonoBehaviour
	{

		public SpriteRenderer _sprite;
		public SpriteRenderer _frame;
		public float durat;

		private int _pointsLife;
		private float _scaleX;
		private float hit;

		private float _maxHealth=12;

		void Start ()
		{
			_scaleX = _sprite.transform.localScale.x;
			// The bar starts hidden unless hits were counted before Start ran.
			if(hit==0){hide();}
		}

		/// <summary>
		/// The int is stored as a float, so hit/_maxHealth is a fractional division.
		/// </summary>
		public void registerMaxHealth(int health){
			_maxHealth = health;
		}
		
		public void hideSprite(int hits)
		{
			hit += hits;
			showAndUpdate();
		}
		public void hideSprite()
		{
			hit +=1;
			showAndUpdate();
		}

		void showAndUpdate(){
			show ();
			// The clamp runs after show, which only needs hit above zero, and keeps the width from
			// going negative.
			if(hit>_maxHealth){hit = _maxHealth;}
			updateWidth();
		}
		
		public void resetLifeBar()
		{
			hit = 0;
			CancelInvoke("showTween");
			updateWidth();
			hide();
		}
		
		public void hide()
		{
			Color barCol = _sprite.color;
			Color frameCol = _frame.color;
			barCol.a = 0;
			frameCol. a = 0;
			_sprite.color = barCol;
			_frame.color = frameCol;
		}
		
		public void show()
		{
			if(hit > 0)
			{
				StopAllCoroutines();
				Color barCol = _sprite.color;
				Color frameCol = _frame.color;
				barCol.a = 1;
				frameCol. a = 1;
				_sprite.color = barCol;
				_frame.color = frameCol;
			}
		}

		public void addLife()
		{
			hit--;
			// Healing stops at zero hits; showTween then fades a visible bar and recomputes the
			// width.
			if(hit<0){hit=0;}
			showTween();
		}
		
		private void updateWidth()
		{
			CancelInvoke("showTween");
			// A negative count is reset to zero without rescaling or re-arming the timer.
			if(hit < 0){hit = 0;}
			else
			{
				Vector3 scale = _sprite.transform.localScale;
				scale.x = (_scaleX - _scaleX*(hit/_maxHealth));
				_sprite.transform.localScale = scale;
				Invoke("showTween", 5f);
			}
		}
		
		private void showTween()
		{
			// Needs the object to have a parent and a grandparent, or this lookup throws.
			Player player = transform.parent.parent.GetComponent< Player>();
			// Fading only at alpha exactly 1 means a hidden or half-faded bar is not faded again.
			if(_sprite.color.a == 1 && gameObject.activeInHierarchy == true)
			{
				StartCoroutine(tweenAlpha(1f, 0f, durat, _sprite, 0f));
				StartCoroutine(tweenAlpha(1f, 0f, durat, _frame, 0f));
			}
			updateWidth();
		}

		private IEnumerator tweenAlpha(float from,float to,float duration,SpriteRenderer renderer, float delay)
		{
			var col = renderer.color;
			col.a = from;
			renderer.color = col;
			
			float start = Time.time;
			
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
