using static ELNONEX.RB.Enums;

namespace ELNONEX
{
    /// <summary>
    /// Runs the steps of one match (start, countdown, play, goals, game over) for its mode; the
    /// match state ticks it each frame.
    /// </summary>
    public interface IGameFlowManager
    {
        void Update(float deltaTime);

        void Destroy();

        GameStep GetCurrentStep();

        void SetCurStep(GameStep newState);

        int TimePassed();
    }
}
