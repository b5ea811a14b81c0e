/*
 * A fish that swims randomly inside fixed bounds, changing velocity through a changeSpeed timer
 * that reschedules itself; OnEnable starts the timer and OnDisable cancels it. setData supplies
 * the player, death effects and level manager, and subscribes restart to the level-restart event,
 * which repositions and deactivates the fish. setData must run before Start, because Start
 * iterates _effects. Each frame, Update measures the distance to the player: within 150 an attack
 * with the "arrows" word kills the fish, and within 500 a running player makes it flee. Velocity
 * sets facing, and crossing the bounds redirects it through changeBeforeWall.
 */
namespace LorriFen.Galdano
{
    using UnityEngine;
    using UnityEngine.UI;

    public class FishMovement : MonoBehaviour
    {
        private int _signX;
        private int _signY;
        private float _speedX;
        private float _speedY;
        private bool _isDeath;

        private Player _player;
        private Vector3 _scale;
        private Rigidbody2D _rigi;

        private GameObject[] _effects;

        private PlayerAttack _playerAttack;
        private WordsLevelsManager _levelsManager;

        private void Start()
        {
            _signX = -1;
            _signY = 1;
            _scale = transform.localScale;

            Vector3 pos = transform.position;
            // Integer Random.Range excludes the max, so y is -1500 to 99, with x fixed at 1400.
            pos.y = Random.Range(-1500, 100);
            pos.x = 1400;
            transform.position = pos;
            _rigi = GetComponent<Rigidbody2D>();

            activeEffects(false);
        }

        private void OnEnable()
        {
            Debug.Log("<color=lime>OnEnabled FishMovement</color>");
            // The first call comes after one second; every later call is scheduled by the previous
            // one.
            Invoke("changeSpeed", 1);
        }

        private void OnDisable()
        {
            Debug.Log("<color=lime>OnDisable FishMovement</color>");
            CancelInvoke("changeSpeed");
        }

        public void setData(Player player, GameObject[] effects, WordsLevelsManager levelManager)
        {
            _player = player;
            _effects = effects;
            _levelsManager = levelManager;
            _levelsManager.levelRestartEvent += restart;
        }

        private void restart(WordsLevel level)
        {
            Debug.Log("<color=lime>Restart FishMovement</color>");
            _isDeath = false;
            CancelInvoke("changeSpeed");
            Vector3 pos = transform.position;
            pos.y = Random.Range(-1500, 100);
            pos.x = 1400;
            transform.position = pos;
            // The fish stays inactive until re-enabled, and re-enabling restarts the timer through
            // OnEnable.
            gameObject.SetActive(false);
        }

        private void changeBeforePlayer(float distance)
        {
            CancelInvoke("changeSpeed");
            // Gives 1 to 9; 100 / valueRamdom is integer division, so for example 3 gives 33 and
            // the vertical impulse ranges from 11 to 100.
            int valueRamdom = Random.Range(1, 10);
            // Signs point away from the player: a player above gives -1, pushing the fish down.
            _signY = _player.transform.position.y > transform.position.y ? -1 : 1;
            _signX = _player.transform.position.x > transform.position.x ? -1 : 1;
            float velocityY = (100 / valueRamdom) * _signY;
            // The horizontal impulse grows with distance, for example 300 units gives 6 away from
            // the player; the impulse adds to the current velocity.
            _rigi.AddForce(new Vector2((distance / 50f) * _signX, velocityY), ForceMode2D.Impulse);
            // Integer range, so the next random change comes after 1 to 5 seconds.
            Invoke("changeSpeed", Random.Range(1, 6));
        }

        private void changeBeforeWall()
        {
            if (_isDeath)
                return;
            CancelInvoke("changeSpeed");
            // Integer division of 100 by 1 to 4 gives 100, 50, 33 or 25, and the next change comes
            // after 3 or 4 seconds.
            float velocityY = (100 / Random.Range(1, 5)) * _signY;
            float velocityX = (100 / Random.Range(1, 5)) * _signX;
            _rigi.velocity = new Vector2(velocityX, velocityY);
            Invoke("changeSpeed", Random.Range(3, 5));
        }

