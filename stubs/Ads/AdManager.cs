// Stand-in for the ad service, which can't be had here: it counts the moves to questions not seen
// before and logs where an ad would show, once every adInterval of them.
using UnityEngine;

public class AdManager : Singleton<AdManager>
{
	public int adInterval = 5;

	int counter;

	public void UpdateCounter()
	{
		counter++;
		if (counter % adInterval == 0)
		{
			Debug.Log("Ad shown after " + counter + " new questions.");
		}
	}
}
