using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Tween the Text color (A -> B). (May tween alpha)
/// </summary>
public class TweenTextColor : Tween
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

    Text textRenderer;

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
        // Uses the stored colours, set in the Inspector or by an earlier call to the overload
        // below.
        Setup(fadeIn);
        Begin(speed, minOverlap, maxOverlap, snapbacks, onComplete);
    }

    /// <summary>
    /// Utility function for fading objects in or out.
    /// Can be set to Tween back and fourth.
    /// </summary>
    /// <param name="fadeIn">Is the Tween fading in?</param>
    /// <param name="startColor">The starting color of the Text.</param>
    /// <param name="endColor">The ending color of the Text</param>
    /// <param name="speed">How fast the Tween will proceed.</param>
    /// <param name="minOverlap">The minimum overlap (the "oscillating" amount is thus maxOverlap - minOverlap).</param>
    /// <param name="maxOverlap">The maximum overlap.</param>
    /// <param name="snapbacks">The number of times the Tween will bounce back and fourth.</param>
    /// <param name="onComplete">The callback for when the Tween is complete.</param>
    public void BeginFadeTo(bool fadeIn, Color startColor, Color endColor, float speed, float minOverlap, float maxOverlap, int snapbacks, Action onComplete)
    {
        // Overwrites the stored colours, so later calls to the shorter overload reuse them.
        this.startColor = startColor;
        this.endColor = endColor;
        Setup(fadeIn);
        Begin(speed, minOverlap, maxOverlap, snapbacks, onComplete);
    }

    public void Setup(bool fadeIn)
    {
        this.fadeIn = fadeIn;
        Reset();
        // Looked up before OnUpdate so that the first Setup already applies the starting colour.
        if(textRenderer == null)
        {
            textRenderer = GetComponent<Text>();
        }
        OnUpdate();
    }

    /// <summary>
    /// Lerp from A to B.
    /// </summary>
    public override void OnUpdate()
    {
        // Without a Text component the tween still runs and calls back, but changes nothing.
        if (textRenderer == null)
        {
            return;
        }

        if (fadeIn)
        {
            textRenderer.color = GetLerp(startColor, endColor);
        }
        else
        {
            textRenderer.color = GetLerp(endColor, startColor);
        }
    }
}