        private void changeSpeed()
        {
            if (_isDeath)
                return;
            int valueRamdom = Random.Range(1, 10);
            _signX = getRandom();
            _signY = getRandom();
            float velocityY = (100 / valueRamdom) * _signY;
            // For example, valueRamdom 4 gives a speed of 125 across and 25 up or down; horizontal
            // speed spans 55 to 500.
            _rigi.velocity = new Vector2((500 / valueRamdom) * _signX, velocityY);
            Invoke("changeSpeed", Random.Range(1, 6));
        }

        private void activeEffects(bool value)
        {
            foreach (GameObject effect in _effects)
            {
                effect.SetActive(value);
                if (value == true)
                    effect.transform.position = transform.position;
            }
        }

        private void Update()
        {
            if (_player == null)
            {
                // Searches again every frame until a Player exists; nothing else in Update runs
                // until then.
                _player = GameObject.FindObjectOfType<Player>();
                Debug.Log("No existe el Player");
                return;
            }

            float distance = Vector3.Distance(_player.transform.position, transform.position);

            if (distance < 150)
            {
                PlayerAttack playerAttack = _player.GetComponent<PlayerAttack>();
                if (_player.currentHandItem != null && _player.currentHandItem.word != null)
                {
                    Debug.Log("word: " + _player.currentHandItem.word.name);
                    // A kill needs an attack in progress, a living fish and a held word named
                    // "arrows".
                    if (playerAttack.isAttack && _isDeath == false && _player.currentHandItem.word.name == "arrows")
                    {
                        _isDeath = true;
                        activeEffects(true);
                        Debug.Log("<color=lime>Lo Mato!!! :'(</color>");
                        CancelInvoke("changeSpeed");
                        _rigi.velocity = Vector2.zero;

                        // Needs the current level to have at least one independent entity, which
                        // is initialized and put in the player's hand as the reward.
                        WordEntity entity = _player.levelsManager.currentLevel.independentEntity[0];
                        entity.initialize(string.Empty);
                        _player.putItemInHand(entity.ToHandEquipment());

                        // Deactivation runs OnDisable, which cancels the timer again.
                        gameObject.SetActive(false);
                    }
                }
            }
            else if (distance < 500)
            {
                PlayerMovement playerMovement = _player.GetComponent<PlayerMovement>();
                if (playerMovement.isRun == true)        
                {
                    changeBeforePlayer(distance);
                }
            }

            // Zero horizontal velocity counts as facing right.
            if (_rigi.velocity.x >= 0)
            {
                _scale.x = Mathf.Abs(_scale.x);
                transform.localScale = _scale;
            }
            else
            {
                _scale.x = (-Mathf.Abs(_scale.x));
                transform.localScale = _scale;
            }

            if (_isDeath == true)
                return;

            // Bounds are x from -1400 to 1500 and y from -1700 to 500. Several checks can fire in
            // one frame, each calling changeBeforeWall with the updated sign.
            if (transform.position.x > 1500)
            {                
                _signX = -1;
                changeBeforeWall();                
            }
            if (transform.position.x < -1400)
            {
                _signX = 1;
                changeBeforeWall();
            }
            if (transform.position.y < -1700)
            {
                _signY = 1;
                changeBeforeWall();
            }
            if (transform.position.y > 500)
            {              
                _signY = -1; 
                changeBeforeWall();                
            }
        }

        private int getRandom()
        {
            // Random.Range(-2, 1) yields -2, -1 or 0. Only 0 gives +1, so +1 comes up one time in
            // three and -1 two times in three.
            int num = Random.Range(-2, 1) >= 0 ? 1 : -1;
            return num;
        }
    }
}
