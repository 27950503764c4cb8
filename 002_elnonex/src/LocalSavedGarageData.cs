using System;
using System.Collections.Generic;
using UnityEngine;
using ELNONEX.Utils;
using ELNONEX.Event;

public class LocalSavedGarageData
{
    #region INNER_CLASS
    public class UnreadedItemsData
    {
        #region CONSTS
        private const string UNREADED_ITEMS_RAW_DATA = "UNREADED_ITEMS_RAW_DATA";
        #endregion

        #region PRIVATE_MEMBERS
        private static List<string> m_unreadedItems = new List<string>();
        #endregion

        #region PUBLIC_FUNC
        public static void LoadDataFromLocal()
        {
            m_unreadedItems.Clear();

            string itemData = PlayerPrefs.GetString(UNREADED_ITEMS_RAW_DATA, string.Empty);

            string[] itemSets = itemData.Split(new char[] { '|' });

            for (int i = 0; i < itemSets.Length; ++i)
            {
                if (!string.IsNullOrEmpty(itemSets[i]))
                {
                    m_unreadedItems.Add(itemSets[i]);
                }
            }

            Services.Get<EventManager>().SendEvent(EGameEvents.UPDATE_GARAGE_NEWLY_AQUIRED_COUNT, m_unreadedItems.Count, false);
        }

        public static List<string> GetUnreadedItems()
        {
            LoadDataFromLocal();

            return new List<string>(m_unreadedItems);
        }

        /// <summary>
        /// Delete a car
        /// </summary>
        public static void RemoveData(string sku)
        {
            if (m_unreadedItems.Contains(sku))
            {
                m_unreadedItems.Remove(sku);
            }

            ConvertListToDataString();
            LoadDataFromLocal();
        }

        /// <summary>
        /// Add a car
        /// </summary>
        public static void AddData(string sku)
        {
            if (!m_unreadedItems.Contains(sku) && !sku.Contains("currency"))
            {
                m_unreadedItems.Add(sku);
            }

            ConvertListToDataString();
            LoadDataFromLocal();
        }

        public static void AddData(List<string> skus)
        {
            for (int i = 0; i < skus.Count; i++)
            {
                string sku = skus[i];
                if (!m_unreadedItems.Contains(sku))
                {
                    m_unreadedItems.Add(sku);
                }
            }

            ConvertListToDataString();
            LoadDataFromLocal();
        }

        public static bool Contains(string sku)
        {
            LoadDataFromLocal();

            return m_unreadedItems.Contains(sku);
        }

        public static void DeleteLocalData()
        {
            PlayerPrefs.DeleteKey(UNREADED_ITEMS_RAW_DATA);
        }

        private static void ConvertListToDataString()
        {
            string itemData = string.Empty;

            for (int i = 0; i < m_unreadedItems.Count; ++i)
            {
                itemData += m_unreadedItems[i];
                if (i != (m_unreadedItems.Count - 1))
                {
                    itemData += "|";
                }
            }

            SaveDataToLocal(itemData);
        }

        private static void SaveDataToLocal(string dataString)
        {
            PlayerPrefs.SetString(UNREADED_ITEMS_RAW_DATA, dataString);
        }

        #endregion
    }
    #endregion

    #region PUBLIC_FUNC
    public static void LoadAllLocalData()
    {
        UnreadedItemsData.LoadDataFromLocal();
    }

    public static void DeleteAllLocalData()
    {
        UnreadedItemsData.DeleteLocalData();
    }
    #endregion
}
