using UnityEngine;
using System;

public class TweenSlide : Tween
{
    /// <summary>
    /// Is this Tween sliding in?
    /// </summary>
    public bool slideIn;
    /// <summary>
    /// The initial position of the image/text we are Tweening.
    /// </summary>
    public Vector3 startPosition;
    /// <summary>
    /// The final position of the image/text we are Tweening.
    /// </summary>
    public Vector3 endPosition;

    /// <summary>
    /// Slide in or out a GameObject.
    /// Can be set to Tween back and fourth.
    /// </summary>
    public void BeginSlide(bool slideIn, float speed, float minOverlap, float maxOverlap, int snapbacks, Action onComplete)
    {
        Setup(slideIn);
        Begin(speed, minOverlap, maxOverlap, snapbacks, onComplete);
    }

    public void Setup(bool slideIn)
    {
        this.slideIn = slideIn;
        // OnUpdate is not called here, so the object keeps its position until the first Update
        // after Begin.
        Reset();
    }

    public override void OnUpdate()
    {
        // Sliding in goes from endPosition to startPosition; sliding out goes the other way.
        transform.localPosition = (slideIn) ? GetLerp(endPosition, startPosition) : GetLerp(startPosition, endPosition);
    }
}
