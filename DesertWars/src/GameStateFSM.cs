/*
 * Tracks the game's top-level state. It starts in Loading and moves between states through a
 * nested switch on state and event, and any event not handled in the current state is ignored.
 * Each transition raises OnExitState with the old state, then OnEnterState with the new one.
 */
using UnityEngine;
using System;

public class GameStateFSM
{
	public enum FsmState
	{
		Entry,
		AnyState,
		Loading,
		MainMenu,
		PostMatch,
		InGame
	}

	public enum FsmEvent
	{
		Start,
		Loaded,
		RaceStarted,
		MatchFinished,
		RaceEnded
	}

	/// <summary>
	/// The empty delegates let SwitchToState invoke the events without checking for subscribers.
	/// </summary>
	public System.Action<FsmState> OnEnterState = delegate {};
	public System.Action<FsmState> OnExitState = delegate {};

	public GameStateFSM ()
	{
		state = FsmState.Loading;
	}

	public FsmState state { get; private set; }

	public void ProcessEvent (FsmEvent evt)
	{
		switch (state)
		{
		case FsmState.Loading:
			switch (evt)
			{
			case FsmEvent.Loaded:
				SwitchToState (FsmState.MainMenu);
				break;
			}
			break;
		case FsmState.MainMenu:
			switch (evt)
			{
			case FsmEvent.RaceStarted:
				SwitchToState (FsmState.InGame);
				break;
			}
			break;
		// PostMatch is the only state with two exits: RaceStarted leads to InGame and
		// MatchFinished leads to MainMenu.
		case FsmState.PostMatch:
			switch (evt)
			{
			case FsmEvent.RaceStarted:
				SwitchToState (FsmState.InGame);
				break;
			case FsmEvent.MatchFinished:
				SwitchToState (FsmState.MainMenu);
				break;
			}
			break;
		case FsmState.InGame:
			switch (evt)
			{
			case FsmEvent.RaceEnded:
				SwitchToState (FsmState.PostMatch);
				break;
			}
			break;
		}
	}

	private void SwitchToState (FsmState newState)
	{
		OnExitState (state);
		state = newState;
		OnEnterState (state);
	}
}
