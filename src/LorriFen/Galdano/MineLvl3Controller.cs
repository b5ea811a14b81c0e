/*
 * Drives the collapsing wordlines of a mine level through the events of the WordsLevel on the same
 * object. After the entities are created, it caches the gold ore, carbon ore and solid rock
 * entities and parents them to their wordlines so they move with those lines. explodedExplosives
 * drops every line in a staggered sequence and then kills both ores. startOneLineFalling drops a
 * single line and kills any ore tied to it. finalize resets every line and stops the sequence.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LorriFen.Galdano
{
    public class MineLvl3Controller : MonoBehaviour 
    {
        [SerializeField] WordlineCollision[] _wordLines;
        [SerializeField] Word _explosiveWord;
        [SerializeField] Word _goldOreWord;
        [SerializeField] Word _carbonOreWord;
        [SerializeField] Word _solidRockWord;

        WordsLevel _level;

        MineOreAI _goldOre;
        MineOreAI _carbonOre;
        WordEntity _solidRock;

        GenericAudioController _audio;

        void Awake()
        {
            _level = GetComponent<WordsLevel>();
            _level.initializeEvent += initialize;
            _level.finalizeEvent += finalize;
            _level.entitiesCreatedEvent += entitiesCreated;
            _level.levelAchievedEvent += levelAchieved;

            _audio = GetComponent<GenericAudioController> ();
        }

        void entitiesCreated(WordsLevel level)
        {
            Debug.Log(" ------> entitiesCreated ");
            // Unsubscribed after the first event, but initialize calls this directly, so the
            // caching and re-parenting repeat on every level start.
            _level.entitiesCreatedEvent -= entitiesCreated;

            // Only the first entity of each word is used.
            _goldOre = _goldOreWord.entitiesData[0].entity.GetComponent<MineOreAI>();
            _carbonOre = _carbonOreWord.entitiesData[0].entity.GetComponent<MineOreAI>();
            _solidRock = _solidRockWord.entitiesData[0].entity;
            initializeWallTransform();
        }

        void initialize(WordsLevel level)
        {
            entitiesCreated(level);
        }

        void finalize(WordsLevel level)
        {
            for (int i = 0; i < _wordLines.Length; i++) 
            {
                _wordLines[i].finalize();
            }
            StopAllCoroutines ();
        }

        void levelAchieved (WordsLevel level)
        {
            // After the level is achieved, later initialize and finalize events no longer reach
            // this controller.
            _level.initializeEvent -= initialize;
            _level.finalizeEvent -= finalize;
            _level.levelAchievedEvent -= levelAchieved;
        }

        public void explodedExplosives ()
        {
            // Run as a coroutine so that StopAllCoroutines in finalize can stop it partway
            // through.
            StartCoroutine("startLinesFalling");
        }

        IEnumerator startLinesFalling()
        {
            Camera.main.GetComponent<CameraWordsLevel>().startEartquakeEffect(0, 10f, 1f, 0.1f);

            for (int i = 0; i < _wordLines.Length; i++) 
            {
                // Colliders on every line are enabled before any line starts to fall.
                _wordLines[i].enablePhysicColliders();
            }

            for (int i = 0; i < _wordLines.Length; i++) 
            {
                _wordLines[i].startFalling();
                // Each line starts 0.3 s after the previous one. With 5 lines, the last starts at
                // 1.2 s and the ores die at 1.5 s, after the final wait.
                yield return new WaitForSeconds(0.3f);
            }

            _goldOre.killForLineFalling ();
            _carbonOre.killForLineFalling ();
        }

        public void startOneLineFalling(int lineIndex)
        {
            Camera.main.GetComponent<CameraWordsLevel>().startEartquakeEffect(0, 10f, 1f, 0.1f);

            // The next line's colliders are enabled too, when one exists.
            _wordLines[lineIndex].enablePhysicColliders();
            _wordLines[lineIndex].startFalling();
            if (lineIndex < _wordLines.Length - 1)
            {
                _wordLines[lineIndex + 1].enablePhysicColliders();
            }

            if (lineIndex == _goldOre.lineIndex || lineIndex == (_goldOre.lineIndex - 1))
            {
                _goldOre.killForLineFalling();
            }

            if (lineIndex == _carbonOre.lineIndex || lineIndex == (_carbonOre.lineIndex - 1))
            {
                _carbonOre.killForLineFalling ();
            }

            if (lineIndex + 1 < _wordLines.Length)
            {
                // Teleporting is switched off on the next line, when one exists.
                _wordLines[lineIndex + 1].disableAllTeleporting (true);
            }
            Debug.Log("<color=orange>Se procesa la linea: " + lineIndex + "</color>");
            _audio.playSound (0);
        }
        public void canAttackChange()
        {
            for (int i = 0; i < _wordLines.Length; i++) 
            {
                // Every line is flagged, not only the lines that have fallen.
                _wordLines[i].wasKilling = true;
            }
        }

        void initializeWallTransform()
        {
            Debug.Log(" ------> initializeWallTransform ");

            // Parenting each entity to the wordline at its word's lineIndex makes it follow that
            // line's transform when the line falls.
            _goldOre.transform.parent = _level.wordlines[_goldOreWord.lineIndex].transform;
            _carbonOre.transform.parent = _level.wordlines[_carbonOreWord.lineIndex].transform;
            _solidRock.transform.parent = _level.wordlines[_solidRockWord.lineIndex].transform;
        }
    }
}
