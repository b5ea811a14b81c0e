/*
 * Summons a word's entities in waves and starts the next wave one second after every summoned
 * enemy has died. initComponent must run first: it stores the entity data, hooks each entity's
 * death event and subscribes to level restarts. startFirstWave then summons the first wave, once
 * per level run. After the last wave, the WaveReward component, if present, is told to give its
 * reward. restartLevel rewinds the wave count and finalizes every entity so the sequence can begin
 * again.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace LorriFen.Galdano {

    public class SummoningWaveController : MonoBehaviour {

		
		private Word _word;
		private WordEntity _wordEntity;
        private WordEntityData[] _entitiesPrefab;
		/// <summary>
		/// Only Count is read: it sets how many waves are summoned. The stored values are not used.
		/// </summary>
		public List<int> waves;
		private int _actualWave;
		private int _numberOfEnemies;
		public bool haveReward;
		
		//BLOCK INDEX WITHOUTS REPEAT
		private List<int> _index;
		private List<int> _indexUsed;
        private bool _init;
		private bool _startFirst;
		private WaveReward _reward;
		
		private WordsLevelsManager _wordsLevel;

		/// <summary>
		/// Becomes true on the first enemy death and stays true until a level restart. It is
		/// exposed through wasKillingOne.
		/// </summary>
		private bool _wasKillingOne;
	

		public SummoningWaveController()
        {          
        }
		
		
		public void initComponent(WordEntityData[] entities){
			
			if(haveReward){
				_reward = GetComponent<WaveReward>();
				_reward.init();
			}
			
			
            // A second call skips setup but still re-initializes the reward above, when there is
            // one.
            if (_init)
                return;

			_word = GetComponent<Word>();
			_init = true;
			_index = new List<int>();
			_indexUsed = new List<int>();
			restartListIndex();
			_entitiesPrefab = new WordEntityData[entities.Length -1];
			_entitiesPrefab = entities ;
			
			for(int index = 0 ; index < _entitiesPrefab.Length ; index ++){
				// Each entity's death is routed to fuctionDeathEntity, which counts down the live
				// enemies.
				_entitiesPrefab[index].entity.ToAutonomousEntity().deadEvent  +=  new entityEventDelegate(fuctionDeathEntity); // force entity here
				
			}
			
			if(haveReward){
				_reward = GetComponent<WaveReward>();
				_reward.init();
			}
			
			
			
			_wordsLevel = WordsLevelsManager.getInstance();
        	_wordsLevel.levelRestartEvent += new wordsLevelEventDelegate(restartLevel);
			
		}

	public void startFirstWave(){
		if(_init && !_startFirst){
			_startFirst = true;
			nextWave();
		}
	}
	
	/// <summary>
	/// The first wave summons positions 3 and 2, and later waves summon 3, 2, 1 and 0. Each
	/// putEnemy removes its slot from the four-item _index list, so counting down from the end
	/// keeps every position valid. For example, with waves.Count of 3, two, four and four enemies
	/// appear, and the reward follows the third wave's clearance.
	/// </summary>
	private void nextWave(){
		int _tempIndex = 3;
		
		if (_actualWave < waves.Count) {
			if(_actualWave == 0){
				putEnemy(_tempIndex);
				_tempIndex--;
				putEnemy(_tempIndex);
			}else{
				putEnemy(_tempIndex);
				_tempIndex--;
				putEnemy(_tempIndex);
				_tempIndex--;
				putEnemy(_tempIndex);
				_tempIndex--;
				putEnemy(_tempIndex);
			}
		
		_actualWave ++;
		restartListIndex();
		
		}// end if max wave
		else
		{
			for(int index = 0 ; index < _entitiesPrefab.Length ; index ++)
				_entitiesPrefab[index].entity.finalizedEvent -= new entityEventDelegate(fuctionDeathEntity);
				
			if(_reward != null)
				_reward.callRewardWave();
			
		} // finish all waves		
			
		//Se acabaron las olas reciben su premio
		
	}
	
	//Poner enemigos
	private void putEnemy(int tempIndex){

		// summonEntity gets the slot position, not the value stored in _index. The two match
		// because slots are taken from the end of a freshly filled list.
		_word.summonEntity(tempIndex);
		
		_indexUsed.Add(_index[tempIndex]);
		_index.RemoveAt(tempIndex);
		_numberOfEnemies ++;
	}
	
	//reiniciar Index de Wave - volver a llenar la lista
	private void restartListIndex(){
		_index.Clear();
		_indexUsed.Clear();
		
		_index.Add(0);
		_index.Add(1);
		_index.Add(2);
		_index.Add(3);
	}
	
	//Evento cada vez que una entidad muere
	private void fuctionDeathEntity(WordEntity entity){
		_wasKillingOne  = true;
		_numberOfEnemies --;

		entity.finalize();
		
		// Invoke calls nextWave by name after one second, so a short pause separates waves and the
		// final reward.
		if(_numberOfEnemies <= 0)
			Invoke("nextWave", 1f);
	}
	
	
	private void restartLevel(WordsLevel level){
		//Eliminar enemigos
		_actualWave = 0;
		_numberOfEnemies = 0;
		restartListIndex();
		// Clearing this lets startFirstWave start the waves again after the restart.
		_startFirst = false;
		for(int index = 0 ; index < _entitiesPrefab.Length ; index ++){
				_entitiesPrefab[index].entity.finalize();
		}
		
		_wasKillingOne = false;
	}


		public bool wasKillingOne
		{
			get { return _wasKillingOne; }
		}

	}
	
	
}
