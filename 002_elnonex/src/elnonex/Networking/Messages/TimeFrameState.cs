/*
 * Serializes one frame of match state into a LiteNetLib NetDataWriter and rebuilds it from a
 * NetDataReader. A frame holds a serial number, then each player's vehicle pose, motion, boost,
 * inputs and physics flags, then the ball's pose and motion. Write puts the TimeFrameState type
 * byte first, but Read starts at the serial number, so the caller must consume the type byte
 * before calling Read. Fields carry no tags or framing. Every field must be read in exactly the
 * order and width it was written, and changing one side without the other misaligns everything
 * after it.
 */
using LiteNetLib.Utils;
using ELNONEX.Utils;
using UnityEngine;

namespace ELNONEX.Networking.Messages
{
    public class TimeFrameState
    {
        /// <summary>
        /// One player's snapshot. ToString leaves out boostValue and every vehicleState flag except
        /// isBicycle and isDoubleJump.
        /// </summary>
        public struct PlayerData
        {
            public byte playerId;
            public UnityEngine.Vector3 position;
            public UnityEngine.Quaternion rotation;
            public UnityEngine.Vector3 angularVelocity;
            public UnityEngine.Vector3 velocity;
            public VehicleInputParams vehicleParams;
            public VehiclePhysicState vehicleState;
            /// <summary>
            /// Goes on the wire as a two-byte value through HalfTypeHelper.Convert, so Read may
            /// return a value slightly different from the one written.
            /// </summary>
            public float boostValue;

            public override string ToString()
            {
                return string.Format("[playerId: {0}, position: {1},{2},{3}, rotation {4},{5},{6},{7}, anglularVelocity {8},{9},{10}, velocity {11},{12},{13}, isBicycle: {14}, isDoubleJump {15}, vehicleInputParams {16}]", playerId, position.x, position.y, position.z, rotation.x, rotation.y, rotation.z, rotation.w, angularVelocity.x, angularVelocity.y, angularVelocity.z, velocity.x, velocity.y, velocity.z, vehicleState.isBicycle, vehicleState.isDoubleJump, vehicleParams.ToString());
            }
        }

        /// <summary>
        /// Whole-frame snapshot. serialNum is written as a four-byte int ahead of the player list.
        /// </summary>
        public struct Data
        {
            public int serialNum;
            public PlayerData[] players;
            public UnityEngine.Vector3 ballPosition;
            public UnityEngine.Quaternion ballRotation;
            public UnityEngine.Vector3 ballAngularVelocity;
            public UnityEngine.Vector3 ballVelocity;

            public override string ToString()
            {
                // Player strings are appended back to back with no separator between them.
                string str = string.Format("[serialNum: {0}, players: [", serialNum);
                for (int i = 0; i < players.Length; ++i)
                {
                    str += players[i].ToString();
                }
                return string.Format("{0}] position: {1},{2},{3}, rotation {4},{5},{6},{7}, anglularVelocity {8},{9},{10}, velocity {11},{12},{13}]", str, ballPosition.x, ballPosition.y, ballPosition.z, ballRotation.x, ballRotation.y, ballRotation.z, ballRotation.w, ballAngularVelocity.x, ballAngularVelocity.y, ballAngularVelocity.z, ballVelocity.x, ballVelocity.y, ballVelocity.z);
            }
        }
        

