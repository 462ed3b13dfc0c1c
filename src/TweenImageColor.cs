using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Tween the Image color (A -> B). (May tween alpha)
/// </summary>
public class TweenImageColor : Tween
{
    /// <summary>
    /// Is this Tween fading in?
    /// </summary>
    public bool fadeIn;
    /// <summary>
    /// The initial color of the image/text we are Tweening. Usually alpha 0.
    /// </summary>
    public Color startColor;
    /// <summary>
    /// The final color of the image/text we are Tweening. Usually alpha 1.
    /// </summary>
    public Color endColor;

    /// <summary>
    /// Fetched on demand in OnUpdate. An Image is required on the same GameObject.
    /// </summary>
    Image imageRenderer;

    /// <summary>
    /// Utility function for fading objects in or out.
    /// Can be set to Tween back and fourth.
    /// </summary>
    /// <param name="fadeIn">Is the Tween fading in?</param>
    /// <param name="speed">How fast the Tween will proceed.</param>
    /// <param name="minOverlap">The minimum overlap (the "oscillating" amount is thus maxOverlap - minOverlap).</param>
    /// <param name="maxOverlap">The maximum overlap.</param>
    /// <param name="snapbacks">The number of times the Tween will bounce back and fourth.</param>
    /// <param name="onComplete">The callback for when the Tween is complete.</param>
    public void BeginFadeTo(bool fadeIn, float speed, float minOverlap, float maxOverlap, int snapbacks, Action onComplete)
    {
        Setup(fadeIn);
        Begin(speed, minOverlap, maxOverlap, snapbacks, onComplete);
    }

    public void Setup(bool fadeIn)
    {
        this.fadeIn = fadeIn;
        Reset();
        // Applies progress 0 at once: startColor when fading in, endColor when fading out.
        OnUpdate();
    }

    /// <summary>
    /// Lerp from A to B.
    /// </summary>
    public override void OnUpdate()
    {
        if (imageRenderer == null)
        {
            imageRenderer = GetComponent<Image>();
        }

        if (fadeIn)
        {
            imageRenderer.color = GetLerp(startColor, endColor);
        }
        else
        {
            // Fading out runs from endColor back to startColor, so one pair of colours serves both
            // directions.
            imageRenderer.color = GetLerp(endColor, startColor);
        }
    }
}
