// Stand-in for the Amazon GameLift server SDK (fleet host): the game session handed to the
// process's OnStartGameSession callback.
namespace Aws.GameLift.Server.Model
{
    public class GameSession
    {
        public string GameSessionId { get; set; }
    }
}
