/*
 * Acts as equipment the player rides. initialize() starts the MountAction, takes the player from
 * the word's level, and places the mount above the word by the level's playerSetup offsetY. While
 * initialized, LateUpdate pins the player to _playerSpot each frame.
 */
using UnityEngine;
using System.Collections.Generic;

namespace LorriFen.Galdano
{
	public class Mount : Equipment 
	{
		//INSPECTOR PROPERTIES
		[SerializeField]
		protected	Transform 				_playerSpot;
		[SerializeField]
		protected	List<WordEntity>		_targetEntities;

		//FUNCTIONS
		protected	MountAction				_action;
		protected	Player					_player;
		
		protected override void Awake()
		{
			base.Awake();
			
			_action	=	GetComponent<MountAction>();
		}
		
		public	override void initialize(string instanceParameters = "")
		{
			base.initialize(instanceParameters);
			
			_action.initialize();
			_player			=	word.level.levelsManager.player;
			// For example, a word at (10, 0, 0) with offsetY 30 puts the mount at (10, 30, 0).
			transform.position = _word.transform.position + Vector3.up * _word.level.playerSetup.offsetY;
		}
		
		public override void finalize()
		{
			base.finalize();
			
			_action.finalize();
			
			Debug.Log("<color=red>Mount finalize</color>");
		}
		
		public virtual	void mount()
		{
			
		}
		
		public virtual	void dismount()
		{
			
		}
		
		protected	virtual void LateUpdate()
		{
			if(_initialized)
			{
				// LateUpdate runs after every Update, so this position overrides any movement the
				// player made that frame.
				_player.transform.position	=	_playerSpot.position;
			}
		}
	}
}
