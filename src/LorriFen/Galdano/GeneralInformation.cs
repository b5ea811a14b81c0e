/*
 * Collects play statistics and appends them as plain-text lines to a file named Analitics under
 * Unity's persistent data path. One instance survives scene loads as a singleton. diePlayer and
 * itemPlayer raise counters, and sendValueLevel adds a level's deltas to a pending list.
 * sendValues writes a scene summary with that list and then resets the scene counters. On quit the
 * same kind of summary is written once more, followed by run totals.
 */
using UnityEngine;
using System.Collections.Generic;

namespace LorriFen.Galdano
{
    /// <summary>
    /// genera la informacion, lo guarda y 
    /// </summary>
    public class GeneralInformation : MonoBehaviour
    {

        /// <summary>
        /// Set by the first instance; every write appends to this file path.
        /// </summary>
        static string _pathBase = null;

        int _numberDie;
        /// <summary>
        /// _tempDie, _tempItem and _tempTime hold the counts and time at the start of the current
        /// level, so sendValueLevel can subtract them.
        /// </summary>
        int _tempDie;

        int _numberDieLevel;

        /// <summary>
        /// Deaths over the whole run; sendValues never resets it.
        /// </summary>
        int _numberDieTotal;

        int _numberItem;
        int _tempItem;

        int _numberItemLevel;


        float _timeInLevel;
        float _tempTime;
        /// <summary>
        /// Start time of the current scene, used by sendValues and the quit summary.
        /// </summary>
        float _lastTime;

        List<string> _tempLevels;


        //sistema del singleton
        private static volatile GeneralInformation _singleton;

        //propiedad del singleton
        public static GeneralInformation instance
        {
            get { return _singleton; }
        }

        void Awake()
        {
            // The first instance registers itself and persists across loads; any later copy
            // destroys its whole GameObject, so only one instance collects data.
            if (_singleton == null)
            {
                _singleton = this;
                _pathBase = Application.persistentDataPath + "/Analitics";//para que sepan donde puedo estar las analiticas
                _tempLevels = new List<string>();
                DontDestroyOnLoad(this);
            }
            else if (this != _singleton)
            {
                Destroy(this.gameObject);
            }
        }

        /// <summary>
        /// envia los datos y lo imprime en la tabla en la ruta 
        /// </summary>
        /// <param name="levelIndex">indice del nivel</param>
        /// <param name="beforeScene">nombre de la escena por la que paso</param>
        public void sendValues(int levelIndex, string beforeScene)
        {

            // Time since the last sendValues call, or since start-up for the first scene, because
            // _lastTime starts at 0.
            _timeInLevel = (Time.time - _lastTime);

            WriteIntoTxt.AddLineToTxt("------------------------------------------------------------------------------------------", _pathBase);
            string levelName;
            if (beforeScene != string.Empty)
            {
                levelName = "Scene: '" + beforeScene + "', time on Scene: " + convertTime(_timeInLevel) + ", deaths on Scene: " + _numberDie + ", Numbers of items: " + _numberItem + ".";
            }
            else {
                levelName = "Scene: '" + beforeScene + "', time on Scene: " + convertTime(_timeInLevel) + ", deaths on Scene: " + _numberDie + ", Numbers of items: " + _numberItem + ".";
            }
            WriteIntoTxt.AddLineToTxt(levelName, _pathBase);
            // Pending level lines follow the scene line, with one blank line before them and
            // another after each.
            for (int i = 0; i < _tempLevels.Count; i++)
            {
                if (i == 0)
                {
                    WriteIntoTxt.AddLineToTxt("  ", _pathBase);
                }
                WriteIntoTxt.AddLineToTxt(_tempLevels[i], _pathBase);
                WriteIntoTxt.AddLineToTxt("  ", _pathBase);

            }
            // Resets the scene counters and level baselines so the next scene starts from zero;
            // the run death total is kept.
            _tempDie = _numberDie = 0;
            _tempItem = _numberItem = 0;
            _tempTime = Time.time;
            _lastTime = Time.time;
            _tempLevels.Clear();
        }

