/*
 * Sends an explosion type and a world position under PLAY_BALL_EXPLOSION; Read restores them in
 * the same order.
 */
using LiteNetLib.Utils;

namespace ELNONEX.Networking.Messages
{
    public class PlayBallExplosion
    {
        public PlayBallExplosion()
        {
        }

        public struct Data
        {
            public CoinGameClientFlowManager.ExplosionType ExplosionType;
            public UnityEngine.Vector3 ExplosionPos;
        }

        public static void Write(NetDataWriter dw, PlayBallExplosion.Data input)
        {
            dw.Put((byte)NetworkMessages.PLAY_BALL_EXPLOSION);
            // The enum goes out as a full int, and Read casts it back without checking that it is
            // a defined ExplosionType.
            dw.Put((int)input.ExplosionType);
            // The position uses the message Vector3 helper, which Read names in full.
            Vector3.Write(dw,input.ExplosionPos);
        }

        public static PlayBallExplosion.Data Read(NetDataReader dr)
        {
            var data = new PlayBallExplosion.Data();
            data.ExplosionType = (CoinGameClientFlowManager.ExplosionType)dr.GetInt();
            data.ExplosionPos = ELNONEX.Networking.Messages.Vector3.Read(dr);
            return data;
        }
    }
}
