/*
 * Something ticked with the frame's elapsed time through Update(deltaTime).
 */
namespace ELNONEX
{
    public interface IUpdatable
    {
        void Update(float deltaTime);
    }
}
