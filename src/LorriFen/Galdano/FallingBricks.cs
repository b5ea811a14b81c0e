/*
 * Drops a floor of bricks one hole at a time. Start finds the child holes Hole0 to HoleN-1, where
 * N is words.Length, and snapshots every Rigidbody2D under them. Each activateNextHole call frees
 * the next hole's bricks, hides its sprite, enables its collider and drops the matching word.
 * reset restores the snapshots and restarts from Hole0.
 */
using UnityEngine;
using System.Collections.Generic;

namespace LorriFen.Galdano
{
	public class FallingBricks : MonoBehaviour {

		public Rigidbody2D[] words;
		public Rigidbody2D[] lastWords;
		private int _totalHoles;
		/// <summary>
		/// Filled in pairs with _bricks, so snapshot i belongs to brick i; reset depends on this
		/// alignment.
		/// </summary>
		private List<TransformBackup> _bricksDatas = new List<TransformBackup>();
		private List<Transform> _holes = new List<Transform>();
		private List<Transform> _bricks = new List<Transform>();
		private List<SpriteRenderer> _whiteSprite = new List<SpriteRenderer>();
		private LevelWitterBoss _levelWitter;

		private int _index;

		void Start () {

			_totalHoles = words.Length;

			for(int i = 0; i < _totalHoles; ++i)
			{
				Transform t = base.transform.FindChild("Hole"+i);
				_holes.Add(t);
				Rigidbody2D[] childs = t.GetComponentsInChildren<Rigidbody2D>();
				for(int j = 0; j < childs.Length; ++j){
					
					TransformBackup bd = new TransformBackup();
					bd.copyTransformData(childs[j].transform, false);
					_bricksDatas.Add(bd);
					_bricks.Add(childs[j].transform);
				}
			}
		}

		public void reset()
		{
			_index = 0;
			for(int i = 0; i < _bricks.Count; ++i)
			{
				_bricksDatas[i].pasteTransformData(_bricks[i]);
				resetPhysics(_bricks[i].GetComponent<Rigidbody2D>());
			}
			for(int i = 0; i < _holes.Count; ++i)
			{
				_holes[i].GetComponentInChildren<SpriteRenderer>().enabled = true;
				_holes[i].GetComponent<BoxCollider2D>().enabled = false;
			}
		}

		/// <summary>
		/// Kinematic bodies ignore gravity, so reset bricks hang in place until activateNextHole
		/// releases their hole.
		/// </summary>
		private void resetPhysics(Rigidbody2D body)
		{
			body.isKinematic = true;
			body.velocity = Vector2.zero;
			body.angularVelocity = 0;
		}

		public void activateNextHole()
		{
			// With three words, calls one to three open Hole0 to Hole2 and the third also drops
			// every lastWords body. A fourth call returns here.
			if(_index > _totalHoles-1) return;
			foreach(Rigidbody2D child in _holes[_index].GetComponentsInChildren<Rigidbody2D>())
			{
				child.isKinematic = false;
			}
			_holes[_index].GetComponentInChildren<SpriteRenderer>().enabled = false;
			_holes[_index].GetComponent<BoxCollider2D>().enabled = true;
			startWordFalling(words[_index]);
			_index++;
			if(_index == _totalHoles){
				foreach(Rigidbody2D body in lastWords)
				{
					startWordFalling(body);
				}
			}
		}

		private void startWordFalling(Rigidbody2D rigi)
		{
			rigi.isKinematic = false;
			rigi.gravityScale = 100;
			rigi.angularVelocity = Random.Range(-180.0f, 180.0f);
		}
			
	}
}
