/*
 * Carries a team score change. Write puts the type byte, the team as an int, then the change
 * amount; Read reads both ints in that order and casts the first back to a team.
 */
using LiteNetLib.Utils;
using ri;

namespace ELNONEX.Networking.Messages
{
	public class ChangeSocre
	{

		public struct Data
		{
			public ri.MainGame.TeamType team;
			public int changeScore;
		}

		public ChangeSocre()
		{
		}

		public static void Write(NetDataWriter dw, Data data)
		{
			dw.Put((byte)MessageType.ChangeSocre);
			dw.Put((int)data.team);
			dw.Put(data.changeScore);
		}

		public static Data Read(NetDataReader dr)
		{
			return new Data()
			{
				team = (ri.MainGame.TeamType)dr.GetInt(),
				changeScore = dr.GetInt()
			};
		}
	}
}
