using UnityEngine;

namespace LorriFen.Galdano
{
	/// <summary>
	/// Highlights of an activable word, added by Word: a glow sprite behind the text, a blink of
	/// the text's alpha and a rune sprite. Glow and blink fade in and out over the given time
	/// (0 switches them at once); the rune is switched at once.
	/// </summary>
	public class WordEffects : MonoBehaviour
	{
		private const string GLOW_SPRITE = "Sprites/WordEffects/Glow";
		private const string RUNE_SPRITE = "Sprites/WordEffects/Rune";
		private const float BLINK_RATE = 1.5f;		// Blinks per second.
		private const float BLINK_MIN_ALPHA = 0.3f;

		private Word _word;
		private Vector2 _scale;
		private TextMesh _textMesh;
		private SpriteRenderer _glow;
		private SpriteRenderer _rune;

		private float _glowValue;
		private float _glowTarget;
		private float _glowSpeed;
		private float _blinkValue;
		private float _blinkTarget;
		private float _blinkSpeed;
		private float _blinkClock;

		/// <summary>
		/// scale is the world scale of the effect sprites.
		/// </summary>
		public void setData(Word word, Vector2 scale)
		{
			_word = word;
			_scale = scale;
		}

		/// <summary>
		/// Creates the effect sprites under the word, sorted just behind its text, all off.
		/// </summary>
		public void initialize()
		{
			_textMesh = _word.GetComponent<TextMesh>();

			if(_glow == null)
				_glow = createSprite("glow", GLOW_SPRITE, 1);

			if(_rune == null)
				_rune = createSprite("rune", RUNE_SPRITE, 2);

			finalize();
		}

		private SpriteRenderer createSprite(string objectName, string spritePath, int orderBehind)
		{
			// Scaled before parenting, so the sprite keeps that scale in the world.
			GameObject effect = new GameObject(objectName);
			effect.transform.position = transform.position;
			effect.transform.localScale = new Vector3(_scale.x, _scale.y, 1f);
			effect.transform.SetParent(transform, true);

			SpriteRenderer sprite = effect.AddComponent<SpriteRenderer>();
			sprite.sprite = Resources.Load<Sprite>(spritePath);

			Renderer text = _word.GetComponent<Renderer>();
			sprite.sortingLayerName = text.sortingLayerName;
			sprite.sortingOrder = text.sortingOrder - orderBehind;

			return sprite;
		}

		/// <summary>
		/// Switches every effect off at once and gives the text its full alpha back.
		/// </summary>
		public void finalize()
		{
			_glowValue = _glowTarget = 0f;
			_blinkValue = _blinkTarget = 0f;
			_rune.enabled = false;
			applyGlow();
			setTextAlpha(1f);
		}

		public void showGlowingEffect(bool show, float time)
		{
			_glowTarget = show ? 1f : 0f;
			_glowSpeed = time > 0f ? 1f / time : 0f;

			if(time <= 0f)
			{
				_glowValue = _glowTarget;
				applyGlow();
			}
		}

		public void showBlinkingEffect(bool show, float time)
		{
			if(show && _blinkValue == 0f)
				_blinkClock = 0f;

			_blinkTarget = show ? 1f : 0f;
			_blinkSpeed = time > 0f ? 1f / time : 0f;

			if(time <= 0f)
			{
				_blinkValue = _blinkTarget;
				applyBlink();
			}
		}

		public void showRuneEffect(bool show)
		{
			_rune.enabled = show;
		}

		private void Update()
		{
			if(_glow == null)
				return;

			if(_glowValue != _glowTarget)
			{
				_glowValue = moveTowards(_glowValue, _glowTarget, _glowSpeed * Time.deltaTime);
				applyGlow();
			}

			// The blink keeps running while it is on or fading out.
			if(_blinkValue > 0f || _blinkTarget > 0f)
			{
				_blinkClock += Time.deltaTime;
				_blinkValue = moveTowards(_blinkValue, _blinkTarget, _blinkSpeed * Time.deltaTime);
				applyBlink();
			}
		}

		private static float moveTowards(float value, float target, float step)
		{
			return value < target ? Mathf.Min(value + step, target) : Mathf.Max(value - step, target);
		}

		private void applyGlow()
		{
			Color color = _glow.color;
			color.a = _glowValue;
			_glow.color = color;
			_glow.enabled = _glowValue > 0f;
		}

		/// <summary>
		/// The alpha swings between 1 and BLINK_MIN_ALPHA, scaled by how far the blink is faded in.
		/// </summary>
		private void applyBlink()
		{
			float wave = 0.5f - 0.5f * Mathf.Cos(_blinkClock * BLINK_RATE * 2f * Mathf.PI);
			setTextAlpha(1f - _blinkValue * wave * (1f - BLINK_MIN_ALPHA));
		}

		private void setTextAlpha(float alpha)
		{
			if(_textMesh == null)
				return;

			Color color = _textMesh.color;
			color.a = alpha;
			_textMesh.color = color;
		}
	}
}
