/*
 * Drives a dragon boss's body animator, two wing animators and a chest heart through idle, attack,
 * roar, damage and death states. Animation-event callbacks feed back into animationCompleted,
 * animationTrigger and wingAnimationCompleted, which return the body to idle or fire the stored
 * fireball handler. The two attack flags keep showIdle from cutting off an attack in progress.
 * Coroutines and timed invokes tint sprites, wings and heart, and initialize or finalize reset
 * that tinting and state.
 */
using System;
using UnityEngine;
using System.Collections;

public class DragonRunnerFirstPhaseAnimations : MonoBehaviour
{
	//Reference to the animator
	[SerializeField]
	private Animator _animator;

    [SerializeField]
    private Animator _heartAnimator;

    [SerializeField]
    private SpriteRenderer _heart;

	[SerializeField]
	private Animator[] _wings;

	/// <summary>
	/// Set by showAttackFireball and called once per "attack" trigger event; finalize clears it so
	/// a late event does nothing.
	/// </summary>
	private Action _fireballHandler;

    /// <summary>
    /// Makes the wing-event handler freeze the wings only after showDeath has been called.
    /// </summary>
    private bool _showingDeath;

    private SpriteRenderer[] _spriteRenders;
    private SkinnedMeshRenderer[] _meshRenders;
    /// <summary>
    /// Captured once in Awake so every tint can later be undone back to the wings' starting color.
    /// </summary>
    private Color _initialWingColor;

    void Awake()
	{
		// Only the first wing reports events, so both wings are frozen from that one animator's
		// callbacks.
		_wings[0].GetComponent<AnimationEventsController>().initialize(wingAnimationCompleted, null);

        _spriteRenders = _animator.GetComponentsInChildren<SpriteRenderer>();

        // Exactly two wings are expected, since _wings[0] and _wings[1] are read without a length
        // check.
        _meshRenders = new SkinnedMeshRenderer[2] { _wings[0].GetComponentInChildren<SkinnedMeshRenderer>(), _wings[1].GetComponentInChildren<SkinnedMeshRenderer>() };
        _initialWingColor = _meshRenders[0].material.color;
    }

	public void initialize()
	{
		// The body's events are wired here rather than in Awake, so they arrive only after
		// initialize has been called.
		_animator.GetComponent<AnimationEventsController>().initialize(animationCompleted, animationTrigger);

        returnSpritesToWhiteColor();
        _showingDeath = false;
        _wings[0].speed = 1f;
        _wings[1].speed = 1f;
    }

	public void finalize()
	{
        returnSpritesToWhiteColor();

        // Also stops the red tint and the heart blink coroutines, whose colors the line above has
        // already reset.
        StopAllCoroutines();

        _fireballHandler = null;
	}

	public void showIdle()
	{
		// Either flag means an attack clip is still playing; animationCompleted clears the flag
		// before it calls this again.
		if (_isAttack || _isAttack_2)
		{
            Debug.Log("<color=green>showIdle en DragonRunnerFirstPhaseAnimations</color>" + _isAttack + "    " + _isAttack_2);
			return;
		}

		Debug.Log("<color=green>showIdle</color>");
		
		_animator.Play("DragonL_idle");
	}

	private bool _isAttack;
	public void showAttackFireball(Action attackHandler)
	{
		_fireballHandler = attackHandler;
		_isAttack = true;
		_isAttack_2 = false;
		// Layer 0 at normalized time 0 restarts the clip even if it is already playing.
		_animator.Play("DragonL_attack1", 0, 0);
	}

	public void showRoar()
    {
        _animator.Play("DragonL_attack1", 0, 0);

        // The earthquake starts half a second into the same attack clip.
        Invoke("startRoarEarthquake", 0.5f);
    }

    void startRoarEarthquake()
    {
        Camera.main.GetComponent<LorriFen.Galdano.CameraWordsLevel>().startEartquakeEffect(0f, 20f, 1.2f, 0.1f);          // => Puaj, hardcodeando cantidades y tiempos...
    }

	private bool _isAttack_2;
	public void showAttackClaw()
	{
		Debug.Log("<color=purple>showAttackClaw</color>");
		_animator.Play("DragonL_attack2");
		_isAttack_2 = true;
		_isAttack = false;
	}

	public void showDamage(bool tintSprite = false)
	{
		_animator.Play("DragonL_damaged", 0, 0);
		_isAttack = false;
		_isAttack_2 = false;
        
        if (tintSprite) { 
            // Stopping by name first restarts the 0.5 s timer when hits come in quickly.
            StopCoroutine("tintSpriteWithRed");
            StartCoroutine("tintSpriteWithRed");
        }

    }

