using System;
using System.Collections.Generic;
using System.Linq;
using ELNONEX.RB.Data;

[Serializable]
public class GarageData
{
    public const int StartingSlotCount = 2;
    public const int CarMaxDamage = 20;
    public const int RepairWaitTime_Mins = 60;
    
    public SingleCarDataRoot[] items;
    private Dictionary<string, int> m_skuItemIndexDictionary = new Dictionary<string, int>();

    public void UpdateInventoryItems(SingleCarDataRoot[] newItems)
    {
        LocalSavedGarageData.LoadAllLocalData(); 

        if (items != null && newItems != null)
        {
            for (int i = 0; i < newItems.Length; i++)
            {
                if (m_skuItemIndexDictionary.ContainsKey(newItems[i].sku))
                {
                    int index = m_skuItemIndexDictionary[newItems[i].sku];
                    if (items.Length > index)
                        items[index] = newItems[i];
                }
            }
        }
    }

    public bool IsItemExist(string sku)
    {
        if (m_skuItemIndexDictionary != null && m_skuItemIndexDictionary.ContainsKey(sku))
        {
            return true;
        }
        return false;
    }

    public static void AppendGarageData(ref GarageData garageData, GarageData newData)
    {
        if (newData != null && newData.items != null)
        {
            if (garageData != null)
            {
                SingleCarDataRoot[] originalItems = new SingleCarDataRoot[garageData.items.Length];
                garageData.items.CopyTo(originalItems, 0);
                garageData.items = null;

                garageData.items = new SingleCarDataRoot[originalItems.Length + newData.items.Length];
                originalItems.CopyTo(garageData.items, 0);
                newData.items.CopyTo(garageData.items, originalItems.Length);
            }
            else
            {
                garageData = newData;
            }
        }
    }

    public SingleCarDataRoot[] GetSortCarData()
    {
        return items.OrderBy(arg => arg.data.tier).ThenBy(arg => arg.data.car_id).ToArray();
    }

    public SingleCarDataRoot GetRandomSetting()
    {
        int randomIndex = UnityEngine.Random.Range(0, items.Length);
        return items[randomIndex];
    }

    public List<SingleCarDataRoot> GetCarDataByTag(string tag)
    {
        List<SingleCarDataRoot> list = new List<SingleCarDataRoot>();
        for (int i = 0; i < items.Length; i++)
        {
            if (items[i].m_Categories.ContainsValue(tag))
                list.Add(items[i]);
        }
        return list;
    }

    private void SortItems()
    {
        if (items == null)
            return;

        Array.Sort(items, delegate (SingleCarDataRoot x, SingleCarDataRoot y)
        {
            return x.data.car_id.CompareTo(y.data.car_id);
        });
    }

    public SingleCarDataRoot GetTrailInfoById(string p_id)
    {
        for (int i = 0; i < items.Length; i++)
        {
            if (items[i] != null && items[i].data != null && items[i].data.trail_id == p_id)
                return items[i];
        }
        return null;
    }

    public SingleCarDataRoot GetCarInfoById(int p_id)
    {
        for (int i = 0; i < items.Length; i++)
        {
            if (items[i] != null && items[i].data != null && items[i].data.car_id == p_id)
                return items[i];
        }
        return null;
    }

    public SingleCarDataRoot GetCarInfoByUnitId(int carUnitId)
    {
        SingleCarDataRoot carRoot = null;
        SingleCarOwnerData carDetail = null;

        for (int i = 0; i < items.Length; i++)
        {
            carRoot = items[i];
            if (carRoot == null || carRoot.owner_data == null)
            {
                continue;
            }

            for (int j = 0; j < carRoot.owner_data.Length; j++)
            {
                carDetail = carRoot.owner_data[j];
                if (carDetail != null && carDetail.unitId == carUnitId)
                    return carRoot;
            }
        }

        return null;
    }

    public SingleCarOwnerData GetCarInfoByUnitId(int carId, int unitId)
    {
        SingleCarDataRoot carRoot = GetCarInfoById(carId);
        if (carRoot == null || carRoot.owner_data == null)
        {
            return null;
        }

        for (int j = 0; j < carRoot.owner_data.Length; j++)
        {
            if (carRoot.owner_data[j].unitId == unitId)
                return carRoot.owner_data[j];
        }
        return null;
    }

