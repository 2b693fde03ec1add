// Stand-in for MoreMountains Tools' MMInput button states and MMStateMachine: a button keeps its
// current state, changed through ChangeState.
namespace MoreMountains.Tools
{
    public static class MMInput
    {
        public enum ButtonStates { Off, ButtonDown, ButtonPressed }

        public class IMButton
        {
            public MMStateMachine<ButtonStates> State { get; } = new MMStateMachine<ButtonStates>();
        }
    }

    public class MMStateMachine<T> where T : struct
    {
        public T CurrentState { get; protected set; }

        public virtual void ChangeState(T newState)
        {
            CurrentState = newState;
        }
    }
}
