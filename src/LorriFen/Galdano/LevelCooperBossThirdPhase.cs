/*
 * Creates an endless horizontal run by keeping the player between two x bounds and scrolling the
 * world instead. When the player passes spaceRight, the player is pulled back and the overshoot is
 * moved onto the world. Passing spaceLeft does the same, but only once the loop stage has begun.
 * The world here means Cooper, the platforms, the objects that hit the floor, the first line and
 * the second lines. The first line scrolls away only once. After that, two second lines and two
 * platforms leapfrog each other, and a recycled line gets its children restored. A restart puts
 * lines, platforms, Cooper and player back, and changePhase loads the next level after delays.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace LorriFen.Galdano
{
    /// <summary>
    /// A line's root plus markers at its start and end. Segments are chained by placing one root at
    /// another segment's marker.
    /// </summary>
    [System.Serializable]
    public class WordlinesRepeat
    {
        public Transform line;
        public Transform endLineIndicator;
        public Transform startLineIndicator;
    }

    public class LevelCooperBossThirdPhase : MonoBehaviour
    {
        public GameObject puffLevel;
        public float spaceRight;
        public float spaceLeft;
        public Transform startInidicador;
        public Transform endIndicator;

        public Transform playerPos;
        public Transform masambaPos;

        public CooperThirdPhaseAI _cooper;

        public ColliderEventsController floor;

        public WordlinesRepeat firstLine;
        /// <summary>
        /// setInitLines reads secondLines[0] and [1], and moveLines chooses index 0 or 1 as the
        /// partner, so each array needs at least two entries.
        /// </summary>
        public WordlinesRepeat[] secondLines;
        public WordlinesRepeat[] platforms;

        private WordsLevel _level;
        private bool _firstReset;

        private Player _player;

        /// <summary>
        /// Stays false until the first line's end marker passes endIndicator. It gates leftward
        /// scrolling and the start-side wraparound.
        /// </summary>
        private bool _inSecondLineLoop;
        /// <summary>
        /// Objects other than the player that touched the floor. They are moved along with the
        /// world so they keep their place on it.
        /// </summary>
        private List<Transform> _objectsHitFloor = new List<Transform>();
        private Vector3[] _platformsInitPos;

        private float _dist;

        void Awake()
        {
            _level = GetComponent<WordsLevel>();
            _level.entitiesCreatedEvent += init;
            _level.initializeEvent += resetLevel;

            // This is an assignment, so it replaces any handler already set on the floor
            // controller.
            floor.colliderEventHandler = detectFloor;
            
        }

        private void init(WordsLevel level)
        {
            _level.entitiesCreatedEvent -= init;
            _level.levelsManager.levelAchievedEvent += levelAchieved;
            _player = _level.levelsManager.player;
            // The platforms start where the scene places them; a restart puts them back there.
            _platformsInitPos = System.Array.ConvertAll(platforms, platform => platform.line.position);
            setInitLines();
            _player.transform.position = playerPos.position;
            _cooper.transform.position = masambaPos.position;
        }

        private void resetLevel(WordsLevel level)
        {
            // The first initialize only places the player and Cooper. Full resets of lines,
            // platforms and floor objects happen from the second call on.
            if (!_firstReset)
            {
                _firstReset = true;
                _player.transform.position = playerPos.position;
                _cooper.init(masambaPos.position);
                return;
            }
            _inSecondLineLoop = false;
            _cooper.reset();
            _cooper.init(masambaPos.position);
            setInitLines();
            for (int i = 0; i < secondLines.Length; i++)
            {
                resetLine(secondLines[i]);
            }
            for (int i = 0; i < platforms.Length; i++)
            {
                // Relies on platforms keeping the same order it had when _platformsInitPos was
                // captured in init.
                platforms[i].line.position = _platformsInitPos[i];
            }
            _objectsHitFloor.Clear();
            _player.transform.position = playerPos.position;
            _cooper.transform.position = masambaPos.position;
        }

        private void levelAchieved(WordsLevel level)
        {
            if (_level != level)
                return;

            _level.initializeEvent -= resetLevel;
            _level.levelsManager.levelAchievedEvent -= levelAchieved;
        }

        void OnDrawGizmos()
        {
            Gizmos.color = Color.green;
            Gizmos.DrawLine(new Vector3(this.spaceLeft, transform.position.y - 200f, transform.position.z), new Vector3(this.spaceLeft, transform.position.y + 200f, transform.position.z));
            Gizmos.DrawLine(new Vector3(this.spaceRight, transform.position.y - 200f, transform.position.z), new Vector3(this.spaceRight, transform.position.y + 200f, transform.position.z));
        }

        private void detectFloor(bool isTrigger, bool onEnter, GameObject collidedObject, int id)
        {
            // The player is excluded, only entries count, and an object already in the list is not
            // added again.
            if (!onEnter || collidedObject.tag == "Player")
                return;
            if (!_objectsHitFloor.Contains(collidedObject.transform))
                _objectsHitFloor.Add(collidedObject.transform);
        }

        private void setInitLines()
        {
            firstLine.line.gameObject.SetActive(true);
            // The first line starts at a fixed x, at endIndicator's height and depth. Each second
            // line starts at the previous segment's end marker, so all three sit end to end.
            firstLine.line.position = new Vector3(-1100, endIndicator.position.y, endIndicator.position.z);
            secondLines[0].line.position = new Vector3(firstLine.endLineIndicator.position.x, firstLine.line.position.y, firstLine.line.position.z);
            secondLines[1].line.position = new Vector3(secondLines[0].endLineIndicator.position.x, firstLine.line.position.y, firstLine.line.position.z);
        }

        void Update()
        {
            if (_player == null)
                return;        
            if (_player.transform.position.x > spaceRight)
            {
                _dist = Mathf.Abs(_player.transform.position.x - spaceRight);
                // Example: spaceRight is 100 and the player is at 103, so _dist is 3. The player
                // goes to 99 and Cooper and every line shift left by 3.
                _player.transform.position = new Vector3(spaceRight - 1, _player.transform.position.y, _player.transform.position.z);
                _cooper.transform.Translate(new Vector3(-_dist, 0, 0));
                // Both branches move Cooper and the first and second lines with the default local
                // space, while platforms and floor objects move in world space.
                moveLines(-_dist);
            }
            else if (_player.transform.position.x < spaceLeft && _inSecondLineLoop)
            {
                _dist = Mathf.Abs(_player.transform.position.x - spaceLeft);
                _player.transform.position = new Vector3(spaceLeft + 1, _player.transform.position.y, _player.transform.position.z);
                _cooper.transform.Translate(new Vector3(_dist, 0, 0));
                moveLines(_dist);
            }
        }
        private void moveLines(float directionSpeed)
        {
            for (int i = 0; i < platforms.Length; i++)
            {
                platforms[i].line.Translate(new Vector3(directionSpeed, 0, 0), Space.World);
                // Once a platform's end marker passes endIndicator, the platform jumps to the
                // other platform's end marker and so leapfrogs ahead of it.
                if (platforms[i].endLineIndicator.position.x < endIndicator.position.x)
                {
                    Vector3 posRepeatPlatform = (i == 0) ? platforms[1].endLineIndicator.position : platforms[0].endLineIndicator.position;
                    posRepeatPlatform.y = platforms[i].line.transform.position.y;
                    posRepeatPlatform.z = platforms[i].line.transform.position.z;
                    platforms[i].line.transform.position = posRepeatPlatform;
                }
                if (platforms[i].line.position.x > startInidicador.position.x && _inSecondLineLoop)
                {
                    // Going left, a platform whose root passes startIndicator is placed so that
                    // its own end meets the other's start. If the other starts at x 500 and this
                    // one is 300 long from root to end marker, the root goes to 200.
                    Vector3 posRepeatPlatform = (i == 0) ? platforms[1].startLineIndicator.position : platforms[0].startLineIndicator.position;
                    posRepeatPlatform.x -= platforms[i].endLineIndicator.position.x - platforms[i].line.position.x;
                    posRepeatPlatform.y = platforms[i].line.transform.position.y;
                    posRepeatPlatform.z = platforms[i].line.transform.position.z;
                    platforms[i].line.transform.position = posRepeatPlatform;
                }                
            }
            // Walks the list backwards so RemoveAt does not skip entries. Destroyed objects
            // compare equal to null in Unity and are dropped.
            for(int i = _objectsHitFloor.Count - 1; i >= 0; i--)
            {
                if (_objectsHitFloor[i] == null)
                    _objectsHitFloor.RemoveAt(i);
                else
                    _objectsHitFloor[i].Translate(new Vector3(directionSpeed, 0, 0), Space.World);
            }
            firstLine.line.Translate(new Vector3(directionSpeed, 0, 0));
            if (firstLine.endLineIndicator.position.x < endIndicator.position.x)
            {
                // The first line stays inactive until setInitLines activates it again on a
                // restart.
                firstLine.line.gameObject.SetActive(false);
                _inSecondLineLoop = true;            
            }            
            for (int i = 0; i < secondLines.Length; i++)
            {
                secondLines[i].line.Translate(new Vector3(directionSpeed, 0, 0));
                if (secondLines[i].endLineIndicator.position.x < endIndicator.position.x)
                {
                    Vector3 posRepeatLine = (i == 0) ? secondLines[1].endLineIndicator.position : secondLines[0].endLineIndicator.position;
                    posRepeatLine.y = secondLines[i].line.transform.position.y;
                    posRepeatLine.z = secondLines[i].line.transform.position.z;
                    secondLines[i].line.transform.position = posRepeatLine;
                    // A recycled line has its children restored so it comes back in its starting
                    // state.
                    resetLine(secondLines[i]);
                }
                if (secondLines[i].line.position.x > startInidicador.position.x && _inSecondLineLoop)
                {
                    Vector3 posRepeatLine = (i == 0) ? secondLines[1].startLineIndicator.position : secondLines[0].startLineIndicator.position;
                    posRepeatLine.x -= secondLines[i].endLineIndicator.position.x - secondLines[i].line.position.x;
                    posRepeatLine.y = secondLines[i].line.transform.position.y;
                    posRepeatLine.z = secondLines[i].line.transform.position.z;
                    secondLines[i].line.transform.position = posRepeatLine;
                    resetLine(secondLines[i]);
                }
            }
        }

        private void resetLine(WordlinesRepeat resetLine)
        {
            // Enumerating a Transform visits only its direct children. Each child's text alpha is
            // set back to 1 and its box collider is enabled.
            foreach (Transform tr in resetLine.line)
            {
                if (tr.GetComponent<TextMesh>() != null)
                {
                    Color c = tr.GetComponent<TextMesh>().color;
                    c.a = 1;
                    tr.GetComponent<TextMesh>().color = c;
                }
                if (tr.GetComponent<BoxCollider2D>() != null)
                {
                    tr.GetComponent<BoxCollider2D>().enabled = true;
                }
            }
        }

        ///////////// PHASE CHANGE //////////////
        public void changePhase()
        {
            Debug.Log("changePhase");
            // The next level is activated 2.3 s after this call: 1.5 s here, then 0.8 s.
            Invoke("seePuffChangePhase", 1.5f);

        }

        private void seePuffChangePhase()
        {
            Invoke("loadNextPhaseLevel", 0.8f);
        }

        private void loadNextPhaseLevel()
        {
            _level.levelsManager.activeNextLevel();
        }
    }
}
