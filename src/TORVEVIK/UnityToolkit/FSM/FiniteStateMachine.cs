/*
 * Generic state machine that holds one current state and calls its enter, update and leave hooks.
 * SetState ignores null; otherwise it leaves the old state, restarts the timer and enters the new
 * one. Update ticks the current state and follows its auto-transition once MaxDuration seconds
 * have passed.
 */
using UnityEngine;

namespace TORVEVIK.UnityToolkit.FSM
{
	/// <summary>
	/// Basic FSM implementation and base class for the other FSMs
	/// </summary>
	public class FiniteStateMachine<StateType>
		where StateType : StateBase<StateType>
	{
		public StateType CurrentState { get; private set; }

		float currentStateStartTime;

		public void SetState(StateType state)
		{
			if (state == null) return;
			if (CurrentState != null)
				CurrentState.Leave();
			currentStateStartTime = Time.time;

			CurrentState = state;
			CurrentState.Enter();
		}

		public void Update()
		{
			if(CurrentState != null)
            {
				CurrentState.Update();
				if (CurrentState.NextState != null && GetCurrentStateDuration() >= CurrentState.MaxDuration)
				{
					SetState((StateType)CurrentState.NextState);
				}
			}
		}

		public float GetCurrentStateDuration()
		{
			return Time.time - currentStateStartTime;
		}
	}
}
