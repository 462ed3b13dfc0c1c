/*
 * Screen state component that registers itself with the StateManager singleton on Awake, runs the
 * subclass hook, and optionally requests a transition to itself. TransitionIn and TransitionOut
 * store a completion callback and then call the overridable animation hook, so a subclass must
 * later call OnTransitionInComplete or OnTransitionOutComplete for that callback to run. OnBack
 * requests a transition to the configured back state.
 */
using UnityEngine;

public class GameState : MonoBehaviour {

    public string GameStateName {
        get { return this.gameObject.name; }
    }

    [SerializeField]
    protected bool showOnAwake = false;
    [SerializeField]
    protected GameState backGameState = null;
    [SerializeField]
    public bool IsPopupState = false;

    private void Awake()
    {
        // Registration comes before the showOnAwake request, so the state is registered by the
        // time it asks to be shown.
        Singleton<StateManager>.Instance.RegisterState(this);
        OnAwake();

        if(showOnAwake)
        {
            Singleton<StateManager>.Instance.TransitionToState(this);
        }
    }
	
	private void Start ()
    {
        OnStart();
	}
	
	// Update is called once per frame
	private void Update ()
    {
        OnUpdate();
    }

    protected System.Action onTransitionInComplete;
    protected System.Action onTransitionOutComplete;

    public void TransitionIn(System.Action onComplete)
    {
        // Only one callback is kept, so a second TransitionIn before completion replaces the first
        // callback.
        onTransitionInComplete = onComplete;
        OnTransitionIn();
    }

    public void TransitionOut(System.Action onComplete)
    {
        onTransitionOutComplete = onComplete;
        OnTransitionOut();
    }

    public virtual void OnAwake() { }
    public virtual void OnStart() { }
    public virtual void OnUpdate() { }

    public virtual void OnTransitionIn() { }
    public virtual void OnTransitionOut() { }

    /// <summary>
    /// Subclasses call this when their in-animation ends; with no stored callback it only logs.
    /// </summary>
    public virtual void OnTransitionInComplete()
    {
        if(onTransitionInComplete != null)
        {
            onTransitionInComplete();
        }
        else
        {
            Debug.Log("On Transition Complete is null.");
        }
    }

    public virtual void OnTransitionOutComplete()
    {
        if (onTransitionOutComplete != null)
        {
            onTransitionOutComplete();
        }
        else
        {
            Debug.Log("On Transition Out Complete is null.");
        }
    }

    public virtual void OnBack()
    {
        if(backGameState != null)
        {
            Singleton<StateManager>.Instance.TransitionToState(backGameState);
        }
        else
        {
            Debug.Log("Back State not set.");
        }
    }

    /// <summary>
    /// Overrides the inspector value at runtime; passing null makes OnBack only log.
    /// </summary>
    public void SetBackState(GameState backGameState)
    {
        this.backGameState = backGameState;
    }
}
