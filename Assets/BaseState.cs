/// <summary>
/// One state of a BaseStateMachine, which sets StateMachine before entering it.
/// </summary>
public class BaseState
{
	public BaseStateMachine StateMachine { get; set; }

	public virtual void EnterState()
	{
	}

	public virtual void ExitState()
	{
	}
}
