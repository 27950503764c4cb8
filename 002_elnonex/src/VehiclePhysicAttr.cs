/*
 * Serializable set of tuning numbers for the car's physics, edited in the inspector under grouped
 * headers. Three methods change them at runtime: ApplyServerPhysic copies a subset from a server
 * message, ApplySettingPhysic copies a larger, overlapping subset from car resource settings, and
 * ApplySkillCards adds card bonuses on top of the current values. Where the two copy methods share
 * fields, the one called last wins. ApplyServerPhysic overwrites every field a card changes, so
 * bonuses added before it are lost, and each further ApplySkillCards call adds them again.
 * GetSkillCardPhysicStr formats the card-affected values as text.
 */
using UnityEngine;
using ELNONEX.RB.Data;
using ELNONEX.Networking.Messages;
using ELNONEX.Utils;
using System.Collections.Generic;

/// <summary>
/// 車子的物理屬性
/// </summary>
[System.Serializable]
public class VehiclePhysicAttr  {

    public VehiclePhysicAttr()
    {

    }

    /// <summary>
    /// GravityValue and TopForce are set by none of the apply methods, so they keep their
    /// serialized values.
    /// </summary>
    [Header("Physic")]
    //重力值
    public float GravityValue = 4;
    public float TopForce = 0.1f;

    /// <summary>
    /// SteeringValue is likewise never overwritten here; NormalSpeed and both steering angles come
    /// from either copy method, and SuspensionRestLength only from settings.
    /// </summary>
    [Header("Tuning")]
    public float NormalSpeed = 6;//正常速度
    //轉向值
    public float SteeringValue = 0.5f;
    //低速時的角度
    public float SteeringLowAngle = 70;
    //高速時的角度
    public float SteeringHighAngle = 20;
    //[Forward] 彈簧的初始長度,數值大可以增加模型和地面的的懸掛距離.
    public float SuspensionRestLength = 0.005f;

    /// <summary>
    /// All three forces are copied by both methods; GasForce also takes the acceleration card.
    /// </summary>
    [Header("Force")]
    //氣門
    public float GasForce = 1.5f;
    //地面跳躍力道
    public float GroundBoostForce = 20;//地面跳躍力道  20
    //空中跳躍力道
    public float AirBoostForce = 20; // 20
    /// <summary>
    /// JumpForce and DoubleJumpForce come from both copy methods, and the remaining jump and revert
    /// values only from settings; JumpForce also takes the jump-height card.
    /// </summary>
    [Header("Jump")]
    //跳動的力量
    public float JumpForce = 3.5f;    
    //跳躍力量的衰減
    public float JumpForceDecrease = 0.6f;
    //增幅跳躍力量
    public float JumpForceBoost = 1.3f;
    //轉向後跳躍的力量
    public float JumpForceTurnBack = 5;
    //第二段跳的力量
    public float DoubleJumpForce = 1.3f;
    //還原控制的力量  要撞到球，需多控制點力量  = 1.6, 追球= 1.6
    public float RevertForce = 1.6f;
    //還原的旋轉力量
    public float RevertTorque = 0.35f;
    //還原控制的左右力量  ,= 1.1, 1.3
    public float RevertSideForce = 1.3f;
    //還原的旋轉力量 =  1, 0.1
    public float RevertSideTorque = 0.1f;

    /// <summary>
    /// Damping values are copied only by ApplySettingPhysic.
    /// </summary>
    [Header("Damping")]
    //角度
    public float LinearDamping = 0.02f;  //0.02
    public float AngularDamping = 0.7f; //0.7
    //跳躍停留空中時間
    public float JumpLinearDamping = 0.02f;  //0.02
    public float JumpAngularDamping = 0.8f;  //0.8

    public float BoostLinearDamping = 0.7f;  //0.7
    public float BoostAngularDamping = 0.999f;  //0.999

    /// <summary>
    /// Copied only by ApplySettingPhysic.
    /// </summary>
    [Header("AirMove")]
    //空中轉向右邊的力道 : 感覺有在操控。
    public float AirMoveRightTorque = 0.5f;
    //空中轉向前面的力道
    public float AirMoveForwardTorque = 0.5f;

