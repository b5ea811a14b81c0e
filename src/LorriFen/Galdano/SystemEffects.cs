/*
 * Keeps one instance of each of four effect prefabs, keyed by element, and shows them on demand
 * under a given parent. The instance property creates a host object on first use, while Awake lets
 * a scene-placed copy claim the slot and destroys later duplicates; either path calls init, which
 * the _isInitialized flag limits to one run. showEffect activates the element's effect, reparents
 * it, restarts the animator state named after the element and hides it half a second later. Each
 * element has a single shared object, so a second call for the same element moves that object.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;



namespace LorriFen.Galdano{
public class SystemEffects : MonoBehaviour {

    /// <summary>
    /// Set either by the instance getter or by the first Awake to run.
    /// </summary>
    private static volatile SystemEffects _singleton = null;


    private Dictionary<WordEntity.Element, GameObject> _list;
    private bool _isInitialized = false;

    private GameObject _currentEffect;

    public static SystemEffects instance { 
        get{ 
            if( SystemEffects._singleton == null){


				// AddComponent runs Awake before it returns, and that Awake already sets
				// _singleton and calls init; the init call after it then returns early on the
				// flag.
				GameObject gb=new GameObject("SystemEffects");
				SystemEffects._singleton = gb.AddComponent<SystemEffects>();

                _singleton.init();
            }

            return SystemEffects._singleton; 

        }
    }

    private SystemEffects()
    {
    }


    private void Awake ()
    {
        if ( SystemEffects._singleton == null) {
            SystemEffects._singleton = this;
            _singleton.init();
        }
        else if( SystemEffects._singleton != this) {
            // Destroys the whole duplicate GameObject, not only this component.
            Destroy(this.gameObject);
        }
    }

    private void init(){
        if(_isInitialized) return;

        _isInitialized = true;

        _list = new Dictionary<WordEntity.Element,GameObject>();



        GameObject g1 = Instantiate(Resources.Load<GameObject>("Prefabs/FX/DyingFX/Haimrik_dyingFx")) as GameObject;


        GameObject g2 = Instantiate(Resources.Load<GameObject>("Prefabs/FX/DyingFX/Haimrik_dyingFxBlood")) as GameObject;

        GameObject g3 = Instantiate(Resources.Load<GameObject>("Prefabs/FX/SnowBossBattle")) as GameObject;


        GameObject g4 = Instantiate(Resources.Load<GameObject>("Prefabs/FX/DyingFX/Haimrik_dyingFxPuff")) as GameObject;

        // Dictionary.Add throws on a duplicate key, so each element can be mapped only once.
        _list.Add(WordEntity.Element.FIRE, g1);
        _list.Add(WordEntity.Element.NEUTRAL, g2);
        _list.Add(WordEntity.Element.ICE, g3);
        _list.Add(WordEntity.Element.BITE, g4);

        deactiveList();

    }

    private void deactiveList(){
        foreach ( KeyValuePair<WordEntity.Element, GameObject> entry in _list) {
            entry.Value.SetActive(false);

        }
    }



    public GameObject getEffect(WordEntity.Element elementType){
        // An element without an entry gives null, which showEffect turns into a false return.
        return (_list.ContainsKey(elementType)) ? _list[elementType] : null;
    }


    public bool showEffect (Transform parent, WordEntity.Element elementType, float volume){

        _currentEffect = getEffect(elementType);
        if(_currentEffect == null) return false;
        _currentEffect.SetActive(true);

        if(_currentEffect.GetComponent<AudioSource>() != null){
            _currentEffect.GetComponent<AudioSource>().volume = volume;
        }

		// The scale is saved and restored so that reparenting does not change the effect's local
		// scale.
		Vector3 scale = _currentEffect.transform.localScale;


		_currentEffect.transform.parent = parent;
		_currentEffect.transform.localScale = scale;
		_currentEffect.transform.localPosition = Vector3.zero;

        // Plays the animator state whose name is the element's enum name, on layer 0 from time 0.
        _currentEffect.GetComponent<Animator>().Play(elementType.ToString(), 0, 0);

        // After 0.5 s the effect shown by this call is hidden.
        StartCoroutine(resetEffectLater(_currentEffect));


        return true;

    }

    private void resetEffect(){
        if(_currentEffect != null) _currentEffect.SetActive(false);
    }

    /// <summary>
    /// Hides the object it was given rather than _currentEffect, so a later call for another
    /// element does not cut this timer short.
    /// </summary>
    private IEnumerator resetEffectLater(GameObject effect){
        yield return new WaitForSeconds(0.5f);
        if(effect != null) effect.SetActive(false);
    }


}
}
