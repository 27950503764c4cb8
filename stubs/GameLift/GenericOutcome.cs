// Stand-in for the Amazon GameLift server SDK (fleet host): the answer of a GameLiftServerAPI call.
namespace Aws.GameLift.Server
{
    public class GenericOutcome
    {
        internal GenericOutcome(GameLiftError error)
        {
            Error = error;
        }

        public bool Success
        {
            get { return Error == null; }
        }

        /// <summary>Null when the call succeeded.</summary>
        public GameLiftError Error { get; private set; }
    }
}
