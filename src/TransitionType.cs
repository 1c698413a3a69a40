namespace Welderix.Util
{
    /// <summary>
    /// How an FSMState asks to leave: None stays put; Pop takes the current state off and runs
    /// the state it returned in its place, under the same global state.
    /// </summary>
    public enum TransitionType
    {
        None,
        Pop
    }
}
