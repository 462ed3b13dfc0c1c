using UnityEngine;
using System;
using UnityEngine.UI;

/// <summary>
/// Drives a progress value each frame, which can overshoot and bounce, and passes it to OnUpdate in
/// subclasses.
/// </summary>
public class Tween : MonoBehaviour
{
    /// <summary>
    /// If this Tween is currently processing.
    /// </summary>
    bool acting;
    /// <summary>
    /// The speed of the Tween.
    /// </summary>
    float speed;
    /// <summary>
    /// The min overlap of the Tween.
    /// Reaching this amount will reverse Tween.
    /// </summary>
    float minOverlap;
    /// <summary>
    /// The max overlap of the Tween.
    /// Reaching this amount will reverse Tween.
    /// </summary>
    float maxOverlap;
    /// <summary>
    /// The number of times the Tween will back and fourth before finished.
    /// </summary>
    float snaps;
    /// <summary>
    /// The Action that will be invoked when the Tween is done.
    /// </summary>
    Action onComplete;
    int currentSnaps;
    float targetPercent;
    /// <summary>
    /// The current percent of the Tween, which is a representation of the Lerp.
    /// </summary>
    float currentPercent;
    /// <summary>
    /// Is the Tween going back and fourth?
    /// true = Tweening to minOverlap
    /// false = Tweening to maxOverlap
    /// </summary>
    bool reverse;

    /// <summary>
    /// Reset the Tween to it's initial, unfinished, state.
    /// </summary>
    public void Reset()
    {
        // Stops Update. The next OnUpdate shows the start value. The callback and bounce settings
        // are kept.
        currentPercent = 0;
        acting = false;
    }

    /// <summary>
    /// Activate the current Tween.
    /// </summary>
    /// <param name="speed">The speed of the Tween.</param>
    /// <param name="minOverlap">The lowest overlap value of the Tween (usually 0).</param>
    /// <param name="maxOverlap">The highest overlap value of the Tween.</param>
    /// <param name="snapbacks">The number of times the Tween will bounce back and fourth.</param>
    /// <param name="onComplete">The callback for the Tween when it is complete.</param>
    public void Begin(float speed, float minOverlap, float maxOverlap, int snapbacks, Action onComplete)
    {
        acting = true;
        this.speed = speed;
        this.minOverlap = minOverlap;
        this.maxOverlap = maxOverlap;
        this.snaps = snapbacks;
        this.onComplete = onComplete;

        targetPercent = maxOverlap;
        currentSnaps = 0;
        currentPercent = 0;
        reverse = false;
    }

    private void Update()
    {
        if (!acting)
        {
            return;
        }

        // Each step is clamped to targetPercent, so the value lands exactly on the target instead
        // of passing it.
        currentPercent = (!reverse) ? Mathf.Min(currentPercent + Time.deltaTime * speed, targetPercent) : Mathf.Max(currentPercent - Time.deltaTime * speed, targetPercent);

        if(!reverse && currentPercent >= maxOverlap)
        {
            reverse = true;
            currentSnaps++;
            // Once the bounces are used up, the target becomes 1. Example: snapbacks 1, min 0, max
            // 1.2 rises to 1.2 and then settles back to 1.
            targetPercent = (currentSnaps >= snaps) ? 1 : minOverlap;
        }
        else if(reverse && currentPercent <= minOverlap)
        {
            reverse = false;
            currentSnaps++;
            targetPercent = (currentSnaps >= snaps) ? 1 : maxOverlap;
        }

        // Ends only when the bounces are spent and the value sits on the final target. The
        // clamping above makes the two exactly equal.
        if(currentSnaps >= snaps && InRange(currentPercent, targetPercent))
        {
            Finish();
        }

        // Also runs on the finishing frame, after the callback, so the last value is still
        // applied.
        OnUpdate();
    }

    private bool InRange(float x, float y)
    {
        return Mathf.Abs(x - y) <= 0.00001f;
    }

    /// <summary>
    /// Lerp two values.
    /// </summary>
    public float GetLerp(float start, float end)
    {
        // Unclamped because progress can leave 0..1 when the overlap bounds do, as with the 1.2
        // overshoot.
        return Mathf.LerpUnclamped(start, end, currentPercent);
    }

    /// <summary>
    /// Lerp two values.
    /// </summary>
    public Vector3 GetLerp(Vector3 start, Vector3 end)
    {
        return Vector3.LerpUnclamped(start, end, currentPercent);
    }

    /// <summary>
    /// Lerp two values.
    /// </summary>
    public Quaternion GetLerp(Quaternion start, Quaternion end)
    {
        return Quaternion.LerpUnclamped(start, end, currentPercent);
    }

    /// <summary>
    /// Lerp two values.
    /// </summary>
    public Color GetLerp(Color start, Color end)
    {
        return Color.LerpUnclamped(start, end, currentPercent);
    }

    /// <summary>
    /// Virtual function to override in inheriting classes.
    /// </summary>
    public virtual void OnUpdate()
    {

    }

    /// <summary>
    /// Applies the end value at once, but neither stops a running tween nor invokes the callback.
    /// </summary>
    public void SetAtEnd()
    {
        currentPercent = 1;
        OnUpdate();
    }

    public void Finish()
    {
        // Cleared before the callback, so a callback that calls Begin again keeps the tween
        // running.
        acting = false;
        if(onComplete != null)
        {
            onComplete();
        }
    }
}