    /// <summary>
    /// All five come from settings; the server also sets the forward, right and right-turn forces,
    /// and the flip cards add to the forward and right forces.
    /// </summary>
    [Header("Bicycle")]
    //單輪車前後轉時的力道
    public float BicycleMoveForwardTurnForce = 0.65f; //0.65f;
    //單輪車移動前面的力道
    public float BicycleMoveForwardForce = 7;     //7;
    //單輪車轉向時的力道
    public float BicycleMoveRightTurnForce = 0.51f;
    //單輪車轉向時移動的力道
    public float BicycleMoveRightForce = 6;       //6
    //當單輪車往左右側時，用來增加的力道
    public float BicycleMoveRightAddForce = 50;

    /// <summary>
    /// Copied by both methods.
    /// </summary>
    [Header("Drift")]
    //[Forward] 車輪前胎與地面的摩擦系數.
    public float DriftFrontSlip = 0.3f;
    //[Forward] 車輪後輪與地面的摩擦系數.
    public float DriftRearSlip = 0.2f;

    /// <summary>
    /// Only WheelHeavierValue is also sent by the server; the rest come from settings alone.
    /// </summary>
    [Header("Wheel")]
    public float SuspensionStiffness = 150f;//懸掛硬度 150
    public float SuspensionDamping = 5;//懸掛阻尼 5
    public float SuspensionCompression = 6;// 懸掛壓縮值 還沒有看的出來，現在是感覺上數值越大，他就越被壓縮
    public float RollInfluence = 0.8f;//Left right shaking.
    public float MaxSuspensionTravelCm = 5; //5
    //車輪與地面的摩擦系數
    public float FrictionSlip = 1000;
    //懸掛最大力量 8000
    public float MaxSuspensionForce = 8000; //  8000
    //側邊摩擦
    public float SideFriction = 0.5f;
    //變重的數值
    public float WheelHeavierValue = 0.5f;
    //前輪半徑
    public float WheelFrontRadius = 0.058f;
    //後輪半徑
    public float WheelRearRadius = 0.058f;


    /// <summary>
    /// Copied by both methods.
    /// </summary>
    [Header("BallForce")]
    //球著地後，轉向影響的數值 SteeringHighAngle 的數值
    public float FlyRatio = 0.4f;   //0.4f;
    //球被打到時，在x軸上方向影響的數值
    public float ForceDirection = 1.7f; //1.7f;

    //射球輔助角度
    [Header("ShootAssist")]
    public float ShootAssistAngle = 20;
    /// <summary>
    /// ShootAssistAngle and ShootAssistLerp are copied by both methods.
    /// </summary>
    public float ShootAssistLerp = 0.6f;

    /// <summary>
    /// The kick-ball values are set only by ApplyServerPhysic.
    /// </summary>
    [Header("Kick Ball")]
    public float BallForceMaxValue1 = 4;
    public float FlyRatioFactor1 = 0.8f;
    public float ForceDirectionFactor1 = 0.8f;
    public float BallForceMaxValue2 = 6;
    public float FlyRatioFactor2 = 0.8f;
    public float ForceDirectionFactor2 = 0.8f;
    public float FlyRatioFactor3 = 0.5f;
    public float ForceDirectionFactor3 = 1f;
    
    /// <summary>
    /// These are set only by ApplyServerPhysic, and all but CollisionTopVelocityRatio also take a
    /// skill card.
    /// </summary>
    [Header("Other")]
    //撞擊的加成數值
    public float CrashMultiplier = 1f;
    //撞到球時的速度除以這個數值，再乘以originalForce，這個原始力道會影響到撞球的力量
    public float CollisionTopVelocityRatio = 1f;
    //復原效果的動量時間 -> car.velocity;
    public float ResumeMomentumValue = 0.5f;

    //尖刺復活的時間
    public float RespawnTime = 3f;
    //相件泡時間
    public float AirBoostTime = 3f;
    //地面泡泡時間
    public float GroundBoostTime = 3f;

