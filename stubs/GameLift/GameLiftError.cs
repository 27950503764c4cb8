// Stand-in for the Amazon GameLift server SDK (fleet host): why a GameLiftServerAPI call failed.
namespace Aws.GameLift
{
    public class GameLiftError
    {
        public GameLiftError(string errorMessage)
        {
            ErrorMessage = errorMessage;
        }

        public string ErrorMessage { get; private set; }

        public override string ToString()
        {
            return ErrorMessage;
        }
    }
}
