/*
 * Serializable store list for one town, with each store's price target, stamina and rate.
 */
using UnityEngine;

namespace Brimelin.Class
{
    [System.Serializable]
    public class TownClass
    {
        public StoreClass[] storeList;
    }

    [System.Serializable]
    public class StoreClass
    {
        public string clearedKey;
        public string storeName;
        public int targetPrice;
        public int stamina;
        public int gameRate;
        /// <summary>
        /// Parses the segment after the first underscore, so "store_3" yields 3; a key without an
        /// underscore, or with a non-numeric segment, throws.
        /// </summary>
        public int StoreIndex { get { return int.Parse(clearedKey.Split('_')[1]); } }
    }
}