        public void sendValueLevel(string level)
        {
            // Turns the baselines into per-level deltas; for example, 5 deaths now against 3 at
            // the level's start gives 2. The baselines then move to the current values for the
            // next level.
            _tempDie = _numberDie - _tempDie;
            _tempItem = _numberItem - _tempItem;
            _tempTime = Time.time - _tempTime;
            string levelTemp = "\t *nivel: '" + level + ", deaths on level: " + _tempDie + ", Numbers of items: " + _tempItem + ", Time on level: " + convertTime(_tempTime);
            _tempLevels.Add(levelTemp);
            _tempTime = Time.time;
            _tempDie = _numberDie;
            _tempItem = _numberItem;
        }

        void OnApplicationQuit()
        {

            // Outside the town, where a levels manager runs, the level in progress is closed first
            // so its entry appears in the final report.
            if (!GameController.instance.isTown && FindObjectOfType<WordsLevelsManager>() != null)
            {
                sendValueLevel(WordsLevelsManager.getInstance().currentLevel.name);
            }
            _timeInLevel = (Time.time - _lastTime);

            WriteIntoTxt.AddLineToTxt("------------------------------------------------------------------------------------------", _pathBase);

            // Names the scene that is open at quit.
            string levelName = "Scene: '" + Application.loadedLevelName + "', time on Scene: " + convertTime(_timeInLevel) + ", deaths on level: " + _numberDie + ", Numbers of items: " + _numberItem + ".";
            WriteIntoTxt.AddLineToTxt(levelName, _pathBase);
            for (int i = 0; i < _tempLevels.Count; i++)
            {
                if (i == 0)
                {
                    WriteIntoTxt.AddLineToTxt("  ", _pathBase);
                }
                WriteIntoTxt.AddLineToTxt(_tempLevels[i], _pathBase);
                WriteIntoTxt.AddLineToTxt("  ", _pathBase);

            }
            WriteIntoTxt.AddLineToTxt("------------------------------------------------------------------------------------------", _pathBase);
            WriteIntoTxt.AddLineToTxt("Total time: " + convertTime(Time.time), _pathBase);
            WriteIntoTxt.AddLineToTxt("Total deaths: " + _numberDieTotal, _pathBase);
            WriteIntoTxt.AddLineToTxt("Time test: " + convertTime(4000), _pathBase);

        }

        /// <summary>
        /// Counts a death toward the scene, the level delta and the run total.
        /// </summary>
        public void diePlayer()
        {
            _numberDie++;
            _numberDieTotal++;
        }

        public void itemPlayer()
        {
            _numberItem++;
        }

        /// <summary>
        /// pasa a minutos y segundos  
        /// </summary>
        /// <param name="second"> cantidad de segundos</param>
        /// <returns></returns>
        string convertTime(float second)
        {
            decimal tempHr = 0;
            decimal tempMin = 0;
            decimal result = (decimal)second;
            // A value of 60 seconds or less is returned as a plain seconds string; larger values
            // go through the minute and hour branches.
            if (result > 60)// este de aqui pasa a minutos
            {
                tempHr = result / 60;
                if (tempHr > 60)// este de aqui pasa a horas
                {
                    while (tempHr > 60)
                    {
                        tempHr = tempHr - 60;
                        tempMin = tempMin + 1;
                    }
                    result = tempHr * 60;
                    tempHr = 0;
                    while (result > 60)
                    {
                        result = result - 60;
                        tempHr = tempHr + 1;
                    }
                    return tempMin + " hours, " + tempHr + " Min and " + result + " Sec";
                }
                while (result > 60)
                {
                    result = result - 60;
                    tempHr = tempHr + 1;
                }
                return tempHr + " Min and " + result + " Sec";
            }
            return result + " Sec";
        }

    }
}
