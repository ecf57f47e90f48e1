/*
 * Base state with optional start, update and leave callbacks, each invoked only when set. It also
 * holds an optional auto-transition target and duration, which FiniteStateMachine checks on every
 * Update.
 */
using System;

namespace TORVEVIK.UnityToolkit.FSM
{
	public class StateBase<T> where T : StateBase<T>
	{
		public Action startAction;
		public Action updateAction;
		public Action leaveAction;

		public void Enter()
		{
			if (startAction != null)
				startAction();
		}

		public void Update()
		{
			if (updateAction != null)
				updateAction();
		}

		public void Leave()
		{
			if (leaveAction != null)
				leaveAction();
		}

		public float MaxDuration { get; private set; }
		public StateBase<T> NextState { get; private set; }

		public void SetAutoTransition(StateBase<T> nextState, float duration)
		{
			this.MaxDuration = duration;
			this.NextState = nextState;
		}

    }
}
