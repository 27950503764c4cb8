/*
 * Something its owner ends with one Destroy call.
 */
namespace ELNONEX
{
    public interface IDestroyable
    {
        void Destroy();
    }
}
