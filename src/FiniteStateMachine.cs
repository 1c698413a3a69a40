using System.Collections.Generic;

namespace Welderix.Util
{
    /// <summary>
    /// A state machine with one global state that runs every step and one current state that
    /// runs as its child. Each Execute runs the global state, then the current state, then asks the
    /// current state for a transition. ChangeState always exits and re-enters, even for the state
    /// already running.
    /// </summary>
    public class FiniteStateMachine<TOwner, TState>
    {
        private TOwner _owner;
        private Dictionary<TState, FSMState<TOwner, TState>> _states = new Dictionary<TState, FSMState<TOwner, TState>>();
        private FSMState<TOwner, TState> _global;
        private FSMState<TOwner, TState> _initial;
        private FSMState<TOwner, TState> _current;

        public FiniteStateMachine(TOwner owner)
        {
            _owner = owner;
        }

        public FSMState<TOwner, TState> Current
        {
            get { return _current; }
        }

        public TState State
        {
            get { return _current.State; }
        }

        public void AddState(TState state, FSMState<TOwner, TState> fsmState)
        {
            fsmState.Owner = _owner;
            fsmState.State = state;
            _states[state] = fsmState;
        }

        /// <summary>
        /// Sets the state Enter starts in and the global state it runs under.
        /// </summary>
        public void Configure(TState initialState, TState globalState)
        {
            _initial = _states[initialState];
            _global = _states[globalState];
        }

        public void Enter()
        {
            _global.Enter();
            _current = _initial;
            _current.Enter();
        }

        public void Execute()
        {
            _global.Execute();
            _current.Execute();

            // Asked of the state current after Execute, which may itself have changed state.
            TransitionType type;
            TState next = _current.Transition(out type);
            if (type == TransitionType.Pop && !EqualityComparer<TState>.Default.Equals(next, _current.State))
            {
                ChangeState(next);
            }
        }

        public void ChangeState(TState state)
        {
            if (_current != null) _current.Exit();
            _current = _states[state];
            _current.Enter();
        }
    }
}
