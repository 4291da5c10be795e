using galrerel;
using System;
using UnityEngine;

public class StateHandler : MonoBehaviour {

	/// <summary>
	/// Game states tracked by the handler; Loading is the starting value for both the current and
	/// previous state.
	/// </summary>
	public enum State
	{
		Loading,
		Game,
		Menu,
		Pause,
		Transition,
		EnvironmentChange
	}

	// === variables ===

	State currentState;
	State lastState;
	
	// === methods ===

	/// <summary>
	/// Returns current State
	/// </summary>
	/// <returns></returns>
	public State GetState(){
		return currentState;
	}

	/// <summary>
	/// Returns last State
	/// </summary>
	/// <returns></returns>
	public State GetLastState(){
		return lastState;
	}

	/// <summary>
	/// Sets State to a new state.
	/// </summary>
	/// <param name="state"></param>
	public void SetState(State state){
		// Setting the same state again changes nothing and raises no event, so lastState always
		// differs from currentState after the first real change.
		if(state != currentState){
			lastState = currentState;
			currentState = state;

			// Listeners get the old state, then the new one.
			if(OnStateChanged != null){
				OnStateChanged(lastState, currentState);
			}
		}
	}

	void Awake(){
		currentState = State.Loading;
		lastState = State.Loading;
	}

	// === events ===

	/// <summary>
	/// This event gets fired every time the state has changed to a different State.
	/// First parameter is the old state
	/// Second parameter is the new state
	/// </summary>
	public event Action<State, State> OnStateChanged;
}