    IEnumerator tintSpriteWithRed()
    {
        for (int i = 0; i < _spriteRenders.Length; i++)
        {
            _spriteRenders[i].color = new Color(1, 0.7058824f, 0.7058824f);
        }
        Color redDamageWingColor = new Color(165f / 255f, 0, 0); // => forma hardcodeada de hacerlo
        // Assigning through material creates per-renderer instances, so only these wings change
        // color.
        _meshRenders[1].material.color = _meshRenders[0].material.color = redDamageWingColor;

        yield return new WaitForSeconds(.5f);   // => Tiempo que tarda en hacer el blink red
        
        returnSpritesToWhiteColor();
    }

    void returnSpritesToWhiteColor()
    {
        for (int i = 0; i < _spriteRenders.Length; i++)
        {
            _spriteRenders[i].color = Color.white;
        }
        _meshRenders[1].material.color = _meshRenders[0].material.color = _initialWingColor;

    }

	public void showDeath()
	{
        _animator.Play("DragonL_dying", 0, 0);
        _showingDeath = true;
	}

	//Events#####################################################################

	private void wingAnimationCompleted(string animationName)
	{
        // During death, the first wing "idle" completion sets both wing speeds to 0, which holds
        // their current pose.
        if (_showingDeath)
        {
            if (animationName == "idle")
            {
                Debug.Log("<color=red>DETIENE LA ANIMACION DE IDLE DE LAS ALAS.</color>");
                _wings[0].speed = 0f;
                _wings[1].speed = 0f;
            }
        }
	}



    public void showWeakHeart(bool show)
    {
        if(show)
        {
            _heartAnimator.Play("DragonLchest_idle");
            // Runs until showWeakHeart(false) or finalize stops it.
            StartCoroutine("changeHeartColor");
        }
        else
        {
            _heartAnimator.Play("DragonLchest_lock");
            StopCoroutine("changeHeartColor");
            heartBackToNormalColor();
        }
    }

	private IEnumerator changeHeartColor()
	{
		var heartMaterial = _heart.material;
		Vector4 redRGBA = new Vector4(1f, 0f, 0f, 1f);
		float blinkingSpeed = 5f;
        
        while (true)
        {
            // Compares squared lengths of RGBA: white is 4 and red is 2, so it eases toward red
            // until the value drops to 2.01, then snaps to red.
            while (Vector3.SqrMagnitude((Vector4)heartMaterial.color) > Vector3.SqrMagnitude(redRGBA) + .01f)
            {
                heartMaterial.color = Color.Lerp(heartMaterial.color, redRGBA, blinkingSpeed * Time.deltaTime);
                yield return new WaitForEndOfFrame();
            }
            heartMaterial.color = redRGBA;

            // Eases back until the squared length reaches 3.99 of white's 4, then snaps to white,
            // repeating the blink forever.
            while (Vector3.SqrMagnitude((Vector4)heartMaterial.color) < Vector3.SqrMagnitude((Vector4)Color.white) - .01f)
            {
                heartMaterial.color = Color.Lerp(heartMaterial.color, Color.white, blinkingSpeed * Time.deltaTime);
                yield return new WaitForEndOfFrame();
            }
            heartMaterial.color = Color.white;
        }
    }

    void heartBackToNormalColor()
    {
        _heart.material.color = Color.white;
    }


    public void showHeartDamage()
    {
        _heart.material.color = new Color(1f, 188f/255, 188f/255);

        // A second hit within one second restarts the one-second timer instead of queueing a
        // second call.
        CancelInvoke("heartBackToNormalAfterDamage");       // Resetea el invoke si se dispara de vuelta para restaurar la luz normal
        Invoke("heartBackToNormalAfterDamage", 1f);
    }


    public void showHeartBroken()
    {
        _heartAnimator.Play("DragonLchest_dead");
    }




    //Events#####################################################################
    public void animationCompleted(string animationName)
	{
		// Names that match no case, such as the dying clip, leave the pose as it is.
		switch (animationName)
		{
			case "attack_1":
                _isAttack = false;
				showIdle();
				break;

            case "attack_2":
                _isAttack_2 = false;
                showIdle();
                break;

            case "damage":
				showIdle();
				break;
		}
	}

	public void animationTrigger(string animationName, int triggerID)
	{
		switch (animationName)
		{
			case "attack":
				// A fireball clip whose handler was cleared by finalize fires nothing.
				if (_fireballHandler != null)
				{
					_fireballHandler();
				}
				break;
		}
	}
}