        public static void Write(NetDataWriter dw, Data data)
        {
            dw.Put(Types.TimeFrameState);
            dw.Put(data.serialNum);

            // The count travels as a single byte, so the format carries 0 to 255 players. Read
            // sizes its array from this byte.
            dw.Put((byte)data.players.Length);
            for (int playerIndex = 0; playerIndex < data.players.Length; ++playerIndex)
            {
                PlayerData playerData = data.players[playerIndex];

                dw.Put(playerData.playerId);
                Vector3.Write(dw, playerData.position);
                Quaternion.Write(dw, playerData.rotation);
                Vector3.Write(dw, playerData.angularVelocity);
                Vector3.Write(dw, playerData.velocity);
                // Boost and the three analog inputs are each written as a ushort from
                // HalfTypeHelper.Convert, two bytes instead of four. Read reverses them with
                // GetUShort.
                dw.Put(HalfTypeHelper.Convert(playerData.boostValue));

                dw.Put(HalfTypeHelper.Convert(playerData.vehicleParams.steering.x));
                dw.Put(HalfTypeHelper.Convert(playerData.vehicleParams.steering.y));
                dw.Put(HalfTypeHelper.Convert(playerData.vehicleParams.throttle));
                // The four input flags and the eight state flags follow as one bool each. Read
                // expects them in this same order, inputs before state.
                dw.Put(playerData.vehicleParams.isBoost);
                dw.Put(playerData.vehicleParams.isBrake);
                dw.Put(playerData.vehicleParams.isJump);
                dw.Put(playerData.vehicleParams.isBicycle);

                dw.Put(playerData.vehicleState.isDoubleJump);
                dw.Put(playerData.vehicleState.isBicycle);
                dw.Put(playerData.vehicleState.isJump);
                dw.Put(playerData.vehicleState.isGround);
                dw.Put(playerData.vehicleState.isWall);
                dw.Put(playerData.vehicleState.isCollisionGround);
                dw.Put(playerData.vehicleState.isCollisionBall);
                dw.Put(playerData.vehicleState.isCollisionVehicle);
            }

            // Ball data comes after all players, so a reader must consume exactly the counted
            // player records before reaching it.
            Vector3.Write(dw, data.ballPosition);
            Quaternion.Write(dw, data.ballRotation);
            Vector3.Write(dw, data.ballAngularVelocity);
            Vector3.Write(dw, data.ballVelocity);
        }

        public static Data Read(NetDataReader dr)
        {
            var data = new TimeFrameState.Data();
            // Each Get call advances the reader, so the order of these assignments is the wire
            // format.
            data.serialNum = dr.GetInt();

            byte playerCount = dr.GetByte();
            // A count byte of 2 yields a two-element array and two passes of the loop. A count of
            // 0 yields an empty array, and the ball fields follow immediately.
            data.players = new TimeFrameState.PlayerData[playerCount];
            for (int i = 0; i < data.players.Length; ++i)
            {
                // PlayerData is a struct, so fields are filled on a local copy that is stored into
                // the array only at the end of the pass.
                var playerData = new TimeFrameState.PlayerData();
                playerData.playerId = dr.GetByte();
                playerData.position = Vector3.Read(dr);
                playerData.rotation = Quaternion.Read(dr);
                playerData.angularVelocity = Vector3.Read(dr);
                playerData.velocity = Vector3.Read(dr);
                playerData.boostValue = HalfTypeHelper.Convert(dr.GetUShort());

                playerData.vehicleParams.steering.x = HalfTypeHelper.Convert(dr.GetUShort());
                playerData.vehicleParams.steering.y = HalfTypeHelper.Convert(dr.GetUShort());
                playerData.vehicleParams.throttle = HalfTypeHelper.Convert(dr.GetUShort());
                playerData.vehicleParams.isBoost = dr.GetBool();
                playerData.vehicleParams.isBrake  = dr.GetBool();
                playerData.vehicleParams.isJump = dr.GetBool();
                playerData.vehicleParams.isBicycle  = dr.GetBool();

                playerData.vehicleState.isDoubleJump = dr.GetBool();
                playerData.vehicleState.isBicycle = dr.GetBool();
                playerData.vehicleState.isJump  = dr.GetBool();
                playerData.vehicleState.isGround  = dr.GetBool();
                playerData.vehicleState.isWall  = dr.GetBool();
                playerData.vehicleState.isCollisionGround  = dr.GetBool();
                playerData.vehicleState.isCollisionBall  = dr.GetBool();
                playerData.vehicleState.isCollisionVehicle  = dr.GetBool();

                data.players[i] = playerData;
            }

            
            data.ballPosition = Vector3.Read(dr);
            data.ballRotation = Quaternion.Read(dr);
            data.ballAngularVelocity = Vector3.Read(dr);
            data.ballVelocity = Vector3.Read(dr);

            return data;
        }
    }
}
