// Stand-in for the Unity engine: Camera, Screen, Cursor, GeometryUtility and Plane.
// The camera looks down +z from its position; its rotation is ignored by the screen mapping and frustum.
// The screen is Screen.width x Screen.height pixels (1920 x 1080 until SetResolution).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f, fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f;
		public bool orthographic;
		static readonly List<Camera> _cameras = new List<Camera>();

		void Awake() { if (!_cameras.Contains(this)) _cameras.Add(this); }
		void OnDestroy() { _cameras.Remove(this); }

		// The first enabled camera on an active object tagged MainCamera.
		public static Camera main
		{
			get
			{
				_cameras.RemoveAll(c => c == null);
				return _cameras.Find(c => c.isActiveAndEnabled && c.CompareTag("MainCamera"));
			}
		}

		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }
		public float aspect { get { return (float)pixelWidth / pixelHeight; } }

		// Half the visible height at a distance in front of the camera.
		float HalfHeight(float depth) { return orthographic ? orthographicSize : depth * MathF.Tan(fieldOfView * MathF.PI / 360f); }

		// Pixels from the bottom-left corner; z is the distance in front of the camera.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 rel = position - transform.position;
			float hh = HalfHeight(rel.z), hw = hh * aspect;
			return new Vector3((rel.x / hw + 1f) * 0.5f * pixelWidth, (rel.y / hh + 1f) * 0.5f * pixelHeight, rel.z);
		}

		internal Plane[] FrustumPlanes()
		{
			float t = orthographic ? 0f : MathF.Tan(fieldOfView * MathF.PI / 360f), hh = orthographic ? orthographicSize : 0f, hw = hh * aspect;
			Vector3 p = transform.position;
			return new[]
			{
				new Plane(new Vector3(1f, 0f, t * aspect), p - new Vector3(hw, 0f, 0f)), new Plane(new Vector3(-1f, 0f, t * aspect), p + new Vector3(hw, 0f, 0f)),
				new Plane(new Vector3(0f, 1f, t), p - new Vector3(0f, hh, 0f)), new Plane(new Vector3(0f, -1f, t), p + new Vector3(0f, hh, 0f)),
				new Plane(Vector3.forward, p + Vector3.forward * nearClipPlane), new Plane(Vector3.back, p + Vector3.forward * farClipPlane),
			};
		}
	}

	public struct Plane
	{
		public Vector3 normal;
		public float distance;
		public Plane(Vector3 inNormal, Vector3 inPoint) { normal = inNormal.normalized; distance = -Vector3.Dot(normal, inPoint); }
	}

	public static class GeometryUtility
	{
		// Left, right, bottom, top, near, far; the normals point inside.
		public static Plane[] CalculateFrustumPlanes(Camera camera) { return camera.FrustumPlanes(); }

		// False when the box lies wholly behind one plane.
		public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
		{
			foreach (var pl in planes)
			{
				Vector3 c = bounds.center, e = bounds.extents, n = pl.normal;
				var far = new Vector3(c.x + (n.x >= 0 ? e.x : -e.x), c.y + (n.y >= 0 ? e.y : -e.y), c.z + (n.z >= 0 ? e.z : -e.z));
				if (Vector3.Dot(n, far) + pl.distance < 0f) return false;
			}
			return true;
		}
	}

	public static class Screen
	{
		public static int width = 1920, height = 1080;
		public static bool fullScreen = true;
		public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
	}

	public static class Cursor
	{
		public static bool visible = true;
	}
}
