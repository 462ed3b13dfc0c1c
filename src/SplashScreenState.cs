/*
 * Splash screen state that fades its groups in and at the same moment starts a timer. When the
 * timer fires, it requests a transition to nextState. Its fade-out ends by deactivating every
 * faded group.
 */
using System.Collections.Generic;
using UnityEngine;

public class SplashScreenState : GameState {

    [SerializeField]
    private SimpleTimer timer = null;
    [SerializeField]
    private FadeHandler SplashFadeHandler = null;
    [SerializeField]
    private List<TweenFadeTo> parentFaders = null;

    [SerializeField]
    private GameState nextState = null;

    public override void OnTransitionIn()
    {
        SplashFadeHandler.BeginFade(true, parentFaders, OnTransitionInComplete);

        // The timer starts alongside the fade-in, not after it.
        timer.Begin(OnSplashTimerComplete);
    }

    private void OnSplashTimerComplete(GameObject param)
    {
        if(nextState == null)
        {
            // Without nextState the splash stays on screen.
            Debug.LogError("Splash Screen: \"NextState\" not set.");
            return;
        }

        Singleton<StateManager>.Instance.TransitionToState(nextState);
        Debug.Log("Splash timer complete!");
    }

    public override void OnTransitionOut()
    {
        SplashFadeHandler.BeginFade(false, parentFaders, OnTransitionOutComplete);
        Debug.Log("Splash fading out!");
    }

    public override void OnTransitionOutComplete()
    {
        // The stored callback runs before the groups are hidden.
        base.OnTransitionOutComplete();

        for (int i = 0; i < parentFaders.Count; i++)
        {
            parentFaders[i].gameObject.SetActive(false);
        }
    }
}