    /// <summary>
    /// Copies server values field by field; fields absent from the message, including the
    /// suspension, damping and revert groups, keep their current values.
    /// </summary>
    public void ApplyServerPhysic(ModelBasePhysics data)
    {
        ForceDirection = data.forceDirection;
        FlyRatio = data.flyRatio;
        DriftFrontSlip = data.driftFrontSlip;
        DriftRearSlip = data.driftRearSlip;
        GasForce = data.gasForce;
        GroundBoostForce = data.groundBoost;
        AirBoostForce = data.airBoost;
        ShootAssistAngle = data.shootAssistAngle;
        ShootAssistLerp = data.shootAssistLerp;
        BicycleMoveForwardForce = data.bicycleMoveForwardForce;
        BicycleMoveRightForce = data.bicycleMoveRightForce;
        CrashMultiplier = data.crashMultiplier;
        BallForceMaxValue1 = data.ballForceMaxValue1;
        FlyRatioFactor1 = data.flyRatioFactor1;
        ForceDirectionFactor1 = data.forceDirectionFactor1;
        BallForceMaxValue2 = data.ballForceMaxValue2;
        FlyRatioFactor2 = data.flyRatioFactor2;
        ForceDirectionFactor2 = data.forceDirectionFactor2;
        FlyRatioFactor3 = data.flyRatioFactor3;
        ForceDirectionFactor3 = data.forceDirectionFactor3;
        CollisionTopVelocityRatio = data.collisionTopVelocityRatio;
        WheelHeavierValue = data.wheelHeavierValue;
        // The server's low- and high-speed angles map onto SteeringLowAngle and SteeringHighAngle.
        SteeringLowAngle = data.lowSpeedAngle;
        SteeringHighAngle = data.highSpeedAngle;
        NormalSpeed = data.normalSpeed;
        BicycleMoveRightTurnForce = data.bicycleMoveRightTurnForce;
        JumpForce = data.jumpForce;
        DoubleJumpForce = data.doubleJumpForce;
        ResumeMomentumValue = data.resumeMomentumValue;
        RespawnTime = data.respawnTime;
        AirBoostTime = data.airBoostTime;
        GroundBoostTime = data.groundBoostTime;
    }

    /// <summary>
    /// Copies car resource settings; the kick-ball group and the Other group are left as they were.
    /// </summary>
    public void ApplySettingPhysic(CarResSettings.Setting setting)
    {
        WheelFrontRadius = setting.wheelFrontRadius;
        WheelRearRadius = setting.wheelRearRadius;
        SuspensionRestLength = setting.suspensionRestLength;
        JumpForce = setting.jumpForce;
        JumpForceDecrease = setting.jumpForceDecrease;
        JumpForceBoost = setting.jumpForceBoost;
        JumpForceTurnBack = setting.jumpForceTurnBack;
        DoubleJumpForce = setting.doubleJumpForce;
        RevertForce = setting.revertForce;
        RevertTorque = setting.revertTorque;
        RevertSideForce = setting.revertSideForce;
        RevertSideTorque = setting.revertSideTorque;

        LinearDamping = setting.LinearDamping;
        AngularDamping = setting.AngularDamping;
        JumpLinearDamping = setting.JumpLinearDamping;
        JumpAngularDamping = setting.JumpAngularDamping;
        BoostLinearDamping = setting.BoostLinearDamping;
        BoostAngularDamping = setting.BoostAngularDamping;

        AirMoveRightTorque = setting.airMoveRightTorque;
        AirMoveForwardTorque = setting.airMoveForwardTorque;

        BicycleMoveForwardTurnForce = setting.bicycleMoveForwardTurnForce;
        BicycleMoveForwardForce = setting.bicycleMoveForwardForce;
        BicycleMoveRightTurnForce = setting.bicycleMoveRightTurnForce;
        BicycleMoveRightForce = setting.bicycleMoveRightForce;
        BicycleMoveRightAddForce = setting.bicycleMoveRightAddForce;

        SuspensionStiffness = setting.suspensionStiffness;
        SuspensionDamping = setting.suspensionDamping;
        SuspensionCompression = setting.suspensionCompression;
        RollInfluence = setting.rollInfluence;
        MaxSuspensionTravelCm = setting.maxSuspensionTravelCm;
        FrictionSlip = setting.frictionSlip;
        MaxSuspensionForce = setting.maxSuspensionForce;
        SideFriction = setting.sideFriction;

        ForceDirection = setting.forceDirection;
        FlyRatio = setting.flyRatio;
        DriftFrontSlip = setting.driftFrontSlip;
        DriftRearSlip = setting.driftRearSlip;
        GasForce = setting.gasForce;
        GroundBoostForce = setting.groundBoostForce;
        AirBoostForce = setting.airBoostForce;
        ShootAssistAngle = setting.shootAssistAngle;
        ShootAssistLerp = setting.shootAssistLerp;
        WheelHeavierValue = setting.wheelHeavierValue;
        SteeringLowAngle = setting.lowSpeedAngle;
        SteeringHighAngle = setting.highSpeedAngle;
        NormalSpeed = setting.normalSpeed;
    }