    public SingleCarDataRoot GetCarInfoByItemId(int p_itemId)
    {
        for (int i = 0; i < items.Length; i++)
        {
            if (items[i] != null && items[i].id == p_itemId)
                return items[i];
        }
        return null;
    }

    public SingleCarDataRoot GetItemBySku(string sku)
    {
        for (int i = 0; i < items.Length; i++)
        {
            if (items[i] != null && string.Equals(items[i].sku, sku, System.StringComparison.CurrentCultureIgnoreCase))
                return items[i];
        }
        return null;
    }

    public SingleCarDataRoot GetTrailInfoByBoostItemId(int id)
    {
        for (int i = 0; i < items.Length; i++)
        {
            if (items[i] != null && items[i].data != null && items[i].data.boost_item_id == id)
                return items[i];
        }
        return null;
    }

    public void PostProcess()
    {
        if (items == null)
            return;

        SortItems();

        for (int i = 0; i < items.Length; ++i)
        {
            items[i].PostProcess();
        }

        // Build item index dictionary here instead of build in each query.
        for (int i = 0; i < items.Length; i++)
        {
            if (items[i] != null && m_skuItemIndexDictionary != null)
            {
                if (!m_skuItemIndexDictionary.ContainsKey(items[i].sku))
                {
                    m_skuItemIndexDictionary.Add(items[i].sku, i);
                }
                else
                {
                    RiDebug.LogWarning("Duplicate Item Sku : " + items[i].sku);
                }
            }
        }
    }

    public void HandleOwnership(GarageData p_data)
    {
        for (int i = 0; i < items.Length; i++)
        {
            if (items[i] != null)
            {
                if (p_data.HasItemId(items[i].id))
                    items[i].owned = true;
                else
                    items[i].owned = false;
            }
        }
    }

    public bool HasItemId(int p_id)
    {
        for (int i = 0; i < items.Length; i++)
        {
            if (items[i] != null && items[i].id == p_id)
                return true;
        }
        return false;
    }

    public void UpdateCarLockStatus(StadiumDataRoot p_stadiumData)
    {
        for (int i = 0; i < items.Length; i++)
        {
            if (items[i].m_Categories.ContainsKey("Arena"))
            {
                string stadium = items[i].m_Categories["Arena"];
                if (p_stadiumData.IsStadiumLocked(stadium))
                    items[i].m_Locked = true;
                else
                    items[i].m_Locked = false;
            }
        }
    }

    public void RemoveOwnershipByItemId(int p_itemId)
    {
        if (HasItemId(p_itemId))
        {
            for (int i = 0; i < items.Length; i++)
            {
                if (items[i].id == p_itemId)
                    items[i].owned = false;
            }
        }
    }

    public void RemoveOneByItemId(int p_itemId, int unitID)
    {
        if (HasItemId(p_itemId))
        {
            for (int i = 0; i < items.Length; i++)
            {
                if (items[i].id == p_itemId)
                {
                    for (int j = 0; j < items[i].owner_data.Length; j++)
                    {
                        if (items[i].owner_data[j].unitId == unitID)
                        {
                            items[i].ownedAmount--;
                            if (items[i].ownedAmount < 0)
                            {
                                items[i].ownedAmount = 0;
                            }

                            SingleCarOwnerData[] tempArray = new SingleCarOwnerData[items[i].ownedAmount];
                            int index = 0;
                            for (int k = 0; k < items[i].owner_data.Length; k++)
                            {
                                if (items[i].owner_data[k].unitId != unitID)
                                {
                                    tempArray[index] = items[i].owner_data[k];
                                    index++;
                                }
                            }
                            items[i].owner_data = tempArray;

                            return;
                        }
                    }

                }
            }
        }
    }

    public int FreeSlotCount()
    {
        return 1;
    }


    public bool IsCarReleased(int carid)
    {
        SingleCarDataRoot carData = GetCarInfoById(carid);
        if (carData != null && carData.data != null)
        {
            return carData.data.IsReleased();
        }

        // If can't find the data of the car then return true.
        return true;
    }

    public SingleCarDataRoot[] GetCanBePurchasedByCoinsData()
    {
        return items.Where(arg => arg.data.purchase_with_coins != 0 && arg.data.soft_currency != 0).ToArray();
    }

    public int GetOwnedAmount()
    {
        int amount = 0;
        for (int i = 0; i < items.Length; i++)
        {
            if (items[i].ownedAmount > 0)
            {
                amount++;
            }
        }

        return amount;
    }
}
