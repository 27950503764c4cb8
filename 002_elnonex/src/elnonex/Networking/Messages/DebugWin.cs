using LiteNetLib.Utils;

namespace ELNONEX.Networking.Messages {
    /// <summary>
    /// This packet is used for debug builds to alert the server it wants to end the
    /// match with the selected team as the winner.
    /// </summary>
    public class DebugWin {
        public DebugWin() {
        }

        /// <summary>
        /// The team is written as an int after the type byte; Read leaves the type byte to the
        /// caller.
        /// </summary>
        public static void Write(NetDataWriter dw, ri.MainGame.TeamType team) {
            dw.Put((byte)MessageType.DebugWin);
            dw.Put((int)team);
        }

        public static ri.MainGame.TeamType Read(NetDataReader dr) {
			return (ri.MainGame.TeamType)dr.GetInt();
        }
    }
}
