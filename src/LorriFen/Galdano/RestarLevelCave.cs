/*
 * Handles the player dying in the cave in one of three ways chosen by flags: a fade and restart, a
 * splash only, or a water death. restarLevel moves the player to restarPoint, re-enables the
 * skull's collider and joint, and puts the recorded skeleton children back with zero velocity
 * before fading in. DieWater plays a splash, makes the player sink, queues the piranha attack
 * after 0.5 s and the reset animations after 4 s. It also hands restarPiraha to the RestarLevel
 * component, so that component's restart resets them too. Triggers take the same paths as
 * collisions, except that only collisions can take the splash-only path.
 */
using UnityEngine;
using LorriFen.Galdano;

namespace LorriFen.Galdano
{
public class RestarLevelCave : MonoBehaviour
{
    public GameObject restarPoint;
    public GameObject headSkeleton;
    public GameObject parentSkeleton;
    public bool isInWater;
	public bool isOnlySlpash;
    public Animator waterSplash;
    public Animator waterCave;
    public Animator piranha;
    GameObject[] _childSkeleton;
    Vector2[] _transformChild;
    Player _playerComponent;
    Fade _fade;
	public RestarLevel restartLevelComp;

	// Use this for initialization
	void Start () {
        // Fixed size 8: a skeleton with more than 8 children overflows the array. With fewer,
        // restarLevel skips the empty entries.
        _childSkeleton = new GameObject[8];
        _transformChild = new Vector2[8];
        int index = 0;
        if (parentSkeleton != null)
        {
            foreach (Transform child in parentSkeleton.transform)
            {
                _childSkeleton[index] = child.gameObject;
                _transformChild[index] = child.transform.localPosition;
                index++;
            }
        }

        _playerComponent = FindObjectOfType<Player>();
        _fade = Camera.main.GetComponent<Fade>();
	}

	void OnCollisionEnter2D(Collision2D col)
	{
		if (col.gameObject.tag == "Player") {
			if (!isInWater) {
				// isOnlySlpash matters only out of water: the player splashes and loses control,
				// but no restart fade is started here.
				if (!isOnlySlpash) {
					_fade.startFade (false, 5, 0.1f, restarLevel);
				} 
				else {
					callSplash ();
				}
			} else {
				DieWater ();

			}
		}
			
	}

	void callSplash()
	{
		// Moves the splash's parent to the player, so the animation plays where the player landed.
		waterSplash.transform.parent.transform.position = _playerComponent.transform.position;
		waterSplash.Play ("watersplash");
		_playerComponent.setCanMove (false);
		if (_playerComponent.GetComponent<PlayerGrab> () != null) {
			_playerComponent.GetComponent<PlayerGrab> ().resetGeneral ();
		}
	}

	void OnTriggerEnter2D(Collider2D col)
    {
		if (col.gameObject.tag == "Player")
        {
            if (!isInWater)
            {
                _fade.startFade(false, 5, 0.1f, restarLevel);
            }
            else
            {
                DieWater();

            }
        }
        
    }
    void OnTriggerExit2D(Collider2D col)
    {
		if (col.gameObject.tag == "Player" && isInWater)
        {
            // Leaving the water zone switches the water animation to waterblood.
            waterCave.Play("waterblood");
        }
    }
    void restarLevel()
    {
        Debug.Log("Entro a riniciar el nivel ");
        _playerComponent.transform.position = restarPoint.transform.position;
        headSkeleton.GetComponent<BoxCollider2D>().enabled = true;
        headSkeleton.GetComponent<DistanceJoint2D>().enabled = true;

        for (int i = 0; i < _transformChild.Length; i++)
        {
            if (_childSkeleton[i] == null) continue;
            _childSkeleton[i].transform.localPosition = _transformChild[i];
            _childSkeleton[i].GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        }

        _fade.startFade(true, 5, 0.1f);
    }

    void DieWater()
    {
        Debug.Log("DieWater");
		if (restartLevelComp != null) {
			// RestarLevel clears this callback after one run, so it is set again on every water
			// death.
			restartLevelComp.callback = restarPiraha;
		}
		Invoke ("attackPiranha", 0.5f);
		Invoke ("restarPiraha", 4);
        waterSplash.transform.parent.transform.position = _playerComponent.transform.position;
        waterSplash.Play("watersplash");
        _playerComponent.setCanMove(false);
        _playerComponent.showAnimFalling();
		_playerComponent.soundControllerEntity.play (WordEntityState.DYING, 1);
		// A downward velocity of 60 and gravity 10 make the player sink after the splash.
		_playerComponent.rigibody.velocity = new Vector2 (0, -60);
		_playerComponent.rigibody.gravityScale = 10;
    }

    void restarPiraha()
    {
        waterCave.Play("watercave");
        piranha.Play("piranha");
    }
    void attackPiranha()
    {
        piranha.Play("piranhaattack");
    }
}
}
