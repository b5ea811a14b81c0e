/*
 * Moves a line object sideways so that a tracked entity pushing past the world x bounds spaceLeft
 * or spaceRight is held just inside them while the line scrolls instead. Following runs in Update
 * once an entity is set and setMoveLine(true) is called. reset clears both and returns the line to
 * its starting local position, and moveLineToPoint slides the line to a given local x with
 * following turned off.
 */
using UnityEngine;
using System.Collections;

namespace LorriFen.Galdano
{
	public class MoveLineByEntity : MonoBehaviour 
	{
		public float limitLineRight;
		public float spaceLeft;
		public float spaceRight;
		public float speed;
		public Color color;

		private float _limitLineLeft;
		private GameObject _entity;

		private bool _enableMove;

		private Vector3 _initPos;

		void Start()
		{
			_initPos = transform.localPosition;
			// The starting local x is the furthest the line moves back when the entity pushes
			// left.
			_limitLineLeft = transform.localPosition.x;
		}

		public void reset()
		{
			_entity = null;
			transform.localPosition = _initPos;
			_enableMove = false;
		}

		void Update () 
		{
			if(!_enableMove)
			{
				return;
			}

			// Past spaceRight the entity is held at spaceRight - 1 and the line moves left while
			// its local x is at least limitLineRight. Past spaceLeft the entity is held at
			// spaceLeft + 1 and the line moves right until it is back at its starting x. Beyond
			// these limits the entity is not held.
			if(_entity.transform.position.x > spaceRight)
			{
				if(transform.localPosition.x >= limitLineRight)
				{
					_entity.transform.position = new Vector3(spaceRight- 1, _entity.transform.position.y, _entity.transform.position.z);
					transform.Translate(new Vector3(-speed*Time.deltaTime, 0, 0));
				}
			}

			if(_entity.transform.position.x < spaceLeft)
			{
				if(transform.localPosition.x < _limitLineLeft)
				{
					_entity.transform.position = new Vector3(spaceLeft+ 1, _entity.transform.position.y, _entity.transform.position.z);
					transform.Translate(new Vector3(speed*Time.deltaTime, 0, 0));
				}
			}
		}

		public void setEntity(GameObject entity)
		{
			Debug.Log("<color=blue> setEntity entity: </color>" + entity);
			_entity = entity;
		}

		public void setMoveLine(bool move)
		{
			_enableMove = move;
		}

		void OnDrawGizmos()
		{
			Gizmos.color = color;
			Gizmos.DrawLine(new Vector3(spaceLeft, transform.position.y - 200, transform.position.z),
				new Vector3(spaceLeft, transform.position.y + 200, transform.position.z));
			Gizmos.DrawLine(new Vector3(spaceRight, transform.position.y - 200, transform.position.z),
				new Vector3(spaceRight, transform.position.y + 200, transform.position.z));
		}

		public void moveLineToPoint(float point, float customSpeed)
		{
			_enableMove = false;
			StartCoroutine(startMoveLineToPoint(point, customSpeed));
		}

		/// <summary>
		/// Stops on the first frame the line passes point, so it can overshoot by one frame's step.
		/// Following stays off afterwards.
		/// </summary>
		IEnumerator startMoveLineToPoint(float point, float customSpeed)
		{
			if (point > transform.localPosition.x) 
			{
				while(point > transform.localPosition.x)
				{
					transform.Translate(new Vector3(customSpeed * Time.deltaTime, 0, 0));
					yield return new WaitForEndOfFrame();
				}
			}
			else
			{
				while(point < transform.localPosition.x)
				{
					transform.Translate(new Vector3(- customSpeed * Time.deltaTime, 0, 0));
					yield return new WaitForEndOfFrame();
				}
			}
		}
	}
}
