/*
 * Syncs a goal under SYNC_GOAL: the EarnScore byte, GoalTeam, the explosion position and
 * hitCarPlayerId.
 */
using ri.MainGame;
using UnityEngine;
using LiteNetLib.Utils;

namespace ELNONEX.Networking.Messages
{
    public class SyncGoal
    {
        public SyncGoal()
        {
        }

        public struct Data
        {
            public byte EarnScore;
            public TeamType GoalTeam;
            public UnityEngine.Vector3 ExplosionPosition;
            public byte hitCarPlayerId;
            public override string ToString()
            {
                return string.Format("[EarnScore:{0}, GoalTeam: {1}, ExplosionPosition: {2},{3},{4}, hitCarPlayerId : {5} ]", EarnScore, GoalTeam, ExplosionPosition.x, ExplosionPosition.y, ExplosionPosition.z, hitCarPlayerId);
            }
        }

        public static void Write(NetDataWriter dw, SyncGoal.Data data)
        {
            dw.Put((byte)NetworkMessages.SYNC_GOAL);
            dw.Put(data.EarnScore);
            // GoalTeam is a bool on the wire, so any team other than Red reads back as Blue.
            dw.Put(data.GoalTeam == TeamType.Red ? true : false);
            // The position goes through the message Vector3 helper, between the team flag and the
            // player id.
            Vector3.Write(dw, data.ExplosionPosition);
            dw.Put(data.hitCarPlayerId);
        }

        public static SyncGoal.Data Read(NetDataReader dr)
        {
            // Object initializers run in the order written, so these reads follow Write's field
            // order; reordering the lines would misread the message.
            return new SyncGoal.Data()
            {
                EarnScore = dr.GetByte(),
                GoalTeam = dr.GetBool() ? TeamType.Red : TeamType.Blue,
                ExplosionPosition = Vector3.Read(dr),
                hitCarPlayerId = dr.GetByte()
            };
        }
    }
}
