/*
 * Drives an entity's animator by playing named states, where index 0 plays the base state name and
 * any other index plays the name followed by "_" and the number. Damage also tints every
 * SpriteRenderer under the animator a light red and schedules a reset to white 0.2 s later.
 * finalize clears that tint at once, so an entity torn down mid-flash does not stay red.
 */
using System;
using LorriFen.Galdano;
using UnityEngine;

public class CooperativeEntityAnimations : MonoBehaviour
{
	[SerializeField]
	private Animator _animator;

	[SerializeField]
	private Animator _bloodAnimator;

	private AnimationEventsController _animationEvents;

	/// <summary>
	/// Fetches the AnimationEventsController from the animator's GameObject on first use and caches
	/// it; the lookup repeats on later calls while the result is still null.
	/// </summary>
	public AnimationEventsController animationEvents
	{
		get
		{
			if (this._animationEvents == null)
			{
				this._animationEvents = this._animator.GetComponent<AnimationEventsController>();
			}
			return this._animationEvents;
		}
	}

	public CooperativeEntityAnimations()
	{
	}

	public void initialize()
	{
	}

	public void finalize()
	{
		this.putOffColor();
	}

	/// <summary>
	/// Example: showIdle(2) plays the state "Idle_2" and showIdle() plays "Idle"; each show method
	/// below builds its state name this way.
	/// </summary>
	public void showIdle(int index = 0)
	{
		if (index == 0)
		{
			this._animator.Play("Idle");
		}
		else
		{
			this._animator.Play(string.Concat("Idle_", index));
		}
	}

	public void showRun(int index = 0)
	{
		if (index == 0)
		{
			this._animator.Play("Run");
		}
		else
		{
			this._animator.Play(string.Concat("Run_", index));
		}
	}

	public void showDown(int index = 0)
	{
		if (index == 0)
		{
			this._animator.Play("Down");
		}
		else
		{
			this._animator.Play(string.Concat("Down_", index));
		}
	}

	public void showReceiving(int index = 0)
	{
		if (index == 0)
		{
			this._animator.Play("Receiving");
		}
		else
		{
			this._animator.Play(string.Concat("Receiving_", index));
		}
	}

	public void showSending(int index = 0)
	{
		if (index == 0)
		{
			this._animator.Play("Sending");
		}
		else
		{
			this._animator.Play(string.Concat("Sending_", index));
		}
	}

	/// <summary>
	/// Passes layer 0 and normalized time 0, so the clip restarts from its first frame even when it
	/// is already playing.
	/// </summary>
	public void showCalling(int index = 0)
	{
		if (index == 0)
		{
			this._animator.Play("Calling", 0, 0f);
		}
		else
		{
			this._animator.Play(string.Concat("Calling_", index), 0, 0f);
		}
	}

	public void showAction(int index = 0)
	{
		if (index == 0)
		{
			this._animator.Play("Action");
		}
		else
		{
			this._animator.Play(string.Concat("Action_", index));
		}
	}

	public void showDamage(int index = 0, bool showBloodSplash = false)
	{
		if (index == 0)
		{
			this._animator.Play("Damage");
		}
		else
		{
			this._animator.Play(string.Concat("Damage_", index));
		}
		this.putRedColor();
		if (showBloodSplash)
		{
			// Restarts the splash clip from its first frame on layer 0, so quick repeated hits
			// each show a full splash.
			this._bloodAnimator.Play("BloodSplash", 0, 0f);
		}
	}

	public void showDeath(int index = 0)
	{
		if (index == 0)
		{
			this._animator.Play("Death");
		}
		else
		{
			this._animator.Play(string.Concat("Death_", index));
		}
	}

	private void putRedColor()
	{
		// The renderers are looked up on every call, so renderers added under the animator later
		// are tinted too.
		SpriteRenderer[] componentsInChildren = this._animator.GetComponentsInChildren<SpriteRenderer>();
		for (int i = 0; i < (int)componentsInChildren.Length; i++)
		{
			componentsInChildren[i].color = new Color(1f, 0.73f, 0.73f, 1f);
		}
		// The reset is scheduled by method name; hits within 0.2 s of each other queue several
		// resets, and each one sets white.
		base.Invoke("putOffColor", 0.2f);
	}

	private void putOffColor()
	{
		SpriteRenderer[] componentsInChildren = this._animator.GetComponentsInChildren<SpriteRenderer>();
		for (int i = 0; i < (int)componentsInChildren.Length; i++)
		{
			componentsInChildren[i].color = Color.white;
		}
	}
}
