/*
 * Holds one pose snapshot (position, rotation, trail, boost and team flags, a trail time, a
 * respawn type and four wheel poses) with custom ISerializable support. GetObjectData flattens
 * every value into named float or bool entries, and the serialization constructor reads the same
 * keys back, so both key lists must stay identical. The setters fill fields one at a time, and
 * SetWheel copies wheel transforms in. The respawn type is written as an int, read back with
 * GetSingle, then truncated to int before the enum cast.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;
using ELNONEX;

[Serializable]
public struct TransformData : ISerializable
{
    // Properties
    public Vector3 Position;
    public Quaternion Rotation;
    /// <summary>
    /// Serialized under the key "BoostTrail", not under its own name.
    /// </summary>
    public bool useTrail;
    public bool useBoost;
    public bool isBlue;
    /// <summary>
    /// Serialized under the key "TrailTime".
    /// </summary>
    public float ballTrailTime;
    public ERespawnType RespawnType;
    /// <summary>
    /// Null on a default struct until SetWheel or the serialization constructor allocates it; index
    /// i maps to the key prefix "Wheel{i+1}". Since arrays are references, copies of this struct
    /// share the same wheel arrays.
    /// </summary>
    public Vector3[] wheelPosition;
    public Quaternion[] wheelRotation;

    #region Constructor for Serialization
    //constructor create for serialization
    public TransformData(SerializationInfo info, StreamingContext context)
    {
        //position value
        Position.x = info.GetSingle("PositionX");
        Position.y = info.GetSingle("PositionY");
        Position.z = info.GetSingle("PositionZ");

        //rotation value
        Rotation.x = info.GetSingle("RotationX");
        Rotation.y = info.GetSingle("RotationY");
        Rotation.z = info.GetSingle("RotationZ");
        Rotation.w = info.GetSingle("RotationW");

        //boost value
        useTrail = info.GetBoolean("BoostTrail");
        useBoost = info.GetBoolean("UseBoost");

        //is Blue
        isBlue = info.GetBoolean("IsBlue");

        //ball trail effect
        ballTrailTime = info.GetSingle("TrailTime");

        //respawn type
        RespawnType = (ERespawnType)(int)info.GetSingle("RespawnType");

        //wheel serialization
        wheelPosition = new Vector3[4];
        // Exactly four wheels are read, matching the fixed count that GetObjectData writes.
        wheelRotation = new Quaternion[4];
        string s = string.Empty;

        //get the wheel's position
        for (int i = 0; i < 4; ++i)
        {
            wheelPosition[i] = new Vector3();
            wheelRotation[i] = new Quaternion();

            // Wheels are keyed from 1: i = 0 gives "Wheel1_PosX", and i = 3 gives "Wheel4_PosX".
            s = string.Format("Wheel{0}_PosX", i + 1);
            wheelPosition[i].x = info.GetSingle(s);
            s = string.Format("Wheel{0}_PosY", i + 1);
            wheelPosition[i].y = info.GetSingle(s);
            s = string.Format("Wheel{0}_PosZ", i + 1);
            wheelPosition[i].z = info.GetSingle(s);

            s = string.Format("Wheel{0}_RotaX", i + 1);
            wheelRotation[i].x = info.GetSingle(s);
            s = string.Format("Wheel{0}_RotaY", i + 1);
            wheelRotation[i].y = info.GetSingle(s);
            s = string.Format("Wheel{0}_RotaZ", i + 1);
            wheelRotation[i].z = info.GetSingle(s);
            s = string.Format("Wheel{0}_RotaW", i + 1);
            wheelRotation[i].w = info.GetSingle(s);
        }
    }
    #endregion

    /// <summary>
    /// Because this is a struct, calling a setter on a copy, such as a value returned from a
    /// property, changes only that copy.
    /// </summary>
    public void SetPosition(Vector3 position)
    {
        Position = position;
    }

    public void SetRotation(Quaternion value)
    {
        Rotation = value;
    }


    public void SetUseTrail(bool value)
    {
        useTrail = value;
    }

    public void SetUseBoost(bool value)
    {
        useBoost = value;
    }

    public void SetIsBlue(bool value)
    {
        isBlue = value;
    }

    public void SetBallTrailTime(float value)
    {
        ballTrailTime = value;
    }

    public void SetRespawnTime(ERespawnType value)
    {
        RespawnType = value;
    }

    public void SetWheel(Transform[] _wheel)
    {
        // Allocates four slots only when either array is missing, so existing arrays are reused
        // and overwritten in place.
        if (wheelPosition == null || wheelRotation == null)
        {
            wheelPosition = new Vector3[4];
            wheelRotation = new Quaternion[4];
        }
        // Entries past _wheel.Length keep their earlier values; with four-slot arrays, more than
        // four transforms index past the end and throw.
        for (int i = 0; i < _wheel.Length; i++)
        {
            // Copies the world-space pose, since Transform.position and Transform.rotation are
            // world values.
            wheelPosition[i] = _wheel[i].position;
            wheelRotation[i] = _wheel[i].rotation;
        }
    }

    #region Serialization
    /// <summary>
    /// Requires both wheel arrays to be non-null with at least four entries, because the loop below
    /// always reads four.
    /// </summary>
    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        //posValue
        info.AddValue("PositionX", Position.x);
        info.AddValue("PositionY", Position.y);
        info.AddValue("PositionZ", Position.z);

        //rotation Value
        info.AddValue("RotationX", Rotation.x);
        info.AddValue("RotationY", Rotation.y);
        info.AddValue("RotationZ", Rotation.z);
        info.AddValue("RotationW", Rotation.w);

        //boost value 
        info.AddValue("BoostTrail", useTrail);
        info.AddValue("UseBoost", useBoost);

        //is Team Blue
        info.AddValue("IsBlue", isBlue);

        //ball trail effect
        info.AddValue("TrailTime", ballTrailTime);

        //respawn type
        info.AddValue("RespawnType", (int)RespawnType);

        //wheel serialization
        string s = string.Empty;
        for (int i = 0; i < 4; i++)
        {
            s = string.Format("Wheel{0}_PosX", i + 1);
            info.AddValue(s, wheelPosition[i].x);
            s = string.Format("Wheel{0}_PosY", i + 1);
            info.AddValue(s, wheelPosition[i].y);
            s = string.Format("Wheel{0}_PosZ", i + 1);
            info.AddValue(s, wheelPosition[i].z);

            s = string.Format("Wheel{0}_RotaX", i + 1);
            info.AddValue(s, wheelRotation[i].x);
            s = string.Format("Wheel{0}_RotaY", i + 1);
            info.AddValue(s, wheelRotation[i].y);
            s = string.Format("Wheel{0}_RotaZ", i + 1);
            info.AddValue(s, wheelRotation[i].z);
            s = string.Format("Wheel{0}_RotaW", i + 1);
            info.AddValue(s, wheelRotation[i].w);
        }
    }
    #endregion
}
