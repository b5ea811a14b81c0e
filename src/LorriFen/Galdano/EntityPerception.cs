/*
 * Tracks what a mob knows about its player target and its home point. The two flags are set from
 * outside, and the direction and distance values are recomputed from the live transforms each time
 * they are read.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class EntityPerception
	{
		private Transform _entityTransform;
		public bool playerIsNear;
		public bool playerInAttackZone;
		private Transform _targetTransform;

		public EntityPerception(Transform entityTransform)
		{
			_entityTransform = entityTransform;
		}

		public Vector2 basePosition
		{
			get;
			set;
		}

		public bool isTargetInfront
		{
			get
			{
				// The target is in front when the sign of its x offset is opposite to the sign of
				// localScale.x. For example, with scale.x 1 and the target at +3, the signs are 1
				// and -1, so this is false. Mathf.Sign returns 1 for zero.
				return Mathf.Sign(distanceToTarget.x) == -1 * Mathf.Sign(_entityTransform.localScale.x);
			}
		}

		public bool baseInfront
		{
			get
			{
				return Mathf.Sign(distanceToBase.x) == Mathf.Sign(_entityTransform.localScale.x);
			}
		}

		public Vector2 distanceToBase
		{
			get
			{
				// Entity minus base, the reverse of distanceToTarget, which is why baseInfront
				// compares signs without negating.
				return _entityTransform.position - (Vector3)basePosition;
			}
		}

		public void restartPerception()
		{
			playerIsNear = false;
			playerInAttackZone = false;
		}

		public void setTargetTransform(Transform targetTransform)
		{
			_targetTransform = targetTransform;
		}

		public Vector3 distanceToTarget
		{
			get
			{
				// setTargetTransform must have been called before this is read.
				return _targetTransform.position - _entityTransform.position;
			}
		}

		public Transform target
		{
			get{ return _targetTransform;}
		}
	}
}
