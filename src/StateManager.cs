using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Central switch for screens and pop-ups. Only one full screen and one pop-up are tracked at a
/// time.
/// </summary>
public class StateManager : Singleton<StateManager> {

	/* A look up for each game state.
	 * 
	 * Key is the given name of the GameState, set in the Unity Inspector
	 * Could be initilaized in the script, setting GameStateName
	 */
	[SerializeField]
	Dictionary<string, GameState> gameStates;

	//Track if any a transition is still in progress. This blocks many other actions until transition completes.
	bool inTransition;

	//Track if a popup state is open. Blocks many other actions until the popup is closed
	bool inPopupState;

	//Track the previous state
	GameState previousGameState;
	//Track the current state
	GameState currentGameState;
	//Track the next (target) state
	GameState targetState;
	//Track the current popup state. This value is null if inPopupState is false.
	GameState currentPopupState;

	Action onTargetComplete;

	public void RegisterState(GameState newState)
	{
		if (gameStates == null)
		{
			gameStates = new Dictionary<string, GameState>();
		}
		

		// Names must be unique. A duplicate is logged and dropped, and the first registration
		// stays.
		if (gameStates.ContainsKey(newState.GameStateName))
		{
			Debug.LogError("GameState already exists. [" + newState.GameStateName + "]");
			return;
		}

		gameStates.Add(newState.GameStateName, newState);

	}

	public bool TransitionToState(string stateName)
	{
		if (gameStates == null)
		{
			Debug.LogError("GameStates not available.");
			return false;
		}

		if (gameStates.ContainsKey(stateName))
		{
			return TransitionToState(gameStates[stateName]);
		}

		Debug.LogError("Game State [" + stateName + "] not found.");
		return false;
	}


	/* Shortcut if you already have the GameState. 
	 * Otherwise use the string name lookup.
	 */ 
	public bool TransitionToState(GameState gameState)
	{
		if (!CanTransition(gameState))
		{
			return false;
		}

		//Open the popup
		if (gameState.IsPopupState)
		{
			TransitionInPopup(gameState);
			return true;
		}

		targetState = gameState;
		
		//In case this is the first state
		if (currentGameState == null)
		{
			targetState.TransitionIn(OnTransitionInComplete);
			currentGameState = targetState;
			return true;
		}

		// The target is entered only after the current screen finishes fading out, in
		// OnTransitionOutComplete.
		currentGameState.TransitionOut(OnTransitionOutComplete);

		return true;

	}


	void TransitionInPopup(GameState popupState)
	{
		inPopupState = true;
		currentPopupState = popupState;

		popupState.TransitionIn(OnPopupTransitionInComplete);
	}

	public void TransitionOutPopup()
	{
		if (currentPopupState != null)
		{
			currentPopupState.TransitionOut(OnPopupTransitionOutComplete);
		}
	}

	public bool CanTransition(GameState gameState)
	{
		// This order matters: a transition in progress is refused first, then an open pop-up. The
		// log reads targetState, which is set by the time inTransition is true.
		if (inTransition)
		{
			Debug.Log("Already in State Transition. [Try:" + gameState.GameStateName + ", Current:"+targetState.GameStateName+"]");
			return false;
		}

		if (inPopupState)
		{
			Debug.Log("Waiting for popup state to close. Make sure to close a popup state using \"TransitionOutPopup\"");
			return false;
		}

		if (gameState == null)
		{
			Debug.Log("Game State missing.");
			return false;
		}

		if (currentGameState != null)
		{
			// Asking for the screen already shown is refused, so it does not fade out and back in.
			if (currentGameState == gameState)
			{
				Debug.Log("Already in that state. [" + gameState.GameStateName + "]");
				return false;
			}
		}

		return true;

	}


	/**
	 * Shortcut to call the Back()-method the current GameState.
	 * This allows each GameState to respond to a "back" request
	 * differently if appropriate using the OnBack method.
	 * 
	 * OnBack is optionally defined in the "GameState" behaviour.
	 */
	public void Back()
	{
		//make sure the current GameState isn't null
		if (currentGameState != null)
		{
			//Pass over the Back() to the GameState to answer
			currentGameState.OnBack();
		}
	}


	void OnTransitionOutComplete()
	{

		if (targetState == null)
		{
			Debug.LogError("Target state is null.");
			return;
		}
		
		if (targetState == null)
		{
			Debug.LogError("No Target State!");
			return;
		}
		
		Debug.Log("Beginning Transition In: " + targetState.GameStateName);

		// Set only for the fade-in half. New requests are refused until OnTransitionInComplete
		// clears it.
		inTransition = true;
		currentGameState = targetState;
		targetState.TransitionIn(OnTransitionInComplete);
	}

	void OnTransitionInComplete()
	{
		inTransition = false;
	}

	void OnPopupTransitionInComplete()
	{
		inTransition = false;
	}


	void OnPopupTransitionOutComplete()
	{
		// Clearing this lets screen transitions proceed again. Every pop-up must close through
		// TransitionOutPopup.
		inPopupState = false;

		currentPopupState = null;
	}
}
