namespace Welderix.Util
{
    /// <summary>
    /// One state of a FiniteStateMachine. Owner and State are set when the state is added.
    /// Transition is asked after every Execute; the default stays in this state.
    /// </summary>
    public abstract class FSMState<TOwner, TState>
    {
        public TOwner Owner { get; internal set; }
        public TState State { get; internal set; }

        public abstract void Enter();
        public abstract void Execute();
        public abstract void Exit();

        public virtual TState Transition(out TransitionType type)
        {
            type = TransitionType.None;
            return State;
        }
    }
}
