/*
 * Summons iceberg entities on words of the level's second word line, in waves that grow with each
 * invoke. The first invoke places entity 0 on a fixed ally word. The second and third place two
 * and three entities on random words that avoid the torch word and keep at least three words
 * apart. Further calls are refused until a level restart resets the count. initialize subscribes
 * that reset to the level restart event, and the subscription is removed when this level is
 * achieved. If the player stands within 100 units of a new iceberg horizontally, an impulse pushes
 * them away.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
namespace LorriFen.Galdano
{
    public class IcebergSummon : SummonSpell
    {
        /// <summary>
        /// Number of invokeDelayed calls since initialization or the last level restart. It decides
        /// how many icebergs appear.
        /// </summary>
        private int _invokeCounts;
        protected List<Word> _wordReferences;
        /// <summary>
        /// Word indices chosen for the current wave. A value of 0 marks an empty slot, which works
        /// because random picks start at 1.
        /// </summary>
        private int[] _icebergIndex;
        /// <summary>
        /// Word index that random placement never uses.
        /// </summary>
        private const int TORCH_INDEX = 6;
        /// <summary>
        /// Word index where the first invoke places entity 0.
        /// </summary>
        private const int ALLY_INDEX = 9;

        public IcebergSummon()
            : base()
        {
            
        }

        protected override void Awake()
        {
            base.Awake();
            _invokeCounts = 0;
            _icebergIndex = new int[3];
            restartIcebergIndex();
        }

        public override void initialize( string instanceParameters = "" )
        {
            base.initialize( instanceParameters );
            _wordReferences = _level.wordlines[ 1 ].words;
            // Removing a handler later with a newly created delegate works, because delegates
            // compare equal when their target and method match.
            _word.level.levelsManager.levelRestartEvent += new wordsLevelEventDelegate( restartInvokeCounts );
            _word.level.levelsManager.levelAchievedEvent += new wordsLevelEventDelegate( levelAchieved );
        }

        private void restartInvokeCounts( WordsLevel level )
        {
            _invokeCounts = 0;
        }

        private void levelAchieved( WordsLevel level )
        {
            // The levels manager is shared, so events for other levels are ignored.
            if ( level != _level )
            {
                return;
            }
            _word.level.levelsManager.levelRestartEvent -= new wordsLevelEventDelegate( restartInvokeCounts );
            _word.level.levelsManager.levelAchievedEvent -= new wordsLevelEventDelegate( levelAchieved );
        }

        public override void finalize()
        {
            base.finalize();
            for ( int i = 0 ; i < _summonEntitiesData.Length ; i++ )
            {
                _summonEntitiesData[ i ].entity.finalize();
            }
            restartIcebergIndex();
        }

        private void restartIcebergIndex()
        {
            for ( int i = 0 ; i < _icebergIndex.Length ; i++ )
            {
                _icebergIndex[ i ] = 0;
            }
        }

        protected override void invokeDelayed()
        {
            // The counter grows even on refused calls. Once it passes 3, every call logs an error
            // until restartInvokeCounts runs.
            _invokeCounts++;
            if ( _invokeCounts > 3 )
            {
                Debug.LogError( "La funcion invoke() de la entidad de tipo IcebergSummon no puede llamarse mas de 3 veces despues de ser inicializada."  );
                return;
            }
            if ( _invokeCounts == 1 )
            {
                initializeSummonEntity( 0 , _wordReferences[ ALLY_INDEX ].transform );
                return;
            }
            // For a count of 2, slots 0 and 1 are refilled; for 3, slots 0 to 2. A slot keeps its
            // previous wave's value while its replacement is picked, so the new index must also be
            // at least three away from that old value.
            for ( int i = 0 ; i < _invokeCounts ; i++ )
            {
                _icebergIndex[ i ] = getValidRandomIndex();
                initializeSummonEntity( i , _wordReferences[ _icebergIndex[ i ] ].transform );
            }
        }

        private bool insiedWidth(float posPlayer, float posIce)
        {
            // The window is exclusive on both ends. With an iceberg at x = 500, only player x
            // values strictly between 400 and 600 count.
            if(posPlayer > posIce - 100 && posPlayer < posIce + 100)
            {
                return true;
            }
            return false;
        }
        protected void movePlayerInIceberg(Transform posIce)
        {
            if ( !insiedWidth ( _level.levelsManager.player.transform.position.x, posIce.position.x) )
            {

                 return;
            }

            // The player is pushed away from the iceberg's center, by (+300, 100) when to its
            // right and (-300, 100) otherwise. The force is given in the player's local axes.
            if ( _level.levelsManager.player.transform.position.x > posIce.position.x )
            {
                _level.levelsManager.player.GetComponent<Rigidbody2D>().AddRelativeForce(new Vector2(300, 100), ForceMode2D.Impulse);
            }
            else
            {

                _level.levelsManager.player.GetComponent<Rigidbody2D>().AddRelativeForce(new Vector2(-300, 100), ForceMode2D.Impulse);
            }
        }
        private IEnumerator movePlayer(bool left, Transform posIce)
        {
            Debug.Log("begin_movePlayer");
            WaitForEndOfFrame waitForEndOfFrame = new WaitForEndOfFrame();
            if(left)
            {
                while ( _level.levelsManager.player.transform.position.x > posIce.position.x - 100 )
                {
                    _level.levelsManager.player.transform.Translate( - 100f * Time.deltaTime , 0 , 0 );
                    yield return waitForEndOfFrame;
                }
            }
            else
            {
                while ( _level.levelsManager.player.transform.position.x < posIce.position.x + 100 )
                {
                    _level.levelsManager.player.transform.Translate( 100f * Time.deltaTime , 0 , 0 );
                    yield return waitForEndOfFrame;
                }
            }
            Debug.Log("end_movePlayer");
        }

        protected virtual void initializeSummonEntity(int entityIndex, Transform parent)
        {
            // offsetY is added both upward and forward. For example, an offsetY of 20 moves the
            // spawn point by 20 units in y and 20 units in z.
            Vector3 spawnPosition = parent.position + _word.level.playerSetup.offsetY * Vector3.up + _word.level.playerSetup.offsetY * Vector3.forward;
            _summonEntitiesData[ entityIndex ].entity.ToAutonomousEntity().initialize( spawnPosition , string.Empty );
            // Parenting happens after initialize, so the entity then moves with its word.
            _summonEntitiesData[entityIndex].entity.transform.parent = parent;
            movePlayerInIceberg(_summonEntitiesData[entityIndex].entity.transform);
        }

        private int getValidRandomIndex()
        {
            int newIndex;
            do
            {
                // Unity's integer Random.Range excludes its maximum. With 15 words this picks from
                // 1 to 13, so the first and last words are never chosen. The loop has no retry
                // limit and repeats until an index passes validation.
                newIndex = Random.Range( 1 , _wordReferences.Count - 1 );
            } while ( validateIcebergIndex( newIndex ) == false );
            return newIndex;
        }

        private bool validateIcebergIndex( int index )
        {
            if ( index == TORCH_INDEX )
            {
                return false;
            }
            for ( int i = 0 ; i < _icebergIndex.Length ; i++ )
            {
                // Rejects indices within two of any filled slot. For example, with 10 taken, the
                // indices 8 to 12 are refused.
                if ( _icebergIndex[ i ] != 0 && Mathf.Abs( index - _icebergIndex[ i ] ) <= 2 )
                {
                    return false;
                }
            }
            return true;
        }
    }
}
