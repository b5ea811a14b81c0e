// Stand-in for the Unity engine: renderers and render assets (Renderer, SpriteRenderer, MeshRenderer, SkinnedMeshRenderer,
// LineRenderer, TextMesh, Material, Sprite, Font), lights, LensFlare, RenderSettings and Gizmos. Nothing is drawn; settable state is kept.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextAlignment { Left, Center, Right }
	public enum LightType { Spot, Directional, Point, Area }

	public class Material : Object
	{
		Dictionary<string, Color> _colors = new Dictionary<string, Color>();
		Dictionary<string, Vector2> _offsets = new Dictionary<string, Vector2>();
		internal Renderer owner;

		public Material() { }
		public Material(Material source)
		{
			name = source.name;
			_colors = new Dictionary<string, Color>(source._colors);
			_offsets = new Dictionary<string, Vector2>(source._offsets);
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		// A colour never set reads white (the shaders' default tint).
		public Color GetColor(string name) { return _colors.TryGetValue(name, out Color c) ? c : Color.white; }
		public void SetColor(string name, Color value) { _colors[name] = value; }
		public void SetTextureOffset(string name, Vector2 offset) { _offsets[name] = offset; }
	}

	public class Sprite : Object
	{
		public Rect rect;
		public float pixelsPerUnit = 100f;
	}

	public class Font : Object
	{
		public Material material = new Material();
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public int sortingOrder;
		public string sortingLayerName = "Default";
		Material _material;

		public Material sharedMaterial { get { return _material; } set { _material = value; } }

		// As Unity: the first read gives this renderer its own copy of the shared material.
		public Material material
		{
			get
			{
				if (_material == null || _material.owner != this) _material = _material == null ? new Material() : new Material(_material);
				_material.owner = this;
				return _material;
			}
			set { _material = value; }
		}

		// World bounds; a renderer with no known shape is a point at its position.
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		internal Bounds Box(Vector2 localSize)
		{
			Vector3 s = transform.lossyScale;
			return new Bounds(transform.position, new Vector3(Math.Abs(localSize.x * s.x), Math.Abs(localSize.y * s.y), 0f));
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;

		// The sprite's pixel size over its pixels per unit, centred on the position (centre pivot).
		public override Bounds bounds
		{
			get { return sprite == null ? base.bounds : Box(sprite.rect.size / sprite.pixelsPerUnit); }
		}
	}

	public class MeshRenderer : Renderer
	{
		// A text mesh's size is estimated: a line is characterSize * fontSize / 10 units high (font size 0 reads 16)
		// and a character half as wide; the box is centred on the position.
		public override Bounds bounds
		{
			get
			{
				var tm = GetComponent<TextMesh>();
				if (tm == null || string.IsNullOrEmpty(tm.text)) return base.bounds;
				string[] lines = tm.text.Split('\n');
				int longest = 0;
				foreach (string l in lines) longest = Math.Max(longest, l.Length);
				float em = tm.characterSize * (tm.fontSize == 0 ? 16 : tm.fontSize) / 10f;
				return Box(new Vector2(longest * em * 0.5f, lines.Length * em));
			}
		}
	}

	public class SkinnedMeshRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		public float startWidth = 1f, endWidth = 1f;
		Vector3[] _positions = new Vector3[2];

		// A fresh array each time: an Instantiate copy must not share the original's.
		public void SetPosition(int index, Vector3 position)
		{
			_positions = (Vector3[])_positions.Clone();
			_positions[index] = position;
		}
	}

	[RequireComponent(typeof(MeshRenderer))]
	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
		public int fontSize;
		public float characterSize = 1f;
		public Font font;
		public TextAnchor anchor;
		public TextAlignment alignment;
	}

	public class Light : Behaviour
	{
		public LightType type = LightType.Point;
		public float intensity = 1f, range = 10f, spotAngle = 30f;
		public Color color = Color.white;
	}

	public class LensFlare : Behaviour
	{
		public float brightness = 1f;
	}

	public static class RenderSettings
	{
		public static Color ambientSkyColor = new Color(0.2f, 0.2f, 0.2f, 1f);
		public static Color ambientLight { get { return ambientSkyColor; } set { ambientSkyColor = value; } }
		public static float ambientIntensity = 1f;
		public static Material skybox;
	}

	// Gizmos are editor drawings: nothing to do outside the editor.
	public static class Gizmos
	{
		public static Color color = Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}
}
