/*
 * Gives AI roles integer codes, with a switch turning a code into its name and a parser turning
 * text into a code, ignoring case.
 */
namespace ELNONEX.AI
{
  public class AIRole
  {
    public const int Invalid = -1;
    public const int OffenseShooter = 0;
    public const int OffensePositioner = 1;
    public const int Goalie = 2;
    public const int DefenseClearer = 3;
    public const int CoinGame = 4;
    /// <summary>
    /// Counts the five roles 0 through 4; Invalid (-1) lies outside.
    /// </summary>
    public const int Count = 5;

    public static string GetString(int role)
    {
      switch (role) {
        case Invalid:
          return "Invalid";
        case OffenseShooter:
          return "OffenseShooter";
        case OffensePositioner:
          return "OffensePositioner";
        case Goalie:
          return "Goalie";
        case DefenseClearer:
          return "DefenseClearer";
        case CoinGame:
          return "CoinGame";
        default:
          // Codes without a case, such as 5, get this name.
          return "RoleDNE";
      }
    }
  }

  class RoleParser
  {
    public static bool TryParse(string role, out int result)
    {
      // Input is lowercased first, so "Goalie" and "GOALIE" both give 2; role must not be null.
      switch (role.ToLower()) {
        case "offensiveshooter":
          result = AIRole.OffenseShooter;
          return true;
        case "offensivepositioner":
          result = AIRole.OffensePositioner;
          return true;
        case "goalie":
          result = AIRole.Goalie;
          return true;
        case "defenseclearer":
          result = AIRole.DefenseClearer;
          return true;
        case "coingame":
          result = AIRole.CoinGame;
          return true;
        default:
          // Unmatched text still sets result to Invalid before returning false.
          result = AIRole.Invalid;
          return false;
      }
    }
  }
}
