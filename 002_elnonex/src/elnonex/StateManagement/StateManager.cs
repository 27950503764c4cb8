/*
 * Holds one active GameState, forwards frame updates to it unless paused, and swaps states through
 * ChangeState.
 */
using ELNONEX.Utils;

namespace ELNONEX.StateManagement
{
    public class StateManager : IUpdatable
    {
        public bool IsPaused { get; set; }
        public GameState CurrentState { get; private set; }

        /// <summary>
        /// Destroys the old state first; Init runs only the first time a given state instance
        /// becomes current, so reusing it later skips Init. A null newState is not allowed.
        /// </summary>
        public void ChangeState(GameState newState)
        {
            if(this.CurrentState != null)
                this.CurrentState.Destroy();

            this.CurrentState = newState;

            if (this.CurrentState.HasBeenInited == false)
            {
                this.CurrentState.Init();
                this.CurrentState.HasBeenInited = true;
            }

            PopupManager.Instance.checkCurrentState(newState);
        }

        public StateManager()
        {
            this.IsPaused = false;
            this.CurrentState = null;
        }

        public void Update(float deltaTime)
        {
            if (CurrentState != null && this.IsPaused == false)
                CurrentState.Update(deltaTime);
        }
    }
}