    /// <summary>
    /// A null list is logged and ignored; each card's bonus for its level is added through
    /// SetValueBySkillType, so a type listed twice adds twice.
    /// </summary>
    public void ApplySkillCards(List<PlayerInfo.SkillCardData> skillCards)
    {
        if(skillCards == null)
        {
            RiDebug.LogErrorFormat("skill cards data is null");
            return;
        }

        // Looked up once and reused for every card.
        var skillCardService = Services.Get<SkillCardService>();
        for (int i = 0; i < skillCards.Count; ++i)
        {
            int level = skillCards[i].Level;
            // Example: JumpForce 3.5 with a jump-height card whose level gives 0.5 becomes 4.0.
            SetValueBySkillType(skillCards[i].Type, skillCardService.GetCardAddValue(skillCards[i].Type, level));            
        }
    }

    /// <summary>
    /// Each card type adds to exactly one field; unknown types are logged and change nothing.
    /// </summary>
    private void SetValueBySkillType(SkillCardService.SkillCardsType type, float addValue)
    {
        switch(type)
        {
            case SkillCardService.SkillCardsType.Card_Turn_In:
                SteeringLowAngle += addValue;
                break;
            case SkillCardService.SkillCardsType.Card_Side_Flip:
                BicycleMoveRightForce += addValue;
                break;
            case SkillCardService.SkillCardsType.Card_Forward_Flip:
                BicycleMoveForwardForce += addValue;
                break;
            case SkillCardService.SkillCardsType.Card_Recover:
                ResumeMomentumValue += addValue;
                break;
            case SkillCardService.SkillCardsType.Card_Jump_Height:
                JumpForce += addValue;
                break;
            case SkillCardService.SkillCardsType.Card_Do_Damage:
                CrashMultiplier += addValue;
                break;
            case SkillCardService.SkillCardsType.Card_Respawn:
                RespawnTime += addValue;
                break;
            case SkillCardService.SkillCardsType.Card_Air_Boost:
                AirBoostTime += addValue;
                break;
            case SkillCardService.SkillCardsType.Card_Acceleration:
                GasForce += addValue;
                break;
            case SkillCardService.SkillCardsType.Card_Ground_Boost:
                GroundBoostTime += addValue;
                break;
            case SkillCardService.SkillCardsType.Card_Top_Speed:
                NormalSpeed += addValue;
                break;
            default:
                RiDebug.LogErrorFormat("this type = {0} doesn't exist", type);
                break;
        }
    }

    /// <summary>
    /// Values are read at call time, so they include any card bonuses already added.
    /// </summary>
    public string GetSkillCardPhysicStr()
    {
        string result = string.Empty;
        // Eleven lines, one per card type, each ending with a newline.
        result = string.Format(
            "Card_Turn_In : {0} \n" +
            "Card_Side_Flip : {1} \n" +
            "Card_Forward_Flip : {2} \n" +
            "Card_Recover : {3} \n" +
            "Card_Jump_Height : {4} \n" +
            "Card_Do_Damage : {5} \n" +
            "Card_Respawn : {6} \n" +
            "Card_Air_Boost : {7} \n" +
            "Card_Acceleration : {8} \n" +
            "Card_Ground_Boost : {9} \n" +
            "Card_Top_Speed : {10} \n",
            SteeringLowAngle,
            BicycleMoveRightForce,
            BicycleMoveForwardForce,
            ResumeMomentumValue,
            JumpForce,
            CrashMultiplier,
            RespawnTime,
            AirBoostForce,
            GasForce,
            GroundBoostForce,
            NormalSpeed);
        return result;
    }
}
