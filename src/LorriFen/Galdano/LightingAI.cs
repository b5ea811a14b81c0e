/*
 * Plays a lightning bolt. Awake wires the animation exit callback, the Magic component and the
 * sound controller. init parents the bolt to the boss target or to the rod word, plays the attack
 * sound and animation, and for a boss passes the beam detector to the attack event. When the
 * Attack state exits, complete stops it and finalizes the Magic component. The randomThunder
 * methods choose a word to parent the bolt to.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using LorriFen.Galdano;

namespace LorriFen.Galdano
{
public class LightingAI : GenericAI
{
	public BeamCollision detectTarget;

	private GameObject _target;
	private Magic _entityMagic;
	private List<Word> _words;
	private bool _initializedLighting;
	private Action<GameObject> _attackEvent;
	private StateAnimation _animation;
	private WordEntitySounds _soundController;

	protected override void Awake()
	{
		_entityMagic = GetComponent<Magic>();
		AnimationStateManager animationStateManager = GetComponentInChildren<AnimationStateManager>();
		// Every exited animation state is routed to complete.
		animationStateManager.OnExitEvent = complete;

		_animation = new StateAnimation(GetComponentInChildren<Animator>());

		_soundController = GetComponent<WordEntitySounds>();
	}

	public override void initialize()
	{
	}

	public override void finalize()
	{
	}
	public void init(GameObject target, Transform rodWord, List<Word> words, Action<GameObject> attackEvent, bool isBoss=false)
	{
		this._words = words;
		this._target = target;
		this._attackEvent = attackEvent;
			
		if(isBoss)
		{
		// Boss bolts sit under the target at scale 1; other bolts sit under the rod word at scale
		// 3.
		gameObject.transform.parent = target.transform;
		gameObject.transform.localScale = new Vector2(1,1);
		}else{
			
		gameObject.transform.parent = rodWord;
		gameObject.transform.localScale = new Vector2(3,3);
		}
		 
		_soundController.play(WordEntityState.ATTACK, 0);

		// Called with zero after reparenting, so the bolt's position is relative to the new
		// parent.
		gameObject.localPosition(Vector3.zero);
		_animation.play("Attack");
		attackTarget(isBoss);

	}

	private void randomThunder2(){

			for(int iWord = 0; iWord < _words.Count; iWord++)
			{
				if(_words[iWord].insideWidth(_target.transform.position.x))
				{
					int rndWordIndexResult = UnityEngine.Random.Range(iWord - 5, iWord - 1);
					gameObject.transform.parent = _words[rndWordIndexResult].transform;

					return;
				}
			}

		}

	private void randomThunder()
	{
		// Recurses with a new random word while the pick is off-camera or under the target, or
		// lies to the target's right while the boss is walking; otherwise the bolt is parented to
		// it.
		int rndWordIndexResult = UnityEngine.Random.Range(0, _words.Count);
		if(GeometryUtility.TestPlanesAABB(GeometryUtility.CalculateFrustumPlanes(Camera.main), _words[rndWordIndexResult].GetComponent<Renderer>().bounds))
		{
			if(_words[rndWordIndexResult].insideWidth(_target.transform.position.x))
			{
				randomThunder();
			}
			else 
			{	
				if(_target.GetComponent<Boss>().stateIsWalk)
				{
					if(_words[rndWordIndexResult].transform.position.x > _target.transform.position.x)
					{
						randomThunder();
					return;
					}

				}

				gameObject.transform.parent = _words[rndWordIndexResult].transform;
			}
		}
		else
		{
			randomThunder();
		}
	}

	private void complete(int hashName)
	{
			// The state hash is turned into a name; only Idle and Attack are handled.
			switch(States.getName(hashName))
			{
			case "Idle":
				_animation.stop("Idle");
				break;
			case "Attack":
				_animation.stop("Attack");
				_entityMagic.finalize();
				break;
			}
	}

	private void timeToWait()
	{
		_initializedLighting = true;
	}

	private void attackTarget(bool isBoos)
	{
		// Only boss bolts with an attack event set report detectTarget's object.
		if(isBoos && _attackEvent != null )
		{
			_attackEvent(detectTarget.gameObject);
		}

	}
}
}
