/*
 * Switches a level between night and day when its word function fires. Night is a 0.5 grey ambient
 * light. Day tweens the ambient light to white, plays the day-light particles and sound, and once
 * the tween ends turns the werewolf entity into a human. Going back to night reverses the tween
 * and turns the human back into a wolf, passing it the coin entity. When the level is achieved,
 * the ambient light stays white and the day-light object is switched off.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
  public class LightEnviroment : WordFunction 
  {
    public Word coinWord;
    public Word werewolfWord;
    public bool  showLight;

    public Animator dayLight;

    private ParticleSystem[] _dayParticles;
    private WordEntity _werewolfEntity;
    private CoinsAI _coinEntity;

    public GameObject _sound;
    /// <summary>
    /// Static, so it is shared by every instance; initialize resets it to night.
    /// </summary>
    public static bool _isDay = false;

    public override void initialize(Word word, WordsLevel level, WordsLevelsManager levelsManager)
    {
      base.initialize(word, level, levelsManager);
      _isDay = false;
      RenderSettings.ambientLight = new Color(0.5f,0.5f,0.5f,1);
      // Both words need at least one entity; the first one is used in each case.
      _werewolfEntity = werewolfWord.entitiesData[0].entity;
      _coinEntity = coinWord.entitiesData[0].entity.GetComponent<CoinsAI>();
      // objectReferences slot 0 must hold the day-light Animator and slot 1 the sound object.
      dayLight = level.levelsManager.objectReferences[0].GetComponent<Animator>();
      _dayParticles = dayLight.GetComponentsInChildren<ParticleSystem>();
      _sound = level.levelsManager.objectReferences[1];
      showDayLight(false);
      level.levelAchievedEvent += achieved;
    }

    public override void finalize()
    {
      showDayLight(false);
      dayLight.gameObject.SetActive(false);
    }

    /// <summary>
    /// Unsubscribes itself, so it runs once per initialize.
    /// </summary>
    private void achieved(WordsLevel level)
    {
      level.levelAchievedEvent -= achieved;

      RenderSettings.ambientLight = new Color(1,1,1,1);
      dayLight.Stop();
      dayLight.gameObject.SetActive(false);
    }

    public override void activateFunction(WordEntity referencedEntity)
    {
      Debug.Log("<color=purple>activateFunction IsDay: " + _isDay + " -- ShowLight: " + showLight + "</color>");
      // Acts only when the wanted state differs from the current one, so repeated calls with the
      // same showLight do nothing.
      if (!_isDay && showLight) 
      {
        Debug.Log("<color=purple>Mostrar Dia</color>");
        _isDay = true;

        // onupdate and oncomplete name methods on this gameObject by string; renaming those
        // methods breaks the tween callbacks.
        var hashTo = iTween.Hash("from", RenderSettings.ambientLight, "to", new Color(1,1,1,1), "time",  0.5f, "onupdate", "OnColorUpdaed", "oncomplete", "transformWerewolfToHuman");
        iTween.ValueTo(gameObject, hashTo);
        dayLight.gameObject.SetActive(true);
        showDayLight(true);
      } 
      else if (_isDay && !showLight) 
      {
        Debug.Log("<color=purple>Mostrar Noche</color>");
        _isDay = false;
        
        var hashTo2 = iTween.Hash("from", RenderSettings.ambientLight, "to", new Color(0.5f,0.5f,0.5f,1), "time",  0.5f, "onupdate", "OnColorUpdaed", "oncomplete", "transformHumanToWerewolf");
        iTween.ValueTo(gameObject, hashTo2);
        // Night stops the particles and sound but leaves the day-light object active.
        showDayLight(false);
      }
    }
		
    private void OnColorUpdaed(Color value)
    {
      RenderSettings.ambientLight = value;
    }

    private  void transformWerewolfToHuman()
    {
      _werewolfEntity.GetComponent<WerewolfAI>().transformToHuman();
    }

    private void transformHumanToWerewolf()
    {
      _werewolfEntity.GetComponent<WerewolfAI>().transformToWolf(_coinEntity);
    }

    /// <summary>
    /// The sound is switched inside the particle loop, so with no particle systems it is never
    /// toggled.
    /// </summary>
    private void showDayLight(bool show)
    {
      if(show)
      {
        for (int i = 0; i < _dayParticles.Length; i++) 
        {
          _dayParticles[i].Play();
          if(_sound != null)
          {
            _sound.SetActive(true);
          }
        }
      }
      else
      {
        for (int i = 0; i < _dayParticles.Length; i++) 
        {
          _dayParticles[i].Stop();
          if(_sound != null)
          {
            _sound.SetActive(false);
          }
        }
      }
    }
  }
}
