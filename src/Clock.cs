using UnityEngine;
using System;

/// <summary>
/// miniature of clock, to call methods after specific time
/// </summary>
public class Clock
{
    private bool _isPlaying;
    private float _initTime;
    private System.Action _cb;
    private float _seconds = 10f;
    private bool _loop = true;

    /// <summary>
    /// Create a new Clock
    /// </summary>
    /// <param name="seconds">The time you wait before to call the callback method</param>
    /// <param name="loop">Restar after finish</param>
    public Clock(float seconds, bool loop = true)
    {
        this._seconds = seconds;
        this._loop = loop;
    }

    /// <summary>
    /// Init the contador
    /// </summary>
    public void start(System.Action cb)
    {
        // Starting again restarts timing from now and replaces any pending callback.
        this._cb = cb;
        this._initTime = Time.time;
        this._isPlaying = true;
    }

    /// <summary>
    /// Stop the clock
    /// </summary>
    public void stop()
    {
        this._isPlaying = false;
		this._cb = null;
    }

    /// <summary>
    /// update the clock
    /// </summary>
    public void update()
    {
        if (_isPlaying)
        {
            float currentTime = Time.time - this._initTime;
            // A looping clock restarts from the fire time, not the due time, so lateness
            // accumulates; a one-shot clock stops before calling back.
            if (currentTime >= this._seconds)
            {
                // With no callback the clock keeps playing but never fires.
                if (this._cb != null)
                {
                    if (this._loop)
                    {
                        this._initTime = Time.time;
                        this._cb();
                    }
                    else
                    {
                        this._isPlaying = false;
                        this._cb();
                    }
                }
            }
        }
    }
}
