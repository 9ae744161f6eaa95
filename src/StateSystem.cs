/// <summary>
/// Owner of AState states: one current state, changed with exit and enter calls, ticked each update.
/// </summary>
public class StateSystem
{
    public AState currentState;

    public void ChangeState(AState state)
    {
        AState from = currentState;
        if (from != null)
        {
            from.OnExit(state);
        }
        currentState = state;
        if (state != null)
        {
            state.stateSystem = this;
            state.OnEnter(from);
        }
    }

    public void Tick()
    {
        if (currentState != null)
        {
            currentState.OnTick();
        }
    }
}
