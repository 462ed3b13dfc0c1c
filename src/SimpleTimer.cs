/*
 * Pooled countdown timer driven by Update. Begin activates it and resets the clock, and once
 * lifetime has passed it calls onComplete with actionParam and disables behaviorToEnable. With a
 * negative repeatInXtime the component then disables itself, which makes it available again.
 * Otherwise it waits repeatInXtime, re-enables behaviorToEnable and counts down again.
 */
using System;
using UnityEngine;

public class SimpleTimer : PoolObject
{
	public float lifetime = 1;
	public bool autoStart;
	public float repeatInXtime = -1;

	public MonoBehaviour behaviorToEnable;

	float timer;
	bool began;
	public Action<GameObject> onComplete;
	public GameObject actionParam;
	bool executing;

	// Start is called before the first frame update
	void Start()
	{
		if(autoStart)
			Begin();
	}

	public void Begin()
	{
		// This overload leaves actionParam as it was.
		Begin(null);
	}

	public void Begin(Action<GameObject> onComplete)
	{
		gameObject.SetActive(true);
		timer = 0;
		enabled = true;
		began = true;
		this.onComplete = onComplete;
		executing = true;
		if (behaviorToEnable != null) behaviorToEnable.enabled = true;
	}

	public void Begin(Action<GameObject> onComplete, GameObject actionParam)
	{
		gameObject.SetActive(true);
		timer = 0;
		enabled = true;
		began = true;
		this.actionParam = actionParam;
		this.onComplete = onComplete;
		executing = true;
		if (behaviorToEnable != null) behaviorToEnable.enabled = true;
	}

	// Update is called once per frame
	void Update()
	{
		if (!began)
			return;

		timer += Time.deltaTime;

		// For example, a lifetime of .2 with frames of .1 fires on the second frame.
		if (executing && timer >= lifetime)
		{
			timer = 0;
			if (repeatInXtime < 0)
				enabled = false;
			else executing = false;
			if (onComplete != null) onComplete(actionParam);
			if (behaviorToEnable != null) behaviorToEnable.enabled = false;
		}
        else if (!executing && timer >= repeatInXtime)
        {
			if (behaviorToEnable != null) behaviorToEnable.enabled = true;
			timer = 0;
			executing = true;
		}
	}

	/// <summary>
	/// Stop only halts counting; the component stays enabled, so IsAvailable keeps returning false.
	/// </summary>
	public void Stop() { began = false; }

    public override bool IsAvailable()
    {
        // Availability follows the component's enabled flag rather than the GameObject's active
        // state.
        return !this.enabled;
    }

    public override void MakeAvailable()
    {
        this.enabled = false;
    }
}
