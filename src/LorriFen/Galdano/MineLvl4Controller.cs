using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LorriFen.Galdano
{
    public class MineLvl4Controller : MonoBehaviour
    {
        [SerializeField] WordlineCollision[] _wordLines;
        [SerializeField] Word _mineWallsWord;
        [SerializeField] Word _naturalColumnsWord1;
        [SerializeField] Word _naturalColumnsWord2;
        [SerializeField] ColliderEventsController _playerDetector;

        WordsLevel _level;

        WordEntity _mineWalls;
        WordEntity _naturalColumn;

        /// <summary>
        /// Never assigned or read.
        /// </summary>
        int _playerLineIndex;

        bool _mineFalling;
        bool _columnReinforced;

        CameraWordsLevel _camera;
        bool _showingSlowEartquake;

        GenericAudioController _audio;

        void Awake()
        {
            _level = GetComponent<WordsLevel>();
            _level.initializeEvent += initialize;
            _level.finalizeEvent += finalize;
            _level.entitiesCreatedEvent += entitiesCreated;
            _level.levelAchievedEvent += levelAchieved;

            _playerDetector.triggerEventHandler = playerDetected;
            _camera = Camera.main.GetComponent<CameraWordsLevel>();

            _audio = GetComponent<GenericAudioController> ();
        }

        void entitiesCreated(WordsLevel level)
        {
            _level.entitiesCreatedEvent -= entitiesCreated;

            _mineWalls = _mineWallsWord.entitiesData[0].entity;
            // Only the first word's first entity is treated as the column.
            _naturalColumn = _naturalColumnsWord1.entitiesData[0].entity;
        }

        void initialize(WordsLevel level)
        {
            _mineFalling = false;
            _columnReinforced = false;
            _showingSlowEartquake = false;
            // The level passed in replaces the one found in Awake.
            _level = level;
            initializeWallTransform ();
        }

        void finalize(WordsLevel level)
        {
            for (int i = 0; i < _wordLines.Length; i++) 
            {
                _wordLines[i].finalize();
            }
            StopAllCoroutines();

            // The flag records whether the named shake was started, so it is stopped only if one
            // is running.
            if (_showingSlowEartquake)
            {
                CameraShakeController.GetInstance ().stopShakeByName ("slowShake");
            }
        }

        void levelAchieved(WordsLevel level)
        {
            _level.initializeEvent -= initialize;
            _level.finalizeEvent -= finalize;
            _level.levelAchievedEvent -= levelAchieved;
        }

        IEnumerator startLinesFalling()
        {
            _camera.startEartquakeEffect(0, 10f, 1f, 0.1f);

            float startTime = 5;
            float spanTime = 8.5f;

            // Example: with 4 lines, 5 + 3 × 8.5 = 30.5 s of slow shake.
            float totalTime = startTime + (_wordLines.Length - 1) * spanTime;
            showSlowHeartQuake(totalTime);

            yield return new WaitForSeconds(startTime);

            for (int i = 0; i < _wordLines.Length; i++) 
            {
                _wordLines[i].enablePhysicColliders();
            }

            _wordLines[0].startFalling();
            _audio.playSound (0);

            for (int i = 1; i < _wordLines.Length - 1; i++) 
            {
                _camera.startEartquakeEffect(0, 10f, 1f, 0.1f);

                // Left teleporting is switched off on the one or two lines past the current one,
                // within the array bounds.
                _wordLines[i + 1].disableLeftTeleporting (true);

                if (i < _wordLines.Length - 2)
                {
                    _wordLines[i + 2].disableLeftTeleporting (true);
                }

                // The column's line is found from its word's lineIndex, not from its position in
                // _wordLines.
                if (i == _naturalColumn.word.lineIndex)
                {
                    if (_columnReinforced)
                    {
                        // A reinforced column keeps this line up, and the slow shake ends early.
                        // The loop still continues with the lines after it.
                        _naturalColumn.GetComponent<NaturalColumnAI>().showColumnWeakening();
                        stopSlowHeartQuake ();
                    }
                    else
                    {
                        _wordLines[i].startFalling();
                        _naturalColumn.GetComponent<NaturalColumnAI>().killForLineFalling();
                        _audio.playSound (0);
                    }
                }
                else
                {
                    _wordLines[i].startFalling();
                    _audio.playSound (0);
                }
                yield return new WaitForSeconds(spanTime);
            }
        }

        public void startOneLineFalling(int lineIndex)
        {
            // This shake uses 5 where the full sequence uses 10 for the same parameter.
            _camera.startEartquakeEffect(0, 5f, 1f, 0.1f);

            _wordLines[lineIndex].enablePhysicColliders();
            _wordLines[lineIndex].startFalling();
            _audio.playSound (0);
            if (lineIndex < _wordLines.Length - 1)
            {
                _wordLines[lineIndex + 1].enablePhysicColliders();
            }
        }

        void initializeWallTransform()
        {
            _mineWalls.transform.parent = _level.wordlines[_mineWallsWord.lineIndex].transform;
            _naturalColumn.transform.parent = _level.wordlines[_naturalColumnsWord1.lineIndex].transform;
        }

        public void startMineFalling ()
        {
            // Guards against a second coroutine; the flag is cleared only in initialize.
            if (_mineFalling)
                return;

            StartCoroutine("startLinesFalling");
            _mineFalling = true;
        }

        public void columnReinforced ()
        {
            _columnReinforced = true;
        }

        void playerDetected(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId)
        {
            if (!onEnter)
                return;

            if (hitObject.tag == "Player" && !_columnReinforced)
            {
                // Drops the second-to-last line and kills the column, but only while the column is
                // not reinforced.
                startOneLineFalling(_wordLines.Length - 2);

                _naturalColumn.GetComponent<NaturalColumnAI>().killForLineFalling();
            }
        }

        void showSlowHeartQuake (float time)
        {
            // The name lets stopSlowHeartQuake and finalize end this shake on its own.
            CameraShakeController.GetInstance().shake (3, 3, time, "slowShake");
            _showingSlowEartquake = true;
        }

        void stopSlowHeartQuake ()
        {
            CameraShakeController.GetInstance ().stopShakeByName ("slowShake");
            _showingSlowEartquake = false;
        }

        public void canAttackChange()
        {
            for (int i = 0; i < _wordLines.Length; i++) 
            {
                // Every line is flagged at once.
                _wordLines[i].wasKilling = true;
            }
        }
    }
}
