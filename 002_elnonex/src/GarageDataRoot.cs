using System;
using System.Collections.Generic;
using UnityEngine;
using ELNONEX.RB.Data;
using ELNONEX.Utils;
using ELNONEX.Networking.Realtime;

[Serializable]
public class SingleCarDataRoot
{
    public int id;
    public string sku;
    public string timestamp;
    public string language;
    public bool owned;
    public int ownedAmount;
    public SingleCarData data;
    public SingleCarTranslated translated;
    public SingleCarTag[] tags;
    public SingleCarOwnerData[] owner_data;
    public string crateType; //the crate type which a car belongs
    public bool m_Locked = true;
    public Dictionary<string, string> m_Categories = new Dictionary<string, string>();

    public void PostProcess()
    {
        m_Categories.Clear();
        for (int i = 0; i < tags.Length; i++)
        {
            if (tags[i] != null)
            {
                if (m_Categories.ContainsKey(tags[i].category))
                    m_Categories.Remove(tags[i].category);
                m_Categories.Add(tags[i].category, tags[i].tag);
                if (tags[i].category == "Crate")
                {
                    crateType = tags[i].tag;
                }
            }
        }
    }

    public SingleCarOwnerData GetSingleCarByUnitID(int unitID)
    {
        if (owner_data != null && owner_data.Length > 0)
        {
            for (int i = 0; i < owner_data.Length; i++)
            {
                if (owner_data[i].unitId == unitID)
                {
                    return owner_data[i];
                }
            }
        }

        return null;
    }

    public SkillCardService.CarModelType GetCarModelType()
    {
        SkillCardService.CarModelType type = SkillCardService.CarModelType.NONE;

        if (m_Categories.ContainsKey("car_model"))
        {
            try
            {
                type = (SkillCardService.CarModelType)System.Enum.Parse(typeof(SkillCardService.CarModelType), m_Categories["car_model"], true);
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
            }
        }

        return type;
    }
}

[Serializable]
public class SingleCarData
{
    public int car_id;
    public int cost;
    public float display_name_pos_x;
    public float sub_name_pos_x;
    public float display_name_pos_x_left;
    public int selling_price;
    public string iap_sku;
    public int tier = 1;
    public int price_tier;
    public ReleaseDate release_date;
    public int purchase_with_coins;
    public int level;
    public int hard_currency;
    public int soft_currency;
    public int parts_currency;
    public int sell_parts_currency;
    public int boost_item_id;
    public string trail_id = string.Empty;
    public string target_model = string.Empty;
    public string upgrade_type = string.Empty;

    public bool IsReleased()
    {
        if (release_date != null)
        {
            return Services.Get<RTAService>().GetServerEpocTime() >= release_date.release_date.Subtract(new System.DateTime(1970, 1, 1)).TotalMilliseconds;
        }
        else
        {
            return true;
        }
    }

    public SkillCardService.CarModelType GetCarModelType()
    {
        SkillCardService.CarModelType type = SkillCardService.CarModelType.NONE;

        try
        {
            type = (SkillCardService.CarModelType)System.Enum.Parse(typeof(SkillCardService.CarModelType), target_model, true);
        }
        catch (Exception e)
        {
            Debug.LogError(e.ToString());
            return type;
        }

        return type;
    }
}

[Serializable]
public class ReleaseDate
{
    public DateTime release_date;
}

[Serializable]
public class SingleCarTranslated
{
    public string display_name = string.Empty;
    public string sub_name = string.Empty;
}

[Serializable]
public class SingleCarTag
{
    public string category;
    public string tag;
}

[Serializable]
public class PurchaseCarDataRoot
{
    public int code;
    public bool data;
}

[Serializable]
public class SingleCarOwnerData
{
    public int unitId;
    public int amount;
    public long acquired;
    public SingleCarOwnerDetailData data;
}

[Serializable]
public class SingleCarOwnerDetailData
{
    public SingleCarOwnerDetailAchievementData achievements;
    public int level;
    public int times_used;
    public int damage;
    public long repair_end;
    public string repair_status = string.Empty;
}
