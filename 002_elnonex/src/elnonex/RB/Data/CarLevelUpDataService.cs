using System;
using UnityEngine;

namespace ELNONEX.RB.Data
{
    [Serializable]
    public class CarLevelUpDataRoot
    {
        public CarLevelUpTierData[] tiers;
    }

    [Serializable]
    public class CarLevelUpTierData
    {
        public int tier;
        public int can_sell;
        public int default_collection;
        public int selling_price;
        public CarRepairData repair;
        public CarSingleLevelUpData[] levels;
    }

    [Serializable]
    public class CarRepairData
    {
        public int time;
        public int cost;
        public int instant_cost;
    }

    [Serializable]
    public class CarSingleLevelUpData
    {
        public int level;
        public int max_damage;
        public CarLevelUpInfoData upgrade;
    }

    [Serializable]
    public class CarLevelUpInfoData
    {
        public string requirement;
        public int quantity;
        public int cost;
    }

    [Serializable]
    public class CarSettingRoot
    {
        public CarSettingData[] datas;
    }

    [Serializable]
    public class CarSettingData
    {
        public int id;
        public string classification = string.Empty;
        public string vehicleType = string.Empty;
        public string wheelType = string.Empty;
        public string wheelMaterial = string.Empty;
        public string lightType = string.Empty;
        public string pipeFlameType = string.Empty;
    }

    [Serializable]
    public class CarClassificationRoot
    {
        public CarClassificationData[] datas;
    }

    [Serializable]
    public class CarClassificationData
    {
        public string id;
        public float wheelFrontRadius;
        public float wheelRearRadius;
        public float suspensionRestLength;
        public float jumpForce;
        public float jumpForceDecrease;
        public float jumpForceBoost;
        public float jumpForceTurnBack;
        public float doubleJumpForce;
        public float revertForce;
        public float revertTorque;
        public float revertSideForce;
        public float revertSideTorque;
        public float LinearDamping;
        public float AngularDamping;
        public float JumpLinearDamping;
        public float JumpAngularDamping;
        public float BoostLinearDamping;
        public float BoostAngularDamping;
        public float airMoveRightTorque;
        public float airMoveForwardTorque;
        public float bicycleMoveForwardTurnForce;
        public float bicycleMoveForwardForce;
        public float bicycleMoveRightTurnForce;
        public float bicycleMoveRightForce;
        public float bicycleMoveRightAddForce;
        public float suspensionStiffness;
        public float suspensionDamping;
        public float suspensionCompression;
        public float rollInfluence;
        public float maxSuspensionTravelCm;
        public float frictionSlip;
        public float maxSuspensionForce;
        public float sideFriction;
        public float forceDirection;
        public float flyRatio;
        public float driftFrontSlip;
        public float driftRearSlip;
        public float gasForce;
        public float groundBoostForce;
        public float airBoostForce;
        public float shootAssistAngle;
        public float shootAssistLerp;
        public float crashMultiplier;
        public float ballForceMaxValue1;
        public float flyRatioFactor1;
        public float forceDirectionFactor1;
        public float ballForceMaxValue2;
        public float flyRatioFactor2;
        public float forceDirectionFactor2;
        public float flyRatioFactor3;
        public float forceDirectionFactor3;
        public string bodyResPath = string.Empty;
    }

    [Serializable]
    public class CarTypeRoot
    {
        public CarTypeData[] datas;
    }

    [Serializable]
    public class CarTypeData
    {
        public string id = string.Empty;
        public string carBodyMaterialPath = string.Empty;
    }

    [Serializable]
    public class WheelTypeRoot
    {
        public WheelTypeData[] datas;
    }

    [Serializable]
    public class WheelTypeData
    {
        public string id = string.Empty;
        public string wheelResourcePath = string.Empty;
    }

    [Serializable]
    public class WheelMaterialRoot
    {
        public WheelMaterialData[] datas;
    }

    [Serializable]
    public class WheelMaterialData
    {
        public string id = string.Empty;
        public string wheelMaterialPath = string.Empty;
    }

    [Serializable]
    public class LightTypeRoot
    {
        public LightTypeData[] datas;
    }

    [Serializable]
    public class LightTypeData
    {
        public string id = string.Empty;
        public string lightResourcePath = string.Empty;
    }

    [Serializable]
    public class pipeFlameRoot
    {
        public pipeFlameData[] datas;
    }

    [Serializable]
    public class pipeFlameData
    {
        public string id = string.Empty;
        public string pipeFlameResourcePath = string.Empty;
    }

    [Serializable]
    public class ImageRoot
    {
        public ImageData[] datas;
    }

    [Serializable]
    public class ImageData
    {
        public int id;
        public string car2Dimage = string.Empty;
        public string car2DimagesAtlas = string.Empty;
    }

    [Serializable]
    public class WheelItemsRoot
    {
        public WheelItemData[] data;
    }

    [Serializable]
    public class WheelItemData
    {
        public string sku;
        public string wheelType;
        public string wheelMaterial;
        public string imageName;
        public string imageAtlas;
    }

    [Serializable]
    public class TopperItemsRoot
    {
        public TopperItemData[] data;
    }

    [Serializable]
    public class TopperItemData
    {
        public string sku;
        public string assetPath;
        public string assetBundle;
        public string imageName;
        public string imageAtlas;
    }
}
