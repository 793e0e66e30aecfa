/// <summary>
/// Holds one current state at a time. A state may call TransitionTo from its own EnterState; the
/// state entered last stays current.
/// </summary>
public class BaseStateMachine
{
	public BaseState CurrentState { get; private set; }

	public void TransitionTo(BaseState state)
	{
		if (CurrentState != null)
		{
			CurrentState.ExitState();
		}

		state.StateMachine = this;
		CurrentState = state;
		state.EnterState();
	}
}
