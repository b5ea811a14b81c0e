// Stand-in for the Unity engine: Transform (a real parent/child hierarchy with local and world values), RectTransform and Space.
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public enum Space { World, Self }

	public class Transform : Component, IEnumerable
	{
		internal Transform _parent;
		internal readonly List<Transform> _children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		// World values are composed up the parent chain (position, rotation and scale, as a matrix would).
		Vector3 ToParent(Vector3 p) { return localRotation * Vector3.Scale(localScale, p) + localPosition; }
		Vector3 FromParent(Vector3 p)
		{
			Vector3 q = Quaternion.Inverse(localRotation) * (p - localPosition), s = localScale;
			return new Vector3(s.x != 0f ? q.x / s.x : 0f, s.y != 0f ? q.y / s.y : 0f, s.z != 0f ? q.z / s.z : 0f);
		}
		Vector3 ToWorld(Vector3 p) { for (Transform t = this; t != null; t = t._parent) p = t.ToParent(p); return p; }
		Vector3 ToLocal(Vector3 w) { return FromParent(_parent != null ? _parent.ToLocal(w) : w); }

		public Vector3 position
		{
			get { return _parent != null ? _parent.ToWorld(localPosition) : localPosition; }
			set { localPosition = _parent != null ? _parent.ToLocal(value) : value; }
		}
		public Quaternion rotation
		{
			get { return _parent != null ? _parent.rotation * localRotation : localRotation; }
			set { localRotation = _parent != null ? Quaternion.Inverse(_parent.rotation) * value : value; }
		}
		/// <summary>
		/// Local scales are multiplied component by component up the parent chain, and every
		/// rotation is ignored. Unity reads lossyScale from the world matrix, so the two values
		/// differ for a rotated child under a non-uniformly scaled parent.
		/// </summary>
		public Vector3 lossyScale { get { return _parent != null ? Vector3.Scale(_parent.lossyScale, localScale) : localScale; } }
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

		public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }
		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }

		public void Translate(Vector3 translation, Space relativeTo = Space.Self)
		{
			position += relativeTo == Space.World ? translation : TransformDirection(translation);
		}
		public void Translate(float x, float y, float z, Space relativeTo = Space.Self) { Translate(new Vector3(x, y, z), relativeTo); }
		public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
		{
			Quaternion q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self) localRotation = localRotation * q; else rotation = q * rotation;
		}
		public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo = Space.Self) { Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo); }
		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
		public void LookAt(Transform target) { LookAt(target.position); }
		public void LookAt(Vector3 worldPosition)
		{
			Vector3 d = worldPosition - position;
			if (d != Vector3.zero) rotation = Quaternion.LookRotation(d, Vector3.up);
		}

		// Hierarchy.
		public Transform parent { get { return _parent; } set { SetParent(value, true); } }
		public void SetParent(Transform parent) { SetParent(parent, true); }
		/// <summary>Keeps the world position, rotation and scale when worldPositionStays, else the local ones; activity changes send OnEnable/OnDisable.</summary>
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (parent == null) parent = null;
			if (parent == _parent) return;
			for (Transform t = parent; t != null; t = t._parent) if (t == this) { Debug.LogError("SetParent would make a loop"); return; }
			bool wasActive = gameObject.activeInHierarchy;
			Vector3 p = position, s = lossyScale;
			Quaternion r = rotation;
			_parent?._children.Remove(this);
			_parent = parent;
			parent?._children.Add(this);
			if (worldPositionStays)
			{
				position = p;
				rotation = r;
				Vector3 ps = parent != null ? parent.lossyScale : Vector3.one;
				localScale = new Vector3(ps.x != 0f ? s.x / ps.x : 0f, ps.y != 0f ? s.y / ps.y : 0f, ps.z != 0f ? s.z / ps.z : 0f);
			}
			if (wasActive != gameObject.activeInHierarchy) Engine.RefreshTree(gameObject);
		}
		public Transform root { get { Transform t = this; while (t._parent != null) t = t._parent; return t; } }
		public int childCount { get { return _children.Count; } }
		public Transform GetChild(int index) { return _children[index]; }
		/// <summary>A child by name, or a path "a/b" of children; inactive children count.</summary>
		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				if (part.Length == 0) continue;
				t = t._children.Find(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}
		public Transform FindChild(string n) { return Find(n); }
		/// <summary>Index among the parent's children (among the scene's root objects for a root).</summary>
		public int GetSiblingIndex()
		{
			if (_parent != null) return _parent._children.IndexOf(this);
			int i = 0;
			foreach (GameObject go in Engine.Objects())
			{
				if (go.transform == this) return i;
				if (go.transform._parent == null) i++;
			}
			return 0;
		}
		/// <summary>Enumerates the children as they were when the loop began.</summary>
		public IEnumerator GetEnumerator() { return _children.ToArray().GetEnumerator(); }

		// AddComponent<RectTransform>: the object's Transform becomes a RectTransform in place.
		internal void BecomeRect()
		{
			var rt = new RectTransform { localPosition = localPosition, localRotation = localRotation, localScale = localScale, _parent = _parent };
			_go._components[0] = rt;
			rt._go = _go;
			if (_parent != null) _parent._children[_parent._children.IndexOf(this)] = rt;
			foreach (Transform c in _children) { c._parent = rt; rt._children.Add(c); }
			_children.Clear();
			_parent = null;
			_destroyed = true;
		}
	}

	public class RectTransform : Transform
	{
		/// <summary>
		/// sizeDelta is only a stored value here and changes no position or size. In Unity, setting
		/// it resizes the rect laid out from the anchors.
		/// </summary>
		public Vector2 sizeDelta { get; set; }
	}
}
