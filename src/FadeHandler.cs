/*
 * Staggers the fade of a list of parent UI objects and tracks when they have all finished. Each
 * parent gets a pooled SimpleTimer whose lifetime grows by fadeInDelay or fadeOutDelay per
 * position in the list. When a timer fires, it starts that parent's TweenFadeTo and color tweens
 * on every Image and Text below it. BeginFade first puts the parents and all their descendants
 * into the start state, then stores the callback and a count of parents. Each parent's completion
 * lowers the count, and the callback runs once when the count reaches zero. A new BeginFade is
 * refused while a count or callback is still pending.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FadeHandler : MonoBehaviour
{
	public int slideOffset = 30;
	public float fadeInSpeed = 1;
	public float fadeOutSpeed = 1;
	public float minOverlap = 1;
	public float maxOverlap = 1;
	public float fadeInDelay = .2f;
	public float fadeOutDelay = .1f;

	public int snapbacks;

	public PoolObject timerPrefab;

	private int remaining;
	private bool fadeIn;
	private Action onAllFadersComplete;

	private ObjectPool timerPool;

	/// <summary>
	/// Returns false and starts nothing if parentFaders is null, a run is pending, or
	/// onFadersComplete is null. For example, three parents fading in with fadeInDelay .2 get timer
	/// lifetimes 0, .2 and .4.
	/// </summary>
	public bool BeginFade(bool fadeIn, List<TweenFadeTo> parentFaders, Action onFadersComplete)
	{
		// The pool is built on the first call, and every pooled timer is reparented under this
		// object's parent.
		if (timerPool == null)
		{
			timerPool = new ObjectPool(timerPrefab, 10, 1000);

			List<PoolObject> timers = timerPool.RetrieveAll();
			for (int i = 0; i < timers.Count; i++)
			{
				timers[i].transform.parent = transform.parent;
			}
		}

		if(parentFaders == null)
		{
			Debug.LogError("No faders given.");
			return false;
		}

		// Either field being set means an earlier run has not yet invoked its callback.
		if (onAllFadersComplete != null || remaining != 0)
		{
			Debug.Log($"Phase change already in progress. Action Is Null? {onAllFadersComplete == null}. Remaining? {remaining}.");
			return false;
		}

		if(onFadersComplete == null)
		{
			Debug.LogError("OnFadersComplete can not be null.");
			return false;
		}

		this.fadeIn = fadeIn;

		float delay = 0;
		for(int i = 0; i< parentFaders.Count; i++)
		{
			TweenFadeTo fader = parentFaders[i];

			SimpleTimer timer = timerPool.Retrieve().GetComponent<SimpleTimer>();
			timer.lifetime = delay;
			timer.Begin(OnTimerComplete, parentFaders[i].gameObject);
			delay += fadeIn ? fadeInDelay : fadeOutDelay;

			fader.SetPositions(slideOffset);

			fader.Setup(this.fadeIn);

			// Passing false here only calls Setup on the children, so they sit in the start state
			// until their parent's timer fires.
			BeginChildren(false, fader.gameObject);
		}

		onAllFadersComplete = onFadersComplete;
		remaining = parentFaders.Count;

		// With an empty list the count is 0, so OnSingleFadeComplete drops it to -1, clamps it to
		// 0 and runs the callback at once; the call still returns true.
		if (remaining <= 0)
		{
			Debug.Log("No faders given. Stopping early.");

			OnSingleFadeComplete();
		}

		return true;
	}

	/// <summary>
	/// Only the parent's fade reports to OnSingleFadeComplete, because children are started with a
	/// null callback and are not counted.
	/// </summary>
	private void OnTimerComplete(GameObject gameObject)
	{
		gameObject.GetComponent<TweenFadeTo>().BeginFadeTo(fadeIn, fadeIn ? fadeInSpeed : fadeOutSpeed, minOverlap, maxOverlap, snapbacks, OnSingleFadeComplete);
		BeginChildren(true, gameObject);
	}

	/// <summary>
	/// Recurses through all descendants, and an object with both an Image and a Text gets both
	/// tweens.
	/// </summary>
	private void BeginChildren(bool begin, GameObject parent)
	{
		foreach (Transform t in parent.transform)
		{
			Image image = t.GetComponent<Image>();
			Text text = t.GetComponent<Text>();
			if (image != null)
			{
				TweenImageColor fade = t.GetComponent<TweenImageColor>();
				// The tween is added on the first visit and captures the current alpha as the
				// opaque end. Every visit takes the color shown now and keeps that alpha.
				if (fade == null)
				{
					fade = t.gameObject.AddComponent<TweenImageColor>();
					fade.endColor = image.color;
				}

				// For example, an image at alpha .8 on its first visit keeps .8 as its end alpha
				// on later visits, even after a fade-out leaves it at 0, while its RGB follows the
				// current color.
				Color imgCol = image.color;
				fade.startColor = new Color(imgCol.r, imgCol.g, imgCol.b, 0);
				fade.endColor = new Color(imgCol.r, imgCol.g, imgCol.b, fade.endColor.a);

				if (begin)
				{
					fade.BeginFadeTo(fadeIn, fadeIn ? fadeInSpeed : fadeOutSpeed, minOverlap, maxOverlap, snapbacks, null);
				}
				else
				{
					fade.Setup(fadeIn);
				}
			}
			if (text != null)
			{
				TweenTextColor fade = t.GetComponent<TweenTextColor>();
				if (fade == null)
				{
					fade = t.gameObject.AddComponent<TweenTextColor>();
					fade.endColor = text.color;
				}

				Color textCol = text.color;
				fade.startColor = new Color(textCol.r, textCol.g, textCol.b, 0);
				fade.endColor = new Color(textCol.r, textCol.g, textCol.b, fade.endColor.a);

				if (begin)
				{
					fade.BeginFadeTo(fadeIn, fadeIn ? fadeInSpeed : fadeOutSpeed, minOverlap, maxOverlap, snapbacks, null);
				}
				else
				{
					fade.Setup(fadeIn);
				}
			}

			BeginChildren(begin, t.gameObject);
		}
	}

	/// <summary>
	/// Clamping to 0 stops extra completions from driving the count negative. The callback is
	/// cleared before it runs, so a BeginFade made from inside it is accepted.
	/// </summary>
	private void OnSingleFadeComplete()
	{
		remaining--;

		if (remaining <= 0)
		{
			remaining = 0;
			if (onAllFadersComplete != null)
			{
				Action toExecute = onAllFadersComplete;
				onAllFadersComplete = null;
				toExecute();
			}
		}
	}
}
