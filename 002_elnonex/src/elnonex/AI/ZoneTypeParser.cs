/*
 * Converts the exact, case-sensitive names of the physical zones (A to D, RedGoal, BlueGoal) and
 * the team-relative zones (Offense and Defense Mid, Zone, Goal) into ZoneType values. Any other
 * string gives false with ZoneType.Invalid. Parse is static, so no instance is needed.
 */
using AssemblyCSharp;
using System.Collections.Generic;
namespace ELNONEX.AI
{
	//A zone that has different physical names based on teams
	public class ZoneTypeParser
	{
		static Dictionary<string, int> s_dictionary;
        public ZoneTypeParser()
        {
        }

        public static bool Parse(string value, out ZoneType zt)
		{
			// A null string matches no case and falls to the default branch, returning false.
			switch(value)
			{
				case "A": zt = ZoneType.A; break;
				case "B": zt = ZoneType.B; break;
				case "C": zt = ZoneType.C; break;
				case "D": zt = ZoneType.D; break;
				case "RedGoal": zt = ZoneType.RedGoal; break;
				case "BlueGoal": zt = ZoneType.BlueGoal; break;
				case "OffenseMid": zt = ZoneType.OffenseMid; break;
				case "OffenseZone": zt = ZoneType.OffenseZone; break;
				case "OffenseGoal": zt = ZoneType.OffenseGoal; break;
				case "DefenseMid": zt = ZoneType.DefenseMid; break;
                case "DefenseZone": zt = ZoneType.DefenseZone; break;
                case "DefenseGoal": zt = ZoneType.DefenseGoal; break;
                default: zt = ZoneType.Invalid; return false;
			}

			return true;
		}
	}
}
