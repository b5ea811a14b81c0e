/*
 * Takes the item the player holds, flies it into Witter and then applies its effect. Start
 * registers stealWord as the WordFunction's action. stealWord looks up the boss level, Witter and
 * the player on first use, detaches the held item and moves it with moveFromTo. The end callback
 * of moveFromTo, disapearItem, picks the effect by comparing the item to each word's entity. With
 * an empty hand Witter just leaves its stealing state.
 */
using UnityEngine;
using System.Collections;

namespace LorriFen.Galdano
{
	public class StealWitter : MonoBehaviour 
	{
		public Word ink;
		public Word oil;
		public Word torch;
		public Word bottle;
		public Word lamp;

		private WordFunction _wordFunction;
		private Player _player;
		private Witter _witter;
		private HandEquipment _entity;
		private LevelWitterBoss _levelWitter;
		private WordEntitySounds _sound;

		void Start()
		{
			_wordFunction = GetComponent<WordFunction>();
			_wordFunction.setFunction(stealWord);

			_sound = GetComponent<WordEntitySounds>();
		}

		private void stealWord()
		{
			Debug.Log("stealWord");

			if(_levelWitter == null)
			{
				_levelWitter = _wordFunction.level.GetComponent<LevelWitterBoss>();
			}
			if(_witter == null)
			{
				_witter = _levelWitter.witter;
			}
			if(_player == null)
			{
				_player = _wordFunction.levelsManager.player;
			}

			if( _wordFunction.levelsManager.player.currentHandItem != null)
			{
				_entity = _player.currentHandItem;
				_player.currentHandItem = null;
				_entity.putInEntitiesContainer();
				_entity.transform.localScale = Vector3.one*100; 
				_entity.isThrow = true;
				// The target is 10 units lower on z than Witter, and the item travels at 700 units
				// per second.
				StartCoroutine(moveFromTo(_entity.transform, _entity.transform.position, 
					new Vector3(_witter.transform.position.x, _witter.transform.position.y, _witter.transform.position.z -10),
					700,
					disapearItem));
			}
			else
			{
				_witter.changeStealingWord(false);
			}
		}

		IEnumerator moveFromTo(Transform moveObject, Vector3 posStart, Vector3 posEnd, float speed, System.Action endAction = null)
		{
			Debug.Log("start Movement Steal");
			moveObject.position = posStart;

			// step is the fraction of the path covered per physics step. For example, 700 units
			// per second over 1400 units with a 0.02 s fixed step gives 0.01, which is about 100
			// steps or two seconds. A zero distance makes step infinite, and the clamped Lerp
			// lands on posEnd at once.
			float step =  speed / (posStart - posEnd).magnitude * Time.fixedDeltaTime;
			float t = 0;

			while (t <= 1.0f)
			{
				t += step;
				moveObject.position = Vector3.Lerp(posStart, posEnd, t);
				yield return new WaitForFixedUpdate();
			}
			moveObject.position = posEnd;

			if (endAction != null)
			{
				endAction();
			}

			Debug.Log("Stop Movement Steal");
		}

		private void disapearItem()
		{
			// Items are matched by reference. The oil word matches on its requirement result
			// rather than on its entity.
			if(_entity == ink.entitiesData[0].entity)//destruir tinta
			{
				_witter.blockSteal();
				_sound.play(WordEntityState.APPEAR);
			}
			else if(_entity == oil.requirementEntities[0].result)//tirar acete y activar escalera
			{
				_levelWitter.stainOil();
				_sound.play(WordEntityState.APPEAR);
			}
			else if(_entity == torch.entitiesData[0].entity)//tiene efecto si quema el acete pero no se destruye
			{
				_levelWitter.burnOil();

			}
			else if(_entity == bottle.entitiesData[0].entity) // destruir botella de amoniaco
			{
				_sound.play(WordEntityState.APPEAR);
			}
			else if(_entity == lamp.entitiesData[0].entity) //tirar aceite de lampara 
			{
				_levelWitter.stainOil();
				_sound.play(WordEntityState.APPEAR);
			}
			else
			{
				_witter.showLaught();
			}
			// Whatever the item was, it is finalized and Witter leaves its stealing state.
			_entity.finalize();
			_witter.changeStealingWord(false);
		}
	}
} 
