/*
 * Shapes a purchase reply: a status code plus a data block with balance, cost and unit.
 */
using System;

namespace ELNONEX.HTTPRequests
{
    [Serializable]
    public class BuyInventoryDataRoot
    {
        public int code;
        public BuyInventoryData data;
    }

    [Serializable]
    public class BuyInventoryData
    {
        /// <summary>
        /// 余额
        /// </summary>
        public int balance;
        
        /// <summary>
        /// 花费
        /// </summary>
        public int cost;
        
        public int unit;
    }


}
