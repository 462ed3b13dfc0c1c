using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Moves the object vertically while fading an Image or Text on the same GameObject between
/// startColor and endColor.
/// </summary>
public class TweenFadeTo : Tween
{
    /// <summary>
    /// Is this Tween fading in or fading out?
    /// </summary>
    public bool fadeIn;
    /// <summary>
    /// The initial color of the image/text we are Tweening. Usually alpha 0.
    /// </summary>
    public Color startColor = new Color(1, 1, 1, 0);
    /// <summary>
    /// The final color of the image/text we are Tweening. Usually alpha 1.
    /// </summary>
    public Color endColor = new Color(1, 1, 1, 1);
    /// <summary>
    /// The initial position of the image/text we are Tweening. Usually is the center position offsetted downward.
    /// </summary>
    internal Vector3 startPosition;
    /// <summary>
    /// The center position of the image/text. The normal state.
    /// </summary>
    internal Vector3 centerPosition;
    /// <summary>
    /// The final position of the image/text we are Tweening. Usually is the center position offsetted upward.
    /// </summary>
    internal Vector3 endPosition;

    Image imageRenderer;
    Text textRenderer;
    bool setup;

    public void Recalculate()
    {
        setup = false;
    }

    /// <summary>
    /// Captures the current local position as the centre only once, until Recalculate is called.
    /// Example: offset 10 at centre (0,0,0) gives start (0,-10,0) and end (0,10,0). Call it while
    /// the object is at rest.
    /// </summary>
    public void SetPositions(float offset)
    {
        if (!setup)
        {
            setup = true;
            centerPosition = transform.localPosition;
            startPosition = centerPosition - new Vector3(0, offset, 0);
            endPosition = centerPosition + new Vector3(0, offset, 0);
        }
    }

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
        OnUpdate();

        // Components are looked up only while neither is cached. On first use the OnUpdate above
        // runs before this, so it moves only the transform.
        if (imageRenderer == null && textRenderer == null)
        {
            imageRenderer = GetComponent<Image>();
            textRenderer = GetComponent<Text>();
        }

        if(imageRenderer != null)
        {
            // Matches progress 0: a fade-in starts at startColor, a fade-out at endColor.
            imageRenderer.color = (!fadeIn) ? endColor : startColor;
        }

        if(textRenderer != null)
        {
            textRenderer.color = (!fadeIn) ? endColor : startColor;
        }
    }

    public void AutoComplete()
    {
        // Lets the next SetPositions call capture the positions again. AutoComplete does not
        // capture them itself.
        Recalculate();
        Setup(true);
        SetAtEnd();
    }

    public override void OnUpdate()
    {
        if (fadeIn)
        {
            transform.localPosition = GetLerp(startPosition, centerPosition);

            // An Image takes priority; a Text is coloured only when there is no Image.
            if(imageRenderer != null)
            {
                imageRenderer.color = GetLerp(startColor, endColor);
            }
            else if(textRenderer != null)
            {
                textRenderer.color = GetLerp(startColor, endColor);
            }
        }
        else
        {
            // Fading out keeps moving upward from the centre while the colour runs back to
            // startColor.
            transform.localPosition = GetLerp(centerPosition, endPosition);
            if (imageRenderer != null)
            {
                imageRenderer.color = GetLerp(endColor, startColor);
            }
            else if (textRenderer != null)
            {
                textRenderer.color = GetLerp(endColor, startColor);
            }
        }
    }
}
